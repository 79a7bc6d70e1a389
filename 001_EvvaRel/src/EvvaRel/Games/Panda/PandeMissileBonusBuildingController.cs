using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvvaRel.Games.Panda {

/// <summary>
/// Tracks which buildings can still be targeted. targetList holds buildings not yet picked in this
/// wave, and waveTargetList holds those picked this wave and not yet frozen.
/// </summary>
public class PandeMissileBonusBuildingController : MonoBehaviour {
	public List<BuildingsRowObject> buildingsRowList = new List<BuildingsRowObject>();
	protected List<BuildingObject> targetList = new List<BuildingObject>();
	protected List<BuildingObject> waveTargetList = new List<BuildingObject>();
	protected List<float> paralaxDeltaY = new List<float>();
	protected PandaMissileBonusGameController gameController;
	protected int parallaxSteps = 20;

	void Start () {
		gameController = GetComponent<PandaMissileBonusGameController>();
		foreach (var x in buildingsRowList){
			foreach (var b in x.buildings) {
				targetList.Add ( b );
			}
		}
	}
	
	void Update () {
	}

	// When a new wave is about to start move all the previously 
	// hit targets to the total target list.
	public void StartWave () {
		foreach (var b in waveTargetList) {
			targetList.Add (b);
		}
		waveTargetList.Clear();
	}

	public GameObject GetTarget () {
		if (targetList.Count > 0) {
			// Random.value can return 1.0, which would make the index equal to Count. The clamp
			// below keeps it in range. With 4 targets and a value of 1.0, the index becomes 4,
			// then 3.
			int tIndex = (int)(Random.value * targetList.Count);
			if (tIndex >= targetList.Count) {
				tIndex = targetList.Count - 1;
			}
			BuildingObject t = targetList[tIndex];
			// Moves the building into the wave list, so a building is not picked twice in a wave
			// while others are still untargeted.
			targetList.Remove(t);
			waveTargetList.Add(t);
			return t.gameObject;
		// The targetList is empty - just return a random target 
		// from the hit list
		} else if (waveTargetList.Count > 0) {
			int wtIndex = (int)( Random.value * waveTargetList.Count );
			if (wtIndex < waveTargetList.Count ) {
				BuildingObject wt = waveTargetList[wtIndex];
				return wt.gameObject;
			}
		}
		return null;
	}

	// When a building is frozen remove it from the target list
	public void BuildingFrozen ( GameObject building ) {
		BuildingObject bo = building.GetComponent<BuildingObject>();
		bo.SetFrozen();
		if (waveTargetList.Contains(bo)) {
			waveTargetList.Remove(bo);
		}
		// Frozen buildings are removed only from the wave list, so all targets count as frozen
		// only when both lists are empty.
		if (waveTargetList.Count == 0 && targetList.Count == 0) {
			gameController.AllBuildingsFrozen();
		}
	}

	// ************************************************
	// Code to start parallax of buildings
	//

	public void DoParallax () {
		StartCoroutine(RunParallax());
	}

	private IEnumerator RunParallax () {
		// Each row moves by its own delta 20 times, 0.05 s apart, for about 1 s in total. Row i
		// moves 20 × paralaxDeltaY[i].
		for (int ind = 0; ind < parallaxSteps; ind++) {
			// Bounded by the delta count, which must not exceed buildingsRowList.Count, or the
			// indexing throws. Rows without a delta stay still.
			for (int i = 0; i < paralaxDeltaY.Count; i++) {
				Vector3 pos = buildingsRowList[i].transform.localPosition;
				pos.y += paralaxDeltaY[i];
				buildingsRowList[i].transform.localPosition = pos;
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
}

}
