/*
 * Always builds an Android store product from the server message and the platform product data.
 */
#pragma warning disable 108, 114, 219
using Belsavel.Shop;
namespace Belsavel.CurrencyShop
{
	public static class StoreProductFactory
	{
		public static IStoreProduct MakeStoreProduct(StoreProductMessage storeProductMessage, IAPProduct iapProduct)
		{	
			return new StoreProductAndroid(storeProductMessage, iapProduct);
		}
	}
}
