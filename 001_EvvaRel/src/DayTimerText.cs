/*
 * Shows whole days for spans of a day or more, EXPIRED at or below zero, and otherwise falls back
 * to TimerText's own format.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class DayTimerText : TimerText
{
	protected override void Tick (TimeSpan timeRemaining)
	{
		// Example: 2 days 3 h shows 2 DAYS, and 1 day 23 h shows 1 DAY.
		if (timeRemaining.Days > 1) {
			tk2dTextMeshUtils.SetText(TimerTextField, string.Format("{0} DAYS", timeRemaining.Days));
		} 
		else if (timeRemaining.Days == 1) {
			tk2dTextMeshUtils.SetText(TimerTextField, "1 DAY");
		} 
		else if (timeRemaining.TotalSeconds <= 0) {
			tk2dTextMeshUtils.SetText(TimerTextField, "EXPIRED");
		} 
		else {
			base.Tick(timeRemaining);	
		}
	}
}
