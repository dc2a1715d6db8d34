namespace IapExtension
{
    /// <summary>
    /// One product of the IAP data. The CSV parser fills the first four properties; the shop works
    /// out the type, the icon and the tag (gem amount or theme id) from the name.
    /// </summary>
    public class ShopChargeData
    {
        public int Index { get; set; }
        public string PayCode { get; set; }
        public string ProductName { get; set; }
        public float ProductCost { get; set; }
        public ProductType ProductType { get; set; }
        public string ProductIcon { get; set; }
        public string Tag { get; set; }
    }
}
