/*
 * Plays the game end to end through Program.Start and text commands, one fact per job, each on the
 * fresh world and PlayerPrefs file that GameTest's constructor sets up. Most facts go through
 * StartRound and then click HintsButton to begin the countdown. Timed waits then advance the
 * simulated clock, so labels, positions and scene state are checked at known moments. Do asserts
 * that each command returns null, so a command that cannot run stops the test at that step.
 * Changes a fact makes to CMGCAndroid.paid or Resources.path are reset by the next test's
 * constructor.
 */
using System;
using System.IO;
using IapExtension;
using Octopus.Android.CMGC;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of ../shared/jobs.md, played through the start's scenes.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartScreenShowsBestScoreThenIntro()
    {
        // The best score is written before Program.Start so that the start screen reads it when it
        // loads.
        PlayerPrefs.SetInt("BestScore", 120);
        Program.Start();
        Assert.Equal("120", Text("BestScoreLabel"));
        // The two waits bracket the intro: it is absent at 0.9 s and present by 1.1 s, so it
        // appears between those times.
        Do("wait 0.9");
        Assert.Null(Find("IntroAnimation"));
        Do("wait 0.2");
        Assert.NotNull(Find("IntroAnimation"));
    }

    [Fact]
    public void StartButtonChargesGemsAndLoadsScene0()
    {
        StartRound();
        Assert.Equal("scene0", World.sceneName);
        // With no stored gems the wallet begins at 20, as the wallet fact below shows, so a start
        // that charges 5 leaves 15 and the change label shows -5.
        Assert.Equal("15", Text("GemLabel"));
        Assert.Equal("-5", Text("GemChangeLabel"));
    }

    [Fact]
    public void StartWithTooFewGemsStaysAndShowsMessage()
    {
        // 4 is one below the 5 a start costs, so the scene stays and the gem count is left at 4.
        SetGems(4);
        StartRound();
        Assert.Equal("StartScene", World.sceneName);
        Assert.Equal("4", Text("GemLabel"));
        Assert.Equal("宝石不足", Text("GemChangeLabel"));
        Assert.StartsWith("宝石不足请充值", Text("MessageLabel"));
        // The pattern accepts 59 minutes and 50 to 59 seconds, so up to ten seconds of run time
        // since the countdown began still matches.
        Assert.Matches("距离下次奖励还有:\n\n59分5\\d秒$", Text("MessageLabel"));
        Do("click MessageCloseButton");
        Assert.Null(Find("MessageLabel"));
    }

    [Fact]
    public void HintsButtonCountsDownThenRocksScroll()
    {
        // Until HintsButton is clicked the round is held: the score is 0, there is no keyboard
        // controller, and the rock sits at its start height of 200.
        StartRound();
        Assert.NotNull(Find("HintsPanel"));
        Assert.Equal("0", Text("ScoreLabel"));
        Assert.Null(Find("KeyboardController"));
        Assert.Equal(200, Position("Rock-Left1").y);
        Do("click HintsButton");
        Assert.Null(Find("HintsPanel"));
        Assert.NotNull(Find("KeyboardController"));
        // The countdown shows 3, 2 and 1 at one-second steps and then GO!, and the rocks are still
        // at 200 on GO!.
        Assert.Equal("3", Text("GetReadyLabel"));
        Do("wait 1");
        Assert.Equal("2", Text("GetReadyLabel"));
        Do("wait 1");
        Assert.Equal("1", Text("GetReadyLabel"));
        Do("wait 1");
        Assert.Equal("GO!", Text("GetReadyLabel"));
        Assert.Equal(200, Position("Rock-Left1").y);
        // The extra 0.1 s past the next second lets scrolling begin, so the rock has left 200.
        Do("wait 1.1");
        Assert.NotEqual(200, Position("Rock-Left1").y);
    }

    [Fact]
    public void KeysAxisAndTouchSteerTheShipAndTheView()
    {
        StartRound();
        // After D, the UFO sits at x 200 with its sprite flipped. After 0.5 s the view point is at
        // 100 and Clouds1 at -25, each compared to three decimal places.
        Do("click HintsButton", "key D", "wait 0.5");
        Assert.Equal(200, Position("UFO").x);
        Assert.Equal(UIBasicSprite.Flip.Horizontally, Find("UFO").GetComponent<UISprite>().flip);
        Assert.Equal(100, Position("ViewPoint").x, 3);
        Assert.Equal(-25, Position("Clouds1").x, 3);
        Do("key A", "wait 0.1");
        Assert.Equal(-200, Position("UFO").x);
        // LeftControl moves the UFO from -200 back to 200.
        Do("key LeftControl", "wait 0.1");
        Assert.Equal(200, Position("UFO").x);
        // An axis value of -1 on UFO-Left moves the UFO left, and the axis is set back to 0 before
        // the touch check.
        Do("axis UFO-Left -1", "wait 0.1", "axis UFO-Left 0", "wait 0.1");
        Assert.Equal(-200, Position("UFO").x);
        // A click on TouchZone moves the UFO from -200 to 200.
        Do("click TouchZone", "wait 0.1");
        Assert.Equal(200, Position("UFO").x);
    }

    [Fact]
    public void SceneryScrollsAndWraps()
    {
        StartRound();
        Do("click HintsButton", "wait 1");
        // 1 s at 600 carries the upper pieces past the end at 960, round to the bottom.
        Assert.InRange(Position("Trunk2").y, 480 + 600 - 1921, 480 + 620 - 1921);
        // With an upper start of 480, 600 to 620 units of travel and a wrap of 1921, the window is
        // -841 to -821. The 20 units of slack cover frames that run slightly past 1 s.
        Assert.InRange(Position("SplitBar2").y, 480 + 600 - 1921, 480 + 620 - 1921);
        // Trunk1 starts at -480 and does not reach the end within 1 s, so it only moves up by the
        // same 600 to 620.
        Assert.InRange(Position("Trunk1").y, -480 + 600, -480 + 620);
    }

    [Fact]
    public void PassingRocksScoreWithEffectForLeftRocks()
    {
        StartRound();
        // After D moves the UFO right, the first rock passed by 4.5 s scores 10 and shows a +10
        // gain label.
        Do("click HintsButton", "key D", "wait 4.5");
        Assert.Equal("10", Text("ScoreLabel"));
        Assert.Equal("+10", Text("GainScoreLabel"));
        // The gain effect is gone 0.7 s after the score.
        Do("wait 0.7");
        Assert.Null(Find("GainScoreEffect(Clone)"));
        // Rock-Left2 scores with an effect that is gone again before Rock-Right2 scores without.
        Do("wait 1.35");
        // Over the next 1.35 s the score rises from 10 to 40.
        Assert.Equal("40", Text("ScoreLabel"));
        Assert.Null(Find("GainScoreEffect(Clone)"));
    }

    [Fact]
    public void CrashShowsGameOverAndKeepsNewBestAfterRestart()
    {
        StartRound();
        // Switching to the left lane at 5.3 s brings the UFO into a rock, and 0.2 s later its
        // sprite shows the name checked here.
        Do("click HintsButton", "key D", "wait 5.3", "key A", "wait 0.2");
        Assert.Equal("躲避_0005", Find("UFO").GetComponent<UISprite>().spriteName);
        // The rock's height does not change over the next 0.5 s, so scrolling has stopped, but the
        // game-over panel only appears after a further 0.5 s.
        float rockY = Position("Rock-Right1").y;
        Do("wait 0.5");
        Assert.Equal(rockY, Position("Rock-Right1").y);
        Assert.Null(Find("GameOverPanel"));
        Do("wait 0.5");
        // The final score of 10 beats the stored best of 0. The label still shows the old best,
        // and NewHighScore is present.
        Assert.Equal("10", Text("FinalScoreLabel"));
        Assert.Equal("0", Text("BestScoreLabel"));
        Assert.NotNull(Find("NewHighScore"));

        // Restart builds a new world from the same prefs file, so the start screen reads the saved
        // best of 10.
        Restart();
        Program.Start();
        Assert.Equal("10", Text("BestScoreLabel"));
    }

    [Fact]
    public void RestartChargesGemsOrShowsMessage()
    {
        // 10 gems pay for exactly two charges of 5: one through StartButton and one through
        // RestartButton, leaving 0.
        SetGems(10);
        StartRound();
        // A 6 s wait with no steering lets the round end before RestartButton is clicked.
        Do("click HintsButton", "wait 6", "click RestartButton");
        Assert.Equal("0", Text("GemLabel"));
        Assert.NotNull(Find("HintsPanel"));
        // A second restart with 0 gems keeps the game-over panel open and shows the message
        // instead.
        Do("click HintsButton", "wait 6", "click RestartButton");
        Assert.NotNull(Find("GameOverPanel"));
        Assert.StartsWith("宝石不足请充值", Text("MessageLabel"));
    }

    [Fact]
    public void WalletStartsFromConfigObscuredAndGivesHourlyReward()
    {
        Program.Start();
        // A first start with no stored gems takes 20 from config.
        Assert.Equal("20", Text("GemLabel"));
        // The stored value is the EncryptedData form rather than the plain number, and the
        // two-argument constructor reads it back as 20.
        string stored = PlayerPrefs.GetString("IAP_EXT_GEM");
        Assert.NotEqual("20", stored);
        Assert.Equal(20, new EncryptedData<int>(stored, false).Value);

        // A timestamp 61 minutes old makes the reward due. It arrives between 9.5 s and 10.1 s and
        // adds 50 once (20 to 70), with nothing more over the next 10 s.
        PlayerPrefs.SetString("IAP_EXT_REWARD_TIEMSTAMP", new EncryptedData<DateTime>(DateTime.Now.AddMinutes(-61)).EncryptedValue);
        Do("wait 9.5");
        Assert.Equal("20", Text("GemLabel"));
        Do("wait 0.6");
        Assert.Equal("70", Text("GemLabel"));
        Assert.Equal("+50", Text("GemChangeLabel"));
        Do("wait 10");
        Assert.Equal("70", Text("GemLabel"));
    }

    [Fact]
    public void ShopListsProductsAndClearsOnClose()
    {
        Program.Start();
        // Rows are found by index from 1. The first row is a gem product with icon gem1, and the
        // sixth is a theme with icon theme2. There is no seventh row, and no time-left label
        // appears because no theme is owned.
        Do("click AddButton");
        Assert.Equal("10个宝石", Text("NameLabel"));
        Assert.Equal("￥1.00", Text("CostLabel"));
        Assert.Equal("gem1", Find("Icon").GetComponent<UITexture>().mainTexture.name);
        Assert.Equal("主题森林", Text("NameLabel", 6));
        Assert.Equal("theme2", Find("Icon", 6).GetComponent<UITexture>().mainTexture.name);
        Assert.Null(Find("TimeLeftLabel"));
        Assert.Null(Find("NameLabel", 7));
        // Closing the shop destroys the popup and every ShopChargePopupCell.
        Do("click ShopCloseButton");
        Assert.Null(Find("ShopChargePopup(Clone)"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ShopChargePopupCell>());
    }

    [Fact]
    public void BuyingGrantsOnlyWhenPaid()
    {
        Program.Start();
        // A purchase while unpaid changes nothing.
        Do("click AddButton", "click BuyButton 2");
        Assert.Equal("20", Text("GemLabel"));
        CMGCAndroid.paid = true;
        // Once paid, row 2 adds 60 (20 to 80), and row 5 grants theme1 for 30 days.
        Do("click BuyButton 2");
        Assert.Equal("80", Text("GemLabel"));
        Do("click BuyButton 5");
        Assert.Equal("theme1", ShopChargeManager.Instance.GetThemeName());
        Assert.Equal("剩余30天", Text("TimeLeftLabel"));
    }

    [Fact]
    public void ThemedArtFollowsTheTheme()
    {
        // Setting theme1 swaps the background texture and backdrop sprite in place, and a later
        // theme2 leaves both on theme1.
        StartRound();
        Assert.Equal("Background", Find("Background").GetComponent<UITexture>().mainTexture.name);
        ShopChargeManager.Instance.SetThemeName("theme1");
        Assert.Equal("Background-theme1", Find("Background").GetComponent<UITexture>().mainTexture.name);
        Assert.Equal("Backdrop-theme1", Find("Backdrop").GetComponent<SpriteRenderer>().sprite.name);
        ShopChargeManager.Instance.SetThemeName("theme2");
        Assert.Equal("Background-theme1", Find("Background").GetComponent<UITexture>().mainTexture.name);
        Assert.Equal("Backdrop-theme1", Find("Backdrop").GetComponent<SpriteRenderer>().sprite.name);

        // A theme set before StartRound is used when scene0 loads.
        Restart();
        ShopChargeManager.Instance.SetThemeName("theme1");
        StartRound();
        Assert.Equal("Background-theme1", Find("Background").GetComponent<UITexture>().mainTexture.name);
    }

    [Fact]
    public void EscapeAndExitPopupQuit()
    {
        Program.Start();
        // Cancel closes the exit popup without quitting, and Confirm sets World.quit.
        Do("click ExitButton", "click CancelButton");
        Assert.Null(Find("ExitPopup(Clone)"));
        Do("click ExitButton", "click ConfirmButton");
        Assert.True(World.quit);

        // World.Reset clears quit, so the Escape path is checked on its own.
        World.Reset();
        Program.Start();
        Do("key Escape");
        Assert.True(World.quit);
    }

    [Fact]
    public void MusicAndSoundsPlayThroughTheAudioManager()
    {
        // sources[0] carries the music and sources[1] the one-shot sounds, and neither is playing
        // or muted before the round starts.
        StartRound();
        AudioSource[] sources = AudioManager.Instance.gameObject.GetComponents<AudioSource>();
        Assert.False(sources[0].isPlaying || sources[0].mute || sources[1].mute);
        // HintsButton starts the music loop and plays a one-shot.
        Do("click HintsButton");
        Assert.Equal("背景循环备选01", sources[0].clip.name);
        Assert.True(sources[0].isPlaying);
        Assert.Equal("得分备选01", sources[1].lastOneShot.name);
        // With no steering, by 4.5 s the music has stopped and the last one-shot is the one
        // checked below.
        Do("wait 4.5");
        Assert.False(sources[0].isPlaying);
        Assert.Equal("撞击爆炸音效", sources[1].lastOneShot.name);
    }

    [Fact]
    public void LanguagePopupKeepsItsItemsAndSetsTheLanguage()
    {
        Program.Start();
        // Choosing an item sets Localization.language, and the list keeps both of its items.
        Do("click SettingsButton", "select LanguagePopup 中文");
        Assert.Equal(new[] { "English", "中文" }, Find("LanguagePopup").GetComponent<UIPopupList>().items);
        Assert.Equal("中文", Localization.language);
    }

    [Fact]
    public void LanguagePopupListsKnownLanguages()
    {
        // The popup's items come from the Localization.csv header after KEY, and English is
        // selected. The temporary folder is deleted at the end.
        string resources = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(resources, "Localization.csv"), "KEY,English,Deutsch\n");
        Resources.path = resources;
        Program.Start();
        Do("click SettingsButton", "wait 0.1");
        Assert.Equal(new[] { "English", "Deutsch" }, Find("LanguagePopup").GetComponent<UIPopupList>().items);
        Assert.Equal("English", Find("LanguagePopup").GetComponent<UIPopupList>().value);
        Directory.Delete(resources, true);
    }

    [Fact]
    public void ButtonActivateSetsItsTargetsState()
    {
        Program.Start();
        Assert.Null(Find("LanguagePopup"));
        // After two clicks the popup is still present, so the button sets its target's state
        // instead of toggling it.
        Do("click SettingsButton", "click SettingsButton");
        Assert.NotNull(Find("LanguagePopup"));
    }
}
