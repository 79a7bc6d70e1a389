using System.Collections;
using DorveRo.Network;
using UnityEngine;

/// <summary>
/// The game clock: pausing game time (dialogs pause it) stops the engine's time scale, so the game's
/// tweens and timed waits stand still; DeltaTime is the frame's time all the same, so what must run
/// while a dialog is up steps with it (EffectsManager.ForceTweenPlay, dialog timers, doobers); RealTime
/// never stops.
/// </summary>
public class TimeManager : Manager
{
	private static TimeManager instance;

	public static TimeManager GetInstance()
	{
		return GetInstance<TimeManager>(ref instance);
	}

	public float DeltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	public float RealTime
	{
		get { return Time.realtimeSinceStartup; }
	}

	public bool IsGameTimePaused
	{
		get { return Time.timeScale == 0f; }
	}

	public void PauseGameTime(bool pause = true)
	{
		Time.timeScale = pause ? 0f : 1f;
	}

	/// <summary>
	/// Waits the given seconds of real time, paused game time or not.
	/// </summary>
	public IEnumerator WaitForSecondsRealTime(float seconds)
	{
		float end = RealTime + seconds;
		while (RealTime < end)
		{
			yield return null;
		}
	}
}
