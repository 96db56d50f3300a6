// Stand-in for the Google Play billing plugin (AndroidInAppPurchaseManager, BillingResult, Google*Template): products from billing_catalog.json, purchases unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class GoogleProductTemplate {
	public string SKU;
	public string LocalizedPrice;
}

public class GooglePurchaseTemplate {
	public string SKU;
	public string OriginalJson;
}

public class GoogleInventory {
	public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
	public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();	// paid, not consumed
}

public class BillingResult {
	public bool IsSuccess;
	public string Message;
	public GooglePurchaseTemplate Purchase;
}

public class AndroidInAppPurchaseManager {
	/// <summary>Test-only: when true, Purchase answers paid. Nothing in the game or the start sets it; cleared with the world.</summary>
	public static bool TestPaid;

	static AndroidInAppPurchaseManager client;
	public static AndroidInAppPurchaseManager Client {
		get { return client ?? (client = new AndroidInAppPurchaseManager()); }
	}
	public static implicit operator bool(AndroidInAppPurchaseManager o) { return o != null; }

	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;

	public GoogleInventory Inventory = new GoogleInventory();
	bool connected;
	static int generation;

	static AndroidInAppPurchaseManager() {
		Engine.WorldReset += () => {
			generation++;
			TestPaid = false;
			client = null;
			ActionProductPurchased = null;
			ActionProductConsumed = null;
			ActionBillingSetupFinished = null;
			ActionRetrieveProducsFinished = null;
		};
	}

	static void Later(Action a) {
		int g = generation;
		Engine.NextFrame(() => { if (g == generation) a(); });
	}

	static BillingResult Result(bool ok, string message, GooglePurchaseTemplate purchase = null) {
		return new BillingResult { IsSuccess = ok, Message = message, Purchase = purchase };
	}

	/// <summary>The shop's products, read from billing_catalog.json in the build output.</summary>
	static List<GoogleProductTemplate> Catalog() {
		string path = Path.Combine(AppContext.BaseDirectory, "billing_catalog.json");
		if (!File.Exists(path))
			throw new FileNotFoundException("billing stand-in: catalog not in the build output", path);
		return JsonConvert.DeserializeObject<List<GoogleProductTemplate>>(File.ReadAllText(path));
	}

	public void Connect() {
		// Setup always succeeds here. With Google Play billing it can fail, for example when
		// billing is unavailable.
		Later(() => {
			connected = true;
			ActionBillingSetupFinished?.Invoke(Result(true, "billing set up"));
		});
	}

	public void RetrieveProducDetails() {
		Later(() => {
			if (!connected) {
				ActionRetrieveProducsFinished?.Invoke(Result(false, "billing not set up"));
				return;
			}
			Inventory.Products = Catalog();
			ActionRetrieveProducsFinished?.Invoke(Result(true, Inventory.Products.Count + " products"));
		});
	}

	/// <summary>Answers unpaid, unless a test set TestPaid.</summary>
	public void Purchase(string sku) {
		Later(() => {
			BillingResult r;
			if (!connected)
				r = Result(false, "billing not set up");
			else if (!TestPaid)
				r = Result(false, "payment not completed");
			else if (Catalog().Find(p => p.SKU == sku) == null)
				r = Result(false, "item unavailable: " + sku);
			else if (Inventory.Purchases.Exists(p => p.SKU == sku))
				r = Result(false, "item already owned: " + sku);
			else {
				var purchase = new GooglePurchaseTemplate { SKU = sku };
				// This purchase JSON has no purchaseToken or packageName, which Google Play
				// purchase JSON includes.
				purchase.OriginalJson = JsonConvert.SerializeObject(new { productId = sku, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), orderId = "TEST." + Guid.NewGuid().ToString("N") });
				Inventory.Purchases.Add(purchase);
				r = Result(true, "purchased " + sku, purchase);
			}
			Debug.Log("Billing : purchase " + sku + " - " + r.Message);
			ActionProductPurchased?.Invoke(r);
		});
	}

	/// <summary>Always answers success; the item can be bought again.</summary>
	public void Consume(string sku) {
		Later(() => {
			// Consuming a SKU that was never bought still answers success here. Google Play
			// billing reports that the item is not owned.
			var purchase = Inventory.Purchases.Find(p => p.SKU == sku) ?? new GooglePurchaseTemplate { SKU = sku };
			Inventory.Purchases.Remove(purchase);
			ActionProductConsumed?.Invoke(Result(true, "consumed " + sku, purchase));
		});
	}
}
