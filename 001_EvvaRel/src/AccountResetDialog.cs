/*
 * Shows the support code under the dialog's message and offers two paths: retry reconnects once
 * the dialog is dismissed, while reset opens a confirmation dialog that either resets and
 * reconnects or, on cancel, reopens the account reset dialog.
 */
using UnityEngine;

using DorveRo.Slots;

public class AccountResetDialog : Dialog
{
	protected override void Awake()
	{
		base.Awake();

	    SetMessage(false, GetMessage() + "\n" + PlayerProgressManager.GetInstance().GetAccountSupportCode());
	}

	public void RetryButtonPressed()
	{
		// The reconnect waits for dismissal, which OnClose starts below.
		SetDismissedCallback(() =>
		{
			Bootstrap.Instance.Reconnect();
		});
		OnClose();
	}

	public void ResetAccountButtonPressed()
	{
		shouldAnimateOut = false; // let the new popup handle this
		OnClose();
		DialogManager.GetInstance().ShowDialog(
			false,
			"RESET ACCOUNT?",
			"Are you sure you want to reset your account?\n\nAll game progress will be lost.",
			null,
			-1f,
			false,
			1f,
			"Reset",
			"Cancel",
			(dialog) => // ok callback
			{
				// Progress is reset before reconnecting, so the new session starts from the reset
				// account.
				PlayerProgressManager.GetInstance().ResetAccount();
				Bootstrap.Instance.Reconnect();
			},
			(dialog) => // cancel callback
			{
				NetworkEventHandler.GetInstance().ShowAccountResetDialog();
			},
			dialogTag: DialogManager.DialogTagEnum.None,
			loadCallback: (dialog) => dialog.SetDismissedCallback(() => {
				dialog.shouldAnimateOut = false;
			})
		);
	}
}
