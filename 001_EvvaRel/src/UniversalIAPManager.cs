/*
 * Runs in-app purchases for the game. It keeps a product list built from config defaults and
 * server bundles, prices that list from the store's catalog, starts purchases through a
 * UnityIAPAdapter, and sends each completed store receipt to the game server for validation before
 * the purchase is consumed. Store results arrive through the IUnityIAPConsumer methods
 * OnReceiveProducts, OnPurchaseComplete, OnPurchaseFailure and OnPurchaseRecovered. The outcome
 * goes back to the success and failure callbacks stored by the last PurchaseProduct or
 * PurchaseBonusSpin call. Receipts found pending when products arrive, or whose validation fails
 * with anything other than "already processed", wait in outstandingRecoveredPurchases until a
 * later buy of the same product finalizes them. A receipt is validated as a spin purchase whenever
 * the adapter holds a spin token for its product ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using DorveRo.Purchasing;
using DorveRo.Network;
using DorveRo.Network.DtoExtensions.Purchases;
using UnityEngine.Purchasing;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.MyVegas.Mobile.Network.DtoExtensions;
using DorveRo.MyVegas.Mobile.Network.DtoExtensions.Purchases;
using Facebook.Unity;

public class UniversalIAPManager : Manager, IUnityIAPConsumer
{
/// <summary>
/// Each event holds the caller's callback for the purchase in progress. PurchaseProduct and
/// PurchaseBonusSpin assign it with =, so a new purchase replaces an earlier callback rather than
/// adding to it. The Notify methods clear both success and failure once either one fires.
/// </summary>
private event IAPPurchaseSuccessCallback onPurchaseSuccess;
private event SpinPurchaseSuccessCallback onSpinPurchaseSuccess;
private event IAPPurchaseFailureCallback onPurchaseFailure;
private event SpinPurchaseFailureCallback onSpinPurchaseFailure;

public delegate void IAPPurchaseSuccessCallback(string productId, IAPValidationResult iapValidationResult);
public delegate void IAPPurchaseFailureCallback(string productId, ErrorCodes errorCode, string serverError);
public delegate void SpinPurchaseSuccessCallback(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin spinPackageResult);
public delegate void SpinPurchaseFailureCallback(string productId, string spinToken, ErrorCodes errorCode, string serverError);

/// <summary>
/// The numeric values double as indexes into ErrorStrings, so the order of the two must stay in
/// step.
/// </summary>
public enum ErrorCodes
{
	CANT_MAKE_PAYMENTS = 0,
	USER_CANCEL = 1,
	INVALID_PRODUCT_ID_FOR_PURCHASE = 2,
	APPSTORE_PURCHASE_FAILURE = 3,
	RECEIPT_VALIDATION_FAILURE = 4,
	INVALID_PRODUCT_ID_FOR_RECEIPT_VALIDATION = 5,
	INVALID_PRODUCT_ID_FOR_SUCCESSFUL_PURCHASE = 6,
	RECEIPT_MISSING_FOR_PRODUCT_ID = 7
}

public decimal lastUSDPurchase{get;private set;}
/// <summary>
/// PlayerPrefs key that reads 0 until the first validated purchase. After that,
/// SendPurchaseSuccesBIEvent logs IN_APP_PURCHASE instead of FIRST_PURCHASE.
/// </summary>
private const string PLAYER_PREFS_FIRST_PURCHASE = "hasMadeFirstPurchase";

private static UniversalIAPManager instance;
/// <summary>
/// Store receipts waiting for server validation, keyed by store-specific product ID. Each entry
/// carries the action that consumes the purchase once the server has answered.
/// </summary>
public Dictionary<string,ProductPurchasePurchaseContainer> outstandingRecoveredPurchases;
	
/// <summary>
/// Indexed by ErrorCodes value in GetErrorString.
/// </summary>
private List<string> ErrorStrings = new List<string>()
	{
		"Device cannot make payments",
		"User cancelled transaction",
		"Invalid product ID for purchase",
		"App Store transaction failed",
		"Receipt validation failed",
		"Invalid product ID for receipt validation",
		"Invalid product ID for successful purchase",
		"Receipt missing for product ID"
	};
	
/// <summary>
/// Deletes the config bundle ID followed by a dot. For example, with bundle ID "app.game",
/// "app.game.coins5" becomes "coins5". Replace removes every occurrence in the string, not only a
/// leading one.
/// </summary>
public static string GetShortProductId(string productId)
{
	return productId.Replace(ConfigManager.Config.BUNDLE_ID + ".", string.Empty);
}

/// <summary>
/// Stays false until the first server bundle response. At that point MergePurchaseableProducts
/// discards the config default list, and it does so only once.
/// </summary>
bool hasRecievedServerProducts;
/// <summary>
/// False while a server product request is in flight, and set back to true when that request
/// succeeds or fails. While it is false, purchases report CANT_MAKE_PAYMENTS instead of reaching
/// the store.
/// </summary>
bool canMakePurchases;
UnityIAPAdapter adapter;
List<IapProduct> iapProducts;
/// <summary>
/// The store's catalog as given to OnReceiveProducts. It is null until then, so GetStoreProduct
/// finds nothing and every product is priced from its USD amount.
/// </summary>
Product[] StoreProducts;

public static UniversalIAPManager GetInstance()
{
	return GetInstance<UniversalIAPManager>(ref instance);
}

public void RefreshServerProducts(System.Action successCallback, System.Action failureCallback = null)
{
	// Reloads with the default bundle type, Normal.
	GetProductsFromServer(successCallback, failureCallback);
}
	
/// <summary>
/// Loads the server's bundles of this kind into the product list, then hands back the store's
/// products; when the server fails, the list as it stands.
/// </summary>
public void GetPurchasableProducts(Action<List<IapProduct>> callback, DorveRo.Network.PurchaseBundlesType bundlesType)
{
	// The same filtered list goes to the callback on both paths, so the caller cannot tell a
	// server failure apart here.
	GetProductsFromServer(() => callback(GetStorePurchasableProducts()), () => callback(GetStorePurchasableProducts()), bundlesType);
}

public List<IapProduct> GetStorePurchasableProducts()
{
	// Leaves out first-payer packs, which GetSinglePurchasePackProducts returns, and bonus
	// products, which GetBonusProducts returns. No item in this list appears in either of the
	// others.
	return iapProducts.Where(x=>x.DecorationType != IapProductDecorationTypes.FIRST_PAYER_LAPSEMON
		&& x.DecorationType != IapProductDecorationTypes.FIRST_PAYER_NONMON
		&& !PurchaseBundleDtoExtensions.IsProductIDABonus(x.ProductId)).ToList();
}

public List<IapProduct> GetSinglePurchasePackProducts()
{
	return iapProducts.Where(x=>x.DecorationType == IapProductDecorationTypes.FIRST_PAYER_LAPSEMON
		|| x.DecorationType == IapProductDecorationTypes.FIRST_PAYER_NONMON).ToList();
}

public List<IapProduct> GetBonusProducts()
{
	return iapProducts.Where(x=>PurchaseBundleDtoExtensions.IsProductIDABonus(x.ProductId)).ToList();
}

public IapProduct GetSingleProductWithPredicate(Func<IapProduct, bool> predicate)
{
	// Returns null when no product matches.
	return iapProducts.FirstOrDefault(predicate);
}

public IEnumerable<IapProduct> GetProductsWithPredicate(Func<IapProduct, bool> predicate)
{
	// The result is lazy: the predicate runs when the sequence is enumerated, not when this method
	// returns.
	return iapProducts.Where(predicate);
}

public string GetErrorString(ErrorCodes errorCode)
{
	// For example, USER_CANCEL (1) gives "User cancelled transaction", and any code of 8 or more
	// gives "Unknown".
	return ErrorStrings.Count > (int)errorCode ? ErrorStrings[(int)errorCode] : "Unknown";
}

public void PurchaseProduct(IapProduct product, IAPPurchaseSuccessCallback successCallback, IAPPurchaseFailureCallback failureCallback)
{
	// This overwrites the callbacks of any earlier purchase that has not finished yet.
	onPurchaseSuccess = successCallback;
	onPurchaseFailure = failureCallback;

	// Recovered receipts are keyed by store-specific ID, so this lookup finds them only when
	// ProductId equals that ID. Instead of buying again, the pending receipt is validated with
	// isAttemptedForcedRecovery set. If the server then answers "Already Processed", the product
	// is bought anew.
	if (outstandingRecoveredPurchases.ContainsKey(product.ProductId))
	{
		// User is attempting to buy a purchase that has been recovered. Don't allow that, finalize the purchase.
		ProductPurchasePurchaseContainer wrapper = outstandingRecoveredPurchases[product.ProductId];
		// The entry is removed before validation. If validation then fails for another reason, the
		// error path of OnPurchaseComplete adds it back.
		outstandingRecoveredPurchases.Remove(product.ProductId);
		OnPurchaseComplete(wrapper.product, wrapper.consume, true);
	}
	else
	{
		if (!canMakePurchases)
		{
			PSLog.Log("Notifying spin purchase error for product id: " + product.ProductId);
			// isRetry is false, so the failure is logged to analytics and the waiting failure
			// callback runs.
			NotifyPurchaseFailure(product.ProductId, ErrorCodes.CANT_MAKE_PAYMENTS, null, false);
		}
		else
		{
			Trace.TraceInformation("UNITYIAPMANAGER: Buying product {0}", product.ProductId);
			// The outcome arrives later through OnPurchaseComplete or OnPurchaseFailure.
			adapter.BuyProduct(product);
		}
	}
}

public void PurchaseBonusSpin(IapProduct product, SpinPurchaseSuccessCallback successCallback, SpinPurchaseFailureCallback failureCallback)
{
	// Spin callbacks are stored apart from the plain purchase callbacks, so each kind keeps its
	// own pending pair.
	onSpinPurchaseSuccess = successCallback;
	onSpinPurchaseFailure = failureCallback;

	if (outstandingRecoveredPurchases.ContainsKey(product.ProductId))
	{
		// User is attempting to buy a purchase that has been recovered. Don't allow that, finalize the purchase.
		ProductPurchasePurchaseContainer wrapper = outstandingRecoveredPurchases[product.ProductId];
		outstandingRecoveredPurchases.Remove(product.ProductId);
		OnPurchaseComplete(wrapper.product, wrapper.consume, true);
	}
	else
	{
		if (!canMakePurchases)
		{
			PSLog.Log("Notifying spin purchase error for product id: " + product.ProductId);
			NotifySpinPurchaseFailure(product.ProductId, adapter.GetSpinToken(product.ProductId), ErrorCodes.CANT_MAKE_PAYMENTS, null, false);
		}
		else
		{
			// Whether validation later takes the spin path depends on the spin token the adapter
			// holds for this ID, not on which buy method was called.
			adapter.BuyProduct(product);
		}
	}
}

public void OnSpinPurchaseOptOut(string productID)
{
	// Dropping the token means a later completion of this product is validated as a plain
	// purchase.
	adapter.removeSpinToken(productID);
}

void Awake()
{
	// The recovery dictionary and the default product list are set up before the adapter that
	// reports back to this object is created.
	outstandingRecoveredPurchases = new Dictionary<string, ProductPurchasePurchaseContainer>();
	iapProducts = ConfigManager.Config.IAP_PRODUCTS_DEFAULT;
	adapter = new UnityIAPAdapter(this);

	// Spin tokens arrive through this event and are stored in the adapter. A stored token is what
	// later turns a receipt into a spin validation.
	EventManager.SpinBonusPurchased += OnSpinBonusPurchased;
}

public void OnReceiveProducts(ProductCollection productCollection)
{
	Trace.TraceInformation("RECIEVED PRODUCTS FROM STORE");
	foreach (Product product in productCollection.all)
	{
		Trace.TraceInformation(string.Format("Product ID: {0}\nTitle: {1}\nAvailable: {2}\nHas Recipt: {3}\nTransactionID: {4}\nRecipt: {5}", product.definition.id, product.metadata.localizedTitle, product.availableToPurchase, product.hasReceipt, product.transactionID, product.receipt));
	}
		
	// Stored before SetProductPricing, so GetStoreProduct can find the localized prices.
	StoreProducts = productCollection.all;
		
	SetProductPricing();

	// A receipt on a product here is a purchase that has not been consumed yet. Each one is parked
	// as a recovered purchase rather than validated now.
	IEnumerable<Product> productsWithPendingPurchases = StoreProducts.Where(x=>x.hasReceipt );
	Trace.TraceInformation("UniversalIAPManager: any products with receipt? " + (productsWithPendingPurchases.Count() > 0));
	foreach (Product prod in productsWithPendingPurchases)
	{
		AddRecoveredProduct(prod);
	}
}

public void OnPurchaseRecovered(Product product, Action onConsumptionComplete)
{
	// Keyed by storeSpecificId. Recovering the same product again replaces its product and consume
	// action in place and calls OnRecoveredProductUpdated, so the dictionary holds at most one
	// entry per product.
	if (!outstandingRecoveredPurchases.ContainsKey(product.definition.storeSpecificId))
	{
		Trace.TraceInformation("Adding product ({0}) to outstanding purchases.", product.definition.storeSpecificId);
		outstandingRecoveredPurchases.Add(product.definition.storeSpecificId, new ProductPurchasePurchaseContainer() { product=product, consume = onConsumptionComplete });
	}
	else
	{
		Trace.TraceInformation("Recovering outstanding product already in outstanding purchases.  ProductID: " + product.definition.storeSpecificId);
		ProductPurchasePurchaseContainer wrapper = outstandingRecoveredPurchases[product.definition.storeSpecificId];
		wrapper.product = product;
		wrapper.consume = onConsumptionComplete;
		wrapper.OnRecoveredProductUpdated();
	}
}

public void OnPurchaseComplete(Product product, Action onConsumptionComplete, bool isAttemptedForcedRecovery = false)
{
	// Only the store-specific ID is used from here on, for product lookups, the spin token and the
	// notifications.
	string productId = product.definition.storeSpecificId;
	string receipt = product.receipt;
	// Read once at the start. A non-empty token selects the spin request below and the spin
	// failure path in onError.
	string spinToken = adapter.GetSpinToken(productId);
	Trace.TraceInformation("UniversalIAPManager.OnPurchaseComplete, productId={0}, spinToken={1}, receipt={2}", productId, spinToken, receipt);
		
	// If the product is not in iapProducts, this logs an INVALID_PRODUCT_ID_FOR_RECEIPT_VALIDATION
	// failure instead of a validation attempt.
	SendPurchaseValidationAttemptBIEvent(productId);

	Action<IAPValidationResult> onSuccess = delegate(IAPValidationResult iapValidationResult) {
		Trace.TraceInformation("Successfully validated purchase receipt: productId[{0}]", productId);
		// The purchase is consumed only after the server has accepted the receipt, before the
		// caller is told.
		onConsumptionComplete();
		NotifyPurchaseSuccess(productId, iapValidationResult, false);
		if (iapValidationResult != null)
		{
			EventManager.OnUpdateVipValue(iapValidationResult.VipValueAfterPurchase);
		}
	};

	Action<DorveRo.Network.Models.Purchases.PurchasePackageSpin> onSpinSuccess = delegate(DorveRo.Network.Models.Purchases.PurchasePackageSpin purchasePackageSpin) {
		Trace.TraceInformation("Successfully validated purchase receipt for {0}", productId);
		onConsumptionComplete();
		NotifySpinPurchaseSuccess(productId, purchasePackageSpin, false);
	};

	// Only a 403 whose message contains "Already Processed" is consumed. Every other error
	// re-parks the purchase and reports a failure, including the local parse errors below, which
	// pass code 0.
	Action<int?, string> onError = delegate(int? errorCode, string errorString) {
		Trace.TraceError("Error validating purchase receipt: code[{0}] message[{1}] productId[{2}]", errorCode, errorString, productId);
		//Error 403 comes back as "already processed".  We should handle this appropriately.
		if ((errorCode == 403) && (errorCode != null) && (errorString.Contains("Already Processed")))
		{
			//If we have a 400 level error there is a problem with the local receipt and therefore we need to remove it.
			//This is an edge case and SHOULD not happen.  There is a risk that this could happen when a server or client timeout
			//occurs but the purchase actually goes through.  The next time the user makes a purchase they will get this
			//local notification that they are saying one product has been purchased, but the server is saying another product was purchased.
			onConsumptionComplete();
            
            //Only run this for this particular instance of a failure.
            //It is need for the edge case where there is an overclaim error
            //and the user has to buy something again to try to recover their completed purchase
            //by running the purchase flow again.
            if (isAttemptedForcedRecovery == true)
            {
            	// Single throws unless exactly one product in iapProducts has this ID.
            	adapter.BuyProduct(iapProducts.Single(x=>x.ProductId == product.definition.storeSpecificId)); 
            }
		}
		else
		{
			//If we have another type of error like a server error or even a channel issue, then we can just
			//attempt to re-validate the purchase later, so make it an outstanding purchase again so that
			//we can continue to try to attempt validation until it is validated or until the user closes the app.
			OnPurchaseRecovered(product, onConsumptionComplete);
			// The spin token captured at the start decides whether the failure goes to the spin
			// callback or the plain one.
			if (!string.IsNullOrEmpty(spinToken))
			{
				NotifySpinPurchaseFailure(productId, spinToken, ErrorCodes.RECEIPT_VALIDATION_FAILURE, "Receipt validation failed: errorCode[" + errorCode + "]", false);
			}
			else
			{
				NotifyPurchaseFailure(productId, ErrorCodes.RECEIPT_VALIDATION_FAILURE, "Receipt validation failed: errorCode[" + errorCode + "]", false);
			}
		}
	};

	// A Unity IAP receipt is a JSON object whose Payload field holds the store's own receipt. That
	// payload string is what gets sent for validation.
	Dictionary<string, object> receiptDictionary = DorveRo.Network.JSONWrapper.Deserialize(receipt, DorveRo.Network.JSONWrapper.JSONLibrary.Facebook) as Dictionary<string, object>;
	if ((receiptDictionary == null) || (receiptDictionary.Count == 0))
	{
		// Passing code 0 sends these local failures down the retry path of onError, so the product
		// is parked again and the failure callback runs.
		onError(0, "Unable to validate purchase receipt with empty deserialized receipt dictionary!");
		return;
	}
	object payload;
	if (!receiptDictionary.TryGetValue("Payload", out payload))
	{
		onError(0, "Unable to find payload in receipt dictionary.");
		return;
	}
	// The as cast gives null for a payload that is not a string. The next check reports that case
	// together with the payload's type.
	string payloadJson = payload as string;
	if (string.IsNullOrEmpty(payloadJson))
	{
		onError(0, "The receipt is empty. Payload type is " + (payload == null ? "null" : payload.GetType().ToString()));
		return;
	}

	DorveRo.Network.Models.KontagentClientInfo client = GetKontagentClientInfo();

	// Apple receives the payload string as it is, while Google Play and Amazon first parse it as
	// JSON into a dictionary. For "Facebook" and any other store, only a log line is written.
	switch (adapter.StoreId)
	{
		case "AppleAppStore":
			Trace.TraceInformation("Creating new PurchaseRequestApple for IOS receipt validation");
			if (string.IsNullOrEmpty(spinToken))
			{
				DotNetMobileServer.GetInstance().IAP_ValidatePurchaseReceipt(new DorveRo.Network.Models.Purchases.PurchaseRequestApple().UpdateFromReceipt(payloadJson, client), onSuccess, onError);
			}
			else
			{
				DotNetMobileServer.GetInstance().IAP_ValidatePurchaseSpinReceipt(new DorveRo.Network.Models.Purchases.PurchaseSpinRequestApple().UpdateFromReceipt(payloadJson, client, spinToken), onSpinSuccess, onError);
			}
			break;
		
		case "GooglePlay":
			Trace.TraceInformation("Creating new PurchaseRequestGoogle for GOOGLEPLAY receipt validation");
			// The Google Play payload is itself JSON, so it is parsed into a dictionary for the
			// request builder.
			Dictionary<string, object> payloadDictionaryGoogle = DorveRo.Network.JSONWrapper.Deserialize(payloadJson, DorveRo.Network.JSONWrapper.JSONLibrary.Facebook) as Dictionary<string, object>;
			if (string.IsNullOrEmpty(spinToken))
			{
				DotNetMobileServer.GetInstance().IAP_ValidatePurchaseReceipt(new DorveRo.Network.Models.Purchases.PurchaseRequestGoogle().UpdateFromReceiptDictionary(payloadDictionaryGoogle, client), onSuccess, onError);
			}
			else
			{
				DotNetMobileServer.GetInstance().IAP_ValidatePurchaseSpinReceipt(new DorveRo.Network.Models.Purchases.PurchaseSpinRequestGoogle().UpdateFromReceiptDictionary(payloadDictionaryGoogle, client, spinToken), onSpinSuccess, onError);
			}
			break;
		
		case "AmazonApps":
			Trace.TraceInformation("Creating new PurchaseRequestAmazon for AMAZONAPPSTORE receipt validation");
			// The Amazon payload is parsed the same way as Google Play's before the request is
			// built.
			Dictionary<string, object> payloadDictionaryAmazon = DorveRo.Network.JSONWrapper.Deserialize(payloadJson, DorveRo.Network.JSONWrapper.JSONLibrary.Facebook) as Dictionary<string, object>;
			if (string.IsNullOrEmpty(spinToken))
			{
				DotNetMobileServer.GetInstance().IAP_ValidatePurchaseReceipt(new DorveRo.Network.Models.Purchases.PurchaseRequestAmazon().UpdateFromReceiptDictionary(payloadDictionaryAmazon, client), onSuccess, onError);
			}
			else
			{
				DotNetMobileServer.GetInstance().IAP_ValidatePurchaseSpinReceipt(new DorveRo.Network.Models.Purchases.PurchaseSpinRequestAmazon().UpdateFromReceiptDictionary(payloadDictionaryAmazon, client, spinToken), onSpinSuccess, onError);
			}
			break;

		case "Facebook":
				Trace.TraceInformation("Creating new PurchaseRequestFacebook for FACEBOOK receipt validation: {0}", payloadJson);
			break;
			
		default:
				Trace.TraceInformation("Storeid: {0} is not managed", adapter.StoreId);
			break;
	}
}

public void OnPurchaseFailure(Product product, PurchaseFailureReason error)
{
	ErrorCodes errorCode;
	// Only three store reasons get codes of their own. Every other reason, including ones added to
	// the enum later, is reported as APPSTORE_PURCHASE_FAILURE.
	switch(error)
	{
		case PurchaseFailureReason.PaymentDeclined:
			errorCode = ErrorCodes.CANT_MAKE_PAYMENTS;
			break;
		case PurchaseFailureReason.UserCancelled:
			errorCode = ErrorCodes.USER_CANCEL;
			break;
		case PurchaseFailureReason.SignatureInvalid:
			errorCode = ErrorCodes.RECEIPT_VALIDATION_FAILURE;
			break;
		default:
			errorCode = ErrorCodes.APPSTORE_PURCHASE_FAILURE; 
			break;
	}

	string productId = product.definition.storeSpecificId;
	// The token is read for the report before it is removed. Removing it means the next buy of
	// this product is not treated as a spin.
	if (adapter.hasSpinToken(productId))
	{
		NotifySpinPurchaseFailure(productId, adapter.GetSpinToken(productId), errorCode, "Purchase failed: errorCode[" + errorCode + "]", false);
		adapter.removeSpinToken(productId);
	}
	else
	{
		NotifyPurchaseFailure(productId, errorCode, "Purchase failed: errorCode[" + errorCode + "]", false);
	}
}

void MergePurchaseableProducts(DorveRo.Network.PurchaseBundlesType bundlesType, DorveRo.Network.Models.Purchases.PurchaseBundlesPlus purchasableProducts)
{
	// The first server response swaps the config defaults for an empty list, so defaults do not
	// stay beside server bundles. Later responses merge into whatever list is there.
	if (!hasRecievedServerProducts)
	{
		hasRecievedServerProducts = true;
		iapProducts = new List<IapProduct>();
	}

	Action<List<DorveRo.Network.Models.Purchases.PurchaseBundle>, bool> mergeProducts = delegate(List<DorveRo.Network.Models.Purchases.PurchaseBundle> productSet, bool isBonus) {

		// For starter packs, only bundles of Type 1 are kept, and they are retyped to 3; every
		// other bundle is dropped from the server's list. For example, types [1, 2, 1] leave two
		// bundles, both of type 3.
		if (bundlesType == DorveRo.Network.PurchaseBundlesType.StarterPack)
		{
			List<DorveRo.Network.Models.Purchases.PurchaseBundle> NormalSetForCleanup = new List<DorveRo.Network.Models.Purchases.PurchaseBundle>();
			foreach (DorveRo.Network.Models.Purchases.PurchaseBundle prod in productSet)
			{
				if (prod.Type == 1)
				{
					prod.Type = 3;
				}
				else
				{
					NormalSetForCleanup.Add(prod);
				}
			}

			// Removal happens in a second pass because changing a List inside a foreach over it
			// throws InvalidOperationException.
			foreach (DorveRo.Network.Models.Purchases.PurchaseBundle prod in NormalSetForCleanup)
			{
				productSet.Remove(prod);
			}
		}

		List<IapProduct> mergedProducts = productSet.Select(
			delegate(DorveRo.Network.Models.Purchases.PurchaseBundle bundle) { 
				return new IapProduct(bundle, isBonus); 
			}).ToList();

		foreach (IapProduct fetchedProduct in mergedProducts)
		{
			// Replace-or-append by ProductType and ProductId. When nothing matches, Remove(null)
			// changes nothing. A replaced product moves to the end of the list.
			iapProducts.Remove(iapProducts.FirstOrDefault(product => product.ProductType == fetchedProduct.ProductType && product.ProductId == fetchedProduct.ProductId));
			iapProducts.Add(fetchedProduct);
		}
	};

	// Basic bundles are merged before bonus bundles. The flag marks each resulting IapProduct as
	// bonus or not.
	mergeProducts(purchasableProducts.Basic, false);
	mergeProducts(purchasableProducts.Bonus, true);
}

void GetProductsFromServer(System.Action successCallback = null, System.Action failureCallback = null, DorveRo.Network.PurchaseBundlesType bundlesType = DorveRo.Network.PurchaseBundlesType.Normal)
{
	// Purchases stay blocked for as long as the request is in flight.
	canMakePurchases = false;

	if (Application.platform == RuntimePlatform.IPhonePlayer ||
		Application.platform == RuntimePlatform.Android)
	{
		UniversalAnalyticsManager.Instance.
			LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.UNIBILL_STARTED), new Dictionary<string, string>{{"st2", "Unibill"},{"st3", "Reload"}});
	}
	
	DotNetMobileServer.GetInstance().IAP_GetPurchasableProductsPlus(

		bundlesType,

		(purchasableProducts) =>
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.Android)
			{
				UniversalAnalyticsManager.Instance.
				LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.UNIBILL_SUCCESS), new Dictionary<string, string>{{"st2", "Unibill"},{"st3", "Reload"}});
			}
			
			// A null response skips the merge but still re-prices the list and re-enables
			// purchases.
			if (purchasableProducts != null)
			{
				MergePurchaseableProducts(bundlesType, purchasableProducts);
			}

			SetProductPricing();
			
			canMakePurchases = true;
			
			if (successCallback != null)
			{
				successCallback();
			}
		},

		(errorCode, errorString) =>
		{
           // This path leaves iapProducts as it was (either the config defaults or the last merged
           // list) and re-enables purchases without re-pricing.
           PSLog.LogError(this, "Error getting purchasable products from game server. Default to using default products in config: code[" + errorCode + "] message[" + errorString + "]");

			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.Android)
			{
				UniversalAnalyticsManager.Instance.
					LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.UNIBILL_FAILURE), new Dictionary<string, string>{{"st2", "Unibill_Reload"},{"st3", errorString}});
			}
			
			canMakePurchases = true;
							
			if (failureCallback != null)
			{
				failureCallback();
			}
		}
	);
}

void SetProductPricing()
{
	foreach (IapProduct prod in iapProducts)
	{
		Product StoreProduct = GetStoreProduct(prod.ProductId);
		if (StoreProduct != null)
		{
			PSLog.Log(this, "Setting product price - " + prod);
			// The store price is used only when it is non-empty and not "$0.01". Otherwise the
			// product keeps any price it already had.
			if(!String.IsNullOrEmpty(StoreProduct.metadata.localizedPriceString) &&
				StoreProduct.metadata.localizedPriceString != "$0.01")
			{
				prod.SetPrice(StoreProduct.metadata.localizedPriceString, StoreProduct.metadata.localizedPrice);
			}
		}
		// A product that is still unpriced gets its USD amount formatted as currency in the
		// current culture. For example, 4.99 becomes "$4.99" under en-US.
		if(string.IsNullOrEmpty(prod.FormattedPrice))
		{
			prod.SetPrice(prod.USDAmount.ToString("C"), prod.USDAmount);
		}
	}
	
	// The adapter receives this same list object after prices are set, and listeners are then sent
	// the list.
	adapter.Products = iapProducts;
	
	EventManager.OnIapProductsRecieved(iapProducts);
}

void AddRecoveredProduct(Product product)
{
	System.Action<string> pendingLog = (x) => {
		Trace.TraceInformation("UniversalIAPManager :PendingPurchaseRecovery: " + x);
	};

	pendingLog("adding recovered product " + product.definition.storeSpecificId);
	// The consume action runs only once the server has validated the receipt or reported it
	// already processed. It hands the product to UnityIAPManager.ConsumePendingPurchase.
	OnPurchaseRecovered(product, () => {
		pendingLog("Consuming product " + product.definition.storeSpecificId);
		UnityIAPManager.Instance.ConsumePendingPurchase(product);
	});
}

Product GetStoreProduct(string productId)
{
	if (StoreProducts != null)
		return StoreProducts.FirstOrDefault(x => x.definition.storeSpecificId == productId);
	return null;
}

void OnSpinBonusPurchased(string productID, string spinToken)
{
	adapter.addSpinToken(productID, spinToken);
}

void NotifyPurchaseSuccess(string productId, IAPValidationResult iapValidationResult, bool isRetry)
{
	// Analytics and the VIP update run on every success, even when no caller is waiting.
	SendPurchaseSuccesBIEvent(productId);
	if (iapValidationResult != null)
		EventManager.OnUpdateVipValue(iapValidationResult.VipValueAfterPurchase);

	// When a callback is waiting and this is not a retry, the caller gets the result and both
	// callbacks are cleared. Otherwise, for example for a recovered purchase validated with no
	// buyer waiting, a non-null result is broadcast as a validated pending purchase.
	if (!isRetry && onPurchaseSuccess != null)
	{
		onPurchaseSuccess(productId, iapValidationResult);
		onPurchaseSuccess = null;
		onPurchaseFailure = null;
	}
	else if (iapValidationResult != null)
	{
		EventManager.OnPendingPurchaseValidated(iapValidationResult.BundleType, iapValidationResult.GetCreditsPurchased(), iapValidationResult.GetLoyaltyPurchased());
	}
}

void NotifyPurchaseFailure(string productId, ErrorCodes errorCode, string serverError, bool isRetry)
{
	// A retry logs nothing and calls nothing. A failure with no waiting callback is still logged.
	if (!isRetry)
	{
		SendPurchaseFailureBIEvent(productId, errorCode, serverError);

		if (onPurchaseFailure != null)
		{
			onPurchaseFailure(productId, errorCode, serverError);
			onPurchaseSuccess = null;
			onPurchaseFailure = null;
		}
	}
}
	
void NotifySpinPurchaseSuccess(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin spinPackage, bool isRetry)
{
	SendSpinSuccessBIEvent(productId, spinPackage);
	// The token is dropped before any callback, so a later buy of this product validates as a
	// plain purchase unless a new token arrives.
	adapter.removeSpinToken(productId);

	if (!isRetry && onSpinPurchaseSuccess != null)
	{
		onSpinPurchaseSuccess(productId, spinPackage);
		onSpinPurchaseSuccess = null;
		onSpinPurchaseFailure = null;
	}
	else
	{
		// Unlike plain purchases, this broadcast runs even when spinPackage is null.
		EventManager.OnPendingSpinPurchaseValidated(productId, spinPackage);
	}
}

void NotifySpinPurchaseFailure(string productId, string spinToken, ErrorCodes errorCode, string serverError, bool isRetry)
{
	if (!isRetry)
	{
		SendSpinPurchaseFailureBIEvent(productId, spinToken, errorCode, serverError);

		if (onSpinPurchaseFailure != null)
		{
			onSpinPurchaseFailure(productId, spinToken, errorCode, serverError);
			onSpinPurchaseSuccess = null;
			onSpinPurchaseFailure = null;
		}
	}
}

private void SendPurchaseValidationAttemptBIEvent(string productId)
{
	IapProduct prod = GetIAPProductWithIdentifier(productId);
	
	if (prod == null)
	{
		SendPurchaseFailureBIEvent(productId, UniversalIAPManager.ErrorCodes.INVALID_PRODUCT_ID_FOR_RECEIPT_VALIDATION, null);
	}
	else
	{
		// Dollars are converted to whole cents through a float. For example, 4.99 becomes 499.
		int cents = Mathf.RoundToInt((float)prod.USDAmount*100);
		UniversalAnalyticsManager.Instance.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.RECEIPT_VALIDATION_ATTEMPT),
			new Dictionary<string,string>{{"st2", AnalyticsConfig.LastStoreViewSource}, {"st3", UniversalIAPManager.GetShortProductId(prod.ProductId)}, {"v", cents.ToString()}},
			new Dictionary<string, string>() {{"GameView", ViewManager.GetInstance().GetTopViewName()}}
		);
	}
}
	
private void SendPurchaseSuccesBIEvent(string productId)
{
	IapProduct prod = GetIAPProductWithIdentifier(productId);
	
	if (prod == null)
	{
		SendPurchaseFailureBIEvent(productId, UniversalIAPManager.ErrorCodes.INVALID_PRODUCT_ID_FOR_SUCCESSFUL_PURCHASE, null);
	}
	else
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>
		{
			{"GameView", ViewManager.GetInstance().GetTopViewName()},
			{"chips", prod.CreditsTotal.ToString()},
		};
		int cents = Mathf.RoundToInt((float)prod.USDAmount * 100);
		
		// When the flag is unset (0), first-purchase events are logged and the flag is set and
		// saved at once. When it is 1, the regular purchase events are logged.
		if (PlayerPrefs.GetInt(PLAYER_PREFS_FIRST_PURCHASE, 0) == 1)
		{
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.IN_APP_PURCHASE), new Dictionary<string,string>{{"st2", AnalyticsConfig.LastStoreViewSource}, {"st3", UniversalIAPManager.GetShortProductId(prod.ProductId)}, {"v", cents.ToString()}}, parameters);
			
			LeanplumManager.Instance.Track(LeanplumEventId.IN_APP_PURCHASE, new Dictionary<string, object> {
				{"productId", GetShortProductId(prod.ProductId)},
				{"cents", cents},
				{"chips", prod.CreditsTotal},
				{"view", AnalyticsConfig.LastStoreViewSource}
			});
		}
		else
		{
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FIRST_PURCHASE), new Dictionary<string,string>{{"st2", AnalyticsConfig.LastStoreViewSource}, {"st3", UniversalIAPManager.GetShortProductId(prod.ProductId)}, {"v", cents.ToString()}}, parameters);
			
			LeanplumManager.Instance.Track(LeanplumEventId.FIRST_PURCHASE, new Dictionary<string, object> {
				{"productId", GetShortProductId(prod.ProductId)},
				{"cents", cents},
				{"chips", prod.CreditsTotal},
				{"view", AnalyticsConfig.LastStoreViewSource}
			});
		
			PlayerPrefs.SetInt(PLAYER_PREFS_FIRST_PURCHASE, 1);
			PlayerPrefs.Save();
		}
		
		// The revenue events below fire for every validated purchase, whether it is the first or
		// not.
		UniversalAnalyticsManager.Instance.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FACEBOOK_PURCHASE_PURCHASED),
			new Dictionary<string,string>{
				{"adxParam1", cents.ToString()},
				{"adxParam2", "USD"},
				{"saleAmount", cents.ToString()},
			}
		);
                
        LeanplumManager.Instance.TrackRevenue(cents / 100d, new Dictionary<string,object>{
				{"productId", GetShortProductId(prod.ProductId)},
				{"cents", cents},
				{"chips", prod.CreditsTotal},
				{"view", AnalyticsConfig.LastStoreViewSource}
			});
		
		FB.LogPurchase((float)prod.USDAmount, null);
	}
}

void SendSpinPurchaseFailureBIEvent(string productId, string spinToken, ErrorCodes errorCode, string errorString)
{
	IapProduct prod = GetIAPProductWithIdentifier(productId);
	// For an unknown product, the amount is an empty string and the cents are 0.
	string usdAmount = prod == null ? string.Empty : prod.USDAmount.ToString();
	
	UniversalAnalyticsManager.Instance.LogEventWithParameters(
		ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PurchaseFailed),
		new Dictionary<string,string>{{"st3", usdAmount}, {"v", usdAmount}}
	);
	
	int cents = prod == null ? 0 : Mathf.RoundToInt((float)prod.USDAmount * 100);
	
	LeanplumManager.Instance.Track(LeanplumEventId.SPIN_PURCHASE_FAILURE, new Dictionary<string, object> {
		{"productId", GetShortProductId(productId)},
		{"cents", cents},
		{"view", AnalyticsConfig.LastStoreViewSource}
	});
}

void SendSpinSuccessBIEvent(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin purchasedPackageSpin)
{
	// A null spin package logs an error and skips all spin analytics.
	if (purchasedPackageSpin == null)
	{
		PSLog.LogError("There was an error retreiving purchase package spin, it was returned as null!");
		return;
	}

	int multiplier = purchasedPackageSpin.PurchaseWheelResult.SpinMultiplier;
	IapProduct prod = GetIAPProductWithIdentifier(productId);
	
	UniversalAnalyticsManager.Instance.LogEventWithParameters(
		ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PurchaseWheelWheelSpin),
		new Dictionary<string,string>{{"st3", multiplier.ToString()}, {"v", multiplier.ToString()}},
		new Dictionary<string, string>() {{"purchase_bundle", prod == null ? string.Empty : prod.USDAmount.ToString()}}
	);
	
	// Falls back to 0 cents when the product ID is not in the list, so the tracked revenue is 0 as
	// well.
	int cents = prod == null ? 0 : Mathf.RoundToInt((float)prod.USDAmount * 100);
	
	LeanplumManager.Instance.Track(LeanplumEventId.SPIN_PURCHASE_SUCCESS, new Dictionary<string, object> {
		{"productId", GetShortProductId(productId)},
		{"cents", cents},
		{"pbwmultiplier", multiplier.ToString()},
		{"view", AnalyticsConfig.LastStoreViewSource}
	});
	LeanplumManager.Instance.TrackRevenue(cents / 100d, new Dictionary<string,object>{
		{"productId", GetShortProductId(productId)},
		{"cents", cents},
		{"pbwmultiplier", multiplier.ToString()},
		{"view", AnalyticsConfig.LastStoreViewSource}
	});
}

void SendPurchaseFailureBIEvent(string productId, ErrorCodes errorCode, string errorString)
{
	IapProduct prod = GetIAPProductWithIdentifier(productId);
	string currentView = ViewManager.GetInstance().GetTopViewName();
	string chips = prod != null ? prod.CreditsTotal.ToString() : string.Empty;
	Dictionary<string, string> parameters = new Dictionary<string, string>
	{
		{ "GameView", currentView },
		{ "chips", chips }
	};
	// ErrorStr is added only when there is a message. Callers such as PurchaseProduct's
	// CANT_MAKE_PAYMENTS path pass null.
	if (errorString != null)
	{
		parameters.Add("ErrorStr", errorString);
	}

	int cents = prod == null ? 0 : Mathf.RoundToInt((float)prod.USDAmount * 100);

	// A cancel is logged with the cents as v, while other failures are logged with the error
	// code's number as v. In both cases an unknown product gets "-1" as st3.
	if (errorCode == UniversalIAPManager.ErrorCodes.USER_CANCEL)
	{
		UniversalAnalyticsManager.Instance.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.USER_CANCELED_PURCHASE),
			new Dictionary<string,string>{
				{"st2", AnalyticsConfig.LastStoreViewSource}, 
				{"st3", prod == null ? "-1" : UniversalIAPManager.GetShortProductId(prod.ProductId)}, 
				{"v", cents.ToString()}
			},
			parameters
		);
		
		LeanplumManager.Instance.Track(LeanplumEventId.IN_APP_PURCHASE_CANCELLED, new Dictionary<string, object> {
			{"productId", GetShortProductId(prod == null ? productId : prod.ProductId)},
			{"cents", cents},
			{"chips", chips},
			{"view", AnalyticsConfig.LastStoreViewSource}
		});
	}
	else
	{
		UniversalAnalyticsManager.Instance.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Monetization_Error),
			new Dictionary<string,string>
			{
				{"st2", AnalyticsConfig.LastStoreViewSource}, 
				{"st3", prod == null ? "-1" : UniversalIAPManager.GetShortProductId(prod.ProductId)}, 
				{"v", errorCode.AsInt().ToString()}
			},
			parameters
		);
		
		LeanplumManager.Instance.Track(LeanplumEventId.IN_APP_PURCHASE_FAILURE, new Dictionary<string, object> {
			{"productId", GetShortProductId(prod == null ? productId : prod.ProductId)},
			{"cents", cents},
			{"chips", chips},
			{"view", AnalyticsConfig.LastStoreViewSource}
		});
	}
}

private IapProduct GetIAPProductWithIdentifier(string productId)
{
	foreach (IapProduct prod in iapProducts)
	{
		// The match ignores case, unlike GetStoreProduct and the recovered-purchase dictionary,
		// which compare exactly. Returns the first match, or null when there is none.
		if (0 == string.Compare(prod.ProductId, productId, true))
		{
			return prod;
		}
	}
	return null;
}

private DorveRo.Network.Models.KontagentClientInfo GetKontagentClientInfo()
{
	string senderId = UniversalAnalyticsManager.Instance.Kontagent_SenderId;
            
	// The device type is Tablet or Phone depending on Device.IsRunningOnTablet.
	return new DorveRo.Network.Models.KontagentClientInfo
	{
		SenderId = senderId,
		DeviceType = Device.IsRunningOnTablet() ? DorveRo.Network.Models.DeviceType.Tablet : DorveRo.Network.Models.DeviceType.Phone,
	};
}
}
