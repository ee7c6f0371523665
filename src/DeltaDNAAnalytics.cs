/*
 * Starts the DeltaDNA SDK and forwards analytics events and purchases to it as game events and
 * transactions. Start works once, then registers the new instance with AnalyticsController, which
 * passes each logged call on to it.
 */
using System.Collections.Generic;
using UnityEngine;
using DeltaDNA;

public class DeltaDNAAnalytics : AnalyticsExtension {
	public const string ENVIRONMENT_KEY = "YOUR_DELTADNA_ENVIRONMENT_KEY";
	public const string COLLECT_URL = "https://collectYOUR_ACCOUNT_ID.deltadna.net/collect/api";
	public const string ENGAGE_URL = "https://engageYOUR_ACCOUNT_ID.deltadna.net";
	public const string ENGAGE_TEST_URL = "http://www.deltadna.net/qa/engage";

	static DeltaDNAAnalytics instance;

	static bool initializing;

	public static void Start()
	{
		if (instance == null && !initializing)
		{
			initializing = true;

			DDNA.Instance.ClientVersion = "0.4.3";

			// The id of a signed-in platform user goes to the SDK as the user id; otherwise
			// StartSDK is called without one.
			if (Social.localUser.authenticated)
			{
				Debug.Log("Authenticated user in DeltaDNA");
				DDNA.Instance.StartSDK(ENVIRONMENT_KEY, COLLECT_URL, ENGAGE_URL, Social.localUser.id);
			}
			else
			{
				Debug.Log("Unauthenticated user in DeltaDNA");
				DDNA.Instance.StartSDK(ENVIRONMENT_KEY, COLLECT_URL, ENGAGE_URL);
			}

			Debug.Log("DeltaDNA analytics initialized");

			initializing = false;

			// The instance is set only after StartSDK returns, so any later Start call does
			// nothing.
			instance = new DeltaDNAAnalytics();
			AnalyticsController.Register(instance);
		}
	}

	public void LogEvent(string eventName)
	{
		GameEvent gameEvent = new GameEvent(eventName);
		DDNA.Instance.RecordEvent(gameEvent);
	}

	public void LogEvent(string eventName, Dictionary<string, object> parameters)
	{
		GameEvent gameEvent = new GameEvent(eventName);

		// Every parameter is copied onto the event, and a null dictionary throws here.
		foreach (KeyValuePair<string, object> param in parameters)
		{
			gameEvent.AddParam(param.Key, param.Value);
		}
		DDNA.Instance.RecordEvent(gameEvent);
	}

	public void LogPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
	{
		// The server is always reported as GOOGLE.
		string store = "GOOGLE";

		// Records one unit of the product as received and the price as real currency in minor
		// units, so a localizedPrice of 2.50 is floored to 250.
		Transaction transaction = new Transaction("IAP - " + args.purchasedProduct.definition.id, "PURCHASE",
			new Product().AddItem(args.purchasedProduct.definition.id, args.purchasedProduct.definition.type.ToString(), 1),
			new Product().SetRealCurrency(args.purchasedProduct.metadata.isoCurrencyCode, (Mathf.FloorToInt((float)args.purchasedProduct.metadata.localizedPrice * 100)))
		)
		.SetTransactionId(args.purchasedProduct.transactionID)
		.SetProductId(args.purchasedProduct.definition.storeSpecificId)
		.SetServer(store)
		.SetReceipt(args.purchasedProduct.receipt);
		DDNA.Instance.RecordEvent(transaction);
	}
}
