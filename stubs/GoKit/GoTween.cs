// Stands in for GoKit's tweens: AbstractGoTween (timing: delay, iterations, ping-pong, reversing,
// state and completion), GoTween (a target and the properties it changes, eased), and the
// collections GoTweenChain (one after another) and GoTweenFlow (each from its own start time).
// update(deltaTime) steps a tween whether or not it is paused, as the parts do when they drive a
// paused tween by hand; Go steps the running ones each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoTween
{
	private Action<AbstractGoTween> onBegin;
	private Action<AbstractGoTween> onComplete;
	private bool didBegin;
	private float delayLeft;

	public GoTweenState state { get; protected set; }
	public float duration { get; protected set; }
	public float delay { get; protected set; }
	public int iterations { get; protected set; }
	public GoLoopType loopType { get; protected set; }
	public GoUpdateType updateType { get; protected set; }
	public float timeScale { get; set; }
	public bool isReversed { get; protected set; }
	public bool autoRemoveOnComplete { get; set; }

	/// <summary>The curve a GoTween eases its properties along.</summary>
	public GoEaseType easeType { get; set; }

	/// <summary>Seconds run, over all iterations and leaving out the delay.</summary>
	public float totalElapsedTime { get; protected set; }

	/// <summary>duration times iterations; -1 when it repeats forever.</summary>
	public float totalDuration { get { return iterations < 0 ? -1f : duration * iterations; } }

	public int completedIterations { get; protected set; }

	/// <summary>Whether Go steps this tween (a tween in a chain or flow is stepped by the collection).</summary>
	internal bool managedByGo;
	internal bool inCollection;

	protected AbstractGoTween()
	{
		state = GoTweenState.Paused;
		timeScale = 1f;
		iterations = 1;
		autoRemoveOnComplete = true;
	}

	protected void SetTiming(float duration, float delay, int iterations, GoLoopType loopType, GoUpdateType updateType)
	{
		this.duration = duration;
		this.delay = delay;
		delayLeft = delay;
		this.iterations = iterations;
		this.loopType = loopType;
		this.updateType = updateType;
	}

	public void setOnBeginHandler(Action<AbstractGoTween> handler) { onBegin = handler; }

	public void setOnCompleteHandler(Action<AbstractGoTween> handler) { onComplete = handler; }

	/// <summary>Runs the tween: Go steps it each frame from now on.</summary>
	public void play()
	{
		if (state == GoTweenState.Destroyed)
			return;
		state = GoTweenState.Running;
		if (!inCollection && !managedByGo)
			Go.addTween(this);
	}

	public void pause()
	{
		if (state == GoTweenState.Running)
			state = GoTweenState.Paused;
	}

	public void playForward()
	{
		isReversed = false;
		play();
	}

	public void playBackwards()
	{
		isReversed = true;
		play();
	}

	public void reverse()
	{
		isReversed = !isReversed;
	}

	/// <summary>Back to the start: time, iterations and values; the tween keeps its state otherwise.</summary>
	public virtual void rewind()
	{
		totalElapsedTime = 0f;
		completedIterations = 0;
		delayLeft = delay;
		if (didBegin)
			Apply(0f, 0);
		if (state == GoTweenState.Complete)
			state = GoTweenState.Paused;
	}

	/// <summary>Jumps to the end and completes.</summary>
	public void complete()
	{
		if (state == GoTweenState.Destroyed || iterations < 0)
			return;
		Begin();
		totalElapsedTime = isReversed ? 0f : totalDuration;
		Finish();
	}

	public void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}

	/// <summary>Steps the tween by deltaTime (scaled by timeScale); true once it is complete.</summary>
	public bool update(float deltaTime)
	{
		if (state == GoTweenState.Destroyed || state == GoTweenState.Complete)
			return true;
		if (delayLeft > 0f)
		{
			delayLeft -= deltaTime;
			if (delayLeft > 0f)
				return false;
			deltaTime = -delayLeft;
			delayLeft = 0f;
		}
		Begin();
		float step = deltaTime * timeScale;
		totalElapsedTime += isReversed ? -step : step;
		if (totalElapsedTime < 0f)
			totalElapsedTime = 0f;
		bool done = isReversed ? totalElapsedTime <= 0f : iterations >= 0 && totalElapsedTime >= totalDuration;
		if (done)
		{
			Finish();
			return true;
		}
		int iteration = duration > 0f ? (int)(totalElapsedTime / duration) : 0;
		completedIterations = iterations >= 0 ? Math.Min(iteration, iterations) : iteration;
		Apply(totalElapsedTime - iteration * duration, iteration);
		return false;
	}

	public IEnumerator waitForCompletion()
	{
		while (state != GoTweenState.Complete && state != GoTweenState.Destroyed)
			yield return null;
	}

	private void Begin()
	{
		if (didBegin)
			return;
		didBegin = true;
		OnBegin();
		if (onBegin != null)
			onBegin(this);
	}

	private void Finish()
	{
		if (!isReversed)
			totalElapsedTime = totalDuration;
		completedIterations = isReversed ? 0 : iterations;
		int lastIteration = Math.Max(iterations - 1, 0);
		Apply(isReversed ? 0f : duration, isReversed ? 0 : lastIteration);
		state = GoTweenState.Complete;
		if (onComplete != null)
			onComplete(this);
		if (autoRemoveOnComplete)
			Go.removeTween(this);
	}

	/// <summary>Called once, when the tween first runs after its delay.</summary>
	protected abstract void OnBegin();

	/// <summary>Shows the tween at time t into the given iteration.</summary>
	protected abstract void Apply(float t, int iteration);
}

