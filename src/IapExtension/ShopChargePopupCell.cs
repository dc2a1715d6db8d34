/*
 * Table cell for one product. Configure fills in the name, price, icon and remaining theme days,
 * and the cell's button buys the product through ShopChargeManager.
 */
using System;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace IapExtension
{
    public class ShopChargePopupCell : UITableCellEx
    {
        public UILabel nameLabel;
        public UILabel descLabel;
        public UILabel costLabel;
        public UILabel amountLabel;
        public UILabel timeLeftLabel;
        //------IAP------
        public UITexture iconTexture;




        private ShopChargeData _data;








        private void Start()
        {
        }
        private void Update()
        {
        }







        public override void Configure(object theData)
        {
            // Each label and the icon are optional and are skipped when unassigned. The icon is
            // loaded from Resources under PATH_PRODUCT_ICON plus the icon name assigned by the
            // manager.
            ShopChargeData data = (ShopChargeData)theData;
            _data = data;
            if (nameLabel != null)
            {
                nameLabel.text = data.ProductName;
            }
            if (costLabel != null)
            {
                costLabel.text = ShopChargeManager.GetRmbString(data.ProductCost);
            }

            if (iconTexture != null && !String.IsNullOrEmpty(data.ProductIcon)) {
                iconTexture.mainTexture = Resources.Load<Texture2D>(Constants.PATH_PRODUCT_ICON + data.ProductIcon);
            }

            if (timeLeftLabel != null) { 
                if (data.ProductType == ProductType.Theme)
                {
                    DateTime expireDate = ShopChargeManager.Instance.GetExpireDateForTheme(data.Tag);
                    TimeSpan ts = expireDate - DateTime.Now;
                    // Rounds partial days up: 2 days 3 hours left shows 3, and five minutes left
                    // shows 1. An unbought theme reads as the moment GetExpireDateForTheme ran,
                    // which has already passed by this line, so it hides the label just like an
                    // expired theme.
                    int daysLeft = ts.Ticks > 0 ? ts.Days + 1 : 0;
                    if (daysLeft > 0)
                    {
                        NGUITools.SetActive(timeLeftLabel.gameObject, true);
                        timeLeftLabel.text = String.Format("剩余{0}天", daysLeft);
                    }
                    else
                    {
                        NGUITools.SetActive(timeLeftLabel.gameObject, false);
                    }
                }
                else
                {
                    NGUITools.SetActive(timeLeftLabel.gameObject, false);
                }
            }
        }

        public void CellButtonClick()
        {
            // Buys the product from the most recent Configure call.
            ShopChargeManager.Instance.BuyProduct(_data);
        }
    }
}
