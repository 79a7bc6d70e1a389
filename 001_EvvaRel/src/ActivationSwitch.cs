using UnityEngine;
using System.Collections;

public class ActivationSwitch : MonoBehaviour {

	//this calls all game objects in sequence with delayed start and a delay between switches
	//if you want to use this for Activation, then Activeate bool must be checked. Otherwise it will log an error
	//you can also use this if you want object to be turned off, then tick the deactivate bool

	public GameObject[] switchActivityOnThese;

	/// <summary>
	/// Exactly one of activate and deactivate must be true; otherwise only the error is logged.
	/// </summary>
	public bool activate = true;
	public float minStartDelay;
	public float maxStartDelay;

	public float minDelayBetweenSwitch;
	public float maxDelayBetweenSwitch;

	public bool deactivate;



	private float startDelayTotal;
	private float switchDelayTotal;
	private int objectIndexTotal;




	/// <summary>
	/// Runs on every enable, so each re-enable restarts the sequence from the first object.
	/// </summary>
	void OnEnable() {
		StartCoroutine (activateEngaged ());
	}

	IEnumerator activateEngaged(){

		// Length is read once, before the start delay. An empty array only waits out that delay.
		objectIndexTotal = switchActivityOnThese.Length;

		//if activate is ticked and not deactivate is ticked
		if (activate == true && deactivate == false) {
			//generates start delay
			startDelayTotal = Random.Range (minStartDelay, maxStartDelay);

			yield return new WaitForSeconds (startDelayTotal);

			for (int i = 0; i < objectIndexTotal; i++) {
				GameObject Obj = switchActivityOnThese [i];
				Obj.SetActive (true);
				// Float Random.Range includes both ends, so 0.5 and 2 give any pause from 0.5 to 2
				// seconds. A pause also follows the last object.
				switchDelayTotal = Random.Range (minDelayBetweenSwitch, maxDelayBetweenSwitch);
				yield return new WaitForSeconds (switchDelayTotal); 

			}


		} else if (activate == false && deactivate == true) {
			
			startDelayTotal = Random.Range (minStartDelay, maxStartDelay);

			yield return new WaitForSeconds (startDelayTotal);

			for (int i = 0; i < objectIndexTotal; i++) {
				GameObject Obj = switchActivityOnThese [i];
				Obj.SetActive (false);
				switchDelayTotal = Random.Range (minDelayBetweenSwitch, maxDelayBetweenSwitch);
				yield return new WaitForSeconds (switchDelayTotal); 
			}
		}

		else {Debug.Log ("ERROR: You must have either" + " 'Activate'" + " OR" + " 'Deactivate'" + " checked. Only ONE is allowed");}


	}
}
