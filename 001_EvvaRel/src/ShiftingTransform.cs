/*
 * Moves the object's local position back and forth around where it sat when enabled, one eased leg
 * at a time. OnEnable caches the ranges and clears altering. Update then restarts alterTransform
 * by name whenever altering is false, and each leg sets it back to false when done. A leg targets
 * originalPos plus the ranges, optionally with random variation and an alternating sign, and
 * OnDisable stops the coroutine and restores originalPos.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Material))]
public class ShiftingTransform : MonoBehaviour {

	public bool zAxisShift = false;
	public bool xAxisShift = true;
	public bool yAxisShift = true;
	[Range(0f,1000f)]
	public float xRange = 200;
	[Range(0f,1000f)]
	public float yRange = 200; 
	[Range(0f,1000f)]
	public float zRange = 0f;
	[Range(0f,1000f)]
	public float xRangeVariation = 0f;
	[Range(0f,1000f)]
	public float yRangeVariation = 0f;
	[Range(0f,1000f)]
	public float zRangeVariation = 0f;
	/// <summary>
	/// Used directly as the leg's duration, not inverted: 2 gives a leg two TimeManager time units
	/// long.
	/// </summary>
	[Range(0f,1000f)]
	public float frequency = 1f;
	[Range(0f,1000f)]
	public float frequencyVariation = 0f;
	
	public bool randomStartPosition = false;
	/// <summary>
	/// Flips the sign of the ranges each leg, starting negative: xRange 200 targets originalPos.x −
	/// 200, then + 200, and so on.
	/// </summary>
	public bool amplitudeSwitch = false;
	public bool frequencyVariationAmountAlwaysPositive = false;
	
	private int rangeSwitch = -1;
	
	private float rangeCacheX;
	private float rangeCacheY;
	private float rangeCacheZ;
	private float xRangeVariationCache;
	private float yRangeVariationCache;
	private float zRangeVariationCache;
	
	private bool altering = true;

	private bool randomStartPositionSwitch;
	
	private Vector3 originalPos;
	private Transform originalTransform;
	
	void OnEnable(){
		rangeCacheX = xRange;
		rangeCacheY = yRange;
		rangeCacheZ = zRange;
		xRangeVariationCache = xRangeVariation;
		yRangeVariationCache = yRangeVariation;
		zRangeVariationCache = zRangeVariation;
		
		originalTransform = gameObject.transform;
		originalPos = originalTransform.localPosition;
		if (randomStartPosition) {
			randomStartPositionSwitch = true;
		} else {
			randomStartPositionSwitch = false;
		}
		
		altering = false;
	}
	
	void OnDisable(){
		StopCoroutine ("alterTransform");
		
		gameObject.transform.localPosition = originalPos;
	}
	
	void Update(){
		// Acts as an if: the body sets altering, so it runs at most once per Update.
		while (!altering) {
			Transform transformCopy = gameObject.transform;
			// Stopping by name first leaves only one leg moving the position.
			StopCoroutine ("alterTransform");
			StartCoroutine ("alterTransform", transformCopy);
			altering = true;
		}
	}
	
	public IEnumerator alterTransform(Transform trans){
		
		float currentX = trans.localPosition.x;
		float currentY = trans.localPosition.y;
		float currentZ = trans.localPosition.z;
		float tempFrequency = frequency;
		float tempRangeX = rangeCacheX;
		float tempRangeY = rangeCacheY;
		float tempRangeZ = rangeCacheZ;
		
		
		// Drawn every leg; they feed both the range offset and the random start position.
		float randTempX = Random.Range (-xRangeVariationCache,xRangeVariationCache);
		float randTempY = Random.Range (-yRangeVariationCache,yRangeVariationCache);
		float randTempZ = Random.Range (-zRangeVariationCache,zRangeVariationCache);
	
		if (frequencyVariation > 0f) {
			float randFrequencyValue = Random.Range (-frequencyVariation, frequencyVariation);
			if (frequencyVariationAmountAlwaysPositive){
				randFrequencyValue = Mathf.Abs (randFrequencyValue);
			}
			tempFrequency += randFrequencyValue;
		}
		// prevent incorrect numbers from propagating
		tempFrequency = Mathf.Abs (tempFrequency);
		
		if (xRangeVariationCache > 0f || yRangeVariationCache > 0f ||zRangeVariationCache > 0f) {
			tempRangeX = tempRangeX + randTempX;
			tempRangeY = tempRangeY + randTempY;
			tempRangeZ = tempRangeZ + randTempZ;
		}
		
		if (amplitudeSwitch) {
			tempRangeX *= rangeSwitch;
			tempRangeY *= rangeSwitch;
			tempRangeZ *= rangeSwitch;
			rangeSwitch = -rangeSwitch;
		}
	
	
		float fromX = currentX;
		float fromY = currentY;
		float fromZ = currentZ;
		
		Vector3 copyPos = originalPos;
		
		copyPos.x = copyPos.x + tempRangeX;
		copyPos.y = copyPos.y + tempRangeY;
		copyPos.z = copyPos.z + tempRangeZ;

		float toX = copyPos.x;
		float toY = copyPos.y;
		float toZ = copyPos.z;
		
		float timeElapse = 0f;
		
		// The random start places the object at originalPos plus only the variation, without the
		// range, then waits one frame.
		if (randomStartPositionSwitch) {
			Vector3 randPos = originalPos;
			float randPosX = randPos.x + randTempX;
			float randPosY = randPos.y + randTempY;
			float randPosZ = randPos.z + randTempZ;
			gameObject.transform.localPosition = new Vector3 (randPosX, randPosY, randPosZ);
			randomStartPositionSwitch = false;
			yield return null;
		} else {
			while (timeElapse < tempFrequency){

				float t = timeElapse / tempFrequency;
				// Smoothstep 3t² − 2t³ applied before Lerp, so motion eases in and out; t = 0.5
				// stays 0.5.
				t = t * t * (3f - 2f * t);
				float x = Mathf.Lerp (fromX , toX, t);
				float y = Mathf.Lerp (fromY , toY, t);
				float z = Mathf.Lerp (fromZ, toZ, t);

				trans.localPosition = new Vector3 (x, y, z);
				timeElapse += TimeManager.GetInstance().DeltaTime;
				yield return null;
			}
			// The loop stops short of t = 1, so the exact target is written here.
			trans.localPosition = new Vector3 (toX, toY, toZ);
		}
		
		altering = false;
	}
}
