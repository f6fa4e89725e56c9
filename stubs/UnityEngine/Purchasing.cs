// Stand-in for the store (Unity IAP): it answers every purchase as not paid, unless a test's own call says otherwise.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ProductDefinition
	{
		public string id;
	}

	public class Product
	{
		public ProductDefinition definition;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class ConfigurationBuilder
	{
		internal List<string> products = new List<string>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(id);
			return this;
		}
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public static class UnityPurchasing
	{
		static bool paid;

		/// <summary>For tests only: makes the store answer the next purchases as paid (or not).</summary>
		public static void AnswerPaidInTest(bool answerPaid) { paid = answerPaid; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Answers at once and passes null extensions, unlike Unity IAP, which initializes
			// asynchronously and passes a real extension provider.
			listener.OnInitialized(new Store { listener = listener, builder = builder }, null);
		}

		class Store : IStoreController, IExtensionProvider
		{
			internal IStoreListener listener;
			internal ConfigurationBuilder builder;

			public void InitiatePurchase(string productId)
			{
				Product product = new Product { definition = new ProductDefinition { id = productId } };
				// Answers within this call and ignores what ProcessPurchase returns, unlike Unity
				// IAP, which answers asynchronously and delivers a Pending purchase again later.
				if (!builder.products.Contains(productId))
					listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				else if (paid)
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				else
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}
