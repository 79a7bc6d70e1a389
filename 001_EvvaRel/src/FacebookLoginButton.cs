/*
 * Points a sibling ScalingButton's message at this object's LoginToFacebookPressed, which starts
 * login through the shared manager singleton and then runs an optional callback set through
 * SetButtonCallback.
 */
using DorveRo.Social;
using System;
using UnityEngine;


public class FacebookLoginButton : MonoBehaviour
{
	private Action buttonCallback;

	// Use this for initialization
	void Start()
	{
		ScalingButton button = GetComponent<ScalingButton>();
		button.messageName = "LoginToFacebookPressed";
		button.targetObject = gameObject;
	}
	
	public void LoginToFacebookPressed()
	{
		Singleton<IFacebookManager, FacebookManager>.Instance.Login();

		if (buttonCallback != null)
		{
			buttonCallback();
		}
	}

	public void SetButtonCallback(Action callback)
	{
		buttonCallback = callback;
	}
}
