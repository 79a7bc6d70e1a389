/*
 * Keeps a frame delta for UI that does not depend on Time.timeScale: Init seeds the real-time
 * clock, and Update recomputes deltaTime from it.
 */
using UnityEngine;

public static class tk2dUITime
{
	private static double lastRealTime;
	private static float _deltaTime = 1.0f / 60.0f;

	public static float deltaTime
	{
		get { return _deltaTime; }
	}

	public static void Init()
	{
		lastRealTime = Time.realtimeSinceStartup;
		_deltaTime = Time.maximumDeltaTime;
	}

	public static void Update()
	{
		float time = Time.realtimeSinceStartup;
		// A near-zero time scale would make the division below blow up, so real elapsed time is
		// used instead, capped at 1/15 second.
		if (Time.timeScale < 0.001f)
		{
			_deltaTime = Mathf.Min(1.0f / 15.0f, (float)(time - lastRealTime));
		}
		else
		{
			// Dividing by timeScale undoes scaling, so 0.01 seconds at scale 0.5 gives 0.02
			// seconds.
			_deltaTime = Time.deltaTime / Time.timeScale;
		}
		lastRealTime = time;
	}
}
