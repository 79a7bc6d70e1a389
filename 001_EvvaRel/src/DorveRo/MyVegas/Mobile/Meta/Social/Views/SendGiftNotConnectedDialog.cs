/*
 * Shown when the player is not logged in to Facebook: it displays the gift amount, 3000 until
 * SetGiftAmount overrides it, and its button starts the Facebook login, saves the amount under the
 * SendGift preference and dismisses every dialog.
 */
using DorveRo.Social;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	class SendGiftNotConnectedDialog : Dialog
	{
		public ScalingButton ConnectToFacebookButton;
		public tk2dTextMesh chipAmountTextMesh;
		public int GiftAmount = 3000;
		protected override void Awake()
		{
			ConnectToFacebookButton.ButtonPressedEvent += OnConnectToFacebookPressed;
			if (chipAmountTextMesh != null)
			{
				tk2dTextMeshUtils.SetText(chipAmountTextMesh, NumberFormatter.FormatNumber(GiftAmount, NumberFormatter.FORMATTING.SHORT, 2));
			}

			base.Awake();
		}

		public void SetGiftAmount(int chips)
		{
			GiftAmount = chips;
			if (chipAmountTextMesh != null)
			{
				tk2dTextMeshUtils.SetText(chipAmountTextMesh, NumberFormatter.FormatNumber(GiftAmount, NumberFormatter.FORMATTING.SHORT, 2));
			}
		}

		void OnConnectToFacebookPressed (BaseButton button)
		{
			FacebookManager.Instance.Login();

			// Saved right after Login is called and before the dialogs are dismissed.
			PlayerPrefs.SetInt("SendGift", GiftAmount);
			DialogManager.GetInstance().DismissAllDialogs();
		}

		public override void OnClose(BaseButton button)
		{
			base.OnClose(button);
		}
	}
}