public class GoTween : AbstractGoTween
{
	private readonly List<AbstractTweenProperty> properties;

	public object target { get; private set; }

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
	{
		this.target = target;
		properties = new List<AbstractTweenProperty>(config.tweenProperties);
		easeType = config.easeType;
		SetTiming(duration, config.delay, config.iterations, config.loopType, config.propertyUpdateType);
		if (onComplete != null)
			setOnCompleteHandler(onComplete);
	}

	public GoTween setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	protected override void OnBegin()
	{
		foreach (AbstractTweenProperty property in properties)
			property.prepareForUse(target);
	}

	protected override void Apply(float t, int iteration)
	{
		if (loopType == GoLoopType.PingPong && iteration % 2 == 1)
			t = duration - t;
		float fraction = GoEaseFunctions.Fraction(easeType, t, duration);
		foreach (AbstractTweenProperty property in properties)
			property.tick(target, fraction);
	}

	/// <summary>True when the target is a destroyed engine object, so the tween can be dropped.</summary>
	internal bool TargetDestroyed
	{
		get
		{
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			return target is UnityEngine.Object && unityTarget == null;
		}
	}
}

public abstract class AbstractGoTweenCollection : AbstractGoTween
{
	protected readonly List<KeyValuePair<float, AbstractGoTween>> items = new List<KeyValuePair<float, AbstractGoTween>>();
	private readonly List<float> fed = new List<float>();

	protected void Add(float startTime, AbstractGoTween tween)
	{
		Go.removeTween(tween);
		tween.inCollection = true;
		items.Add(new KeyValuePair<float, AbstractGoTween>(startTime, tween));
		fed.Add(0f);
		float end = 0f;
		foreach (KeyValuePair<float, AbstractGoTween> item in items)
			end = Math.Max(end, item.Key + Math.Max(item.Value.delay + item.Value.totalDuration, 0f));
		SetTiming(end, 0f, 1, GoLoopType.RestartFromBeginning, GoUpdateType.Update);
	}

	public override void rewind()
	{
		foreach (KeyValuePair<float, AbstractGoTween> item in items)
			item.Value.rewind();
		for (int i = 0; i < fed.Count; i++)
			fed[i] = 0f;
		base.rewind();
	}

	protected override void OnBegin()
	{
	}

	/// <summary>Feeds each child that has started the time that has passed since its start.</summary>
	protected override void Apply(float t, int iteration)
	{
		for (int i = 0; i < items.Count; i++)
		{
			float childTime = Math.Max(t - items[i].Key, 0f);
			float step = childTime - fed[i];
			if (step <= 0f)
				continue;
			fed[i] = childTime;
			items[i].Value.update(step);
		}
	}
}

public class GoTweenChain : AbstractGoTweenCollection
{
	private float nextStart;

	/// <summary>Adds a tween to run after the ones already in the chain.</summary>
	public GoTweenChain append(AbstractGoTween tween)
	{
		Add(nextStart, tween);
		nextStart += Math.Max(tween.delay + tween.totalDuration, 0f);
		return this;
	}
}

public class GoTweenFlow : AbstractGoTweenCollection
{
	/// <summary>Adds a tween to start startTime seconds into the flow.</summary>
	public GoTweenFlow insert(float startTime, AbstractGoTween tween)
	{
		Add(startTime, tween);
		return this;
	}
}
