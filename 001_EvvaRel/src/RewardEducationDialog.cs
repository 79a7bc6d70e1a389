using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Analytics;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Dialog introduce the trader to the concept of rewards.
/// </summary>
public class RewardEducationDialog : Dialog
{
	protected override void Awake()
	{
		base.Awake();

		// The OK button is hidden when the Rewards view is already loaded, since OK would only
		// move to that view.
		if(ViewManager.GetInstance().GetMainController().IsSubViewCurrentlyLoaded("Rewards"))
		{
			okButton.SetActive(false);
		}
		else
		{
			okButton.SetActive(true);
		}
		
		// Logs the end-of-base-spins funnel event, tagged with the view on top when the dialog
		// opened.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["st3"] = ViewManager.GetInstance().GetTopViewName();
        
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FUNNEL_END_OF_BASE_SPINS), parameters);
	}

	protected override void Start()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_HUD_XP_meter_click_open, 0.5f);

		base.Start();
	}

	protected override IEnumerator coAnimateOut()
	{
		SoundManager.GetInstance().PlaySoundEffect("main",SoundList.SFX_message_click_vanish_generic_V2_flourish,0.5f);

		yield return StartCoroutine (Base_Dialog_coAnimateOut ());
	}

	/// <summary>
	/// Shows the reward menu.
	/// </summary>
	private void ShowRewardView()
	{
		EventManager.OnTransitionToMenu("Rewards", false);
	}

	/// <summary>
	/// Pass through to the appropriate view.
	/// </summary>
	/// <param name="button">The button that calls this event.</param>
	public override void OnOk(BaseButton button)
	{
		// Disabled before the transition so repeated taps cannot start it twice.
		button.SetButtonEnabled(false);
		ShowRewardView();
	}
}
