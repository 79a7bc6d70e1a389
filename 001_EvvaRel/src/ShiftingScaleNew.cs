/*
 * Eases the object's local scale toward a new target in each leg, either a random scale between
 * two boundary vectors or, in ping-pong mode, the two boundaries in turn. OnEnable picks the
 * easing function, sets the starting scale and clears adjusting. Update then starts Scale whenever
 * adjusting is false, and Scale clears it again when its leg ends. The target is parked on a
 * helper object under a shared ObjectHolder, which OnDisable destroys before restoring the
 * original scale.
 */
using UnityEngine;
using System.Collections;

public class ShiftingScaleNew : MonoBehaviour 
{
	/// <summary>
	/// Per-axis bounds for random targets and, in ping-pong mode, the two endpoints visited in
	/// turn.
	/// </summary>
	public Vector3 scaleBoundaryOne = new Vector3(1.0f, 1.0f, 1.0f);
	public Vector3 scaleBoundaryTwo = new Vector3(5.0f, 5.0f, 1.0f);
	/// <summary>
	/// Each leg's duration is drawn between these two values, so 1 and 3 give a leg of 1 to 3
	/// TimeManager time units.
	/// </summary>
	public float minScalingDuration = 1.0f;
	public float maxScalingDuration = 3.0f;
	public bool randomStartingScale = false;
	public bool pingpongScales = false;

	private bool adjusting = true;
	/// <summary>
	/// True means the next ping-pong leg heads to boundary two; starting true pairs with OnEnable
	/// placing the object at boundary one.
	/// </summary>
	private bool pingpongFlipper = true;

	private GameObject obj;
	private GameObject offsetScaleObj;
	private GameObject objHolder;

	private Vector3 originalScale;

	public enum ScaleEase
	{
		Linear = 0,
		Exponential = 1,
		EaseIn = 2,
		EaseOut = 3,
		EaseInOut = 4,
		EaseInOutSmoother = 5,
	};
	public ScaleEase ease;
	private System.Func<float,float> easeFunc;
	
	void OnEnable()
	{
		obj = gameObject;
		originalScale = obj.transform.localScale;
		
		switch (ease)
		{
		case ScaleEase.Linear:
			easeFunc = EaseLinear;
			break;
		case ScaleEase.Exponential:
			easeFunc = EaseExponential;
			break;
		case ScaleEase.EaseIn:
			easeFunc = EaseIn;
			break;
		case ScaleEase.EaseOut:
			easeFunc = EaseOut;
			break;
		case ScaleEase.EaseInOut:
			easeFunc = EaseInOut;
			break;
		case ScaleEase.EaseInOutSmoother:
			easeFunc = EaseInOutSmoother;
			break;
		}
		
		// Setting both randomStartingScale and pingpongScales falls through to the original scale.
		if (randomStartingScale && !pingpongScales)
		{
			float randomScaleX = Random.Range(scaleBoundaryOne.x, scaleBoundaryTwo.x);
			float randomScaleY = Random.Range(scaleBoundaryOne.y, scaleBoundaryTwo.y);
			float randomScaleZ = Random.Range(scaleBoundaryOne.z, scaleBoundaryTwo.z);
			
			Vector3 randomStartingScale = new Vector3(randomScaleX, randomScaleY, randomScaleZ);
			obj.transform.localScale = randomStartingScale;
		}
		else if (pingpongScales && !randomStartingScale)
		{
			// will always start at boundary one
			obj.transform.localScale = scaleBoundaryOne;
		}
		else
		{
			obj.transform.localScale = originalScale;
		}
		
		// Reuses a scene-wide holder found by name if one exists, so helper objects from every
		// instance gather under one parent.
		if (GameObject.Find("ObjectHolder") != null)
		{
			objHolder = GameObject.Find("ObjectHolder");
		}
		else
		{
			objHolder = new GameObject();
			objHolder.name = "ObjectHolder";
			objHolder.transform.localPosition = Vector3.zero;
		}
		
		// A new helper is created on each enable and destroyed on each disable.
		offsetScaleObj = new GameObject();
		offsetScaleObj.name = "OffsetScaleObj";
		offsetScaleObj.transform.parent = objHolder.transform;
		offsetScaleObj.transform.localPosition = Vector3.zero;
		offsetScaleObj.transform.localScale = Vector3.one;
		
		// Clearing adjusting lets the next Update start the first leg.
		adjusting = false;
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
		adjusting = true;
		pingpongFlipper = true; // should start at boundary one
		Destroy(offsetScaleObj);
		obj.transform.localScale = originalScale;
	}
	
