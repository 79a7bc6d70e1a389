using System;
using UnityEngine;

/// <summary>
/// A countdown on its own GameObject: once started it ticks every tickInterval seconds with the
/// time remaining, and calls OnCompleted when the time runs out.
/// </summary>
public class SimpleTimer : MonoBehaviour
{
	public TimeSpan Duration { get; set; }
	public Action OnCompleted { get; set; }
	public bool Running { get; private set; }

	private float tickInterval = 1f;
	private float endTime;
	private float nextTick;
	private Action<TimeSpan> onTick;

	public TimeSpan TimeRemaining
	{
		get
		{
			if (!Running)
			{
				return Duration;
			}
			return TimeSpan.FromSeconds(Mathf.Max(0f, endTime - Time.realtimeSinceStartup));
		}
	}

	public static SimpleTimer CreateSimpleTimer(string name, TimeSpan duration, Action onCompleted, float tickInterval = 1f)
	{
		SimpleTimer timer = new GameObject(name).AddComponent<SimpleTimer>();
		timer.Duration = duration;
		timer.OnCompleted = onCompleted;
		timer.tickInterval = tickInterval;
		return timer;
	}

	public void RegisterForTick(Action<TimeSpan> tick)
	{
		onTick += tick;
	}

	public void SetTimer(TimeSpan duration)
	{
		Duration = duration;
	}

	public void StartTimer()
	{
		endTime = Time.realtimeSinceStartup + (float)Duration.TotalSeconds;
		nextTick = Time.realtimeSinceStartup + tickInterval;
		Running = true;
	}

	public void Go()
	{
		StartTimer();
	}

	/// <summary>
	/// Stops counting and keeps the time left as the new duration.
	/// </summary>
	public void StopTimer()
	{
		if (Running)
		{
			Duration = TimeRemaining;
			Running = false;
		}
	}

	public void Destroy()
	{
		Running = false;
		UnityEngine.Object.Destroy(gameObject);
	}

	void Update()
	{
		if (!Running)
		{
			return;
		}

		float now = Time.realtimeSinceStartup;
		if (now >= endTime)
		{
			Running = false;
			Duration = TimeSpan.Zero;
			if (onTick != null)
			{
				onTick(TimeSpan.Zero);
			}
			if (OnCompleted != null)
			{
				OnCompleted();
			}
			return;
		}

		if (now >= nextTick)
		{
			nextTick = now + tickInterval;
			if (onTick != null)
			{
				onTick(TimeRemaining);
			}
		}
	}
}
