/*
 * Confirms the device sync, then decides what follows when the player closes it. The OK callback
 * checks two things: that no accounts were associated yet and that the response awarded a nonzero
 * amount. If both hold, it loads FacebookBonusChipDialog and passes that amount to it once loaded.
 * Otherwise it dismisses all dialogs and transitions home, unless the Rewards subview is loaded.
 */
using UnityEngine;
using DorveRo.Slots;
using DorveRo.Network;

public class FacebookDeviceSyncedDialog : Dialog {

	public FacebookDeviceSyncedDialog() {

	}

	protected override void Awake() {
		base.Awake();

		isOkButtonDismissing = false;
		// OK does not dismiss on its own here, so this callback alone chooses between the bonus
		// dialog and leaving.
		okCallback = OnSuccessDialogClosed;
	}

	public void OnSuccessDialogClosed(Dialog dialog)
	{
		if (DorveRo.Network.NetworkManager.Instance.CredentialsPreview.AnyAccountsAssociated == false && (int)DorveRo.Network.NetworkManager.Instance.CredentialsResponse.CreditsAwarded != 0) 
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookBonusChipDialog", OnFacebookBonusChipDialogLoaded, DialogManager.DialogTagEnum.None);
		}
		else
		{
			DialogManager.GetInstance().DismissAllDialogs();
			if(ViewManager.GetInstance().GetMainController().IsSubViewCurrentlyLoaded("Rewards") == false)
				EventManager.OnTransitionToHome();
		}
	}


	//Callbacks

	private void OnFacebookBonusChipDialogLoaded(Dialog dialog) 
	{

		// The as cast yields null if the loaded prefab carries another Dialog type.
		FacebookBonusChipDialog bonusChipDialog = dialog as FacebookBonusChipDialog;
		bonusChipDialog.SetNumChipsReceived((int)DorveRo.Network.NetworkManager.Instance.CredentialsResponse.CreditsAwarded);

	}



}
