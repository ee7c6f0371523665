// Stand-in for the Unity IAP SDK (UnityEngine.Purchasing): a store that offers the products the builder
// added (available, no price to quote) and answers a purchase on
// the frame after next, as a store's dialog takes a moment. A purchase fails, unpaid, unless a test's own
// code has called StandardPurchasingModule.PayInTests(true); then it is paid and processed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { PaymentDeclined }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class StandardPurchasingModule {
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		internal static bool pays;

		public static StandardPurchasingModule Instance () { return instance; }

		// The paid switch: only a test's own code calls this; no argument, setting or command reaches it.
		public static void PayInTests (bool pay) { pays = pay; }

		internal static string StoreName {
			get { return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name; }
		}
	}

	// Store name -> that store's product id; filled by collection initializers as { id, storeName }.
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add (string id, string store) { byStore[store] = id; }
		internal string For (string store, string fallback) { string id; return byStore.TryGetValue(store, out id) ? id : fallback; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator () { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator(); }
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		/// <summary>
		/// The module argument is ignored.
		/// </summary>
		public static ConfigurationBuilder Instance (StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct (string id, ProductType type) { return AddProduct(id, type, null); }

		public ConfigurationBuilder AddProduct (string id, ProductType type, IDs storeIDs) {
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, storeIDs == null ? id : storeIDs.For(StandardPurchasingModule.StoreName, id), type));
			return this;
		}
	}

	public class ProductDefinition {
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		internal ProductDefinition (string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	// The stand-in store has no price to quote.
	public class ProductMetadata {
		public string localizedPriceString { get { return string.Empty; } }
		public decimal localizedPrice { get { return 0m; } }
		public string isoCurrencyCode { get { return string.Empty; } }
	}

	public class Product {
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		internal Product (ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); availableToPurchase = true; }
	}

	public class ProductCollection {
		readonly List<Product> products;
		internal ProductCollection (List<Product> products) { this.products = products; }
		public Product WithID (string id) { return products.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }
		public PurchaseEventArgs (Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public interface IStoreListener {
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e);
		void OnPurchaseFailed (Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase (Product product);
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions (Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T> () where T : IStoreExtension; }

	public static class UnityPurchasing {
		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder) {
			List<Product> products = builder.definitions.ConvertAll(d => new Product(d));
			Engine.Later(() => {
				Store store = new Store(listener, products);
				// Initialization succeeds here even when no products were added; the real SDK
				// reports NoProductsAvailable through OnInitializeFailed in that case.
				listener.OnInitialized(store, store);
			});
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions {
		static int transactions;
		readonly IStoreListener listener;
		public ProductCollection products { get; private set; }

		public Store (IStoreListener listener, List<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }

		public void InitiatePurchase (Product product) {
			// The switch is read when the purchase starts, so a later PayInTests call does not
			// change this purchase.
			bool paid = StandardPurchasingModule.pays;
			Engine.Later(() => Engine.Later(() => {
				if (!paid) {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				// Ids count up over the run and are shared by all stores: the first paid purchase
				// is T1, the next T2.
				product.transactionID = "T" + (++transactions);
				// The real unified receipt carries a Payload with the store's own receipt; this
				// one names the product instead.
				product.receipt = "{\"Store\":\"" + StandardPurchasingModule.StoreName + "\",\"TransactionID\":\"" + product.transactionID + "\",\"ProductID\":\"" + product.definition.storeSpecificId + "\"}";
				// The Complete or Pending result is ignored; in the real SDK, Pending keeps the
				// transaction open until it is confirmed.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}));
		}

		public T GetExtension<T> () where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

		// Nothing was bought before this run, so there is nothing to restore.
		public void RestoreTransactions (Action<bool> callback) { Engine.Later(() => callback(true)); }
	}
}

// Receipt validation is not stood in for; the namespace exists because PurchaseController imports it.
namespace UnityEngine.Purchasing.Security {
	static class Unused { }
}
