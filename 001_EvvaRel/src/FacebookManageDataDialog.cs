/*
 * Lets a player whose device progress and Facebook-account progress differ pick which to keep.
 * Awake caches both buttons and six value labels. When the network holds a CredentialsPreview,
 * Awake fills the server column from the Facebook progress and the device column from the
 * anonymous progress. Start wires the buttons. Overwrite locks input and asks the network to
 * associate Facebook with the destructive migration strategy. Keeping the Facebook data closes the
 * dialog, reconnects through Bootstrap and clears current quests.
 */
using UnityEngine;
using System;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Slots;

public class FacebookManageDataDialog : Dialog {

	private ScalingButton m_mergeProgressButton;
	private ScalingButton m_overwriteProgressButton;
	private tk2dTextMesh m_serverLoyalty;
	private tk2dTextMesh m_serverVipLevel;
	private tk2dTextMesh m_serverChips;
	private tk2dTextMesh m_deviceLoyalty;
	private tk2dTextMesh m_deviceVipLevel;
	private tk2dTextMesh m_deviceChips;
	
	public FacebookManageDataDialog() : base() {

	}

	protected override void Awake ()
	{
		base.Awake ();
		
		m_mergeProgressButton = GameObjectUtils.GetChildGameObjectByName(BodyObject,"InnerContentArea/NP-mergeProgressBtn").GetComponent<ScalingButton>();
		m_overwriteProgressButton = GameObjectUtils.GetChildGameObjectByName(BodyObject,"InnerContentArea/NP-overwriteProgressBtn").GetComponent<ScalingButton>();

		m_serverLoyalty = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ServerAccount/AccountData/LoyaltyValueText").GetComponent<tk2dTextMesh>();
		m_serverVipLevel = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ServerAccount/AccountData/VIPLevelValueText").GetComponent<tk2dTextMesh>();
		m_serverChips = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/ServerAccount/AccountData/ChipsValueText").GetComponent<tk2dTextMesh>();
		m_deviceLoyalty = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/DeviceAccount/AccountData/LoyaltyValueText").GetComponent<tk2dTextMesh>();
		m_deviceVipLevel = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/DeviceAccount/AccountData/VIPLevelValueText").GetComponent<tk2dTextMesh>();
		m_deviceChips = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/DeviceAccount/AccountData/ChipsValueText").GetComponent<tk2dTextMesh>();
		// The as cast leaves null when the preview has another type, and the labels then keep
		// their prefab text.
		CredentialsPreview credentialsPreview = DorveRo.Network.NetworkManager.Instance.CredentialsPreview as CredentialsPreview;
		if (credentialsPreview != null)
		{
			CredentialsPreview.Progress serverProgress = credentialsPreview.FacebookProgress;
			CredentialsPreview.Progress deviceProgress = credentialsPreview.AnonymousProgress;
			// Loyalty and credits are cast to long for the setters, while Level is passed as it
			// is.
			SetServerValues((long)serverProgress.Balances.Loyalty, serverProgress.Level, (long)serverProgress.Balances.Credits);
			SetDeviceValues((long)deviceProgress.Balances.Loyalty, deviceProgress.Level, (long)deviceProgress.Balances.Credits);
		}
	}

	protected override void Start ()
	{
		base.Start ();
		// Handlers are attached in Start, after Awake has found both buttons.
		m_overwriteProgressButton.ButtonPressedEvent += OverwriteDataButtonPressed;
		m_mergeProgressButton.ButtonPressedEvent += KeepFacebookAccountDataPressed;
	}
	
	void OverwriteDataButtonPressed(BaseButton button)
	{
		// Input is locked before the request is sent so that a second press cannot start another
		// link call while this one is open.
		SetAllButtonsEnabled(false);
		NetworkManager.Instance.LinkAccount_AssociateFacebook(DorveRo.Social.FacebookManager.Instance.AccessToken, 
		                                                        CredentialsRequest.MigrationStrategy_.Destructive,
		                                                        (CredentialsResponse cr) => {
																	// This lambda is the success callback; it re-enables
																	// input too. On failure OnLinkDataRequestFailed re-enables
																	// the buttons so the dialog can be retried or closed.
																	OnLinkDataRequestFailed();
																},
																OnLinkDataRequestFailed);
	}
	
	void KeepFacebookAccountDataPressed(BaseButton button)
	{		
		// The dialog closes first. Reconnect then runs with a callback that goes home once its
		// start-up response arrives. Quests are cleared straight after the call, not inside that
		// callback.
		OnClose(false);
		DorveRo.Slots.Bootstrap.Instance.Reconnect((startUpInfoResponse) => {

			EventManager.OnTransitionToHome();
		});
		QuestManager.GetInstance ().ClearCurrentQuests ();


	}
	
	public void SetServerValues(long loyalty, long vipLevel, long chips)
	{
		// Each value is written as plain digits from long.ToString, unlike the short form the
		// bonus dialog uses.
		tk2dTextMeshUtils.SetText(m_serverLoyalty, loyalty.ToString());
		tk2dTextMeshUtils.SetText(m_serverVipLevel, vipLevel.ToString());
		tk2dTextMeshUtils.SetText(m_serverChips, chips.ToString());
	}

	public void SetDeviceValues(long loyalty, long vipLevel, long chips)
	{
		tk2dTextMeshUtils.SetText(m_deviceLoyalty, loyalty.ToString());
		tk2dTextMeshUtils.SetText(m_deviceVipLevel, vipLevel.ToString());
		tk2dTextMeshUtils.SetText(m_deviceChips, chips.ToString());
	}

	/// <summary>
	/// Besides the two choice buttons, this also switches the back button and GuiWidgetManager
	/// input, so enabling and disabling always affect all of them together.
	/// </summary>
	private void SetAllButtonsEnabled(bool isEnabled)
	{
		GuiWidgetManager.GetInstance().EnableInput(isEnabled);
		m_mergeProgressButton.SetButtonEnabled(isEnabled);
		m_overwriteProgressButton.SetButtonEnabled(isEnabled);
		backButtonComp.SetButtonEnabled(isEnabled);
	}

	private void OnLinkDataRequestFailed()
	{
		SetAllButtonsEnabled(true);
	}

}
