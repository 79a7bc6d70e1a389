/*
 * Builds the loyalty accumulator for a game sidebar. One coroutine loads the bar prefab, then the
 * icon and meter-effect prefabs from the accumulator bundle, adds the bar to the sidebar and
 * configures it. It then moves the new item to the default layer and passes it to the caller's
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Framework;

public class AccumulatorFactory : MonoBehaviour
{
    public static IEnumerator CreateLoyaltyAccumulator(GameSidebarController sidebar, Action<GameObject> accumCallback, bool addToSidebar = true)
    {
        GameObject loyaltyAccumulatorPrefab = null;
        // Each bundle request is yielded, so the captured prefab variable is filled before the
        // next step reads it.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGameAccumulators(), "Prefabs/Accumulator/LoyaltyBarAccumulator", delegate(GameObject prefab)
        {
            loyaltyAccumulatorPrefab = prefab;
        }, false, false, false, true);
        GameObject accumulatorIconPrefab = null;
        GameObject meterEffectPrefab = null;
        yield return AssetBundleManager.GetAssetsFromBundle<GameObject>(ConfigManager.Config.GetBundleForGameAccumulators(), new List<string>
		{
			"Prefabs/Accumulator/LoyaltyAccumulatorIcon",
			"Prefabs/Accumulator/MeterEffectLoyalty"
		}, delegate (List<GameObject> prefabs)
		{
			// Index 0 is taken as the icon and index 1 as the meter effect, matching the order of
			// the requested paths.
			accumulatorIconPrefab = prefabs[0];
			meterEffectPrefab = prefabs[1];
		}, false, false, false);
        GameObject sideItem = sidebar.AddSideItem(loyaltyAccumulatorPrefab, "LoyaltyAccumulator", null);
        LoyaltyBarAccumulator loyaltAccumulator = sideItem.GetComponent<LoyaltyBarAccumulator>();
        // Label and colour are applied only when the icon prefab loaded; otherwise the bar is
        // still added, layered and returned, just unconfigured.
        if(accumulatorIconPrefab != null)
        {
            loyaltAccumulator.Initialize(accumulatorIconPrefab, meterEffectPrefab);
            loyaltAccumulator.SetDescriptionText("Loyalty");
            loyaltAccumulator.SetColor(Color.yellow);
        }
        Util.SetLayerRecursively(sideItem, CommonConfig.LAYER_INDEX_DEFAULT);
        accumCallback(sideItem);
        yield break;
    }
}
