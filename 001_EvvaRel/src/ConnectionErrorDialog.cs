/*
 * Shows a connection error and tracks how long it takes to recover. Awake subscribes to the
 * network manager's error and restored events, and OnDestroy unsubscribes from them. OK runs
 * retryAction, and each later network error resets the dialog so the player can try again. When
 * the network is restored, the length of the outage is logged and the dialog is dismissed.
 */
using System;
using System.Diagnostics;
using System.Collections;

using Trace = System.Diagnostics.Trace;
using System.Collections.Generic;

using UnityEngine;

using DorveRo.Network;
using DorveRo.Analytics;

public class ConnectionErrorDialog : Dialog 
{
	private float retryTime;
	private float connectionErrorTimer;
	private const float MIN_CHECK_TIME = 1f;
	public Action retryAction;

	protected override void Awake()
	{
		base.Awake();

		Singleton<INetworkManager, NetworkManager>.Instance.OnNetworkError += OnNetworkError;
		Singleton<INetworkManager, NetworkManager>.Instance.OnNetworkRestored += OnNetworkRestored;

		// This marks the start of the outage; OnNetworkRestored logs the time elapsed since this
		// point.
		connectionErrorTimer = Time.realtimeSinceStartup;

		Singleton<UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Event_Connection_Error));
	}

	private void OnNetworkRestored()
	{
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Event_Connection_Restored),
				new Dictionary<string, string> { { "v", AnalyticsConfig.GetAnalyticsTime(Time.realtimeSinceStartup - connectionErrorTimer) } },
				null);

		DialogManager.GetInstance().DismissDialog();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Singleton<INetworkManager, NetworkManager>.Instance.OnNetworkError -= OnNetworkError;
		Singleton<INetworkManager, NetworkManager>.Instance.OnNetworkRestored -= OnNetworkRestored;
	}

	private void OnNetworkError(Action dismissedCallback)
	{
		// Unity reports a destroyed object as null, so an error raised after destruction is
		// ignored.
		if (gameObject == null)
			return;

		if (!gameObject.activeSelf)
			gameObject.SetActive(true);

    StartCoroutine(coResetDialog());
	}

	public override void OnOk()
	{
		if (GuiWidgetManager.GetInstance().IsInputEnabled())
		{
			okButtonComp.SetButtonEnabled(false); // prevent double tap
			this.SetMessage(false, "Checking connection...");
			retryTime = TimeManager.GetInstance().RealTime;
			if (retryAction != null) retryAction();
		}
	}

	/* Re-enables the OK button and shows the failure message. */
  private IEnumerator coResetDialog()
  {
		// This keeps "Checking connection..." on screen for at least MIN_CHECK_TIME after a retry,
		// measured on TimeManager's clock. A retry at 10.2 followed by an error at 10.5 waits
		// until 11.2 before resetting.
		while (TimeManager.GetInstance().RealTime - retryTime < MIN_CHECK_TIME)
			yield return null;

    okButtonComp.SetButtonEnabled(true);
    SetMessage(false, "Unable to connect to myVegas!\n\nCheck your internet connection,\nand tap OK.");
  }
}
