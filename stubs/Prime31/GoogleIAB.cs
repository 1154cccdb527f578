// Stand-in for Prime31's Google Play billing plugin: lists the asked products with the store's prices, answers every purchase as failed (billing unavailable) unless a test approves it.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public string packageName;
	public string orderId;
	public string productId;
	public string developerPayload;
	public string purchaseToken;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string description;
	public string priceCurrencyCode;
}

public class IAPProduct
{
	public string productId;
	public string title;
	public string price;
	public string formattedPrice;
	public string description;
	public string currencyCode;
}

public static class GoogleIABManager
{
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent = delegate { };
	public static event Action<GooglePurchase> purchaseSucceededEvent = delegate { };
	public static event Action<string, int> purchaseFailedEvent = delegate { };
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent = delegate { };
	public static event Action<string> consumePurchaseFailedEvent = delegate { };

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent(purchases, skus); }
	internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent(purchase); }
	internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent(error, response); }
	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent(purchase); }
	internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent(error); }
}

public static class GoogleIAB
{
	public const int kBillingUnavailable = 3;
	public const string kStandInPrice = "$0.99";
	private static readonly Dictionary<string, string> _prices = new Dictionary<string, string> { { "gems_pack_1", "$0.99" }, { "gems_pack_2", "$4.99" }, { "gems_pack_3", "$9.99" } };

	private static int _approvedPurchases;
	private static int _orderCount;
	private static List<GooglePurchase> _unconsumed = new List<GooglePurchase>();

	// Test hook: the next purchase succeeds instead of being cancelled. Only a test calls this.
	public static void TestApproveNextPurchase()
	{
		_approvedPurchases++;
	}

	/// <summary>
	/// Empty in this stub: the public key is ignored and nothing connects to Google Play billing,
	/// as the plugin does here.
	/// </summary>
	public static void init(string publicKey)
	{
	}

	/// <summary>
	/// Answers at once, where the plugin queries Google Play and answers later. The title equals
	/// the id, the description is empty, the currency is always USD, and unknown ids get
	/// kStandInPrice.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus ?? new string[0])
		{
			skuInfos.Add(new GoogleSkuInfo { productId = sku, title = sku, price = _prices.ContainsKey(sku) ? _prices[sku] : kStandInPrice, description = string.Empty, priceCurrencyCode = "USD" });
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(_unconsumed), skuInfos);
	}

	public static void purchaseProduct(string sku)
	{
		purchaseProduct(sku, string.Empty);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (_approvedPurchases <= 0)
		{
			GoogleIABManager.RaisePurchaseFailed("Billing service unavailable: there is no app store here", kBillingUnavailable);
			return;
		}
		_approvedPurchases--;
		_orderCount++;
		// The signature is left empty, unlike a purchase from Google Play, which comes signed.
		GooglePurchase purchase = new GooglePurchase { packageName = "standin", orderId = "TEST." + _orderCount, productId = sku, developerPayload = developerPayload, purchaseToken = "test-token-" + _orderCount, signature = string.Empty };
		SimpleJSON.JSONObject json = new SimpleJSON.JSONObject();
		json["packageName"] = purchase.packageName;
		json["orderId"] = purchase.orderId;
		json["productId"] = purchase.productId;
		json["developerPayload"] = purchase.developerPayload;
		json["purchaseToken"] = purchase.purchaseToken;
		purchase.originalJson = json.ToString();
		_unconsumed.Add(purchase);
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = _unconsumed.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("No unconsumed purchase of " + sku);
			return;
		}
		_unconsumed.Remove(purchase);
		GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
	}
}
