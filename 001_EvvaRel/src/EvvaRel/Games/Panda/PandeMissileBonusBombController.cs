/*
 * Drops bombs from the bonus game's saucer onto building targets and settles each bomb when it
 * lands or collides. It also counts bombs in flight and landings that froze a building. Start
 * hides the four template bombs and finds the game, ship, building, pandas and subview components
 * on the same GameObject, so DropNextBomb depends on Start having run. DropNextBomb raises the
 * in-flight count, and BombDroppedToTarget and BombCollided each lower it once and destroy the
 * bomb, so the count returns to zero only when each launched bomb has ended through one of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Panda {

public class PandeMissileBonusBombController : MonoBehaviour {
	public BombObject bomb1Prefab;
	public BombObject bomb2Prefab;
	public BombObject bomb3Prefab;
	public BombObject bombFreezePrefab;
	private PandeMissileBonusBuildingController buildingController;
	private PandaMissileBonusGameController gameController;
	private PandeMissileBonusShipController shipController;
	private PandeMissileBonusPandasController pandasController;
	private PandaMissileBonusSubView bonusSubview;
	/// <summary>
	/// Raised once per launched bomb and lowered by either end handler; a drop that finds no target
	/// leaves it unchanged.
	/// </summary>
	private int bombsInFlight = 0;
	/// <summary>
	/// Counts landings with a positive chip value, each of which froze a building; only
	/// ResetBombsMissed clears it.
	/// </summary>
	private int bombsMissed = 0;
	
	void Start () {
		// Templates are deactivated here; DropNextBomb only ever clones them.
		bomb1Prefab.gameObject.SetActive(false);
		bomb2Prefab.gameObject.SetActive(false);
		bomb3Prefab.gameObject.SetActive(false);
		bombFreezePrefab.gameObject.SetActive(false);
		gameController = GetComponent<PandaMissileBonusGameController>();
		shipController = GetComponent<PandeMissileBonusShipController>();
		buildingController = GetComponent<PandeMissileBonusBuildingController>();
		pandasController = GetComponent<PandeMissileBonusPandasController>();
		if (pandasController != null) {

		}
		bonusSubview = GetComponent<PandaMissileBonusSubView>();
		if (bonusSubview != null) {

		}
	}

	public IEnumerator DropNextBomb (BombType btype, int bCredits) {
		// Waits for the ship to pick the next drop point, then takes its index and location; the
		// bomb starts 0.1 further along z than the drop point.
		yield return StartCoroutine(shipController.FindNextDropPoint());

		int dropIndex = shipController.GetNextDropPointIndex();
		GameObject dropLoc = shipController.AcquireDropPoint ( dropIndex );
		Vector3 saucerDropPos = dropLoc.transform.localPosition;
		saucerDropPos.z += 0.1f;
		GameObject target = buildingController.GetTarget();
		// When the building controller returns no target, nothing is instantiated and
		// bombsInFlight is unchanged, even though the drop point was already acquired.
		if (target != null) {
			GameObject bombToDrop = null;
			switch (btype) {
				case BombType.BOMB1:
					bombToDrop = GameObject.Instantiate(bomb1Prefab.gameObject);
					break;
				case BombType.BOMB2:
					bombToDrop = GameObject.Instantiate(bomb2Prefab.gameObject);
					break;
				case BombType.BOMB3:
					bombToDrop = GameObject.Instantiate(bomb3Prefab.gameObject);
					break;
				// BOMB1 to BOMB3 use their own templates, and any other type uses the freeze
				// template.
				default:
					bombToDrop = GameObject.Instantiate(bombFreezePrefab.gameObject);
					break;
			}

			GameObject launchEffect = GameObject.Instantiate(bonusSubview.missileLaunchEffect);
			GameObject dropEffect = dropLoc.transform.Find("LaunchEffect").gameObject;

			bombToDrop.name = "bomb";

			// The bomb is parented to the saucer and placed at the drop point's local position;
			// controllers, chip value and drop index are set before BombsAway launches it.
			bombToDrop.transform.parent = shipController.saucer.transform;
			bombToDrop.transform.localPosition = saucerDropPos;
			bombToDrop.GetComponent<BombObject>().SetControllers(this, shipController, bonusSubview);
			bombToDrop.GetComponent<BombObject>().SetChipValue ( bCredits );
			bombToDrop.GetComponent<BombObject>().SetDropIndex ( dropIndex );
			bombToDrop.GetComponent<BombObject>().BombsAway ( target, launchEffect, dropEffect );
			bombToDrop.GetComponent<BombObject>().setType ( btype );			
			bombsInFlight++;
		}
		yield return null;
	}
		
	public void BombDroppedToTarget(BombObject bo) {
		GameObject target = bo.GetTarget();
		// Unity's Destroy takes effect at the end of the frame, so reading the chip value
		// afterwards still works.
		Destroy(bo.gameObject);
		int chipValue = bo.GetChipValue();
		bombsInFlight -= 1;
		// Only a positive chip value with a target freezes the building and plays an explosion
		// sound by type; a chip value of 0 or below just removes the bomb.
		if ( target != null && chipValue > 0 ){
			bombsMissed += 1;
			Vector3 fxOffset = new Vector3 ( 0, 0, -1 );

			bonusSubview.AddEffectToTargetPosition(bonusSubview.bombFreezeEffect,
                                       target,
                                       fxOffset );

			buildingController.BuildingFrozen(target);
			switch (bo.getType())
			{
				case BombType.BOMB1:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_explode_1, 0.5f, 0, false, true, null, null);
					break;
				case BombType.BOMB2:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_explode_2, 0.5f, 0, false, true, null, null);
					break;
				case BombType.BOMB3:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_explode_3, 0.5f, 0, false, true, null, null);
					break;
				default:
					break;
			}
		}
	}

	public void BombCollided(BombObject bo)
	{
		Vector3 bombPos = bo.gameObject.transform.localPosition;
		bombPos.z -= 10;
		int chipValue = bo.GetChipValue();

		// A negative chip value takes the freeze path and freezes the player; zero or positive
		// values explode and report the value to the game controller.
		if ( chipValue < 0 ) 
		{
			bonusSubview.AddEffectToPosition( bonusSubview.bombSwipeFreezeEffect, bombPos);
			gameController.PlayerFreeze();
		}
		else
		{
			bonusSubview.AddEffectToPosition( bonusSubview.bombExplodeEffect, bombPos);
			gameController.AcknowledgeHit(chipValue, new Vector3(-99999,-99999,-99999 ));
		}
		// Any type other than BOMB1 to BOMB3 falls to the default freeze explosion sound.
		switch(bo.getType())
		{
			case BombType.BOMB1:
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_missile_hit1, 0.6f, 0, false, true, null, null);
				break;
			case BombType.BOMB2:
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_missile_hit2, 0.6f, 0, false, true, null, null);
				break;
			case BombType.BOMB3:
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_missile_hit3, 0.6f, 0, false, true, null, null);
				break;
			default:
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_explode_freeze, 0.7f, 0, false, true, null, null);
				break;
		}
		bombsInFlight -= 1;
		Destroy(bo.gameObject);
	}

	public int GetBombsInFlight() { return bombsInFlight; }
	public int GetBombsMissed() { return bombsMissed; }
	public void ResetBombsMissed() { bombsMissed = 0; }
}

}
