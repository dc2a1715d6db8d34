namespace IapExtension
{
    /// <summary>
    /// Shows a message; its button calls ShopChargeManager.HideMessagePopup.
    /// </summary>
    public class MessagePopup : PopupBase
    {
        public UILabel messageLabel;

        public void Configure(string message)
        {
            messageLabel.text = message;
        }
    }
}
