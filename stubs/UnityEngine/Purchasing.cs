// Stand-in for Unity IAP: initialisation succeeds and lists the products the game adds; every purchase fails as
// unpaid. Only a test's own call to UnityPurchasing.reportPurchaseForTest makes the store report a purchase.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
	public abstract class AbstractPurchasingModule : IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum AndroidStore { GooglePlay }
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; } = "";
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; } = "";
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; } = new ProductMetadata();
		/// <summary>
		/// Always true in this stub, whereas in Unity IAP the store decides whether a product can
		/// be bought.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal List<Product> list = new List<Product>();

		public Product[] all { get { return list.ToArray(); } }

		public Product WithID(string id)
		{
			foreach (Product p in list)
				if (p.definition.id == id) return p;
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; private set; }
	}

	public class StandardPurchasingModule : AbstractPurchasingModule
	{
		public static StandardPurchasingModule Instance(AndroidStore androidStore) { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.list.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
			return this;
		}
	}

	class StoreController : IStoreController
	{
		internal IStoreListener listener;
		public ProductCollection products { get; internal set; }

		public void InitiatePurchase(Product product)
		{
			Debug.Log("Store: purchase of " + product.definition.id + " declined (unpaid)");
			Engine.nextFrame.Add(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
		}
	}

	public abstract class UnityPurchasing
	{
		static StoreController store;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			store = new StoreController { listener = listener, products = builder.products };
			// OnInitialized runs at once inside Initialize, with null extensions, while Unity IAP
			// initialises asynchronously and passes a real extension provider.
			listener.OnInitialized(store, null);
		}

		/// <summary>For a test only: the store reports a completed purchase of the product.</summary>
		public static bool reportPurchaseForTest(string productId)
		{
			Product product = store?.products.WithID(productId);
			if (product == null) return false;
			product.receipt = "test";
			store.listener.ProcessPurchase(new PurchaseEventArgs(product));
			return true;
		}
	}
}