	void Update()
	{
		if (adjusting == false)
		{
			StartCoroutine(Scale());
			adjusting = true;
		}
	}
	
	IEnumerator Scale()
	{
		// The duration and all three random values are drawn every leg, even in ping-pong mode,
		// where the values are then replaced.
		float duration = Random.Range(minScalingDuration, maxScalingDuration);
		
		float randStartScaleOffsetX = Random.Range(scaleBoundaryOne.x, scaleBoundaryTwo.x);
		float randStartScaleOffsetY = Random.Range(scaleBoundaryOne.y, scaleBoundaryTwo.y);
		float randStartScaleOffsetZ = Random.Range(scaleBoundaryOne.z, scaleBoundaryTwo.z);
		
		if (pingpongScales)
		{
			if (pingpongFlipper == true)
			{
				randStartScaleOffsetX = scaleBoundaryTwo.x;
				randStartScaleOffsetY = scaleBoundaryTwo.y;
				randStartScaleOffsetZ = scaleBoundaryTwo.z;
				pingpongFlipper = !pingpongFlipper;
			}
			else
			{
				randStartScaleOffsetX = scaleBoundaryOne.x;
				randStartScaleOffsetY = scaleBoundaryOne.y;
				randStartScaleOffsetZ = scaleBoundaryOne.z;
				pingpongFlipper = !pingpongFlipper;
			}
		}
		
		Vector3 startScale = new Vector3(randStartScaleOffsetX, randStartScaleOffsetY, randStartScaleOffsetZ);
		// The target is routed through the helper's localScale and read straight back, so
		// scaleFinal equals startScale.
		offsetScaleObj.transform.localScale =  startScale;
		
		float elapsedTime = 0;
		
		Vector3 scaleFinal = offsetScaleObj.transform.localScale;
		Vector3 beginScale = obj.transform.localScale;
		
		// No assignment follows the loop, so the leg ends at the last eased value short of t = 1,
		// and the next leg begins from there.
		while (elapsedTime < duration)
		{
			float t = elapsedTime / duration;
			t = easeFunc(t);
			
			obj.transform.localScale = Vector3.Lerp(beginScale, scaleFinal, t);
			elapsedTime += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		
		// Lets the next Update start another leg.
		adjusting = false;
		yield return null;
	}
	
	float EaseLinear(float t)
	{
		return t;
	}
	
	/// <summary>
	/// Squares t: 0.25 at t = 0.5.
	/// </summary>
	float EaseExponential(float t)
	{
		return t * t;
	}
	
	/// <summary>
	/// Quarter-cosine curve with a slow start: about 0.29 at t = 0.5.
	/// </summary>
	float EaseIn(float t)
	{
		return 1.0f - Mathf.Cos(t * Mathf.PI * 0.5f);
	}
	
	/// <summary>
	/// Quarter-sine curve with a fast start: about 0.71 at t = 0.5.
	/// </summary>
	float EaseOut(float t)
	{
		return Mathf.Sin(t * Mathf.PI * 0.5f);
	}
	
	/// <summary>
	/// 3t² − 2t³, flat at both ends and 0.5 at t = 0.5.
	/// </summary>
	float EaseInOut(float t)
	{
		return t * t * (3.0f - 2.0f * t);
	}
	
	/// <summary>
	/// 6t⁵ − 15t⁴ + 10t³, which also flattens the change of slope at both ends; 0.5 at t = 0.5.
	/// </summary>
	float EaseInOutSmoother(float t)
	{
		return t * t * t * (t * (6.0f * t - 15.0f) + 10.0f);
	} 
}
