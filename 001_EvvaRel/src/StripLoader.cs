/*
 * Starts a strip loader that needs both the view data and the base loader's ready signal. A shared
 * launchReady flag records whichever arrives first, and the second arrival calls
 * readyToLoadCallback with the data.
 */
using UnityEngine;
using System;

public class StripLoader : ViewLoader
{
	public StripLoader() : base()
	{
	}
	public void StartLoader(Action completionCallback = null, Action<string, object> readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0, float minWaitDelay = 0)
	{
		bool launchReady = false;
		string launchGameName = null;
		object launchGameState = null;

		viewDataGrabber.GetViewData("strip", delegate(string validatedGameName, object validatedGameState) 
		{
			// If the base loader signalled first, the data goes straight out; otherwise it is
			// stored for that signal.
			if (launchReady)
			{
				readyToLoadCallback(validatedGameName, validatedGameState);
			}
			else
			{
				launchReady = true;
				launchGameName = validatedGameName;
				launchGameState = validatedGameState;
			}
		});

		StartLoader(completionCallback, delegate()
			{
				// Uses the stored name and state when the data arrived earlier; otherwise it marks
				// readiness for the data callback.
				if (launchReady)
				{
					readyToLoadCallback(launchGameName, launchGameState);
				}
				else
				{
					launchReady = true;
				}
			}, waitingForLoadCallback, minStartDelay, minWaitDelay);
	}
}
