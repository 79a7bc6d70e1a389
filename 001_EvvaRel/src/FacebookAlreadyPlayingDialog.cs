/*
 * Runs a Facebook account dialog: it shows the Facebook user's name, profile picture, chip balance
 * and loyalty balance from the Facebook progress in the credentials preview. On Yes, it either
 * reconnects and returns home or, when the Facebook level is lower and more accounts can be
 * linked, opens FacebookManageDataDialog. On No, it logs out of Facebook and closes. Both buttons
 * first disable all input.
 */
using UnityEngine;
using System;
using DorveRo.Analytics;


public class FacebookAlreadyPlayingDialog : Dialog
{
	tk2dTextMesh m_facebookNameText;
	DorveRo.MyVegas.Mobile.Meta.Social.Controllers.ProfilePicController m_profilePic;
	ScalingButton m_yesButton;
	ScalingButton m_noButton;
	tk2dTextMesh m_chipValueText;
	tk2dTextMesh m_loyaltyValueText;
	
	/// <summary>
	/// The child objects are found by fixed paths under BodyObject, so renaming objects in the
	/// prefab breaks these lookups.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		m_facebookNameText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/FacebookInfo/FacebookNameText").GetComponent<tk2dTextMesh>();	
		m_profilePic = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/FacebookInfo/ProfilePicture").GetComponent<DorveRo.MyVegas.Mobile.Meta.Social.Controllers.ProfilePicController>();
		m_yesButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/YesButton").GetComponent<ScalingButton>();
		m_noButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/NoButton").GetComponent<ScalingButton>();
		m_chipValueText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/PlayerValues/ChipAmount/ChipAmountText").GetComponent<tk2dTextMesh>();
		m_loyaltyValueText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/PlayerValues/LoyaltyAmount/LoyaltyAmountText").GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		// The button handlers are attached before base.Start.
		m_yesButton.ButtonPressedEvent += OnYesPlayerAgreesToLogin;
		m_noButton.ButtonPressedEvent += OnNoPlayerWantsToStayLocal;
		
		base.Start();
		
		var facebookUser = DorveRo.Social.FacebookManager.Instance.CurrentUser;
		var facebookCredentialsPreview = ((DorveRo.Network.Models.CredentialsPreview)DorveRo.Network.NetworkManager.Instance.CredentialsPreview).FacebookProgress;

		// Name and picture are filled in only when there is a Facebook user; the balances are
		// always filled in.
		if (facebookUser != null)
		{
			SetFacebookNameText(facebookUser.Name);
			m_profilePic.SetPlayerFacebookInfo(facebookUser, facebookCredentialsPreview.Level);
		}
		SetChipValueText(facebookCredentialsPreview.Balances.Credits);
		SetLoyaltyValueText(facebookCredentialsPreview.Balances.Loyalty);
	}
	
	public void SetFacebookNameText(string text)
	{
		// The name is fitted into a 775 by 150 box.
		tk2dTextMeshUtils.SetTextInBounds(m_facebookNameText, text, new Vector2(775.0f, 150.0f));
	}
	
	public void SetChipValueText(decimal chipValue)
	{
		// The formatted chip count goes on the first line and the upper-cased currency name on the
		// second.
		tk2dTextMeshUtils.SetText(m_chipValueText, Language.FormatNumberWithSperators(chipValue) + "\n" + ConfigManager.Config.CURRENCY_NAME.ToUpper());
	}
	
	public void SetLoyaltyValueText(decimal loyaltyValue)
	{
		tk2dTextMeshUtils.SetText(m_loyaltyValueText, Language.FormatNumberWithSperators(loyaltyValue) + "\nLOYALTY");
	}

	
	private void OnYesPlayerAgreesToLogin(BaseButton button)
	{
		SetAllButtonsEnabled(false);
		OnClose(true);
		
		var credentialsPreview = DorveRo.Network.NetworkManager.Instance.CredentialsPreview as DorveRo.Network.Models.CredentialsPreview;
		// If the Facebook account's level is equal to or higher than the anonymous level, the game
		// reconnects, goes home once the reconnect completes, and clears the current quests.
		if (credentialsPreview != null && credentialsPreview.FacebookProgress.Level >= credentialsPreview.AnonymousProgress.Level)
		{
			button.transform.localScale = Vector3.one; DorveRo.Slots.Bootstrap.Instance.Reconnect(sti => {
				EventManager.OnTransitionToHome();
			});
			QuestManager.GetInstance().ClearCurrentQuests();
		}
		else if (credentialsPreview.CanAssociateAdditionalAccounts)
		{
			// Otherwise, if linking more accounts is allowed, the manage-data dialog is loaded
			// from the "main" bundle and tagged FacebookLogin.
			DialogManager.GetInstance().ShowDialogInAssetBundle("main",
				"prefabs/Dialogs/FacebookManageDataDialog",
				null,
				DialogManager.DialogTagEnum.FacebookLogin);			
		}
		else 
		{
			// If the link limit has been reached, the same reconnect path is taken as when the
			// Facebook level is equal or higher.
			PSLog.LogWarning(this, "Account link limit has been reached.");
			button.transform.localScale = Vector3.one; DorveRo.Slots.Bootstrap.Instance.Reconnect(sti => {
				EventManager.OnTransitionToHome();
			});
			QuestManager.GetInstance().ClearCurrentQuests();
		}
	}

	void SetAllButtonsEnabled(bool isEnabled)
	{
		GuiWidgetManager.GetInstance().EnableInput(isEnabled);
		m_yesButton.SetButtonEnabled(isEnabled);
		m_noButton.SetButtonEnabled(isEnabled);
	}
	
	private void OnNoPlayerWantsToStayLocal(BaseButton button)
	{

		SetAllButtonsEnabled(false);
		// The view is unlocked and Facebook is logged out before the dialog closes.
		EventManager.OnUnlockView();
		System.Diagnostics.Trace.TraceInformation("********>      Before CancelLinkDeviceAccountToFacebook");
		DorveRo.Social.FacebookManager.Instance.Logout();
		System.Diagnostics.Trace.TraceInformation("********>      after CancelLinkDeviceAccountToFacebook");
		OnClose(true);
		System.Diagnostics.Trace.TraceInformation("********>      after Close");


	}
	
	/// <summary>
	/// Returns true without closing the dialog or pressing either button.
	/// </summary>
	protected override bool OnBackButtonPressed()
	{
		return true;
	}
}
