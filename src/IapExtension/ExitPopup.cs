namespace IapExtension
{
    /// <summary>
    /// Asks whether to leave the game; its buttons call ShopChargeManager.TrueExitGame and
    /// HideExitPopup.
    /// </summary>
    public class ExitPopup : PopupBase
    {
    }
}
