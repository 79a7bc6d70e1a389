// Stands in for Unity IAP's store (UnityPurchasing, ConfigurationBuilder, the store controller and
// listener; namespaces UnityEngine.Purchasing and .Extension). It is the billing stand-in: it
// initialises with the products it was given (no titles or prices), and every purchase is answered
// unpaid (PaymentDeclined). Only a test's own call to StandInBilling.ApprovePurchases makes it
// approve purchases, each with a receipt the game then confirms.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason error);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		private readonly List<ProductDefinition> products = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> definitions)
		{
			products.AddRange(definitions);
			return this;
		}

		internal IList<ProductDefinition> Products { get { return products; } }
	}

	/// <summary>The stand-in's one switch; only tests set it.</summary>
	public static class StandInBilling
	{
		private static int transactions;

		/// <summary>False (unpaid) unless a test sets it.</summary>
		public static bool ApprovePurchases { get; set; }

		internal static string NextTransactionId()
		{
			return "standin-" + (++transactions);
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Hands the listener a controller over the builder's products, at once.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// A product id registered twice keeps its first definition, as a store catalogue would.
			Product[] products = builder.Products
				.GroupBy(d => d.id)
				.Select(g => new Product(g.First(), new ProductMetadata(string.Empty, string.Empty, string.Empty, 0m)))
				.ToArray();
			if (products.Length == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			StandInStoreController controller = new StandInStoreController(listener, new ProductCollection(products));
			listener.OnInitialized(controller, controller);
		}
	}

	internal class StandInStoreController : IStoreController, IExtensionProvider
	{
		private readonly IStoreListener listener;

		public StandInStoreController(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			if (!StandInBilling.ApprovePurchases)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.transactionID = StandInBilling.NextTransactionId();
			product.receipt = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "Store", "StandIn" },
				{ "TransactionID", product.transactionID },
				{ "Payload", product.transactionID }
			});
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
				ConfirmPendingPurchase(product);
		}

		/// <summary>The purchase is consumed: its receipt is dropped.</summary>
		public void ConfirmPendingPurchase(Product product)
		{
			product.receipt = null;
		}
	}
}
