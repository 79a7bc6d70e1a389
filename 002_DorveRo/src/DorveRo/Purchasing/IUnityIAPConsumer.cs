/*
 * Callbacks from the purchasing layer into game code: product catalog arrival, and completed,
 * recovered and failed purchases. Completed and recovered purchases also pass in an action for
 * signalling consumption.
 */
using System;
using UnityEngine.Purchasing;

namespace DorveRo.Purchasing
{
	public interface IUnityIAPConsumer
	{
		void OnReceiveProducts(ProductCollection productCollection);
		void OnPurchaseComplete(Product product, Action onConsumptionComplete, bool isAttemptedForceRecovery = false);
		void OnPurchaseRecovered(Product product, Action onConsumptionComplete);
		void OnPurchaseFailure(Product product, PurchaseFailureReason error);
	}	
}
