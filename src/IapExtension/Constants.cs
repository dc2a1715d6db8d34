namespace IapExtension
{
    /// <summary>
    /// Resources paths of the IAP data, the product icons and the themed art.
    /// </summary>
    public static class Constants
    {
        public const string PATH_GAMECONFIG = "Data/GameConfig";
        public const string PATH_IAPDATA = "Data/IapData";
        public const string PATH_PRODUCT_ICON = "Textures/Icons/";
        public const string PATH_THEMES = "Textures/Themes/";
    }
}
