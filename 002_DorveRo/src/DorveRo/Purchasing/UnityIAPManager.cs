/*
 * Bridges Unity IAP to an IUnityIAPConsumer. Calls must run in order: Initialize, then
 * BeginAddProducts, AddProduct for each product, and EndAddProducts, which starts UnityPurchasing
 * initialization. OnInitialized or OnInitializeFailed then runs the stored callback. BuyProduct
 * records each store id in sessionPurchases, so ProcessPurchase can tell a purchase started here
 * from a recovered one. The consumer confirms a purchase either synchronously, which completes it,
 * or later, which confirms it through the controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace DorveRo.Purchasing
{
	public class UnityIAPManager : Singleton<IUnityIAP, UnityIAPManager>, IStoreListener, IUnityIAP
	{
    	private IUnityIAPConsumer consumer;
		private IStoreController controller;
		private IExtensionProvider extensions;
		private ConfigurationBuilder builder;
		private Action onInitializeSucceeded;
		private Action<InitializationFailureReason> onInitializeFailed;
		private List<ProductDefinition> products;
		/// <summary>
		/// Store-specific ids of purchases started by BuyProduct and not yet processed or failed;
		/// duplicates are kept and each Remove drops one.
		/// </summary>
		private List<string> sessionPurchases;
		private IPurchasingModule customPurchasingModule;

		public void Initialize(IUnityIAPConsumer consumer, IPurchasingModule customPurchasingModule)
		{
			if (consumer == null)
			{
				throw new ArgumentNullException("consumer");
			}
			// Reinitializing drops the record of any purchase still in flight.
			sessionPurchases = new List<string>();
			this.consumer = consumer;
			this.customPurchasingModule = customPurchasingModule;
		}
		
		public void RecoverTransactions()
		{
			//UnityPurchasing automatically recovers transactions - Nothing to do here.
		}

		public void BeginAddProducts()
		{
			if (consumer == null)
			{
				throw new InvalidOperationException("Must call Initialize first");
			}
			
			products = new System.Collections.Generic.List<ProductDefinition>();
			// Clearing controller makes IsInitialized false, so the next EndAddProducts runs a
			// full initialization.
			controller = null;			
			onInitializeSucceeded = null;
			onInitializeFailed = null;
			var standardPurchasingModule = StandardPurchasingModule.Instance();
				if (customPurchasingModule != null)
				{
					builder = ConfigurationBuilder.Instance(customPurchasingModule, standardPurchasingModule);
				}
				else
				{
					builder = ConfigurationBuilder.Instance(standardPurchasingModule);	
				}
			
		}

		public void AddProduct(string id, string storeProductId, UnityEngine.Purchasing.ProductType type)
		{
			if (builder == null)
			{
				throw new InvalidOperationException("Must call BeginAddProducts first");
			}
			// Needs BeginAddProducts first; EndAddProducts clears builder when it starts
			// initialization, so adding more products needs another BeginAddProducts.
			products.Add(new ProductDefinition(id, storeProductId, ProductType.Consumable));
		}

		public void EndAddProducts(Action onSuccess, Action<InitializationFailureReason> onFailure = null)
		{
			if (IsInitialized())
			{
				// Already initialized: onSuccess runs at once, synchronously, and the newly added
				// products are not submitted.
				onSuccess();
			}
			else
			{
				onInitializeSucceeded = onSuccess;
				onInitializeFailed = onFailure;
				builder.AddProducts(products);
				UnityPurchasing.Initialize(this, builder);
				builder = null;
			}
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.extensions = extensions;
			this.controller = controller;
			consumer.OnReceiveProducts(controller.products);
			// Drops the failure callback so it cannot fire after a success.
			onInitializeFailed = null;
			if (onInitializeSucceeded != null)
			{
				// The coroutine keeps its own reference, so clearing the field below does not
				// cancel it; the callback runs one frame later.
				StartCoroutine(WaitFrame(onInitializeSucceeded));
			}
			
			onInitializeSucceeded = null;
			Trace.TraceInformation("UnityIAPManager initialized successfully");
		}

		private System.Collections.IEnumerator WaitFrame(Action onComplete)
		{
			yield return null;
			onComplete();
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// A failure discards the pending success callback; the failure callback fires at most
			// once.
			onInitializeSucceeded = null;
			if (onInitializeFailed != null)
			{
				onInitializeFailed(error);
				onInitializeFailed = null;
			}
			Trace.TraceError("UnityIAPManager intialization failed: {0}", error);
		}

		public void BuyProduct(string productId)
		{			
			if (controller == null)
			{
				// Only logged; the consumer is not told about this failure.
				Trace.TraceError("Buy product {0} failed - not initialized", productId);
				return;
			}

			try
			{
				var product = controller.products.WithID(productId);
				
				if (product != null && product.availableToPurchase)
				{
					Trace.TraceInformation("Purchasing productId {0}, storeId {1}", product.definition.id, product.definition.storeSpecificId);
					// Recorded before InitiatePurchase so ProcessPurchase can match the store's
					// callback to this call.
					sessionPurchases.Add(product.definition.storeSpecificId);
					controller.InitiatePurchase(product);
				}
				else
				{
					Trace.TraceError("Buy product {0} failed - product not found or is not available for purchase", productId);
				}
			}
			catch (Exception e)
			{
				Trace.TraceError("Buy product {0} failed - exception during purchase: {1}", productId, e);
			}
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason error)
		{
			if (sessionPurchases.Contains(product.definition.storeSpecificId))
				sessionPurchases.Remove(product.definition.storeSpecificId);
			
			Trace.TraceError("Buy product {0} failed: {1}", product.definition.id, error);
			consumer.OnPurchaseFailure(product, error);
		}

		public void ConsumePendingPurchase(Product product)
		{
			var pendingPurchaseLogger =
				new Action<string>(x => Trace.TraceInformation("UniversalIAPManager :PendingPurchaseRecovery: "+x));
			
			pendingPurchaseLogger.Invoke("CONFIRMING PURCHASE WITH CONTROLLER: " + product.definition.storeSpecificId + " :: "+product.receipt);
			
			// Requires an initialized controller.
			controller.ConfirmPendingPurchase(product);
			
		}

		public bool IsInitialized()
		{
			//This kinda sucks -  We've gotten more than one callback from OnInitialized
			//We need to handle the very first one -  
			//Anyway,  We don't want to assume initialized unless we have recieved that call.
			
			Trace.TraceInformation("checking if initialized: {0},{1}", (controller != null), (extensions != null));
			// Both references are set only by OnInitialized.
			return controller != null && extensions != null;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEventArgs)
		{
			var product = purchaseEventArgs.purchasedProduct;
			
			//Callback for Denatured payments - where the client calls ConfirmPendingPurchase, which we then pass up.  
			//if we don't get the callback there, we call ConfirmPendingPurchase ourselves
			PurchaseProcessingResult waitingPurchaseResult = PurchaseProcessingResult.Pending;	
			// The callback checks this flag: if the consumer confirms before OnPurchaseComplete or
			// OnPurchaseRecovered returns, the result becomes Complete; a later call confirms
			// through ConsumePendingPurchase while Unity has already been told Pending.
			bool isSync = true;
			var confimPurchaageCallback = new Action(() =>
			{
				if(isSync)
				{				
					waitingPurchaseResult = PurchaseProcessingResult.Complete;
				}
				else
				{
					ConsumePendingPurchase(product);
				}
			});
			
			// Ids started by BuyProduct since Initialize count as this session's purchases; any
			// other purchase is reported as recovered.
			if (sessionPurchases.Contains(product.definition.storeSpecificId))
			{
				Trace.TraceInformation("Buy product {0} succeeded, recipt: {1} : {2}", product.definition.id, product.hasReceipt, product.receipt);
				sessionPurchases.Remove(product.definition.storeSpecificId);
				consumer.OnPurchaseComplete(product, confimPurchaageCallback, false);
			}
			else
			{
				Trace.TraceInformation("Recovery of product {0} succeeded, recipt: {1} : {2}", product.definition.id, product.hasReceipt, product.receipt);
				consumer.OnPurchaseRecovered(product, confimPurchaageCallback);
			}
			
			//here is where we blocked waiting for the user to confirm the purchase.
			//Now, we can just wait for the callback on this thread.
			isSync = false;
			return waitingPurchaseResult;
		}
	}
}
