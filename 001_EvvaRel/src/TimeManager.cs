using System.Collections;
using DorveRo.Network;
using UnityEngine;

/// <summary>
/// The game clock: DeltaTime is the frame's time while game time runs and zero while it is
/// paused (dialogs pause it); RealTime never stops.
/// </summary>
public class TimeManager : Manager
{
	private static TimeManager instance;

	private bool gameTimePaused;

	public static TimeManager GetInstance()
	{
		return GetInstance<TimeManager>(ref instance);
	}

	public float DeltaTime
	{
		get { return gameTimePaused ? 0f : Time.deltaTime; }
	}

	public float RealTime
	{
		get { return Time.realtimeSinceStartup; }
	}

	public bool IsGameTimePaused
	{
		get { return gameTimePaused; }
	}

	public void PauseGameTime(bool pause = true)
	{
		gameTimePaused = pause;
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
