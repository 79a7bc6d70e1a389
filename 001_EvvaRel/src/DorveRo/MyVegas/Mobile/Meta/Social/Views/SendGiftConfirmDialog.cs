/*
 * Confirmation dialog for a gift that shows the amount, the recipient's name and a profile
 * picture. GiftAmount and PlayerName push their values into the text meshes on assignment, and the
 * amount is formatted in short form with two decimals. The picture comes either from cloning an
 * existing ProfilePicController or from a Facebook user and level; both overloads reject null with
 * a logged error and leave the picture unchanged.
 */
using DorveRo.Social;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using System;
using System.Diagnostics;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	class SendGiftConfirmDialog : Dialog
	{
		[SerializeField]
		private ProfilePicController picController;

		[SerializeField]
		private tk2dTextMesh chipAmountTextMesh;

		[SerializeField]
		private tk2dTextMesh playerNameTextMesh;

		[NonSerialized]
		private int giftAmountVal;

		[NonSerialized]
		private string playerName;

		public int GiftAmount
		{
			get{ return giftAmountVal;}
			set{ 
				giftAmountVal = value;
				UpdateChipTextObj(giftAmountVal);
			}
		}

		public string PlayerName
		{
			get{ return playerName;}
			set{ 
				playerName = value;
				UpdatePlayerNameTextObj(playerName);
			}
		}

		protected override void Awake()
		{
			if (chipAmountTextMesh != null)
			{
				// Shows the current GiftAmount, which is 0 unless it was assigned before Awake.
				tk2dTextMeshUtils.SetText(chipAmountTextMesh, NumberFormatter.FormatNumber(GiftAmount, NumberFormatter.FORMATTING.SHORT, 2));
			}
			base.Awake();
		}

		void UpdateChipTextObj(int newChipAmount)
		{
			if (chipAmountTextMesh != null)
			{
				tk2dTextMeshUtils.SetText(chipAmountTextMesh, NumberFormatter.FormatNumber(GiftAmount, NumberFormatter.FORMATTING.SHORT, 2));
			}
		}
		void UpdatePlayerNameTextObj(string newName)
		{
			if (playerNameTextMesh != null)
			{
				tk2dTextMeshUtils.SetText(playerNameTextMesh, newName);
			}
		}

		public void SetProfilePicController(ProfilePicController newProfilePicController){

			if (newProfilePicController == null) { 
				Trace.TraceError("Can't set profile pic controller to null, check that you have a valid object!");
				return;
			}
			picController.Clone(newProfilePicController);
		}

		public void SetProfilePicController(IFacebookUser fbUserInfo, int playerLevel){
			if (fbUserInfo == null) {
				Trace.TraceError("Can't set profile pic controller with a null FacebookUserInfo, check that it's a valid object!");
				return;
			}
			picController.SetPlayerFacebookInfo(fbUserInfo, playerLevel);
		}
	}
}
