/*
 * Confirms cancelling a purchased reward and sends the cancellation to the server. SetReward
 * supplies the reward, and OK sends its transaction id with a success callback and a failure
 * callback. On success any refund is credited to the loyalty balance with a chip effect. On
 * failure this dialog closes and a generic error dialog opens, configured through a delegate.
 */
using System;
using System.Diagnostics;

using UnityEngine;

using Trace = System.Diagnostics.Trace;
using DorveRo.Network.Models.Purchases;

public class CancelRewardDialog : Dialog
{
		/// <summary>
		/// These are serialized so the inspector can override them; they only feed the warning
		/// text, which reads "5 cancellations every 30 days" with the defaults.
		/// </summary>
		[SerializeField]
		int cancel_cap  = 5;
		[SerializeField]
		int cancel_period  = 30;
		PurchasedReward reward;
		static Action<Dialog> edc;
	protected override void Start()
	{
	  base.Start();
		string message = String.Format("Are you sure you want to cancel this reward? A full refund will be provided. You are only allowed {0} cancellations every {1} days.",cancel_cap,cancel_period);
		SetOkText(false, "Cancel Reward");
		SetCancelText(false, "Keep Reward");
		SetMessage(false, message);
	}
	public override void OnCancel()
	{
		Trace.TraceInformation("User decided not to cancel the reward.");
		if(GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			if (cancelCallback != null) cancelCallback(this);
			DialogManager.GetInstance().DismissDialog();
		}
	}
	public override void OnOk()
	{
		// All three buttons are disabled before the server call so the request cannot be sent
		// twice, and nothing in this class turns them back on.
		okButton.GetComponent<BaseButton>().SetButtonEnabled(false);
		cancelButton.GetComponent<BaseButton>().SetButtonEnabled(false);
		closeButton.GetComponent<BaseButton>().SetButtonEnabled(false);
		if (reward != null) {
			Trace.TraceInformation("User attempted to cancel the reward:" + reward.Name);
			DotNetMobileServer.GetInstance().Rewards_CancelReward(reward.TransactionId,cancelReward,cancelRewardFailure);
		} else {
			// With no reward set through SetReward there is nothing to send, so OK falls back to
			// the base behaviour.
			base.OnOk();
		}
	}
	private void cancelReward(decimal refund) {
		Trace.TraceInformation(String.Format("Reward:{0} transaction:{1} is cancelled with refund:{2}, cost was {3} ", reward.Name, reward.TransactionId, refund, reward.Cost));
		if (refund > 0) {
			// The full decimal refund goes into the balance, but the claim is cast to long, so a
			// refund of 12.75 adds 12.75 and claims 12.
			PlayerProgressManager.GetInstance().SetLoyaltyBalance(PlayerProgressManager.GetInstance().loyaltyBalance + refund);
			EffectsManager.GetInstance().CreateLoyaltyChipsWithClaim(okButton.transform.position, 
				ViewManager.GetInstance().GetMainView().AddLoyaltyClaim((long)refund), EventManager.OnTransitionToPrevious);
		} else {
			base.OnOk();
		}

	}
	private void cancelRewardFailure() {
		Trace.TraceWarning("Cancel reward failed!");
		base.OnOk();
		// The dialog manager invokes this delegate with the error dialog. It hides that dialog's
		// close button, so its OK callback is the only way to close it.
		edc = delegate(Dialog dialog) {
			dialog.SetOkText(false, "OK");
			dialog.SetTitle(false, "OOPS");
			string errorMessage = String.Format("Your request cannot be processed.\nPlease contact {0} for assistance.", 
				Language.Get("MYVEGAS_SUPPORT_URL"));
			dialog.SetMessage(false, errorMessage);
	    dialog.closeButton.SetActive(false);
			dialog.SetOkCallback(delegate(Dialog dialog1) {
				dialog.OnClose(false);
			});
		};
		DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/dialogs/GenericError", edc, DialogManager.DialogTagEnum.None, null, false);
	}
	public void SetReward(PurchasedReward rd)
	{
	  this.reward = rd;
	}
}
