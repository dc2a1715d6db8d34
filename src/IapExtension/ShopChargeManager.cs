/*
 * Keeps the player's gem balance, selected theme, per-theme expiry dates and hourly-reward
 * timestamp in PlayerPrefs, each wrapped in EncryptedData, and sells gem and theme products
 * through the CMGCAndroid billing singleton. On Awake it reads two CSV resources into a static
 * GameConfig and a validated, sorted list of ShopChargeData, seeds the gem balance and starts a
 * reward poll that reschedules itself every ten seconds. A purchase runs from BuyProduct to the
 * billing-result callback, then a PayCode lookup, then RedeemProduct, which adds gems or extends
 * and selects a theme. Gem and theme reads and writes share one static lock and raise events that
 * popups and cells listen to. The popups are fetched lazily and cached in static fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Debug = UnityEngine.Debug;
using PlayerPrefs = UnityEngine.PlayerPrefs;

using Octopus.Android.CMGC;

namespace IapExtension
{
    /// <summary>
    /// Persistent values live in PlayerPrefs and loaded data in static fields, so they are not tied
    /// to one instance; the events are per instance and reached through Instance.
    /// </summary>
    public class ShopChargeManager : Singleton<ShopChargeManager>
    {
        /// <summary>
        /// val is the balance after the change and inc is the amount added: SetGem passes 0 as inc,
        /// and AddGem passes the signed amount.
        /// </summary>
        public delegate void OnGemChangedCallback(int val, int inc);
        public delegate void OnInsufficientGemCallback();
        public delegate void OnThemeChangedCallback(string themeName);

        /// <summary>
        /// These are raised only through the OnGemChanged, OnThemeChanged and OnInsufficientGem
        /// helpers, which log handler exceptions instead of letting them escape.
        /// </summary>
        public event OnGemChangedCallback OnGemChangedEvent;
        public event OnThemeChangedCallback OnThemeChangedEvent;
        public event OnInsufficientGemCallback OnInsufficientGemEvent;

        /// <summary>
        /// Indices handed to SimpleCSVFileParser: the header is in row 0 and data starts at row 1,
        /// column 0; the end bounds are passed as -1, meaning the last row and column.
        /// </summary>
        private const int GAMECONFIG_HEADER_ROW = 0;
        private const int GAMECONFIG_DATA_COL_START = 0;
        private const int GAMECONFIG_DATA_ROW_START = 1;
        private const int IAPDATA_HEADER_ROW = 0;
        private const int IAPDATA_DATA_COL_START = 0;
        private const int IAPDATA_DATA_ROW_START = 1;

        /// <summary>
        /// ProcessShopChargeData classifies a product by its trimmed name. A name ending with the
        /// gem suffix is a gem pack whose leading number is the gem count; a name starting with the
        /// theme prefix is a theme.
        /// </summary>
        private const string PRODUCTNAME_SUFFIX_GEM = "个宝石";
        private const string PRODUCTNAME_PREFIX_THEME = "主题";
        /// <summary>
        /// These formats take a 1-based number. Gem packs are spread over PRODUCTICON_COUNT_GEM
        /// icons, and themes are numbered in sorted order.
        /// </summary>
        private const string PRODUCTICON_GEM = "gem{0}";
        private const string PRODUCTICON_THEME = "theme{0}";
        private const string THEMEID = "theme{0}";
        private const int PRODUCTICON_COUNT_GEM = 6;

        /// <summary>
        /// The expire-date key is formatted with the theme id, giving one PlayerPrefs entry per
        /// theme.
        /// </summary>
        private const string KEY_GEM = "IAP_EXT_GEM";
        private const string KEY_THEME = "IAP_EXT_THEME";
        private const string KEY_THEME_EXPIREDATE = "IAP_EXT_THEME_EXPIREDATE_{0}";
        private const string KEY_REWARD_TIMESTAMP = "IAP_EXT_REWARD_TIEMSTAMP";

        /// <summary>
        /// The poll runs every REWARD_UPDATE_INTERVAL seconds and grants REWARD_GEM once more than
        /// REWARD_PERIOD_MINUTES have passed since the stored timestamp.
        /// </summary>
        private const int REWARD_GEM = 50;
        private const int REWARD_PERIOD_MINUTES = 60;
        private const float REWARD_UPDATE_INTERVAL = 10f;

        /// <summary>
        /// Static, so every instance shares it. C# lock is reentrant, which lets GetGem call SetGem
        /// while holding it; gem and theme event handlers also run inside it.
        /// </summary>
        private static readonly object _updateProductLock = new object();

        /// <summary>
        /// Popup caches, filled on first use by the Get…Popup helpers.
        /// </summary>
        private static ShopChargePopup _shopChargePopup;
        private static ExitPopup _exitPopup;
        private static MessagePopup _messagePopup;

        /// <summary>
        /// Filled in Awake. These stay null when the resource is missing, empty or fails to parse;
        /// the config properties below then throw NullReferenceException.
        /// </summary>
        private static List<ShopChargeData> _shopChargeDatas;
        private static GameConfig _gameConfig;

        public int StartingGem { get { return _gameConfig.StartingGem; } }
        public int GemsPerRound { get { return _gameConfig.GemsPerRound; } }
        public int ScoresForBonus { get { return _gameConfig.ScoresForBonus; } }
        public int GemsPerBonus { get { return _gameConfig.GemsPerBonus; } }
        public int ThemeProlongDays { get { return _gameConfig.ThemeProlongDays; } }







        #region MonoBehaviours
        /// <summary>
        /// Order matters here. The config must be loaded before GetGem, which seeds a new balance
        /// from StartingGem, and before UpdateReward, which may call AddGem. Both music and sound
        /// mute follow the single platform music flag.
        /// </summary>
        private void Awake()
        {
            //Check if should mute
            bool enabled = Octopus.Common.OctopusSingleton<CMGCAndroid>.Instance.IsMusicEnabled();
            Singleton<AudioManager>.Instance.MuteMusic = !enabled;
            Singleton<AudioManager>.Instance.MuteSound = !enabled;

            //Register billing finish event
            Octopus.Common.OctopusSingleton<CMGCAndroid>.Instance.OnBillingResultEvent += HandleOnBillingFinishEvent;

            //Load game config
            LoadGameConfig();

            //Load IAP data
            LoadIapData();

            //Init gem
            GetGem();

            //Update reward data
            UpdateReward();
        }

        private void Start()
        {
        }

        /// <summary>
        /// Unity reports the Android back button as Escape, so back hands off to the platform exit
        /// flow.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ExitGame();
            }
        }

        private void OnDestroy() {
            //Unregister billing finish event
            if (Octopus.Common.OctopusSingleton<CMGCAndroid>.Instance != null) {
                // Unsubscribing stops the platform singleton from calling into this object after
                // it is destroyed; the null check covers the case where the singleton is already
                // gone.
                Octopus.Common.OctopusSingleton<CMGCAndroid>.Instance.OnBillingResultEvent -= HandleOnBillingFinishEvent;
            }
        }
        #endregion MonoBehaviours








        #region APIs
        /// <summary>
        /// Always formats with two decimals after the yuan sign: 6 gives ￥6.00, and 0.1 gives
        /// ￥0.10.
        /// </summary>
        public static string GetRmbString(float rmb) {
            return "￥" + String.Format("{0:0.00}", rmb);
        }

        /// <summary>
        /// Once a larger unit is printed, every smaller unit follows even when zero, and seconds
        /// are always printed. For example, 1 day 0 h 5 min 3 s gives 1天0小时5分3秒, while 45 s gives
        /// only 45秒.
        /// </summary>
        public static string GetTimeSpanString(TimeSpan timespan)
        {
            StringBuilder sb = new StringBuilder();
            bool above_cutoff = false;
            if (timespan.Days > 0)
            {
                above_cutoff = true;
                sb.Append(timespan.Days).Append("天");
            }
            if (above_cutoff || timespan.Hours > 0)
            {
                above_cutoff = true;
                sb.Append(timespan.Hours).Append("小时");
            }
            if (above_cutoff || timespan.Minutes > 0)
            {
                above_cutoff = true;
                sb.Append(timespan.Minutes).Append("分");
            }
            sb.Append(timespan.Seconds).Append("秒");
            return sb.ToString();
        }

        /// <summary>
        /// Hands the exit to the platform's own UI. TrueExitGame is the path that quits the
        /// application directly.
        /// </summary>
        public void ExitGame() {
            Octopus.Common.OctopusSingleton<CMGCAndroid>.Instance.ExitWithUI();
        }

        /// <summary>
        /// Charges for one round up front. With GemsPerRound 5 and a balance of 7, the balance
        /// drops to 2 and true is returned. With a balance of 3 nothing is deducted, the
        /// insufficient-gem popup and event fire, and false is returned.
        /// </summary>
        public bool PlayOnce()
        {
            if (GetGem() >= GemsPerRound)
            {
                AddGem(-GemsPerRound);
                return true;
            }
            else
            {
                ShowMessagePopup();
                OnInsufficientGem();
                return false;
            }
        }

        /**
         * Call this method when player's score is changed
         */
        public void UpdateScore(int score)
        {
            // Treats score as the value before the point just scored, and awards when score+1
            // crosses a multiple of ScoresForBonus. With 5: score 9 gives 10/5=2 > 9/5=1, so
            // GemsPerBonus is added; score 10 gives 11/5=2 = 10/5=2, so nothing is added.
            // ScoresForBonus must be nonzero, or the integer division throws.
            int perBonus = _gameConfig.ScoresForBonus;
            int scoreAfter = score + 1;

            //Check if has reached one more bonus
            //i.e. reach 5th point if ScoresForBonus=5, or 10th if ScoresForBonus=10
            if (scoreAfter / perBonus > score / perBonus)
            {
                AddGem(_gameConfig.GemsPerBonus);
            }
        }

        /**
         * CALL ONCE ON APP START
         */
        public void UpdateReward() {
            // Each call schedules the next one through Invoke, forming a ten-second poll, so a
            // second outside call would start a second, parallel chain. When no timestamp exists
            // yet, the current time is only recorded, so the first reward comes an hour after
            // first launch.
            Debug.Log("ShopChargeManager: UpdateReward");
            string encRewardTimestamp = PlayerPrefs.GetString(KEY_REWARD_TIMESTAMP, string.Empty);
            if (string.IsNullOrEmpty(encRewardTimestamp))
            {
                //First time receiving reward
                EncryptedData<DateTime> data = new EncryptedData<DateTime>(DateTime.Now);
                PlayerPrefs.SetString(KEY_REWARD_TIMESTAMP, data.EncryptedValue);
            }
            else
            {
                //Check if should reward
                EncryptedData<DateTime> data = new EncryptedData<DateTime>(encRewardTimestamp, false);
                DateTime lastDateTime = data.Value;
                // Only one REWARD_GEM is granted however many hours have passed. The new timestamp
                // is the current time rather than the old one plus the period, so a check 75
                // minutes after the last reward grants 50 gems and restarts the hour from that
                // check.
                if ((DateTime.Now - lastDateTime).TotalMinutes > REWARD_PERIOD_MINUTES)
                {
                    //Genrous reward
                    Debug.Log("ShopChargeManager: Time is due. Applying reward...");
                    AddGem(REWARD_GEM);

                    //Reset record
                    EncryptedData<DateTime> dataAfter = new EncryptedData<DateTime>(DateTime.Now);
                    PlayerPrefs.SetString(KEY_REWARD_TIMESTAMP, dataAfter.EncryptedValue);
                }
            }
            Invoke("UpdateReward", REWARD_UPDATE_INTERVAL);
        }

        /// <summary>
        /// Returns the period minus the time since the last reward. The value turns negative once
        /// the reward is overdue but the poll has not yet applied it. It reads the timestamp that
        /// UpdateReward stores.
        /// </summary>
        private TimeSpan GetRewardRemainingTime() {
            string encRewardTimestamp = PlayerPrefs.GetString(KEY_REWARD_TIMESTAMP, string.Empty);
            EncryptedData<DateTime> data = new EncryptedData<DateTime>(encRewardTimestamp, false);
            DateTime lastDateTime = data.Value;
            TimeSpan timespanTotal = TimeSpan.FromMinutes(REWARD_PERIOD_MINUTES);
            TimeSpan timespanElapsed = DateTime.Now - lastDateTime;
            return timespanTotal - timespanElapsed;
        }

        /// <summary>
        /// Activates the popup only when it is inactive. The first call creates it and fills it
        /// with the product list.
        /// </summary>
        public void ShowShopChargePopup()
        {
            ShopChargePopup popup = this.GetShopChargePopup();
            if (!NGUITools.GetActive(popup.gameObject))
            {
                NGUITools.SetActive(popup.gameObject, true, false);
            }
        }

        /// <summary>
        /// Hiding goes through the popup's own Hide method, and only when the popup is active.
        /// </summary>
        public void HideShopChargePopup()
        {
            ShopChargePopup popup = this.GetShopChargePopup();
            if (NGUITools.GetActive(popup.gameObject))
            {
                _shopChargePopup.Hide();
            }
        }

        public void ShowExitPopup()
        {
            ExitPopup popup = this.GetExitPopup();
            if (!NGUITools.GetActive(popup.gameObject))
            {
                NGUITools.SetActive(popup.gameObject, true, false);
            }
        }

        public void HideExitPopup()
        {
            ExitPopup popup = this.GetExitPopup();
            if (NGUITools.GetActive(popup.gameObject))
            {
                popup.Hide();
            }
        }

        public void ShowMessagePopup()
        {
            MessagePopup popup = this.GetMessagePopup();
            TimeSpan ts = GetRewardRemainingTime();
            string reward_next_in;
            // The poll can apply the reward up to one interval late, so at REWARD_UPDATE_INTERVAL
            // seconds or less, including overdue negative values, the text says "under ten
            // seconds" instead of a countdown. The message is rebuilt on every call, even when the
            // popup is already open.
            if (ts.TotalSeconds > REWARD_UPDATE_INTERVAL) {
                reward_next_in = GetTimeSpanString(ts);
            } else {
                reward_next_in = String.Format("不到{0}秒", REWARD_UPDATE_INTERVAL);
            }
            string message = String.Format("宝石不足请充值\n\n每小时还有宝石奖励哦!\n\n距离下次奖励还有:\n\n{0}", reward_next_in);
            popup.Configure(message);
            if (!NGUITools.GetActive(popup.gameObject))
            {
                NGUITools.SetActive(popup.gameObject, true, false);
            }
        }

        public void HideMessagePopup()
        {
            MessagePopup popup = this.GetMessagePopup();
            if (NGUITools.GetActive(popup.gameObject))
            {
                popup.Hide();
            }
        }

        public void BuyProduct(ShopChargeData data) {
            // This only starts billing. Gems or theme time are granted later in
            // HandleOnBillingFinishEvent, which matches the result back to a product by PayCode.
            Octopus.Common.OctopusSingleton<CMGCAndroid>.Instance.DoBillingWithUI(data.PayCode, true, CMGCAndroid.GenerateOrderId());
        }

        public int GetGem() {
            // On first run no gem record exists, so SetGem stores StartingGem and raises
            // OnGemChanged. The reentrant lock lets this nested call proceed.
            lock (_updateProductLock) {
                string encGem = PlayerPrefs.GetString(KEY_GEM, string.Empty);
                if (string.IsNullOrEmpty(encGem))
                {
                    //First time receiving gems
                    SetGem(this.StartingGem);
                }
                return new EncryptedData<int>(encGem, false).Value;
            }
        }

        /// <summary>
        /// Overwrites the balance and reports it with an increment of 0, which lets listeners tell
        /// a reset from an earn or spend.
        /// </summary>
        public void SetGem(int amount) {
            lock (_updateProductLock) {
                EncryptedData<int> dummy = new EncryptedData<int>();
                dummy.Value = amount;
                PlayerPrefs.SetString(KEY_GEM, dummy.EncryptedValue);
                OnGemChanged(amount, 0);
            }
        }

        /// <summary>
        /// The read, add and write happen under the lock, so concurrent adds are not lost. amount
        /// may be negative (PlayOnce passes -GemsPerRound), and there is no floor or cap. Example:
        /// with a balance of 20, AddGem(-5) stores 15 and raises OnGemChanged(15, -5).
        /// </summary>
        public int AddGem(int amount) {
            lock (_updateProductLock) {
                string encGem = PlayerPrefs.GetString(KEY_GEM);
                EncryptedData<int> data = new EncryptedData<int>(encGem, false);
                int after = data.Value + amount;
                data.Value = after;
                PlayerPrefs.SetString(KEY_GEM, data.EncryptedValue);
                OnGemChanged(after, amount);
                return after;
            }
        }

        /// <summary>
        /// Returns the stored theme id, the same theme{n} string that RedeemProduct passes to
        /// SetThemeName.
        /// </summary>
        public string GetThemeName() {
            lock (_updateProductLock) {
                string encThemeName = PlayerPrefs.GetString(KEY_THEME);
                return new EncryptedData<string>(encThemeName, false).Value;
            }
        }

        /// <summary>
        /// Records only which theme is selected; expiry is tracked separately per theme.
        /// </summary>
        public void SetThemeName(string themeName){
            lock (_updateProductLock) {
                EncryptedData<string> data = new EncryptedData<string>();
                data.Value = themeName;
                PlayerPrefs.SetString(KEY_THEME, data.EncryptedValue);
                OnThemeChanged(themeName);
            }
        }

        /**
         * Add 'days' of validity to theme. If existing theme has not expired, add more 'days'.
         */
        public void ProlongThemeExpireDate(string themeName) {
            // An expired theme restarts from now, while a live one extends from its current
            // expiry. With ThemeProlongDays 30, five days left becomes now + 35 days and an
            // expired theme becomes now + 30. A theme never bought reads as now, so it also gets
            // now + 30.
            DateTime existing = GetExpireDateForTheme(themeName);
            if (DateTime.Now > existing)
            {
                //Earlier than now, add days based on today
                existing = DateTime.Now;
            }
            existing = existing.AddDays(ThemeProlongDays);
            SetThemeExpireDate(themeName, existing);
        }

        public DateTime GetExpireDateForTheme(string themeName)
        {
            lock (_updateProductLock) {
                // A missing record decrypts to an empty value and reads as the current moment,
                // which callers treat as already expired. The text is written by DateTime.ToString
                // in SetThemeExpireDate and read back by DateTime.Parse, and both use the current
                // culture.
                string KEY = String.Format(KEY_THEME_EXPIREDATE, themeName);
                string encExpireDate = PlayerPrefs.GetString(KEY);
                string val = new EncryptedData<string>(encExpireDate, false).Value;
                if (string.IsNullOrEmpty(val))
                {
                    //Unknown date, assume today is the effective date
                    return DateTime.Now;
                }
                DateTime expireDate = DateTime.Parse(val);
                return expireDate;
            }
        }

        public void SetThemeExpireDate(string themeName, DateTime expireDate)
        {
            lock (_updateProductLock) {
                string KEY = String.Format(KEY_THEME_EXPIREDATE, themeName);
                EncryptedData<string> data = new EncryptedData<string>(expireDate.ToString());
                PlayerPrefs.SetString(KEY, data.EncryptedValue);
                // This also raises OnThemeChanged, so an open shop popup refreshes its days-left
                // labels.
                OnThemeChanged(themeName);
            }
        }

        public void TrueExitGame()
        {
            Debug.LogWarning("*******TrueExitGame*******");
            // Quits immediately, without the platform exit UI.
            UnityEngine.Application.Quit();
        }
        #endregion APIs








        #region Utils
        private void LoadGameConfig()
        {
            // The mapper translates the sheet's column headers into GameConfig property names, and
            // only the first data row is used. A missing or empty resource, or any parse
            // exception, is logged and leaves _gameConfig unchanged.
            TextAsset asset = Resources.Load<TextAsset>(Constants.PATH_GAMECONFIG);
            if (asset == null)
            {
                Debug.LogWarning("Could not load IAP data.");
                return;
            }
            if (String.IsNullOrEmpty(asset.text))
            {
                Debug.LogWarning("IAP data invalid.");
                return;
            }

            try
            {
                //Dictionary for data column (top) -> to property
                var shopChargeDataToPropMap = new Dictionary<string, string> {
                            { "初始二级货币数量", "StartingGem"},
                            { "每局消耗二级货币数量", "GemsPerRound" },
                            { "每得多少分获得一次二级货币奖励", "ScoresForBonus" },
                            { "每次奖励二级货币数量", "GemsPerBonus" },
                            { "每次购买主题延长时间（天）", "ThemeProlongDays" }
                        };
                //Try to get data
                GameConfig[] parsedDatas = SimpleCSVFileParser.ToObject<GameConfig>(asset.text
                                          , GAMECONFIG_HEADER_ROW, GAMECONFIG_DATA_COL_START, GAMECONFIG_DATA_ROW_START
                                          , -1, -1
                                          , headerNameMapper: shopChargeDataToPropMap
                                );
                // A sheet with a header row but no data rows parses to an empty array, so indexing
                // it throws, and the catch below logs it.
                _gameConfig = parsedDatas[0];
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /**
         * Load Shop Charge data from CSV file
         */
        private void LoadIapData()
        {
            // Parses the sheet into ShopChargeData, then drops invalid rows and assigns icons in
            // ProcessShopChargeDatas. The resulting list is what GetShopChargePopup and the
            // PayCode lookup read.
            TextAsset asset = Resources.Load<TextAsset>(Constants.PATH_IAPDATA);
            if (asset == null) 
            {
                Debug.LogWarning("Could not load IAP data.");
                return;
            }
            if (String.IsNullOrEmpty(asset.text))
            {
                Debug.LogWarning("IAP data invalid.");
                return;
            }

            try
            {
                //Dictionary for data column (top) -> to property
                var shopChargeDataToPropMap = new Dictionary<string, string> {
                            { "序号", "Index"},
                            { "计费代码", "PayCode" },
                            { "计费点名称", "ProductName" },
                            { "资费（元）", "ProductCost" }
                        };
                //Try to get data
                ShopChargeData[] parsedDatas = SimpleCSVFileParser.ToObject<ShopChargeData>(asset.text
                                          , IAPDATA_HEADER_ROW, IAPDATA_DATA_COL_START, IAPDATA_DATA_ROW_START
                                          , -1, -1
                                          , headerNameMapper: shopChargeDataToPropMap
                                );

                //Process parsed data
                parsedDatas = ProcessShopChargeDatas(parsedDatas);

                //Assign out
                _shopChargeDatas = new List<ShopChargeData>(parsedDatas);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Works in three passes: validate and sort by Index, count products per type, then assign
        /// icons. The count must be complete before the icon pass, because each gem icon is scaled
        /// by the total number of gem products.
        /// </summary>
        private ShopChargeData[] ProcessShopChargeDatas(ShopChargeData[] datas)
        {
            //Process data
            List<ShopChargeData> processedDatas = new List<ShopChargeData>();
            for (int i = 0; i < datas.Length; i++)
            {
                ShopChargeData data = datas[i];
                if (ProcessShopChargeData(data))
                {
                    processedDatas.Add(data);
                }
                else
                {
                    Debug.Log("Skipping ShopChargeData #" + i + " due to processing failure.");
                }
            }
            // Sorts ascending by Index. Rows with equal Index end up in no guaranteed order,
            // because List.Sort is not stable.
            processedDatas.Sort((ShopChargeData data1, ShopChargeData data2) =>
            {
                return data1.Index - data2.Index;
            });

            //Process icons
            int iconCountTheme = 0;
            int iconCountGem = 0;
            for (int i = 0; i < processedDatas.Count; i++)
            {
                ShopChargeData data = processedDatas[i];
                switch (data.ProductType)
                {
                    case ProductType.Gem:
                        iconCountGem++;
                        break;
                    case ProductType.Theme:
                        iconCountTheme++;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException( "ShopChargeData #" + data.Index + " has invalid ProductType: " + data.ProductType);
                }
            }

            //Assign icon resources
            int countGem = 0;
            int countTheme = 0;
            int icon;
            for (int i = 0; i < processedDatas.Count; i++)
            {
                ShopChargeData data = processedDatas[i];
                switch (data.ProductType)
                {
                    case ProductType.Gem:
                        // Spreads gem packs across icons 1 to PRODUCTICON_COUNT_GEM in sorted
                        // order. With three packs: (1/3)*6=2, (2/3)*6=4 and (3/3)*6=6 give gem2,
                        // gem4 and gem6. With twelve packs, the first gives 0.5, which truncates
                        // to 0 and is raised to 1. The last pack always gets the top icon.
                        icon = Math.Max(1, (int)((countGem + 1f) / iconCountGem * PRODUCTICON_COUNT_GEM));
                        data.ProductIcon = String.Format(PRODUCTICON_GEM, icon);
                        countGem++;
                        break;
                    case ProductType.Theme:
                        // Themes are numbered 1, 2, … in sorted order. The same number becomes the
                        // Tag, the theme id used for expiry keys and for the selected theme.
                        icon = countTheme + 1;
                        data.ProductIcon = String.Format(PRODUCTICON_THEME, icon);
                        data.Tag = String.Format(THEMEID, icon);
                        countTheme++;
                        break;
                }
            }

            return processedDatas.ToArray();
        }

        private bool ProcessShopChargeData(ShopChargeData data)
        {
            // Validates one row and sets ProductType, plus Tag for gems; false means the caller
            // drops the row. Any exception is caught and also drops the row.
            try
            {
                //Check index
                int index = data.Index;
                if (index < 1)
                {
                    Debug.Log("ProcessShopChargeData: Invalid Index: " + index + ", must >= 1.");
                    return false;
                }

                //Check product name
                string productName = data.ProductName == null ? null : data.ProductName.Trim(new char[] { ' ', '\t', '\r', '\n' });
                // The trimmed name is used only for these checks; data.ProductName keeps its
                // original whitespace.
                if (String.IsNullOrEmpty(productName))
                {
                    Debug.Log("ProcessShopChargeData: Empty ProductName.");
                    return false;
                }

                //Check for ProductType and Tag
                if (productName.EndsWith(PRODUCTNAME_SUFFIX_GEM))
                {
                    data.ProductType = ProductType.Gem;
                    // Removes the suffix and parses what remains. A name of 100 followed by the
                    // suffix gives Tag "100", which RedeemProduct later parses back to add gems. A
                    // bare suffix or a non-numeric prefix is rejected.
                    string gemAmountString = productName.Remove(productName.Length - PRODUCTNAME_SUFFIX_GEM.Length);
                    int gemAmount;
                    if (String.IsNullOrEmpty(gemAmountString) || !int.TryParse(gemAmountString, out gemAmount))
                    {
                        Debug.Log("ProcessShopChargeData: Invalid gem amount.");
                        return false;
                    }
                    data.Tag = gemAmount.ToString();
                }
                else if (productName.StartsWith(PRODUCTNAME_PREFIX_THEME))
                {
                    // Theme rows get their Tag later, from their position in
                    // ProcessShopChargeDatas.
                    data.ProductType = ProductType.Theme;
                }
                else
                {
                    // Names matching neither the gem suffix nor the theme prefix are dropped.
                    Debug.Log("ProcessShopChargeData: Empty ProductName.");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error processing ShopChargeData. Data will be dropped.");
                Debug.LogException(e);
                return false;
            }
        }

        private ShopChargePopup GetShopChargePopup()
        {
            // The popup is fetched once and cached in a static field, and the product list is
            // handed over only when it is created. Unity's overloaded == makes a destroyed popup
            // compare equal to null, so a destroyed popup is fetched and configured again.
            if (_shopChargePopup == null)
            {
                _shopChargePopup = Singleton<PopupManager>.Instance.GetPopup<ShopChargePopup>(true);
                //------IAP------
                _shopChargePopup.Configure(_shopChargeDatas);
            }
            return _shopChargePopup;
        }

        private ExitPopup GetExitPopup()
        {
            if (_exitPopup == null)
            {
                _exitPopup = Singleton<PopupManager>.Instance.GetPopup<ExitPopup>(true);
            }
            return _exitPopup;
        }

        private MessagePopup GetMessagePopup()
        {
            if (_messagePopup == null)
            {
                _messagePopup = Singleton<PopupManager>.Instance.GetPopup<MessagePopup>(true);
            }
            return _messagePopup;
        }

        private void OnGemChanged(int val, int inc)
        {
            // Handler exceptions are logged rather than thrown, so a failing listener cannot break
            // the gem write that called it. As with any multicast delegate, though, a throwing
            // handler skips the handlers after it.
            if (OnGemChangedEvent != null)
            {
                try
                {
                    OnGemChangedEvent(val, inc);
                }
                catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        private void OnInsufficientGem()
        {
            if (OnInsufficientGemEvent != null)
            {
                try
                {
                    OnInsufficientGemEvent();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void OnThemeChanged(string themeName)
        {
            if (OnThemeChangedEvent != null)
            {
                try
                {
                    OnThemeChangedEvent(themeName);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void RedeemProduct(ShopChargeData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // For themes, the expiry is extended before the theme is selected, and both steps
            // raise OnThemeChanged. For gems, Tag holds the count set in ProcessShopChargeData.
            switch (data.ProductType)
            {
                case ProductType.Gem:
                    AddGem(Int32.Parse(data.Tag));
                    break;
                case ProductType.Theme:
                    ProlongThemeExpireDate(data.Tag);
                    SetThemeName(data.Tag);
                    break;
                default:
                    throw new Exception("ShopChargeManager: Invalid ProductType: " + data.ProductType + ". This should never happen.");
            }
        }

        /// <summary>
        /// Linear search that returns the first product whose PayCode equals the given code, or
        /// null if none matches.
        /// </summary>
        private ShopChargeData GetShopChargeDataByPayCode(string paycode) {
            foreach (ShopChargeData data in _shopChargeDatas)
            {
                if (data.PayCode == paycode)
                {
                    return data;
                }
            }
            return null;
        }
        #endregion Utils







        #region Event Handlers
        private void HandleOnBillingFinishEvent(string billingResult, string billingIndex, string unused){
            // Only the result string "1" grants the product, and any other result is ignored. The
            // second argument is matched against PayCode; an unknown code is logged and nothing is
            // granted.
            if (billingResult == "1") {
                ShopChargeData data = GetShopChargeDataByPayCode(billingIndex);
                if (data == null) {
                    Debug.LogError("ShopChargeManager: Unable to find ShopChargeData with matching billing index: " + billingIndex);
                    return;
                }
                RedeemProduct(data);
            }
        }
        #endregion Event Handlers





    }
}
