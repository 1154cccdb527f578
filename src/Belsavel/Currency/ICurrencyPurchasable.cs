/*
 * Anything with a price: the currency it costs and the amount.
 */
namespace Belsavel.Currency
{
    public interface ICurrencyPurchasable
    {
        CurrencyManager.CurrencyType GetCurrencyType();
        int GetCurrencyCost();
    }
}
