/*
 * Kinds of store product: favor packages (10) and coin packages (11).
 */
namespace Belsavel.Shop
{
    public enum StoreProductType
    {
        FavorPackage = 10,
        CoinPackage = 11
    }
}
