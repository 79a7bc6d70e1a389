using System;
using UnityEngine;

namespace DorveRo.Meta.DoubleXP
{
	/// <summary>
	/// Offers the double-XP product: the OK button buys it, and onDialogAction then learns whether
	/// credits were bought (true once the purchase succeeds, false when the dialog is closed without
	/// buying). onClose runs when the dialog is gone.
	/// </summary>
	public class DoubleXPInfoDialog : Dialog
	{
		private IapProduct product;
		private Action<bool> onDialogAction;
		private bool bought;

		public void Setup(IapProduct product, Action<bool> onDialogAction, Action onClose)
		{
			this.product = product;
			this.onDialogAction = onDialogAction;
			SetDismissedCallback(() =>
			{
				if (!bought && this.onDialogAction != null)
				{
					this.onDialogAction(false);
				}
				if (onClose != null)
				{
					onClose();
				}
			});
			// Without the product there is nothing to buy, so the dialog only informs.
			if (okButton != null)
			{
				okButton.SetActive(product != null);
			}
			SetOkCallback(BuyProduct);
		}

		private void BuyProduct(Dialog dialog)
		{
			if (product == null)
			{
				return;
			}
			IAPPurchaser.BuyCredits(product, null, () =>
			{
				bought = true;
				if (onDialogAction != null)
				{
					onDialogAction(true);
				}
			});
		}
	}
}
