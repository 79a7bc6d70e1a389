/*
 * Wraps a shared IUnityIAP service so that products are registered with it before purchases, and
 * keeps a per-product table of spin tokens. The constructor initializes the singleton service with
 * the consumer. Setting Products stores the list and, if the service is not initialized, registers
 * each product as consumable. BuyProduct either buys straight away or registers first and buys in
 * the completion callback. Spin tokens live in their own dictionary and do not touch purchasing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing.Extension;
using System.Diagnostics;
using DorveRo.Network;
using UnityEngine.Purchasing;
using DorveRo.Purchasing;

public class UnityIAPAdapter 
{
	private IUnityIAP unityIAP;
	private IList<IapProduct> iapProducts;
	/// <summary>
	/// True after construction and after every Products assignment; only InitializeUnityIAP clears
	/// it.
	/// </summary>
	private bool isProductConfigDirty;

	private Dictionary<string, string> spinToken = new Dictionary<string, string>();
	
	/// <summary>
	/// Products are registered later through the Products setter, not here.
	/// </summary>
	public UnityIAPAdapter(IUnityIAPConsumer consumer, IPurchasingModule customPurchasingModule = null)
	{
		isProductConfigDirty = true;
		
		unityIAP = Singleton<IUnityIAP, UnityIAPManager>.Instance;
		unityIAP.Initialize(consumer, customPurchasingModule);
	}
	
	public void BuyProduct(IapProduct product)
	{
		var idToPurchase = GetLocalId (product);
		// Registration reruns only when the config is dirty and the service is uninitialized; an
		// initialized service buys directly even with a dirty config.
		if (isProductConfigDirty && !unityIAP.IsInitialized()) 
		{
			Trace.TraceInformation("Need to init UnityIAP because the product config was dirty");
			// The purchase runs only from the success callback, so a failed registration means no
			// purchase.
			InitializeUnityIAP(() => unityIAP.BuyProduct(idToPurchase));
		} 
		else 
		{
			unityIAP.BuyProduct(idToPurchase);
		}
	}
	
	public void RecoverProduct()
	{
	}
		
	private void InitializeUnityIAP(Action onComplete = null)
	{
		Trace.TraceInformation("************************************* INITIALIZING UNITY IAP *************************************");
		unityIAP.BeginAddProducts();
		foreach (IapProduct product in iapProducts) 
		{
			// The local id and store id passed here are both ProductId.
			unityIAP.AddProduct(GetLocalId(product), product.ProductId, ProductType.Consumable);
		}
		unityIAP.EndAddProducts(() => {
			Trace.TraceInformation("!!!INITIALIZE IAP COMPLETE!!!");
			if (onComplete != null) {
				onComplete();
			}
		}, x => {
			switch (x)
			{
			case InitializationFailureReason.PurchasingUnavailable:
				Trace.TraceInformation("Purchasing Unavailable");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Trace.TraceInformation("No Products Available");
				break;
			case InitializationFailureReason.AppNotKnown:
				Trace.TraceInformation("Application Not Known");
				break;
			default:
				Trace.TraceInformation("Something else entirely");
				break;
			}
		});
		isProductConfigDirty = false;
	}
	
	private string GetLocalId(IapProduct product)
	{
		return product.ProductId;
	}
	
	/// <summary>
	/// Any StoreType not listed maps to "Unknown".
	/// </summary>
	public string StoreId 
	{
		get
		{
			switch (AuthenticationUtils.StoreType)
			{
			case StoreType.IOSAppStore:
				return "AppleAppStore";
			case StoreType.GooglePlay:
				return "GooglePlay";
			case StoreType.AmazonStore:
				return "AmazonApps";
			case StoreType.Facebook:
				return "Facebook";
			}
			return "Unknown";
		}
	}
	
	public string GetSpinToken(string productID)
	{
		Trace.TraceInformation("getting spin token, productID: {0}", productID);
		if (spinToken.ContainsKey(productID)) 
			return spinToken[productID];
		
		// Null signals that no token is stored for this product.
		return null;
	}
	
	public bool hasSpinToken(string productID)
	{
		Trace.TraceInformation("looking for spin token, productID: {0}", productID);
		return spinToken.ContainsKey(productID);
	}
	
	/// <summary>
	/// An existing token is never overwritten: adding "t1" then "t2" for one ID returns "t1" both
	/// times.
	/// </summary>
	public string addSpinToken(string productID, string token)
	{
		Trace.TraceInformation("adding spin token, productID: {0}", productID);
		if (!spinToken.ContainsKey(productID))
			spinToken.Add(productID, token);		
		
		return spinToken[productID];
	}
	
	public void removeSpinToken(string productID)
	{
		Trace.TraceInformation("removing spin token, productID: {0}", productID);
		spinToken.Remove(productID);
	}
	
	public IList<IapProduct> Products
	{
		set 
		{
			isProductConfigDirty = true;
			iapProducts = value;
			if (!unityIAP.IsInitialized())
			{
				Trace.TraceInformation("Need to init UnityIAP because products are in and it wasnt initialized");
				InitializeUnityIAP();			
			}
		}
	}
}
