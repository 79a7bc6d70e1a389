/*
 * Animates objectToMove's local scale through five timed stages, each interpolating from the scale
 * the previous stage reached to a fixed target, with a pause after each. OnEnable stores the
 * starting scale and starts spawnTimer. spawnTimer waits startDelay, then drives scaleObj stage by
 * stage, looping while loop is true. OnDisable stops all coroutines, zeroes the shared timers and
 * can restore startScale1.
 */
using System.Collections;
using UnityEngine;

public class ObjectScaleControl : MonoBehaviour
{
	public GameObject objectToMove;

	public float startDelay;

	public float scalingDuration1 = 1f;

	public float scalingDuration2 = 1f;

	public float scalingDuration3 = 1f;

	public float scalingDuration4 = 1f;

	public float scalingDuration5 = 1f;

	public Vector3 targetScale1;

	public Vector3 targetScale2;

	public Vector3 targetScale3;

	public Vector3 targetScale4;

	public Vector3 targetScale5;

	public float timeBetweenScaling1;

	public float timeBetweenScaling2;

	public float timeBetweenScaling3;

	public float timeBetweenScaling4;

	public bool loop;

	public float timeBetweenLoops;

	public bool resetScaleOnDisable = true;

	public bool ignorePause;

	/// <summary>
	/// True until the first OnEnable. It is set again on every disable, so each enable starts the
	/// sequence from stage one.
	/// </summary>
	private bool disabled = true;

	private Vector3 startScale1;

	private Vector3 startScale2;

	private Vector3 startScale3;

	private Vector3 startScale4;

	private Vector3 startScale5;

	private float accumilatedTime;

	private float deltaTime;

	private float timeRatio;

	private float timeIncrement;

	private GameObject obj;

	private void OnEnable()
	{
		obj = objectToMove.gameObject;
		if (obj != null)
		{
			startScale1 = obj.transform.localScale;
		}
		else
		{
			// Unit scale is the fallback start when no object is resolved.
			startScale1 = new Vector3(1f, 1f, 1f);
		}
		if (disabled)
		{
			StartCoroutine(spawnTimer());
		}
		disabled = false;
	}

	private void OnDisable()
	{
		disabled = true;
		StopAllCoroutines();
		accumilatedTime = 0f;
		deltaTime = 0f;
		timeRatio = 0f;
		timeIncrement = 0f;
		if (resetScaleOnDisable)
		{
			// After a full pass startScale1 holds the fifth stage's end scale, so the reset goes
			// there, not to the scale seen at enable.
			obj.transform.localScale = startScale1;
		}
	}

	private IEnumerator spawnTimer()
	{
		while (true)
		{
			timeIncrement += TimeManager.GetInstance().DeltaTime;
			if (timeIncrement >= startDelay)
			{
				break;
			}
			yield return null;
		}
		timeIncrement -= startDelay;
		do
		{
			yield return StartCoroutine(scaleObj(scalingDuration1, obj, startScale1, targetScale1));
			// Read back from the object because a stage can end short of its target.
			startScale2 = obj.transform.localScale;
			// WaitForSeconds follows scaled time, regardless of ignorePause.
			yield return new WaitForSeconds(timeBetweenScaling1);
			yield return StartCoroutine(scaleObj(scalingDuration2, obj, startScale2, targetScale2));
			startScale3 = obj.transform.localScale;
			yield return new WaitForSeconds(timeBetweenScaling2);
			yield return StartCoroutine(scaleObj(scalingDuration3, obj, startScale3, targetScale3));
			startScale4 = obj.transform.localScale;
			yield return new WaitForSeconds(timeBetweenScaling3);
			yield return StartCoroutine(scaleObj(scalingDuration4, obj, startScale4, targetScale4));
			startScale5 = obj.transform.localScale;
			yield return new WaitForSeconds(timeBetweenScaling4);
			yield return StartCoroutine(scaleObj(scalingDuration5, obj, startScale5, targetScale5));
			// The next loop's first stage grows or shrinks from the last stage's result.
			startScale1 = obj.transform.localScale;
			yield return new WaitForSeconds(timeBetweenLoops);
		}
		while (loop);
	}

	/// <summary>
	/// Samples the delta on every frame. A zero duration divides by zero in the ratio.
	/// </summary>
	private IEnumerator scaleObj(float scalingDuration, GameObject obj, Vector3 startScale, Vector3 targetScale)
	{
		timeIncrement = 0f;
		accumilatedTime = 0f;
		do
		{
			// For a 2 s stage at 0.5 s frames, the ratios are 0, 0.25, 0.5 and 0.75.
			// accumilatedTime then hits 2.0, which still passes the <= test, so ratio 1.0 is
			// applied before exit.
			timeRatio = accumilatedTime / scalingDuration;
			obj.transform.localScale = Vector3.Lerp(startScale, targetScale, timeRatio);
			// Chooses Time.deltaTime normally, or TimeManager's DeltaTime when ignorePause is set.
			deltaTime = ((!ignorePause) ? Time.deltaTime : TimeManager.GetInstance().DeltaTime);
			accumilatedTime += deltaTime;
			yield return null;
		}
		while (accumilatedTime <= scalingDuration);
	}
}
