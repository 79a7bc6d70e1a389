/*
 * Drives one card of a door-opening pick bonus by switching child GameObjects on and off as
 * animation frames. Initialize sets the card to a closed state with every bottle hidden.
 * showBottle records and shows one bottle and blocks input. The openDoors coroutine steps the door
 * pair from frame 1 to frame 5 and spawns a dust effect. closeDoors steps the doors back, hides
 * the recorded bottle and turns input back on. The expected order is Initialize, then showBottle
 * and openDoors, then closeDoors, because closeDoors assumes frame 5 is showing and uses the
 * stored bottle ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvvaRel.Games.Frontier
{
	class FrontierMatchBonusCard : PickBonusCard
	{
		/// <summary>
		/// Container whose children are the door frames "Door N Left"/"Door N Right" (N = 1 to 5)
		/// plus the "Pick" prompt. Exactly one frame per side should be active at a time.
		/// </summary>
		private GameObject _doors;
		private GameObject _bottles;
		/// <summary>
		/// Child name under Bottles of the bottle shown by showBottle. closeDoors uses it to hide
		/// that bottle again.
		/// </summary>
		public string revealedID;
		public override void Initialize(PickBonusSubView parentSubView, OnCardSelected cardSelected, int index)
		{
			// Base setup runs first. The rest of the method then hides every door child and turns
			// back on only frame 1 and the Pick prompt, which gives the closed starting state.
			base.Initialize(parentSubView, cardSelected, index);
			_doors = transform.FindChild("Doors").gameObject;
			foreach(Transform child in _doors.transform) {child.gameObject.SetActive(false);}
			_doors.transform.FindChild("Door 1 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 1 Right").gameObject.SetActive(true);
			_doors.transform.FindChild("Pick").gameObject.SetActive(true);
			
			_bottles = transform.FindChild("Bottles").gameObject;
			// The container stays active while each bottle is hidden, so showBottle only has to
			// enable one child.
			_bottles.SetActive(true);
			foreach(Transform child in  _bottles.transform){child.gameObject.SetActive(false);}
		}

		public IEnumerator openDoors()
		{
			// Each frame step turns off the previous frame before turning on the next one on both
			// sides. Three 0.02 s waits make the whole opening last about 0.06 s plus frame
			// timing.
			_doors.transform.FindChild("Pick").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 1 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 2 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 1 Right").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 2 Right").gameObject.SetActive(true);
			
			//wait briefly and switch several more times
			yield return new WaitForSeconds (0.02f);
			_doors.transform.FindChild("Door 2 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 3 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 2 Right").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 3 Right").gameObject.SetActive(true);
			
			yield return new WaitForSeconds (0.02f);
			_doors.transform.FindChild("Door 3 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 4 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 3 Right").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 4 Right").gameObject.SetActive(true);

			// Loaded from the Frontier bundle at frame 4. The callback parents the effect at the
			// doors' local origin, so it moves with this card.
			AssetBundleManager.GetAssetFromBundle(
				ConfigManager.Config.GetBundleForGame("Frontier"), 
				"Prefabs/PickBonus/DoorDustEffect", 
				(GameObject prefab) =>
				{
					GameObject effect = Instantiate(prefab);
					effect.transform.parent = _doors.transform;
					effect.transform.localPosition = Vector3.zero;
				},false,false,false,true);
			
			yield return new WaitForSeconds (0.02f);
			_doors.transform.FindChild("Door 4 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 5 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 4 Right").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 5 Right").gameObject.SetActive(true);
			
			yield return null;
		}
		
		/// <summary>
		/// Reverses openDoors from frame 5 down to 1. It expects openDoors to have finished, so
		/// that frame 5 is the one showing.
		/// </summary>
		public IEnumerator closeDoors()
		{
			_doors.transform.FindChild("Door 4 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 5 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 4 Right").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 5 Right").gameObject.SetActive(false);
			
			//wait briefly and switch several more times
			yield return new WaitForSeconds (0.02f);
			_doors.transform.FindChild("Door 3 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 4 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 3 Right").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 4 Right").gameObject.SetActive(false);
			
			yield return new WaitForSeconds (0.02f);
			_doors.transform.FindChild("Door 2 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 3 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 2 Right").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 3 Right").gameObject.SetActive(false);
			
			yield return new WaitForSeconds (0.02f);
			// revealedID must still name a child of Bottles, as set by showBottle. Otherwise the
			// FindChild result is null.
			_bottles.transform.FindChild(revealedID).gameObject.SetActive(false);
			_doors.transform.FindChild("Pick").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 1 Left").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 2 Left").gameObject.SetActive(false);
			_doors.transform.FindChild("Door 1 Right").gameObject.SetActive(true);
			_doors.transform.FindChild("Door 2 Right").gameObject.SetActive(false);
			
			// Clearing revealed and re-enabling input after the doors are shut lets the card be
			// picked again.
			revealed = false;
			SetInteractive(true);
			yield return null;
		}

		public void showBottle(string bottleID)
		{
			// bottleID must match a child name under Bottles. It is stored so closeDoors can hide
			// the same bottle later.
			revealedID = bottleID;
			revealed = true;
			SetInteractive(false);
			_bottles.transform.FindChild(bottleID).gameObject.SetActive(true);
		}

		public void disableBottles()
		{
			// Hides the whole container at once. closeDoors, by contrast, hides only the one
			// revealed bottle.
			_bottles.SetActive(false);
		}

		public override void SetInteractive(bool isInteractive)
		{
			base.SetInteractive(isInteractive);
			// Requires a BaseButton on this same GameObject, so the button's enabled state follows
			// the card's interactive flag.
			BaseButton btn = gameObject.GetComponent<BaseButton>();
			btn.SetButtonEnabled(isInteractive);
		}
	}
}
