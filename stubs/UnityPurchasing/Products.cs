// Stands in for Unity IAP's product types (namespace UnityEngine.Purchasing): the definitions the
// game registers and the products the store hands back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	/// <summary>What a store tells of a product; the stand-in store knows no titles or prices.</summary>
	public class ProductMetadata
	{
		public ProductMetadata(string localizedPriceString, string localizedTitle, string localizedDescription, decimal localizedPrice)
		{
			this.localizedPriceString = localizedPriceString;
			this.localizedTitle = localizedTitle;
			this.localizedDescription = localizedDescription;
			this.localizedPrice = localizedPrice;
		}

		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public decimal localizedPrice { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			// Every product is marked purchasable in this stub, whereas Unity IAP sets
			// availableToPurchase from what the store reports.
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] products)
		{
			all = products;
		}

		public Product[] all { get; private set; }

		/// <summary>The product with this id (not the store id), or null.</summary>
		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined,
		UserCancelled,
		SignatureInvalid
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}
}
