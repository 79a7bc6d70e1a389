using System.Collections;
using DorveRo.Network;
using UnityEngine;

/// <summary>
/// The game clock. Pausing game time stops the engine's scaled time (Time.timeScale 0), so Go's
/// tweens, WaitForSeconds and the particle emitters wait; DeltaTime is the frame's real time, which
/// runs on while the game is paused, so what the dialogs, alerts and effects step by hand with it
/// (EffectsManager.ForceTweenPlay, the chips' emitters at timeScale 0) still moves; RealTime never stops.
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
