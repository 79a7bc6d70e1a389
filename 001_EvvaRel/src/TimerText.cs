/*
 * Shows the remaining time of a SimpleTimer as a text countdown. The timer calls Tick each time it
 * ticks. When this object is destroyed, the timer is stopped and destroyed with it.
 */
using UnityEngine;
using System;

/**
 * Handles a tk2dTextMesh that displays a timer of the format
 * HH:MM:SS, which is updated as time passes.
 */
[RequireComponent(typeof(tk2dTextMesh))]
public class TimerText : MonoBehaviour 
{
	protected tk2dTextMesh TimerTextField;
	protected SimpleTimer Timer;
	
	private void Awake()
	{
		TimerTextField = GetComponent<tk2dTextMesh>();
		Timer = GetComponent<SimpleTimer>();
	}
	
	private void OnDestroy()
	{
		
		if (null != Timer)
		{
			Timer.StopTimer();
			Timer.Destroy();
		}
	}
	
	public void Initialize(TimeSpan startTime, Action expiredAction)
	{
		// This replaces any timer that Awake found on the object.
		Timer = SimpleTimer.CreateSimpleTimer("TextTimer", startTime, expiredAction);
		Timer.RegisterForTick(Tick);
		Timer.StartTimer();
		
		// The text is drawn at once, so the start time shows before the first tick.
		Tick(startTime);
	}
	
	public void SetTimer(TimeSpan newTime)
	{
		Timer.StopTimer();
		Timer.SetTimer(newTime);
		Timer.StartTimer();
	}
	
	protected virtual void Tick(TimeSpan timeRemaining)
	{
		// The hours come from TotalHours, so they keep growing past 24; for example, 1 day, 2
		// hours, 5 minutes and 9 seconds shows as "26:05:09".
		tk2dTextMeshUtils.SetText(TimerTextField, String.Format("{0:00}:{1:00}:{2:00}", (int)(timeRemaining.TotalHours), timeRemaining.Minutes, timeRemaining.Seconds));
	}
}
