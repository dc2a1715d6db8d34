/*
 * Names the two kinds of product that ShopChargeData.ProductType holds.
 */
namespace IapExtension
{
    public enum ProductType
    {
        Gem,
        Theme
    }
}
