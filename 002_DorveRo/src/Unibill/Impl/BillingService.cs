/*
 * Shared billing types: biller initialisation states, the store platforms a biller can target, and
 * Samsung modes. The interfaces cover driving a store through initialise, purchase, finish and
 * restore, posting HTTP requests, and getting raw per-platform store interfaces.
 */
using UnityEngine;
using Uniject;

namespace Unibill.Impl
{		
	public enum BillerState {
		NOT_INITIALISED,
		INITIALISING,
		INITIALISED,
		INITIALISED_WITH_ERROR,
		INITIALISED_WITH_CRITICAL_ERROR,
	}

	public enum BillingPlatform {
		GooglePlay,
		AmazonAppstore,
		SamsungApps,
		AppleAppStore,
		MacAppStore,
		WindowsPhone8,
		Windows8_1,
		UnityEditor,
	}

	public enum SamsungAppsMode {
		PRODUCTION,
		ALWAYS_SUCCEED,
		ALWAYS_FAIL
	}

	public interface IBillingService {
		void initialise(IBillingServiceCallback biller);
		void purchase(string item, string developerPayload);
		void finishTransaction(PurchasableItem item, string transactionId);
		void restoreTransactions();
	}

	public interface IHTTPClient {
		/// <summary>
		/// With params, callers can pass any number of PostParameter values, including none.
		/// </summary>
		void doPost (string url, params PostParameter[] parameters);
	}

	public interface IRawBillingPlatformProvider {
		IRawGooglePlayInterface getGooglePlay();
		IRawAmazonAppStoreBillingInterface getAmazon();
		IStoreKitPlugin getStorekit();
		IRawSamsungAppsBillingService getSamsung();
		ILevelLoadListener getLevelLoadListener();
		/// <summary>
		/// This is the only getter that needs an argument, an IUtil.
		/// </summary>
		IHTTPClient getHTTPClient (IUtil util);
	}
}
