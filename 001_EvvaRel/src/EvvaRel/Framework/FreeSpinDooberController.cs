/*
 * Spawns one collectable doober per given symbol and aims each at the accumulator object. Each
 * doober is placed at its symbol plus the offset, then pushed 20 units along negative z. When it
 * carries a DooberFlyScript and a burst prefab was given, it is set to fly from its position to a
 * point 10 units in front of the accumulator with a 60-unit left offset. Every spawned doober is
 * registered for clearing.
 */
namespace EvvaRel.Framework
{
	using System.Collections.Generic;
	using UnityEngine;

  	public class FreeSpinDooberController : EffectsControllerBase
  	{
        public void CreateFreeSpinDooberEffect(GameObject accumulator,
                                                List<GameObject> symbols,
                                                Vector3 offset,
                                                GameObject dooberPrefab,
                                                GameObject roundelBurstPrefab = null, 
                                                string gameName = null, 
                                                Popsicle popsicle = null)
        {
            // A null or empty symbol list, or a missing accumulator, creates nothing.
            if (symbols == null || symbols.Count == 0 || accumulator == null) { return; }
            //now create the collectable effect
            foreach (GameObject symbol in symbols)
            {
                GameObject newDoober = GameObjectUtils.AddAndPosition(dooberPrefab, symbol, offset);
                newDoober.transform.Translate(new Vector3(0.0f, 0.0f, -20.0f));
                DooberFlyScript dfs = newDoober.GetComponent<DooberFlyScript>();

                if (dfs != null && roundelBurstPrefab != null)
                {
                    dfs.InitParams(newDoober.transform.position, accumulator.transform.position + Vector3.back * 10, Vector3.left * 60, roundelBurstPrefab, popsicle);
                }
                // Registered even when it was not initialised, so the base controller's clear pass
                // still removes it.
                AddObjToClearList(newDoober);
            }

        }
    }
}
