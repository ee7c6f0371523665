using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;
using UnityEngine.SceneManagement;

//Unity IAP: http://docs.unity3d.com/Manual/UnityIAPPurchasing.html
public class PurchaseController : MonoBehaviour, IStoreListener
{

	/// <summary>
	/// These are static so they outlive scene reloads. Later copies of this object reuse the
	/// initialized store.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	private static PurchaseController instance;

	private static bool buying = false;

	void Awake()
	{
		// Only the instance that arrives before initialization is made persistent.
		if (m_StoreController == null) {
			// Sets this to not be destroyed when reloading scene
			DontDestroyOnLoad (gameObject);
		}
	}

	void Start()
	{
		if (m_StoreController == null) {
			// First update event. Begin purchase intialization. 
			InitializePurchasing ();
		} else {
			// The store is already running, so this only fills prices and buy actions for this
			// scene's descriptors.
			SetPrices ();
		}
		// Callbacks go through `instance`, which is always the latest copy.
		instance = this;
		// InitializePurchasing runs before this line. GetComponentsInChildren without true skips
		// children that are inactive at the time of the call.
		gameObject.SetActive (false);
	}

	public void InitializePurchasing ()
	{
		if (IsInitialized ()) {
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		PurchaseDescriptor[] descriptors = GetComponentsInChildren<PurchaseDescriptor> ();
		foreach (PurchaseDescriptor p in descriptors) {
			// When usesSameId is true, one id is used for every store. Otherwise the Apple and
			// Google ids map to the general productId.
			if (p.usesSameId == true) {
				builder.AddProduct (p.productId, p.productType);
			} else {
				builder.AddProduct (p.productId, p.productType, 
					new IDs () {
						{ p.appleProductId, AppleAppStore.Name }, 
						{ p.googleProductId, GooglePlay.Name }
					});
			}
		}

		UnityPurchasing.Initialize (this, builder);
	}

	private void SetPrices()
	{
		// Passes true because OnInitialized may arrive after Start has deactivated this object.
		PurchaseDescriptor[] descriptors = GetComponentsInChildren<PurchaseDescriptor> (true);
		foreach (PurchaseDescriptor p in descriptors) {
			p.SetPrice ( m_StoreController.products.WithID (p.productId).metadata.localizedPriceString );
			p.SetAction( (string id) => {
				BuyProductID(id);
			});
		}
	}

	private void ResetState()
	{
		PurchaseDescriptor[] descriptors = GetComponentsInChildren<PurchaseDescriptor> ();
		foreach (PurchaseDescriptor p in descriptors) {
			p.ResetPrice ();
		}
		buying = false;
	}

	private bool IsInitialized ()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null; 
	}

	private void BuyProductID (string productId)
	{
		// One purchase at a time. The static flag is cleared only by ResetState in the purchase
		// callbacks.
		if (buying == true) {
			Debug.Log ("Purchase in process");
			return;
		}

		// If Purchasing has been initialized ...
		if (IsInitialized ()) {
			// ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
			Product product = m_StoreController.products.WithID (productId);
			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase) {
				Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
				m_StoreController.InitiatePurchase (product);
				// Set only after a purchase is actually started, so an unavailable product does
				// not block later attempts.
				buying = true;
			}  else {
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Otherwise ...
		else {
			// ... report the product look-up failure situation  
			Debug.Log ("BuyProductID FAIL. Not initialized.");
		}
	}


	// Restore purchases previously made by this customer. Some platforms automatically restore purchases. Apple currently requires explicit purchase restoration for IAP.
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}


	//  
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		SetPrices ();
	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Clears `buying` and restores price texts that Buy replaced with "LOADING".
		instance.ResetState ();
		bool found = false;
		PurchaseDescriptor[] descriptors = instance.GetComponentsInChildren<PurchaseDescriptor> ();
		foreach (PurchaseDescriptor p in descriptors) {
			if (String.Equals (args.purchasedProduct.definition.id, p.productId)) {
				p.onPurchaseCompleted.Invoke ();
				Debug.Log (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
				found = true;
				// Logged once for each descriptor that matches the product.
				AnalyticsController.instance.LogPurchase (args);
			}
		}

		if (found != true) {
			Debug.Log (string.Format ("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
		// Complete tells Unity IAP the purchase is finished, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// The failure path also unblocks buying and restores the shown price.
		instance.ResetState ();
		bool found = false;
		PurchaseDescriptor[] descriptors = instance.GetComponentsInChildren<PurchaseDescriptor> ();
		foreach (PurchaseDescriptor p in descriptors) {
			if (String.Equals (product.definition.id, p.productId)) {
				p.onPurchaseFailed.Invoke ();
				found = true;
			}
		}
		if (found != true) {
			Debug.Log (string.Format ("ProcessPurchase: FAIL. Unrecognized product: '{0}'", product.definition.id));
		} 
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
