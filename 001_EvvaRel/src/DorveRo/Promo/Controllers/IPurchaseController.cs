/*
 * Raises start, completion and failure events around a purchase.
 */
using System;

namespace DorveRo.Promo.Controllers
{
	public interface IPurchaseController
	{
		event EventHandler OnPurchaseComplete;
		event EventHandler OnPurchaseStart;
		event EventHandler OnPurchaseFail;
	}
}
