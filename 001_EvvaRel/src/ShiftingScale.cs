/*
 * Oscillates the object's local scale around the scale it had when enabled, in legs that each ease
 * from the current scale to a new target. OnEnable caches the amplitudes and starts runIt. After
 * startDelay, runIt starts the next leg whenever that leg's altering flag is false and then sets
 * the flag; each leg clears its own flag when it ends. With uniformTimers, one alterScaleAll
 * coroutine drives all three axes on one timer; otherwise alterScaleX, alterScaleY and alterScaleZ
 * run side by side, each on its own timer. Every target is originalScale plus an amplitude and an
 * optional random variation, and OnDisable stops every coroutine and restores originalScale.
 */
using UnityEngine;
using System.Collections;


public class ShiftingScale : MonoBehaviour {

	/// <summary>
	/// When true, one leg moves all axes using frequencyForUniformTimers; when false, each axis
	/// gets its own leg with frequencyX, frequencyY or frequencyZ, and uniformScaling is not
	/// consulted.
	/// </summary>
	public bool uniformTimers = true;
	
	/// <summary>
	/// Read by alterScaleAll at the start of each leg: true adds ampForUniformScaling to every
	/// axis, false adds ampX, ampY and ampZ per axis.
	/// </summary>
	public bool uniformScaling = true;
	/// <summary>
	/// Delay before the first leg, accumulated by runIt from TimeManager's DeltaTime.
	/// </summary>
	public float startDelay;
	/// <summary>
	/// When true, legs alternate between an outward leg to originalScale plus amplitude and a
	/// return leg back to originalScale; when false, every leg goes to a freshly drawn offset.
	/// </summary>
	public bool ampSwitcher = true;
	/// <summary>
	/// Amplitudes are offsets added to originalScale, not absolute scales: an original x of 1 with
	/// ampX 10 gives an outward target of 11. They and the variations are copied to caches in
	/// OnEnable, so later edits apply only after re-enabling.
	/// </summary>
	public float ampForUniformScaling = 10f;

	public float ampX = 10f;
	public float ampY = 10f;
	public float ampZ = 10f;
	/// <summary>
	/// Frequencies are read at the start of each leg, and a leg lasts 1/frequency: 2 gives 0.5,
	/// while 0 falls back to 1.
	/// </summary>
	public float frequencyForUniformTimers = 1f;
	public float frequencyX = 1f;
	public float frequencyY = 1f;
	public float frequencyZ = 1f;
	/// <summary>
	/// Each variation v adds a fresh Random.Range(-v, v) to its amplitude per outward leg; ampX 10
	/// with ampVariationX 2 targets between 8 and 12 above originalScale.
	/// </summary>
	public float ampVariationForUniformScaling = 0f;
	public float ampVariationX = 0f;
	public float ampVariationY = 0f;
	public float ampVariationZ = 0f;
	/// <summary>
	/// Added as Random.Range(-v, v) to the frequency before its absolute value is taken; a
	/// frequency of 1 ± 0.5 gives legs between about 0.67 and 2 long.
	/// </summary>
	public float frequencyVariationForUniformTimers = 0f;
	public float frequencyVariationX = 0f;
	public float frequencyVariationY = 0f;
	public float frequencyVariationZ = 0f;
	
	/// <summary>
	/// Makes the first leg snap to a random scale in one frame instead of easing, provided some
	/// amplitude variation is above zero.
	/// </summary>
	public bool randomStartScale = false;
	/// <summary>
	/// Folds the random frequency offset to its absolute value, so variation can only raise the
	/// frequency: 1 with variation 0.5 then ranges from 1 to 1.5.
	/// </summary>
	public bool frequencyVariationAmountsAlwaysPositive = false;
	
	/// <summary>
	/// Snapshots taken in OnEnable; the legs read these rather than the public fields.
	/// </summary>
	private float rangeCacheForAll;
	private float rangeCacheX;
	private float rangeCacheY;
	private float rangeCacheZ;
	private float allAmpVariationCache;
	private float xAmpVariationCache;
	private float yAmpVariationCache;
	private float zAmpVariationCache;
	
