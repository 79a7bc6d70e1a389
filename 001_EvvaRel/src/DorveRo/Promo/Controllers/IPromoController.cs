/*
 * Controls a promo view: initialize it with an optional object and a bundle-update callback, then
 * show, hide or release it. It also exposes the IDs, bundle name, purchaser flag and close
 * callbacks.
 */
using System;
using DorveRo.Promo.ObjectAdapters;

namespace DorveRo.Promo.Controllers
{
	public interface IPromoController
	{
		string GetPromoID();
		string GetGroupID();
		string GetBundleName();
		void InitializeView(IPromoObject promoObject = null, Action<string> updateBundleCallback = null);
		void ShowView(string viewModel = "");
		void ReleaseView();
		void HideView();
		bool HasView();
		bool IsPurchaser { get; }
		void RegisterCloseActions(Action onClosedCallback = null);
		IPromoObject View { get; }
	}
}
