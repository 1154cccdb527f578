/*
 * Contract for a product as the app store knows it: id, title, description, prices in several
 * forms, currency code, amount, discount, banner, flags for its package kind, and a purchase
 * reporting success, error or cancel.
 */
using System;

namespace Belsavel.CurrencyShop
{
    public interface IStoreProduct
    {
        string ProductId { get; }
        string Title { get; }
        string Price { get; }
        string Description { get; }
        string CurrencyCode { get; }
        string Image { get; }
        string FormattedPrice { get; }
        string PriceString { get; }
        float NumericPrice { get; }
        int Amount { get; }
        int Discount { get; }
        StoreProductBannerType BannerType { get; }
        bool IsBundle { get; }
        bool IsFavorPackage { get; }
        bool IsCoinPackage { get; }
        bool IsEnergyPackage { get; }
        bool IsFoodPackage { get; }
        bool IsPackage { get; }
        void Purchase(Action successCallback, Action<string> errorCallback, Action cancelCallback);
    }
}
