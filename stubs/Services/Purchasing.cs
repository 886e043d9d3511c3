// Stand-in for the store's in-app purchasing (Unity IAP). Unpaid: by default the store is not
// reachable, so initialisation fails. Only a test's own call (StoreStandIn) makes it reachable
// with prices, or makes a purchase pay.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public static class StoreStandIn
	{
		// Prices by product id; null: the store can't be reached.
		public static Dictionary<string, string> prices;
		public static bool paysPurchases;
	}

	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class MacAppStore { public const string Name = "MacAppStore"; }

	public class IDs : IEnumerable
	{
		readonly List<string> ids = new List<string>();
		/// <summary>
		/// The store name is ignored; Unity IAP keeps an id for each store.
		/// </summary>
		public void Add(string id, string store) { ids.Add(id); }
		public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
	}

	public class ProductDefinition { public string id; public ProductType type; }
	public class ProductMetadata { public string localizedPriceString; }
	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
	}
	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}
	public class PurchaseEventArgs { public Product purchasedProduct; }

	public interface IExtensionProvider { }
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		class Controller : IStoreController, IExtensionProvider
		{
			public IStoreListener listener;
			public ProductCollection products { get; } = new ProductCollection();
			public void InitiatePurchase(string productId)
			{
				Product p = products.WithID(productId);
				// In this stub the listener is called at once, inside InitiatePurchase, and the
				// result that ProcessPurchase returns is ignored.
				if (p != null && StoreStandIn.paysPurchases) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
				else listener.OnPurchaseFailed(p, p == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
			}
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Unity IAP answers Initialize later, after it contacts the store; this stub calls the
			// listener before returning, and with prices set every product is available, even
			// without a price.
			if (StoreStandIn.prices == null)
			{
				listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
				return;
			}
			Controller c = new Controller { listener = listener };
			foreach (ProductDefinition d in builder.products)
				c.products.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = StoreStandIn.prices.TryGetValue(d.id, out string s) ? s : "" } });
			listener.OnInitialized(c, c);
		}
	}
}