	/// <summary>
	/// Time accumulated toward startDelay; runIt keeps the overshoot.
	/// </summary>
	private float timeIncrement = 0f;
	
	// Flow Control Switches
	private bool switcherAll;
	/// <summary>
	/// With switcherAll, these toggle the direction for ampSwitcher: true means the next leg goes
	/// outward, false means it returns. Each is seeded from ampSwitcher in OnEnable and flipped by
	/// its own kind of leg.
	/// </summary>
	private bool switcherX;
	private bool switcherY;
	private bool switcherZ;
	
	/// <summary>
	/// True while a leg of that kind is running; runIt starts a new leg whenever it reads false,
	/// and each leg sets its flag to false as its last step.
	/// </summary>
	private bool alteringAll = true;
	private bool alteringX = true;
	private bool alteringY = true;
	private bool alteringZ = true;
	
	/// <summary>
	/// One-shot copy of randomStartScale, consumed by the first leg that takes the random-start
	/// branch.
	/// </summary>
	private bool randomStartScaleSwitch;
	
	/// <summary>
	/// Scale captured in OnEnable; every target is built from it, and OnDisable restores it.
	/// </summary>
	private Vector3 originalScale;
	private Transform originalTransform;
	
	void OnEnable(){
		switcherAll = ampSwitcher;
		switcherX = ampSwitcher;
		switcherY = ampSwitcher;
		switcherZ = ampSwitcher;
		
		rangeCacheForAll = ampForUniformScaling;
		rangeCacheX = ampX;
		rangeCacheY = ampY;
		rangeCacheZ = ampZ;
		allAmpVariationCache = ampVariationForUniformScaling;
		xAmpVariationCache = ampVariationX;
		yAmpVariationCache = ampVariationY;
		zAmpVariationCache = ampVariationZ;
		
		originalTransform = gameObject.transform;
		originalScale = originalTransform.localScale;

		// Re-armed on every enable, so each re-enable can snap to a random scale again.
		if (randomStartScale) {
			randomStartScaleSwitch = true;
		} else {
			randomStartScaleSwitch = false;
		}
		
		// The field initializers are true, so these must be cleared before runIt runs or it would
		// never start a leg.
		alteringAll = false;
		alteringX = false;
		alteringY = false;
		alteringZ = false;
		
		// Started by name; OnDisable's StopAllCoroutines also ends it.
		StartCoroutine ("runIt");
	}
	
	void OnDisable(){
		// Ends runIt and the legs started from it, so none of them can overwrite the restored
		// scale.
		StopAllCoroutines ();
		alteringAll = false;
		alteringX = false;
		alteringY = false;
		alteringZ = false;
		// Restores the scale captured at enable, undoing any partly finished leg.
		gameObject.transform.localScale = originalScale;
	}
	
