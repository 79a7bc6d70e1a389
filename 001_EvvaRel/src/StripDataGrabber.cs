/*
 * Supplies strip view data to the loader. It requests fresh strip state from the server when no
 * state is cached, when refetching is enabled in config, or when a refetch is flagged, and
 * otherwise returns the cached state at once.
 */
using System;
using DorveRo.Network.Models.Challenges;
using UnityEngine;

public class StripDataGrabber : ViewDataGrabber
{
	public StripDataGrabber() : base()
	{
	}
	public override void GetViewData(string viewName, Action<string, object> callback)
	{
		// Stays empty when there is no current journey data.
		string journeyUUID = string.Empty;
		StripData stripData = MetaControllers.GetInstance().JourneyController.getCurrentJourneyData();
		if (stripData != null)
		{
			journeyUUID = stripData.ServerId;
		}
		if (PlayerProgressManager.GetInstance().currentStripState == null || ConfigManager.Config.STRIPSTATE_REFETCH_ENABLED
			|| PlayerProgressManager.GetInstance().stripStateIsNeeded)
		{
			DotNetMobileServer.GetInstance().Strip_GetState(delegate(JourneyStateResponse state)
				{
					// Clears the flag and processes the state before the caller sees it.
					PlayerProgressManager.GetInstance().stripStateIsNeeded = false;
					PlayerProgressManager.GetInstance().ProcessNewStripState(state);
					callback(viewName, state);
				}, delegate()
				{
					// On failure the error is only logged and the callback is never invoked.
					PSLog.LogError(this, "Failure getting strip state", true);
				}, journeyUUID, true);
		}
		else
		{
			callback(viewName, PlayerProgressManager.GetInstance().currentStripState);
		}
	} 
}
