/*
 * Plays the Frontier free-spin accumulation effect. It plays a sound, loads the flying doober and
 * its burst prefab, attaches a start effect and the doober to the accumulator symbol taken from
 * the spin result, and sets the doober flying toward the free-spin accumulator. The coroutine then
 * waits a fixed 2.5 seconds rather than waiting for the loads or the flight. It also supplies the
 * fixed 2X free-spin texts.
 */
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using EvvaRel.Audio;
using Math = System.Math;

namespace EvvaRel.Games.Frontier
{
    public class FrontierFreeSpinController : AccumulatedFreeSpinController
    {
        public override IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
        {
            yield return null;

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_freeSpin_accumulator_sequence, 0.5f);

            List<string> dependencies = new List<string> { "prefabs/Slots/Accumulators/DooberFsFrontier", "prefabs/Slots/Accumulators/RoundelBurstFrontier" };

            AssetBundleManager.GetAssetsFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"), dependencies, (List<GameObject> gos) =>
            {
                // The start effect is loaded separately and placed on the first accumulator symbol
                // at subviewToMainOffset, then moved by (40, -50).
                GameObject helixStart; AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Frontier"), "prefabs/Slots/Accumulators/DooberFsFrontierStart", (GameObject go) => { helixStart = GameObject.Instantiate(go); var dude = SubView.getAccumulatorSymbolObj(spinResult); helixStart.transform.parent = dude[0].gameObject.transform; helixStart.transform.localPosition = SlotsSubView.subviewToMainOffset; helixStart.transform.Translate(new Vector3(40, -50, 0)); }, false, false, false);
                GameObject s = GameObject.Instantiate(gos[0], Vector3.zero, gos[0].transform.rotation);
                DooberFlyScript fs;
                var main = SubView.getAccumulatorSymbolObj(spinResult);
                s.transform.parent = main[0].gameObject.transform;
                s.transform.localPosition = SlotsSubView.subviewToMainOffset;
                                s.transform.Translate(new Vector3(45, -7, -20));
                fs = s.GetComponent<DooberFlyScript>();
                // The flight runs from the doober's position to a point 10 units along -z from the
                // accumulator, with a leftward vector of 60 and the burst prefab gos[1]. It is
                // skipped when there is no fly script or no burst prefab.
                if (fs != null && gos[1] != null)
                {
                    fs.InitParams(s.transform.position, freeSpinAccumulator.gameObject.transform.position + Vector3.back * 10, Vector3.left * 60, gos[1], popsicle);
                }



            }, false, false, false);

            // The caller resumes after 2.5 seconds whether or not the asset loads above have
            // finished.
            yield return new WaitForSeconds(2.5f);
        }

        public override string GetFreeSpinMessage()
        {
            return "2X pays in FREE SPIN Bonus";
        }

        public override string GetFreeSpinPayoutValue()
        {
            return "2X PAYOUTS";
        }
    }
}
