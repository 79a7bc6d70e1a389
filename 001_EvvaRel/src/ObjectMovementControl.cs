/*
 * Moves objectToMove's local position through five legs in a fixed order, each a linear move from
 * wherever the last leg stopped to a set target, with a pause after each. OnEnable records the
 * start position and launches spawnTimer. spawnTimer waits startDelay on TimeManager's clock, then
 * runs the legs through moveObj, repeating while loop is set. OnDisable stops every coroutine,
 * clears the shared timer fields and can return the object to startLocation1.
 */
using System.Collections;
using UnityEngine;

public class ObjectMovementControl : MonoBehaviour
{
	public GameObject objectToMove;

	public float startDelay;

	public float movementDuration1 = 1f;

	public float movementDuration2 = 1f;

	public float movementDuration3 = 1f;

	public float movementDuration4 = 1f;

	public float movementDuration5 = 1f;

	public Vector3 targetLocation1;

	public Vector3 targetLocation2;

	public Vector3 targetLocation3;

	public Vector3 targetLocation4;

	public Vector3 targetLocation5;

	public float timeBetweenMovement1;

	public float timeBetweenMovement2;

	public float timeBetweenMovement3;

	public float timeBetweenMovement4;

	public bool loop;

	public float timeBetweenLoops;

	public bool resetLocationOnDisable = true;

	public bool ignorePause;

	/// <summary>
	/// Starts true so the first OnEnable launches the sequence. OnDisable sets it again, so each
	/// re-enable restarts from the first leg.
	/// </summary>
	private bool disabled = true;

	private Vector3 startLocation1;

	private Vector3 startLocation2;

	private Vector3 startLocation3;

	private Vector3 startLocation4;

	private Vector3 startLocation5;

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
			startLocation1 = obj.transform.localPosition;
		}
		else
		{
			startLocation1 = new Vector3(0f, 0f, 0f);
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
		if (resetLocationOnDisable)
		{
			// startLocation1 is overwritten at the end of every pass, so after a full pass this
			// restores the fifth leg's end point rather than the enable-time position.
			obj.transform.localPosition = startLocation1;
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
		// Time left over past startDelay is kept here, but moveObj zeroes timeIncrement before it
		// is used again.
		timeIncrement -= startDelay;
		do
		{
			yield return StartCoroutine(moveObj(movementDuration1, obj, startLocation1, targetLocation1));
			// Each leg starts from the object's actual position, not from the previous target,
			// since a leg can stop short of it.
			startLocation2 = obj.transform.localPosition;
			// Pauses use WaitForSeconds, so they run on scaled time even when ignorePause is set.
			yield return new WaitForSeconds(timeBetweenMovement1);
			yield return StartCoroutine(moveObj(movementDuration2, obj, startLocation2, targetLocation2));
			startLocation3 = obj.transform.localPosition;
			yield return new WaitForSeconds(timeBetweenMovement2);
			yield return StartCoroutine(moveObj(movementDuration3, obj, startLocation3, targetLocation3));
			startLocation4 = obj.transform.localPosition;
			yield return new WaitForSeconds(timeBetweenMovement3);
			yield return StartCoroutine(moveObj(movementDuration4, obj, startLocation4, targetLocation4));
			startLocation5 = obj.transform.localPosition;
			yield return new WaitForSeconds(timeBetweenMovement4);
			yield return StartCoroutine(moveObj(movementDuration5, obj, startLocation5, targetLocation5));
			// Re-capturing here makes the next loop's first leg start from where the fifth leg
			// ended.
			startLocation1 = obj.transform.localPosition;
			yield return new WaitForSeconds(timeBetweenLoops);
		}
		while (loop);
	}

	/// <summary>
	/// Samples the delta on every frame. A duration of zero makes the ratio NaN or infinite.
	/// </summary>
	private IEnumerator moveObj(float movementDuration, GameObject obj, Vector3 startLoc, Vector3 targetLoc)
	{
		timeIncrement = 0f;
		accumilatedTime = 0f;
		do
		{
			timeRatio = accumilatedTime / movementDuration;
			// With duration 1 and 0.3 s frames, the ratios are 0, 0.3, 0.6 and 0.9. The sum then
			// reaches 1.2, the loop exits, and the object is left 90% of the way along.
			obj.transform.localPosition = Vector3.Lerp(startLoc, targetLoc, timeRatio);
			// Without ignorePause the step is Time.deltaTime; with it, TimeManager's DeltaTime.
			deltaTime = ((!ignorePause) ? Time.deltaTime : TimeManager.GetInstance().DeltaTime);
			accumilatedTime += deltaTime;
			yield return null;
		}
		while (accumilatedTime <= movementDuration);
	}
}
