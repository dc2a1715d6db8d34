/*
 * Shop window that lists the loaded products in a UITableEx. ShopChargeManager fills it once
 * through Configure. Showing it refreshes the table and hiding it clears the cells. A theme change
 * raised by the manager also refreshes it, so the days-left labels stay current while it is open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IapExtension
{
    public class ShopChargePopup : PopupBase
    {
        public UITableEx table;
        //------IAP------







        public ShopChargePopup()
        {
        }







        private void Start()
        {
            //------IAP------
            ShopChargeManager.Instance.OnThemeChangedEvent += HandleOnThemeChangedEvent;
        }

        private void OnDestroy()
        {
            //------IAP------
            if (ShopChargeManager.Instance != null)
            {
                ShopChargeManager.Instance.OnThemeChangedEvent -= HandleOnThemeChangedEvent;
            }
        }







        //------IAP------
        public void Configure(List<ShopChargeData> shopChargeDatas)
        {
            // A null or empty list leaves the table unconfigured. Items are copied into a
            // List<object> because the table takes untyped data.
            if (shopChargeDatas == null || shopChargeDatas.Count == 0)
            {
                return;
            }
            var data = new List<object>();
            foreach (var tr in shopChargeDatas)
            {
                data.Add(tr);
            }
            table.Configure(data);
        }

        public void UpdateUI()
        {
            table.UpdateTable();
        }

        protected override void OnPopupFinishedShowing()
        {
            UpdateUI();
        }

        protected override void OnPopupFinishedHiding()
        {
            table.ClearCells();
        }
        //------IAP------








        //------IAP------
        private void HandleOnThemeChangedEvent(string themeName)
        {
            UpdateUI();
        }
        //------IAP------
    }
}
