/*
 * On every enable, waits a random start delay, then turns particle emission on or off for each
 * listed object in order, with a random wait after each one.
 */
using UnityEngine;
using System.Collections;

public class EffectsEmissionSwitch : MonoBehaviour
{

	public bool activate = true;
	public float minStartDelay;
	public float maxStartDelay;
	public GameObject[] switchActivityOnThese;
	public float minDelayBetweenSwitch;
	public float maxDelayBetweenSwitch;
	public bool deactivate;



	private float startDelayTotal;
	private float switchDelayTotal;
	private int objectIndexTotal;

	// Use this for initialization
	void OnEnable()
	{
		StartCoroutine(activateEngaged());
	}


	IEnumerator activateEngaged ()
	{
		// The loop bound is read once as the coroutine starts.
		objectIndexTotal = switchActivityOnThese.Length;

		// Exactly one of activate and deactivate must be set; with both set or both clear the
		// error is logged and nothing is switched.
		if (activate && !deactivate) {
			startDelayTotal = UnityEngine.Random.Range(minStartDelay, maxStartDelay);
			yield return new WaitForSeconds(startDelayTotal);

			for (int i=0; i<objectIndexTotal; i++) {
				var Obj = switchActivityOnThese [i].gameObject;
				// Each listed object needs a ParticleSystem; the emission module is a struct
				// handle, so setting enabled on this copy still changes the system.
				var em = Obj.GetComponent <ParticleSystem>().emission;
				em.enabled = true;
				// The wait also follows the last object, so the coroutine ends one random delay
				// after the final switch.
				switchDelayTotal = UnityEngine.Random.Range(minDelayBetweenSwitch, maxDelayBetweenSwitch);
				yield return new WaitForSeconds(switchDelayTotal);
			}
		}

		else if (!activate && deactivate) {
			startDelayTotal = UnityEngine.Random.Range(minStartDelay, maxStartDelay);
			yield return new WaitForSeconds(startDelayTotal);

			for (int i=0; i<objectIndexTotal; i++) {
				var Obj = switchActivityOnThese [i].gameObject;
				var em = Obj.GetComponent <ParticleSystem>().emission;
				em.enabled = false;
				switchDelayTotal = UnityEngine.Random.Range(minDelayBetweenSwitch, maxDelayBetweenSwitch);
				yield return new WaitForSeconds(switchDelayTotal);
			}
		}
		else {
			Debug.Log("ERROR: You must have either 'Activate' OR 'Deactivate' checked. Only ONE is allowed");
		}
	}
}
