// Stand-in for the platform store (in-app billing) behind StoreController. It answers every
// purchase unpaid; only a test's own call to SetPaying(true) makes it pay.
using System;
using System.Security.Cryptography;
using System.Text;

public static class BillingStore
{
	/// <summary>The key the store signs a paid order with; the stand-in game server checks it.</summary>
	public const string SigningKey = "billing-stand-in";

	private static bool paying;
	private static int orders;

	public static event Action<string[]> productListReceived;
	/// <summary>sku, orderId, originalJson, signature</summary>
	public static event Action<string, string, string, string> purchaseSucceeded;
	/// <summary>sku, error</summary>
	public static event Action<string, string> purchaseFailed;

	public static void SetPaying(bool pay)
	{
		paying = pay;
	}

	public static void RequestProductData(string[] skus)
	{
		if (productListReceived != null)
		{
			productListReceived(skus);
		}
	}

	public static void Purchase(string sku)
	{
		if (!paying || string.IsNullOrEmpty(sku))
		{
			if (purchaseFailed != null)
			{
				purchaseFailed(sku, "unpaid");
			}
			return;
		}
		orders++;
		string orderId = "order." + orders + "." + DateTime.UtcNow.Ticks;
		string json = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + sku + "\"}";
		if (purchaseSucceeded != null)
		{
			purchaseSucceeded(sku, orderId, json, Sign(json));
		}
	}

	public static string Sign(string json)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(json + SigningKey));
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
		}
	}
}
