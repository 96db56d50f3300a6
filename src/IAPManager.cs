using System;
using System.Collections.Generic;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class IAPManager : MonoBehaviour {
	public static IAPManager ins;
	/// <summary>
	/// Only one callback is held, so a second Purchase call before the first result replaces it and
	/// the earlier callback never runs.
	/// </summary>
	System.Action actOnPurchased;

	[SerializeField] UnityEvent actOnRetirieveProductsFinished;

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the pairs balanced, so handlers are
	/// never added twice and a disabled manager gets no billing events.
	/// </summary>
	void OnEnable() {
		//subscribe for purchase event
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;

		//subscribe for consume event
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

		//subscribe for connection event
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

		//subscribe on product data load event
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
	}

	void OnDisable() {
		//unsubscribe for purchase event
		AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;

		//unsubscribe for consume event
		AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumed;

		//unsubscribe for connection event
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

		//unsubscribe on product data load event
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;
	}

	void Awake () {
		ins = this;
		// Product details are requested only after OnBillingConnected reports a successful
		// connection.
		AndroidInAppPurchaseManager.Client.Connect();
	}

	//--------------------------------------
	// Event Handlers
	//--------------------------------------
	private void OnBillingConnected(BillingResult result) {
		//our billing system is set-up and ready to go
		if(result.IsSuccess) {
			//retrieving purchases and products details
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		}
	}

	private void OnRetrieveProductsFinished(BillingResult result) {
		//Product data is ready

		if(result.IsSuccess) {
			//retrieving products
			List<GoogleProductTemplate> products = AndroidInAppPurchaseManager.Client.Inventory.Products;
			for(int i = 0; i < products.Count; i++) {
				GoogleProductTemplate p = products[i];
			}

			//retrieving purchases
			List<GooglePurchaseTemplate> purchases = AndroidInAppPurchaseManager.Client.Inventory.Purchases;
			for(int i = 0; i < purchases.Count; i++) {
				Debug.Log("UnityJ : purchase - " + purchases[i].SKU + "/" + purchases[i].OriginalJson);
				var sku = purchases[i].SKU;
			}
			// Listeners are invoked only when retrieval succeeds; a failed result invokes nothing.
			actOnRetirieveProductsFinished?.Invoke();
		}

	}

	private void OnProductPurchased(BillingResult result) {
		Debug.Log("UnityJ : OnProductPurchased - " + result.Message);
		if(result.IsSuccess) {
			string sku = result.Purchase.SKU;
			// The callback runs before Save so whatever it grants is included in the saved data.
			actOnPurchased?.Invoke();
			User.ins.Save();
		} else {

			// On failure the purchase callback is not run; the toast shows the billing message
			// after a localized prefix.
			Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("구매실패 - ", "Purchase fail - ") + result.Message, 1.5f, true, true);
		}
	}

	private void OnProductConsumed(BillingResult result) {
		if(result.IsSuccess) {
		} else {
		}
	}
	public void Purchase(string sku, System.Action _actOnPurchased) {
		actOnPurchased = _actOnPurchased;
		AndroidInAppPurchaseManager.Client.Purchase(sku);
	}
}
