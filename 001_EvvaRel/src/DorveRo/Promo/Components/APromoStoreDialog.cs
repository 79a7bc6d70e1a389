using System;
using System.Collections;
using UnityEngine;
using DorveRo.Promo.ObjectAdapters;
using DorveRo.Promo.Controllers;

namespace DorveRo.Promo.Components
{
	/// <summary>
	/// Base for promo store dialogs driven by a PromoStoreController.
	/// </summary>
	public abstract class APromoStoreDialog: PromoDialogObject<PromoStoreController>
	{
		protected APromoStoreDialog(){}

		/// <summary>
		/// Polls once per frame until the controller's products are ready, then runs build.
		/// </summary>
		protected IEnumerator coBuildWhenProductsReady(Action build)
		{
			while (!((PromoStoreController)GetController()).AreProductsReady) { yield return null; }
			build();
		}
	}
}
