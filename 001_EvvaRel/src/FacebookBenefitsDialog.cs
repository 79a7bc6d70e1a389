/*
 * Offers Facebook login. It listens to FacebookManager login, logout and cancel events from Awake
 * until OnDestroy, and in Awake it records "FB_Blocker" as the connect source in a trace message.
 * A successful login or a logout closes the dialog; a cancelled login re-enables the login button.
 */
using UnityEngine;
using DorveRo.Analytics;

public class FacebookBenefitsDialog : Dialog
{
	private ScalingButton logIntoFacebookBtn;
	private GameObject showGirl;
	
	protected override void Awake()
	{
		base.Awake();
		logIntoFacebookBtn = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/NP-facebookLoginButton").GetComponent<ScalingButton>();
		showGirl = GameObjectUtils.GetChildGameObjectByName(BodyObject, "CharacterAnchor");
		DorveRo.Social.FacebookManager.Instance.OnLogin += OnFacebookGameServerLogin;
		DorveRo.Social.FacebookManager.Instance.OnLogout += OnFacebookGameServerLogout;
		DorveRo.Social.FacebookManager.Instance.OnLoginCancelled += OnLoginCancelled;

        DorveRo.Social.FacebookManager.Instance.LastFacebookConnectSource = "FB_Blocker";
 
		// The trace category is "analytics/" followed by the bitwise OR of the tracking handler
		// flags.
		System.Diagnostics.Trace.Write(string.Format("st2:{0};st3:{1}",DorveRo.Social.FacebookManager.Instance.LastFacebookConnectSource, DorveRo.Social.FacebookManager.Instance.LastFacebookConnectLocation), string.Format("analytics/{0}", (TrackingCommon.HIGHROLLERS_HANDLER|TrackingCommon.SWRVE_HANDLER|TrackingCommon.ADOBE_HANDLER|TrackingCommon.ADJUST_HANDLER|TrackingCommon.GAIN_HANDLER).ToString()));

	}
	
	private void OnFacebookSdkLoginFailed()
	{
		logIntoFacebookBtn.SetButtonEnabled(true);
	}
	
	private void OnLoginCancelled()
	{
		logIntoFacebookBtn.SetButtonEnabled(true);
	}
	
	private void OnFacebookGameServerLogin()
	{
		OnClose(false);
	}

	private void OnFacebookGameServerLogout()
	{
		OnClose(false);
	}
	
	
	protected override void Start()
	{
		base.Start();
	}
	
	/// <summary>
	/// These three unsubscriptions match the subscriptions in Awake, so the singleton does not keep
	/// calling back into a destroyed dialog.
	/// </summary>
	protected override void OnDestroy()
	{
		DorveRo.Social.FacebookManager.Instance.OnLogin -= OnFacebookGameServerLogin;
		DorveRo.Social.FacebookManager.Instance.OnLogout -= OnFacebookGameServerLogout;
		DorveRo.Social.FacebookManager.Instance.OnLoginCancelled -= OnLoginCancelled;
		base.OnDestroy();
	}
	
	/// <summary>
	/// Shows or hides the object named CharacterAnchor.
	/// </summary>
	public void ShowCharacter(bool show)
	{
		showGirl.SetActive(show);
	}
}
