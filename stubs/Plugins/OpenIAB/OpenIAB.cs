// Stand-in for the OpenIAB in-app billing plug-in (OnePF): billing answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class Options
	{
	}

	public class Purchase
	{
		public string Sku { get; private set; }
		public string DeveloperPayload { get; private set; }

		public Purchase(string sku, string developerPayload)
		{
			Sku = sku;
			DeveloperPayload = developerPayload;
		}
	}

	public class SkuDetails
	{
		public string Sku;
		public string Price;
	}

	public class Inventory
	{
		private List<SkuDetails> skus = new List<SkuDetails>();

		public List<SkuDetails> GetAllAvailableSkus() { return skus; }
	}

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
#pragma warning disable 67 // never raised here: nothing fails to consume, nothing was bought to restore
		public static event Action<string> consumePurchaseFailedEvent;
		public static event Action<string> transactionRestoredEvent;
#pragma warning restore 67

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventoryQueried(Inventory inv) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inv); }
		internal static void PurchaseSucceeded(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(int code, string msg) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, msg); }
		internal static void ConsumeSucceeded(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	}

	public static class OpenIAB
	{
		public const int BILLING_UNAVAILABLE = 3;

		/// <summary>
		/// options are ignored and billing is always reported supported, whereas OpenIAB first
		/// checks the device's store.
		/// </summary>
		public static void init(Options options)
		{
			OpenIABPump.Post(OpenIABEventManager.BillingSupported);
		}

		// No store product is known here: the inventory is empty.
		public static void queryInventory(string[] skus)
		{
			Inventory inv = new Inventory();
			OpenIABPump.Post(() => OpenIABEventManager.InventoryQueried(inv));
		}

		/// <summary>
		/// No store dialog opens: the answer is a failure with BILLING_UNAVAILABLE unless
		/// SucceedNextPurchase was called, whereas OpenIAB runs the store's purchase flow.
		/// </summary>
		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (BillingTestControl.succeedNext)
			{
				BillingTestControl.succeedNext = false;
				Purchase p = new Purchase(sku, developerPayload);
				OpenIABPump.Post(() => OpenIABEventManager.PurchaseSucceeded(p));
			}
			else
				OpenIABPump.Post(() => OpenIABEventManager.PurchaseFailed(BILLING_UNAVAILABLE, "Billing unavailable"));
		}

		/// <summary>
		/// Always succeeds without asking any store.
		/// </summary>
		public static void consumeProduct(Purchase purchase)
		{
			OpenIABPump.Post(() => OpenIABEventManager.ConsumeSucceeded(purchase));
		}
	}

	// Test-only: nothing in the game or the host calls this.
	public static class BillingTestControl
	{
		internal static bool succeedNext;

		public static void SucceedNextPurchase()
		{
			succeedNext = true;
		}
	}

	// Raises the queued billing answers on the next engine frame, after the call that asked returned.
	internal class OpenIABPump : MonoBehaviour
	{
		private static Queue<Action> pending = new Queue<Action>();
		private static OpenIABPump inst;

		internal static void Post(Action a)
		{
			pending.Enqueue(a);
			if (inst == null)
			{
				GameObject go = new GameObject("OpenIAB");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<OpenIABPump>();
			}
		}

		void Update()
		{
			while (pending.Count > 0)
				pending.Dequeue()();
		}
	}
}
