/*
 * Spawns one flying doober per reel symbol, aimed at the accumulator, and adds every spawned
 * doober to the base class clear list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReelSymbolEffectController : EffectsControllerBase
{
	public void CreateEffect(GameObject accumulator, List<GameObject> symbols, Vector3 offset, GameObject dooberPrefab, GameObject roundelBurstPrefab = null, Popsicle popsicle = null)
	{
		// No doobers are spawned without symbols or an accumulator, because each flight ends at
		// the accumulator's position.
		if (symbols == null || symbols.Count == 0 || accumulator == null)
		{
			return;
		}
		foreach (GameObject symbol in symbols)
		{
			GameObject spriteObj = GameObjectUtils.AddAndPosition(dooberPrefab, symbol, offset);

			// Moves the doober 20 units along its own negative z axis from where it was placed.
			spriteObj.transform.Translate(new Vector3(0f, 0f, -20f));

			ReelSymbolEffectFlyScript dooberFlyScript = spriteObj.GetComponent<ReelSymbolEffectFlyScript>();
			// Without a burst prefab InitParams is never called, so the doober stays where it was
			// spawned and never starts its flight.
			if (dooberFlyScript != null && roundelBurstPrefab != null)
			{
				dooberFlyScript.InitParams(spriteObj.transform.position, accumulator.transform.position + (Vector3.back * 10f), Vector3.left * 60f, roundelBurstPrefab, popsicle);
			}
			AddObjToClearList(spriteObj);
		}
	}
}
