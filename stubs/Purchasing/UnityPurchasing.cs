// Stand-in for Unity IAP and the store's billing service (UnityEngine.Purchasing): lists the configured
// products and answers every purchase unpaid (declined); only a test's own call makes one approve.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum PurchaseProcessingResult { Complete }

	public enum InitializationFailureReason { PurchasingUnavailable }

	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		/// <summary>Empty: the stand-in has no prices.</summary>
		public string localizedPriceString { get { return ""; } }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true here; Unity IAP reports false for a product the store cannot sell.
		/// </summary>
		public bool availableToPurchase { get { return true; } }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata();
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] all)
		{
			this.all = all;
		}

		public Product WithID(string id)
		{
			return Array.Find(all, p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static bool approveNext, failNext;

		/// <summary>Test-only: the next InitiatePurchase is approved and reaches ProcessPurchase.</summary>
		public static void ApproveNextPurchase()
		{
			approveNext = true;
		}

		/// <summary>Test-only: the next Initialize fails with OnInitializeFailed.</summary>
		public static void FailNextInitialize()
		{
			failNext = true;
		}

		/// <summary>Answers on a later frame with the configured products.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			bool fail = failNext;
			failNext = false;
			Console.WriteLine("Store: initialize " + builder.products.Count + " products" + (fail ? ": unavailable" : ""));
			if (fail)
			{
				Engine.Later(() => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
				return;
			}
			StoreController controller = new StoreController { listener = listener };
			controller.products = new ProductCollection(builder.products.ConvertAll(d => new Product(d)).ToArray());
			Engine.Later(() => listener.OnInitialized(controller, controller));
		}

		class StoreController : IStoreController, IExtensionProvider
		{
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(Product product)
			{
				bool approve = approveNext;
				approveNext = false;
				Console.WriteLine("Store: purchase " + product.definition.id + (approve ? ": approved" : ": payment declined"));
				if (approve) Engine.Later(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
				else Engine.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
			}
		}
	}
}
