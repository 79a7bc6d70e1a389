/*
 * Prompts the player to log in with Facebook and records where the prompt came from. Awake caches
 * the login button and routes cancel to the benefits dialog. It also subscribes to the Facebook
 * manager's login-cancelled event and writes an analytics trace. OnDestroy removes that
 * subscription.
 */
using UnityEngine;
using DorveRo.Network;
using DorveRo.Slots;
using DorveRo.Analytics;

public class FacebookLoginDialog : Dialog {

	private ScalingButton m_logIntoFacebookBtn;

	public FacebookLoginDialog() : base() {

	}

	protected override void Awake ()
	{
		base.Awake ();

		shouldAnimateOut = false;
		m_logIntoFacebookBtn = GameObjectUtils.GetChildGameObjectByName(BodyObject,"NP-logIntoFacebookBtn").GetComponent<ScalingButton>();

		cancelCallback = OnFacebookLoginCanceled;

		// The singleton's event holds a reference to this dialog, so OnDestroy must unsubscribe or
		// a later cancel would reach a destroyed button.
		DorveRo.Social.FacebookManager.Instance.OnLoginCancelled += OnLoginCancelled;
		DorveRo.Social.FacebookManager.Instance.LastFacebookConnectSource = "Login_Dialog";
	    // The trace message carries the connect source and location as st2 and st3 fields, under
	    // an analytics category named for the login dialog.
	    System.Diagnostics.Trace.Write("st2:" + DorveRo.Social.FacebookManager.Instance.LastFacebookConnectSource + ";" + "st3:" + DorveRo.Social.FacebookManager.Instance.LastFacebookConnectLocation, "analytics/" + TrackingCommon.FB_LOGIN_DIALOG);
	}

	void OnLoginCancelled()
	{
		// Re-enables the login button after a cancelled login so it can be pressed again.
		m_logIntoFacebookBtn.SetButtonEnabled(true);
	}

	private void OnFacebookSdkLoginFailed()
	{
		m_logIntoFacebookBtn.SetButtonEnabled(true);
	}
	
	protected override void OnDestroy()
	{
		DorveRo.Social.FacebookManager.Instance.OnLoginCancelled -= OnLoginCancelled;
		
		base.OnDestroy ();
	}

	public void OnFacebookLoginCanceled(Dialog dialog) {

		// The benefits dialog is tagged FacebookLogin, so a later DismissDialogsWithTag for that
		// tag also closes it.
		DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookBenefitsDialog", null, DialogManager.DialogTagEnum.FacebookLogin);
	}
}
