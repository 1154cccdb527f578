/*
 * Banner shown on a store product; None shows no banner.
 */
namespace Belsavel.CurrencyShop
{
    public enum StoreProductBannerType
    {
        None = 0,
        BestValue,
        MostPopular
    }
}
