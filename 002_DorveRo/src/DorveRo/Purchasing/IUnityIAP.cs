using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;


namespace DorveRo.Purchasing
{
	public interface IUnityIAP
	{
		/// <summary>
		/// Initialize first; the consumer receives the product and purchase callbacks.
		/// </summary>
		void Initialize(IUnityIAPConsumer consumer, IPurchasingModule customPurchasingModule);
		/// <summary>
		/// Opens the product batch that EndAddProducts closes.
		/// </summary>
		void BeginAddProducts();
		/// <summary>
		/// Takes the Unity IAP Product of the pending purchase.
		/// </summary>
		void ConsumePendingPurchase(Product product);
		
		/// <summary>
		/// Adds a product to the IAP catalog. Note that you should add all products within a BeginAddProducts/EndAddProducts pair
		/// </summary>
		/// <param name='id'>
		/// Unique identifier of the product
		/// </param>
		/// <param name='storeProductId'>
		/// The ID set in the external app stores to identify the product in that store (this can be the same as the id, it is only needed in cases where the app store has multiple categories of SKU)
		/// </param>
		/// <param name='type'>
		/// Product type.
		/// </param>
		void AddProduct(string id, string storeProductId, ProductType type);
		/// <summary>
		/// Closes the batch; onInitializeFail may be omitted and then defaults to null.
		/// </summary>
		void EndAddProducts(Action onInitializeSuccess, Action<InitializationFailureReason> onInitializeFail = null);
		void BuyProduct(string productId);
		bool IsInitialized();
	}
}
