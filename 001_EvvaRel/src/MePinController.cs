/*
 * Drives a profile pin. On start it shows the signed-in social user's picture with the player's
 * level, or a default image with the level when no user is signed in. PopupMePin and PopdownMePin
 * scale the pin to full size or to zero over half a second, with easing that overshoots. A press
 * on the attached ScalingButton is forwarded to ButtonPressedCallback.
 */
using UnityEngine;
using System.Collections;

public class MePinController : MonoBehaviour 
{
	private DorveRo.MyVegas.Mobile.Meta.Social.Controllers.ProfilePicController profilePicture;
	private ScalingButton button;
	
	/// <summary>
	/// Only this class reads the callback; while it is unset, presses are ignored.
	/// </summary>
	public System.Action ButtonPressedCallback { private get; set; }
	
	protected virtual void Awake()
	{
		// Get our components
		profilePicture = gameObject.GetComponent<DorveRo.MyVegas.Mobile.Meta.Social.Controllers.ProfilePicController>();
		button = gameObject.GetComponent<ScalingButton>();
		button.ButtonPressedEvent += MePinPressed;
	}
	
	protected virtual void Start()
	{
		// Both a logged-in state and a current user are required; otherwise the default image is
		// shown.
		if (DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.IsLoggedIn &&
		    DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.CurrentUser != null)
		{
			profilePicture.SetPlayerFacebookInfo(DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager,
			                                     DorveRo.Social.FacebookManager>.Instance.CurrentUser,
			                                     PlayerProgressManager.GetInstance().currentLevel);
		}
		else
		{
			profilePicture.PlayerLevel = PlayerProgressManager.GetInstance().currentLevel;
			profilePicture.ShowDefaultUserImage();
		}
	}
	
	#region PopMePin
	public void PopupMePin() 
	{
		// Started by name string, so Unity looks the coroutine up by its method name.
		StartCoroutine("coPopupMePin");
	}
	
	public IEnumerator coPopupMePin() 
	{
		var tween = gameObject.transform.scaleTo(.5f, Vector3.one, false);
		tween.easeType = GoEaseType.BackOut;
		yield return StartCoroutine(tween.waitForCompletion());
	}
	#endregion
	
	#region PopdownMePin
	public void PopdownMePin() 
	{
		StartCoroutine("coPopdownMePin");
	}
	
	public IEnumerator coPopdownMePin() 
	{
		var tween = gameObject.transform.scaleTo(.5f, Vector3.zero, false);
		tween.easeType = GoEaseType.BackIn;
		yield return StartCoroutine(tween.waitForCompletion());
	}
	#endregion 
	
	public void MePinPressed(BaseButton button)
	{
		// We want to pass our event to the window
		if(ButtonPressedCallback != null)
		{
			ButtonPressedCallback();
		}
	}
}
