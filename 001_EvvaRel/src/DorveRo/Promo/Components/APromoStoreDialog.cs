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
	}
}
