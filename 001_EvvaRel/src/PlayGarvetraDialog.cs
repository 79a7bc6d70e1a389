/*
 * A dialog whose URL button, subscribed in Awake, logs a store-click analytics event, plays a
 * sound and signals a return to home. It then opens the Android URL stored in the garvetra promo
 * model of SlotsPromoManager and closes all dialogs.
 */
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class PlayGarvetraDialog : Dialog 
{
	private ScalingButton urlButton;

	protected override void Awake()
	{
		base.Awake();
		
		GameObject buttonObject = transform.Find("Body/NP-background/urlButton").gameObject;

		if(buttonObject != null)
		{
			urlButton = buttonObject.GetComponent<ScalingButton>();
			urlButton.ButtonPressedEvent += OnUrlButtonPressed;
		}
	}

	private void OnUrlButtonPressed(BaseButton button)
	{
		DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.MM_Clicked_GooglePlay), new Dictionary<string, string> { { "st2", DorveRo.Analytics.AnalyticsConfig.LastStoreViewSource } }, null);
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, 0.5f, 0f, false, true);
		
		EventManager.OnTransitionToHome();

		string garvetraURL = string.Empty;
		string station = string.Empty;
		try
		{
			station = "GooglePlay";
			// Any exception while reaching the promo info is only logged, so garvetraURL stays
			// empty when it is passed to OpenURL.
			garvetraURL = SlotsPromoManager.GetInstance().garvetraPromoDialogModel.Info.AndroidURL;
		}
		catch
		{
			PSLog.LogError("Could not get" + station + "URL for garvetra promo");
		}
		
		Application.OpenURL(garvetraURL);
		// Called last so that this dialog and any others are dismissed after the URL has been
		// handed off.
		DialogManager.GetInstance().DismissAllDialogs();
	}
}