	IEnumerator runIt(){
		while (true) {
			// The delay uses the same TimeManager DeltaTime as every leg's timer.
			timeIncrement = timeIncrement + TimeManager.GetInstance().DeltaTime;
			if (timeIncrement >= startDelay) {
				// The overshoot carries into timeIncrement: a delay of 1 reached at 1.02 leaves
				// 0.02.
				timeIncrement = timeIncrement - startDelay;
				break;
			}
			yield return null;
		}
		
		// The two inner loops do the same work, because alterScaleAll reads uniformScaling itself.
		// Each one spins for as long as uniformScaling keeps its value, so uniformTimers is
		// rechecked only after uniformScaling has gone false and then true again.
		while (uniformTimers) {
			while (uniformScaling) {
				// Runs at most once, since the body sets the flag. Setting it after StartCoroutine
				// works because every leg yields at least once before clearing it; otherwise the
				// true written here would overwrite the leg's false and stall the loop.
				while (!alteringAll) {
					// transformCopy refers to the same Transform object, so the leg writes to the
					// live transform.
					Transform transformCopy = gameObject.transform;
					StartCoroutine (alterScaleAll (transformCopy));
					alteringAll = true;
				}
				yield return null;
			}
			while (!uniformScaling) {
				while (!alteringAll) {
					Transform transformCopy = gameObject.transform;
					StartCoroutine (alterScaleAll (transformCopy));
					alteringAll = true;
				}
				yield return null;
			}
			yield return null;
		}
		// Each axis restarts as soon as its own leg ends, so the axes drift out of phase when
		// their frequencies differ.
		while (!uniformTimers) {
			while (!alteringX) {
				Transform transformCopy = gameObject.transform;
				StartCoroutine (alterScaleX (transformCopy));
				alteringX = true;
			}
			while (!alteringY) {
				Transform transformCopy = gameObject.transform;
				StartCoroutine (alterScaleY (transformCopy));
				alteringY = true;
			}
			while (!alteringZ) {
				Transform transformCopy = gameObject.transform;
				StartCoroutine (alterScaleZ (transformCopy));
				alteringZ = true;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Runs one leg for all three axes: the target and duration are fixed up front from the caches
	/// and live settings, and the scale then eases there.
	/// </summary>
	IEnumerator alterScaleAll(Transform trans){
		
		// The leg starts from the current scale, not originalScale, so consecutive legs join
		// without a jump.
		float currentX = trans.localScale.x;
		float currentY = trans.localScale.y;
		float currentZ = trans.localScale.z;
		float tempFrequencyAll = frequencyForUniformTimers;
		float tempRangeAll = rangeCacheForAll;
		float tempRangeX = rangeCacheX;
		float tempRangeY = rangeCacheY;
		float tempRangeZ = rangeCacheZ;
		float randTempAll = allAmpVariationCache;
		float randTempX = xAmpVariationCache;
		float randTempY = yAmpVariationCache;
		float randTempZ = zAmpVariationCache;
		// ampSwitcher is read live, while switcherAll alternates: an outward leg draws variations,
		// and the following leg clears every offset.
		if (ampSwitcher){
			if (switcherAll){
				randTempAll = Random.Range (-allAmpVariationCache, allAmpVariationCache);
				randTempX = Random.Range (-xAmpVariationCache, xAmpVariationCache);
				randTempY = Random.Range (-yAmpVariationCache, yAmpVariationCache);
				randTempZ = Random.Range (-zAmpVariationCache, zAmpVariationCache);
				switcherAll = false;		
			} else {
				// Every offset is cleared here, so a "return" leg targets originalScale.
				tempRangeAll = 0;
				randTempAll = 0f;
				tempRangeX = 0;
				tempRangeY = 0;
				tempRangeZ = 0;
				randTempX = 0f;
				randTempY = 0f;
				randTempZ = 0f;
				switcherAll = true;
			}
		} else {
			// Without ampSwitcher every leg is outward with a fresh variation, so the scale
			// wanders around originalScale plus amplitude rather than returning to it.
			randTempAll = Random.Range (-allAmpVariationCache, allAmpVariationCache);
			randTempX = Random.Range (-xAmpVariationCache, xAmpVariationCache);
			randTempY = Random.Range (-yAmpVariationCache, yAmpVariationCache);
			randTempZ = Random.Range (-zAmpVariationCache, zAmpVariationCache);
		}
		
		// frequencyForUniformTimers 2 with variation 0.5 draws 1.5 to 2.5, making the leg 0.4 to
		// about 0.67 long.
		if (frequencyVariationForUniformTimers > 0f) {
			float randFrequencyValueAll = Random.Range (-frequencyVariationForUniformTimers, frequencyVariationForUniformTimers);
			if (frequencyVariationAmountsAlwaysPositive){
				randFrequencyValueAll = Mathf.Abs (randFrequencyValueAll);
			}
			tempFrequencyAll += randFrequencyValueAll;
		}
		// prevent incorrect numbers from propagating
		tempFrequencyAll = Mathf.Abs (tempFrequencyAll);
		
		// Applies when any of the four variations is positive; an axis whose own variation is zero
		// draws Random.Range(0, 0), which is 0, so it is unaffected.
		if (xAmpVariationCache > 0f || yAmpVariationCache > 0f ||zAmpVariationCache > 0f ||allAmpVariationCache > 0f) {
			tempRangeAll = tempRangeAll + randTempAll;
			tempRangeX = tempRangeX + randTempX;
			tempRangeY = tempRangeY + randTempY;
			tempRangeZ = tempRangeZ + randTempZ;
		}
		
		float fromX = currentX;
		float fromY = currentY;
		float fromZ = currentZ;
		Vector3 copyScale = originalScale;
		// Original (1, 2, 1) with ampForUniformScaling 3 and no variation targets (4, 5, 4), the
		// same offset on every axis.
		if (uniformScaling) {
			copyScale.x = copyScale.x + tempRangeAll;
			copyScale.y = copyScale.y + tempRangeAll;
			copyScale.z = copyScale.z + tempRangeAll;
		} else {
			copyScale.x = copyScale.x + tempRangeX;
			copyScale.y = copyScale.y + tempRangeY;
			copyScale.z = copyScale.z + tempRangeZ;
		}
		float toX = copyScale.x;
		float toY = copyScale.y;
		float toZ = copyScale.z;
		float timeElapse = 0f;
		float cachedFrequency = 0f;
		// A zero frequency would divide by zero, so the leg lasts 1 instead; a frequency of 4
		// gives 0.25.
		if (tempFrequencyAll == 0f) {
			cachedFrequency = 1f;
		} else {
			cachedFrequency = 1f / tempFrequencyAll;
		}
		
		// Fires once, and only if some variation is positive. It snaps in a single frame to the
		// computed target plus a second random offset, so this first target can differ from
		// originalScale plus amplitude by up to twice the variation.
		if (randomStartScaleSwitch && (allAmpVariationCache > 0f || xAmpVariationCache > 0f || yAmpVariationCache > 0f || zAmpVariationCache > 0f)) {
			if (uniformScaling) {
				randTempAll = Random.Range (-allAmpVariationCache, allAmpVariationCache);
				toX = copyScale.x+ randTempAll;
				toY = copyScale.y + randTempAll;
				toZ = copyScale.z + randTempAll;
			} else {
				randTempX = Random.Range (-xAmpVariationCache,xAmpVariationCache);
				randTempY = Random.Range (-yAmpVariationCache,yAmpVariationCache);
				randTempZ = Random.Range (-zAmpVariationCache,zAmpVariationCache);
				toX = copyScale.x + randTempX;
				toY = copyScale.y + randTempY;
				toZ = copyScale.z + randTempZ;
			}
			gameObject.transform.localScale = new Vector3 (toX, toY, toZ);
			randomStartScaleSwitch = false;
			// The yield keeps the leg alive for one frame, so alteringAll is cleared only after
			// runIt has set it.
			yield return null;
		} else {
			// t runs from 0 to just under 1, and SmoothStep eases in and out; at t = 0.5 the scale
			// is halfway between from and to.
			while (timeElapse < cachedFrequency){
				float t = timeElapse / cachedFrequency;
				float x = Mathf.SmoothStep (fromX , toX , t);
				float y = Mathf.SmoothStep (fromY , toY , t);
				float z = Mathf.SmoothStep (fromZ , toZ , t);
				trans.localScale = new Vector3 (x, y, z);
				timeElapse = timeElapse + TimeManager.GetInstance().DeltaTime;
				yield return null;
			}
			// The last frame stops short of t = 1, so the exact target is written once the loop
			// ends.
			trans.localScale = new Vector3 (toX, toY, toZ);
		}
		// Lets runIt start the next leg on its next frame.
		alteringAll = false;
	}
	
	/// <summary>
	/// The x leg used when uniformTimers is false: it follows the same steps as alterScaleAll,
	/// using frequencyX and the x caches only.
	/// </summary>
	IEnumerator alterScaleX(Transform trans){
		float currentX = trans.localScale.x;
		float tempFrequencyX = frequencyX;
		float tempRangeX = rangeCacheX;
		float randTempX = xAmpVariationCache;
		
		if (ampSwitcher){
			if (switcherX){
				randTempX = Random.Range (-xAmpVariationCache,xAmpVariationCache);
				switcherX = false;
			} else {
				tempRangeX = 0f;
				randTempX = 0f;
				switcherX = true;
			}
		} else {
			randTempX = Random.Range (-xAmpVariationCache,xAmpVariationCache);
		}
		
		if (frequencyVariationX > 0f) {
			float randFrequencyValueX = Random.Range (-frequencyVariationX, frequencyVariationX);
			if (frequencyVariationAmountsAlwaysPositive){
				randFrequencyValueX = Mathf.Abs (randFrequencyValueX);
			}
			tempFrequencyX += randFrequencyValueX;
		}
		// prevent incorrect numbers from propagating
		tempFrequencyX = Mathf.Abs (tempFrequencyX);
		// This checks all four variations, not just x; with xAmpVariationCache at 0 the drawn
		// value is 0, so nothing changes.
		if (xAmpVariationCache > 0f || yAmpVariationCache > 0f ||zAmpVariationCache > 0f ||allAmpVariationCache > 0f) {
			tempRangeX = tempRangeX + randTempX;
		}
		
		float fromX = currentX;
		Vector3 copyScale = originalScale;
		copyScale.x = copyScale.x + tempRangeX;
		
		float toX = copyScale.x;
		float timeElapse = 0f;
		float cachedFrequency = 0f;
		// prevent zero frequency values from dominating the effect
		if (tempFrequencyX == 0f) {
			cachedFrequency = 1f;
		} else {
			cachedFrequency = 1f / tempFrequencyX;
		}
		
		if (randomStartScaleSwitch && (allAmpVariationCache > 0f || xAmpVariationCache > 0f || yAmpVariationCache > 0f || zAmpVariationCache > 0f)) {
			randTempX = Random.Range (-xAmpVariationCache,xAmpVariationCache);
			toX = copyScale.x+ + randTempX;
			gameObject.transform.localScale = new Vector3 (toX, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
			randomStartScaleSwitch = false;
			yield return null;
		} else {
			while (timeElapse < cachedFrequency){
				float t = timeElapse / cachedFrequency;
				float x = Mathf.SmoothStep (fromX, toX, t);
				// Y and Z are reread from the transform at each write, so the concurrent Y and Z
				// legs keep their own values.
				trans.localScale = new Vector3 (x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
				timeElapse += TimeManager.GetInstance().DeltaTime;
				yield return null;
			}
			trans.localScale = new Vector3 (toX, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
		}
		alteringX = false;
	}
	
	/// <summary>
	/// The y counterpart of alterScaleX, driven by frequencyY and the y caches.
	/// </summary>
	IEnumerator alterScaleY(Transform trans){
		
		float currentY = trans.localScale.y;
		float tempFrequencyY = frequencyY;
		float tempRangeY = rangeCacheY;
		
		float randTempY = yAmpVariationCache;
		
		if (ampSwitcher){
			if (switcherY){
				randTempY = Random.Range (-yAmpVariationCache,yAmpVariationCache);
				switcherY = false;
			} else {
				tempRangeY = 0f;
				randTempY = 0f;
				switcherY = true;
			}
		} else {
			randTempY = Random.Range (-yAmpVariationCache,yAmpVariationCache);
		}
		
		if (frequencyVariationY > 0f) {
			float randFrequencyValueY = Random.Range (-frequencyVariationY, frequencyVariationY);
			if (frequencyVariationAmountsAlwaysPositive){
				randFrequencyValueY = Mathf.Abs (randFrequencyValueY);
			}
			tempFrequencyY += randFrequencyValueY;
		}
		tempFrequencyY = Mathf.Abs (tempFrequencyY);
		
		if (xAmpVariationCache > 0f || yAmpVariationCache > 0f ||zAmpVariationCache > 0f ||allAmpVariationCache > 0f) {
			tempRangeY = tempRangeY + randTempY;
		}
		
		float fromY = currentY;
		Vector3 copyScale = originalScale;
		copyScale.y = copyScale.y + tempRangeY;
		
		float toY = copyScale.y;
		float timeElapse = 0f;
		float cachedFrequency = 0f;
		
		if (tempFrequencyY == 0f) {
			cachedFrequency = 1f; // this will prevent 1/0
		} else {
			cachedFrequency = 1f / tempFrequencyY;
		}
		
		if (randomStartScaleSwitch && (allAmpVariationCache > 0f || xAmpVariationCache > 0f || yAmpVariationCache > 0f || zAmpVariationCache > 0f)) {
			randTempY = Random.Range (-yAmpVariationCache, yAmpVariationCache);
			toY = copyScale.y + randTempY;
			gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x, toY, gameObject.transform.localScale.z);
			randomStartScaleSwitch = false;
			yield return null;
		} else {
			while (timeElapse < cachedFrequency){
				float t = timeElapse / cachedFrequency;
				float y = Mathf.SmoothStep (fromY , toY , t);
				// Keeps x and z as written by their own legs this frame.
				trans.localScale = new Vector3 (gameObject.transform.localScale.x, y, gameObject.transform.localScale.z);
				timeElapse = timeElapse + TimeManager.GetInstance().DeltaTime;
				yield return null;
			}
			trans.localScale = new Vector3 (gameObject.transform.localScale.x,toY, gameObject.transform.localScale.z);
		}
		alteringY = false;
	}
	
	/// <summary>
	/// The z counterpart of alterScaleX, driven by frequencyZ and the z caches.
	/// </summary>
	IEnumerator alterScaleZ(Transform trans){
		
		float currentZ = trans.localScale.z;
		float tempFrequencyZ = frequencyZ;
		float tempRangeZ = rangeCacheZ;
		
		float randTempZ = zAmpVariationCache;
		
		if (ampSwitcher){
			if (switcherZ){
				randTempZ = Random.Range (-zAmpVariationCache,zAmpVariationCache);
				switcherZ = false;
			} else {
				tempRangeZ = 0f;
				randTempZ = 0f;
				switcherZ = true;
			}
		} else {
			randTempZ = Random.Range (-zAmpVariationCache,zAmpVariationCache);
		}
		
		if (frequencyVariationZ > 0f) {
			float randFrequencyValueZ = Random.Range (-frequencyVariationZ, frequencyVariationZ);
			if (frequencyVariationAmountsAlwaysPositive){
				randFrequencyValueZ = Mathf.Abs (randFrequencyValueZ);
			}
			tempFrequencyZ = tempFrequencyZ + randFrequencyValueZ;
		}
		tempFrequencyZ = Mathf.Abs (tempFrequencyZ);
		
		if (xAmpVariationCache > 0f || yAmpVariationCache > 0f ||zAmpVariationCache > 0f ||allAmpVariationCache > 0f) {
			tempRangeZ = tempRangeZ + randTempZ;
		}
		
		float fromZ = currentZ;
		Vector3 copyScale = originalScale;
		copyScale.z = copyScale.z + tempRangeZ;
		
		float toZ = copyScale.z;
		float timeElapse = 0f;
		float cachedFrequency = 0f;
		
		if (tempFrequencyZ == 0f) {
			cachedFrequency = 1f; // this will prevent 1/0
		} else {
			cachedFrequency = 1f / tempFrequencyZ;
		}
		
		if (randomStartScaleSwitch && (allAmpVariationCache > 0f || xAmpVariationCache > 0f || yAmpVariationCache > 0f || zAmpVariationCache > 0f)) {
			randTempZ = Random.Range (-zAmpVariationCache,zAmpVariationCache);
			toZ = copyScale.z + randTempZ;
			gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x, gameObject.transform.localScale.y, toZ);
			randomStartScaleSwitch = false;
			yield return null;
		} else {
			while (timeElapse < cachedFrequency){
				float t = timeElapse / cachedFrequency;
				float z = Mathf.SmoothStep (fromZ , toZ , t);
				// Keeps x and y as written by their own legs this frame.
				trans.localScale = new Vector3 (gameObject.transform.localScale.x, gameObject.transform.localScale.y, z);
				timeElapse = timeElapse + TimeManager.GetInstance().DeltaTime;
				yield return null;
			}
			trans.localScale = new Vector3 (gameObject.transform.localScale.x, gameObject.transform.localScale.y , toZ);
		}
		alteringZ = false;
		
	}
}
