/*
 * Lazily created singleton that subscribes to BillingStore events the first time Instance is read.
 * RequestProductList sends the store ids of all coin, cash and lives packages, and the returned
 * list is kept in products. PurchaseProduct records the matching Extra as pending and starts the
 * store purchase one frame later. A success is sent to the server for verification, and the
 * verification callback credits the pending package by its kind. Only one purchase is tracked at a
 * time, since pending is a single field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the platform store: lists the payment packages' products and buys one; a paid order is
/// verified by the game server before the package is credited. Every outcome hides the loader.
/// </summary>
public class StoreController : MonoBehaviour
{
	private static StoreController instance;

	public static StoreController Instance
	{
		get
		{
			// The handlers are attached only when the instance is created and are removed in
			// OnDestroy.
			if (instance == null)
			{
				GameObject newGO = new GameObject();
				instance = newGO.AddComponent<StoreController>();
				newGO.name = "StoreController";
				newGO.transform.parent = Common.GetControllerHolder();
				BillingStore.productListReceived += instance.OnProductList;
				BillingStore.purchaseSucceeded += instance.OnPurchaseSucceeded;
				BillingStore.purchaseFailed += instance.OnPurchaseFailed;
			}
			return instance;
		}
	}

	private List<string> products = new List<string>();
	private Extra pending;

	public void RequestProductList()
	{
		List<string> skus = new List<string>();
		// Null package dictionaries are skipped.
		foreach (Dictionary<string, Extra> extras in Packages())
		{
			if (extras == null)
			{
				continue;
			}
			foreach (Extra extra in extras.Values)
			{
				skus.Add(extra.IdForStore);
			}
		}
		BillingStore.RequestProductData(skus.ToArray());
	}

	public void PurchaseProduct(string sku, int quantity)
	{
		// pending is null when the sku matches no package; a later success is then handled as a
		// failure.
		pending = FindExtra(sku);
		StartCoroutine(Purchase(sku));
	}

	private IEnumerator Purchase(string sku)
	{
		// Waits one frame before calling BillingStore.Purchase.
		yield return null;
		BillingStore.Purchase(sku);
	}

	private void OnProductList(string[] skus)
	{
		// Each received list replaces the previous one.
		products = new List<string>(skus);
	}

	private void OnPurchaseFailed(string sku, string error)
	{
		UDebug.Log("[StoreController] purchase of " + sku + " failed: " + error);
		pending = null;
		DialogsController.Instance.HideLoading();
	}

	private void OnPurchaseSucceeded(string sku, string orderId, string originalJson, string signature)
	{
		// A success is rejected when nothing is pending or the sku was not in the last product
		// list; OnPurchaseFailed then clears pending and hides the loader.
		if (pending == null || !products.Contains(sku))
		{
			OnPurchaseFailed(sku, "unknown product");
			return;
		}
		// Removing before adding keeps a single subscription across repeated purchases.
		ServerController.Instance.OnPurchaseVerified -= OnPurchaseVerified;
		ServerController.Instance.OnPurchaseVerified += OnPurchaseVerified;
		ServerController.Instance.SendVerifyAndroidPaymentRequest(orderId, pending.id.ToString(), originalJson, signature);
	}

	private void OnPurchaseVerified(string result)
	{
		// The handler unsubscribes first, so a later verification event does not credit again.
		ServerController.Instance.OnPurchaseVerified -= OnPurchaseVerified;
		Extra extra = pending;
		// pending is cleared before crediting, so a new purchase can start.
		pending = null;
		if (extra != null)
		{
			// Coin and cash packages are credited by their id; any other name is treated as lives
			// and credited with 15 - id, for example id 14 gives 1.
			if (extra.name == "coins")
			{
				ServerController.Instance.BuyExtraCoins(extra.id);
			}
			else if (extra.name == "cash")
			{
				ServerController.Instance.BuyExtraCash(extra.id);
			}
			else
			{
				// lives packages 14..11 are refill, extra slot, 1 day and 7 days unlimited
				ServerController.Instance.BuyExtraLives(15 - extra.id);
			}
		}
		// The loader is hidden whether or not a package was pending.
		DialogsController.Instance.HideLoading();
	}

	private Extra FindExtra(string sku)
	{
		foreach (Dictionary<string, Extra> extras in Packages())
		{
			if (extras == null)
			{
				continue;
			}
			foreach (Extra extra in extras.Values)
			{
				if (extra.IdForStore == sku)
				{
					return extra;
				}
			}
		}
		return null;
	}

	private static Dictionary<string, Extra>[] Packages()
	{
		GameController gc = GameController.Instance;
		// The order is coins, cash, lives; FindExtra returns the first matching sku in this order.
		return new Dictionary<string, Extra>[] { gc.extraCoins, gc.extraCash, gc.extraLives };
	}

	void OnDestroy()
	{
		BillingStore.productListReceived -= OnProductList;
		BillingStore.purchaseSucceeded -= OnPurchaseSucceeded;
		BillingStore.purchaseFailed -= OnPurchaseFailed;
		// The static reference is cleared only when this object is the current instance.
		if (instance == this)
		{
			instance = null;
		}
	}
}
