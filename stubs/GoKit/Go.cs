// Stands in for GoKit's Go: it keeps the running tweens and steps each one every frame through the
// engine stand-in's player loop (a hidden updater object), with the frame time, or the unscaled
// frame time for TimeScaleIndependentUpdate tweens. A tween whose target was destroyed is dropped.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
	private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
	private static GoUpdater updater;

	/// <summary>Makes a tween of target's properties as config says, and runs it.</summary>
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	/// <summary>Runs the tween: from now on Go steps it each frame while it is running.</summary>
	public static void addTween(AbstractGoTween tween)
	{
		if (tween.managedByGo || tween.state == GoTweenState.Destroyed)
			return;
		EnsureUpdater();
		tween.managedByGo = true;
		tween.inCollection = false;
		tweens.Add(tween);
		if (tween.state == GoTweenState.Paused && tween.totalElapsedTime == 0f)
			tween.play();
	}

	public static bool removeTween(AbstractGoTween tween)
	{
		if (!tween.managedByGo)
			return false;
		tween.managedByGo = false;
		return tweens.Remove(tween);
	}

	internal static void Step(bool lateUpdate)
	{
		foreach (AbstractGoTween tween in tweens.ToArray())
		{
			GoTween single = tween as GoTween;
			if (tween.state == GoTweenState.Destroyed || (single != null && single.TargetDestroyed))
			{
				removeTween(tween);
				continue;
			}
			if (tween.state != GoTweenState.Running || (tween.updateType == GoUpdateType.LateUpdate) != lateUpdate)
				continue;
			float deltaTime = tween.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
			tween.update(deltaTime);
		}
	}

	private static void EnsureUpdater()
	{
		if (updater != null)
			return;
		GameObject holder = new GameObject("GoKit");
		Object.DontDestroyOnLoad(holder);
		updater = holder.AddComponent<GoUpdater>();
	}
}

/// <summary>The hidden component whose frame callbacks step Go's tweens.</summary>
internal class GoUpdater : MonoBehaviour
{
	private void Update()
	{
		Go.Step(false);
	}

	private void LateUpdate()
	{
		Go.Step(true);
	}
}
