/*
 * Starts the Facebook SDK and forwards analytics events and purchases to it as app events. FB.Init
 * completes through a callback, so the instance is created and registered with AnalyticsController
 * only in OnInitComplete.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookAnalytics : AnalyticsExtension {
	static FacebookAnalytics instance;

	static bool initializing;

	public static void Start()
	{
		// The initializing flag stops a second FB.Init while the first one is still pending.
		if (instance == null && !initializing)
		{
			initializing = true;
			FB.Init(OnInitComplete);
		}
	}

	static void OnInitComplete()
	{
		Debug.Log("Facebook analytics initialized");

		initializing = false;

		instance = new FacebookAnalytics();
		AnalyticsController.Register(instance);
	}

	public void LogEvent(string eventName)
	{
		FB.LogAppEvent(eventName);
	}

	public void LogEvent(string eventName, Dictionary<string, object> parameters)
	{
		FB.LogAppEvent(eventName, null, parameters);
	}

	public void LogPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
	{
		// The reported server is always GOOGLE.
		string store = "GOOGLE";

		// The amount is the localized price in the store's currency, sent with the product,
		// transaction and receipt details as parameters.
		float logPurchaseAmount = (float)args.purchasedProduct.metadata.localizedPrice;
		string logPurchaseCurrency = args.purchasedProduct.metadata.isoCurrencyCode;
		var parameters = new Dictionary<string, object>();
		parameters.Add("productId", args.purchasedProduct.definition.id);
		parameters.Add("productType", args.purchasedProduct.definition.type.ToString());
		parameters.Add("transactionId", args.purchasedProduct.transactionID);
		parameters.Add("receipt", args.purchasedProduct.receipt);
		parameters.Add("server", store);
		FB.LogPurchase(logPurchaseAmount, logPurchaseCurrency, parameters);
	}
}
