/*
 * Gives access to an underlying CoinPackageMessage through a shared property.
 */
namespace Belsavel.CurrencyShop
{
    public interface ICoinPackageMessage
    {
        CoinPackageMessage BaseCoinPackage { get; }
    }
}
