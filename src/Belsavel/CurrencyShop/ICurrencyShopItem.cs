/*
 * Contract for a currency shop entry: name, image, price, discount, the currency and amount it
 * grants, store product identity, banner, and a purchase reporting success, error or cancel.
 */
using System;
using Belsavel.Currency;
using Belsavel.Shop;

namespace Belsavel.CurrencyShop
{
    public interface ICurrencyShopItem
    {
        string Name { get; }
        int Price { get; }
        string PriceString { get; }
        int RewardAmount { get; }
        CurrencyManager.CurrencyType RewardType { get; }
        int ItemId { get; }
        int Discount { get; }
        string ProductId { get; }
        StoreProductType ProductType { get; }
        string Image { get; }
        StoreProductBannerType BannerType { get; }
        void Purchase(Action<string> successCallback, Action<string> errorCallback, Action cancelCallback);
    }
}
