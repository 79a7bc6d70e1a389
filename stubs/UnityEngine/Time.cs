// Stands in for the Unity engine's Time and Random: the clock that EngineLoop advances each frame, and random numbers.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float s_LastReal;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		internal static float levelLoadTime;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float realtimeSinceStartup { get { return (float)EngineLoop.s_Clock.Elapsed.TotalSeconds; } }

		internal static void BeginFrame()
		{
			float now = realtimeSinceStartup;
			unscaledDeltaTime = Math.Min(now - s_LastReal, maximumDeltaTime);
			s_LastReal = now;
			unscaledTime += unscaledDeltaTime;
			deltaTime = unscaledDeltaTime * timeScale;
			smoothDeltaTime = frameCount == 0 ? deltaTime : smoothDeltaTime * 0.8f + deltaTime * 0.2f;
			time += deltaTime;
			frameCount++;
		}
	}

	public static class Random
	{
		static System.Random s_Random = new System.Random();

		public static float value { get { return (float)s_Random.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
		/// <summary>
		/// Unity's float Range includes max, but NextDouble stays below 1, so this one never
		/// returns max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
		public static void InitState(int seed) { s_Random = new System.Random(seed); }
		public static int seed { set { InitState(value); } }
	}
}
