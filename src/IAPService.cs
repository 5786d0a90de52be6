using System;
using System.Collections.Generic;
using OnePF;

/// <summary>
/// The game's store wrapper over OpenIAB. Callers buy with OpenIAB.purchaseProduct themselves and
/// listen here; each answer arrives after the purchase call has returned. A consumable is consumed
/// first and reported only through the consume events.
/// </summary>
public static class IAPService
{
	public static event Action<Purchase> OnPurchaseSucceeded;
	public static event Action<string> OnPurchaseFailed;
	public static event Action<Purchase> OnConsumePurchaseSucceeded;
	public static event Action<string> OnConsumePurchaseFailed;
	public static event Action<string> OnTransactionRestored;

	/// <summary>
	/// SKU to the store's price text; holds only what the store has answered.
	/// </summary>
	public static Dictionary<string, string> PriceDict = new Dictionary<string, string>();

	// Every other SKU (heroes, the coin doubler) is bought once and kept.
	static List<string> consumableSkus = new List<string>() {
		"bvsa_packof10revivals",
		"bvsa_coinpack1", "bvsa_coinpack2", "bvsa_coinpack3", "bvsa_coinpack4", "bvsa_coinpack5", "bvsa_coinpack6",
		"bvsa_boosterpack", "bvsa_superboosterpack"
	};

	// Billing starts the first time anything touches the service.
	static IAPService()
	{
		OpenIABEventManager.billingSupportedEvent += billingSupported;
		OpenIABEventManager.queryInventorySucceededEvent += inventoryQueried;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumeSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent += consumeFailed;
		OpenIABEventManager.transactionRestoredEvent += transactionRestored;
		OpenIAB.init(new Options());
	}

	static void billingSupported()
	{
		OpenIAB.queryInventory(consumableSkus.ToArray());
	}

	static void inventoryQueried(Inventory inventory)
	{
		foreach (SkuDetails details in inventory.GetAllAvailableSkus()) {
			PriceDict[details.Sku] = details.Price;
		}
	}

	static void purchaseSucceeded(Purchase purchase)
	{
		if (consumableSkus.Contains(purchase.Sku)) {
			OpenIAB.consumeProduct(purchase);
		} else if (OnPurchaseSucceeded != null) {
			OnPurchaseSucceeded(purchase);
		}
	}

	static void purchaseFailed(int errorCode, string error)
	{
		if (OnPurchaseFailed != null) {
			OnPurchaseFailed(error);
		}
	}

	static void consumeSucceeded(Purchase purchase)
	{
		if (OnConsumePurchaseSucceeded != null) {
			OnConsumePurchaseSucceeded(purchase);
		}
	}

	static void consumeFailed(string error)
	{
		if (OnConsumePurchaseFailed != null) {
			OnConsumePurchaseFailed(error);
		}
	}

	static void transactionRestored(string sku)
	{
		if (OnTransactionRestored != null) {
			OnTransactionRestored(sku);
		}
	}
}
