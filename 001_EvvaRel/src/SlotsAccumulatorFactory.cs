/*
 * Loads the free-spin accumulator's prefabs and adds them to a game's sidebar. The generic
 * accumulator and sparkle prefabs come from the "main" bundle, and the roundel, meter effect and
 * filled and empty count prefabs come from the game's own bundle. Each load is awaited in turn.
 * Only after all loads finish is the side item built, configured, put on the default layer and
 * passed to accumCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlotsAccumulatorFactory : AccumulatorFactory
{
	public static IEnumerator CreateFreeSpinAccumulator(string gameName, GameSidebarController sidebar, System.Action<GameObject> accumCallback)
	{
		GameObject accumulatorPrefab = null;
		GameObject accRoundelImagePrefab = null;
		GameObject meterEffectPrefab = null;
		GameObject accIconFilledPrefab = null;
		GameObject accIconEmptyPrefab = null;
		GameObject accIconSparkleBurstPrefab = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"Prefabs/Accumulator/TextIconAccumulator",
			delegate(GameObject prefab)
			{
				accumulatorPrefab = prefab;
			}, false, false, false, true);
		
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/accumulator/IconSparkleBurst",
			delegate(GameObject prefab)
			{
				accIconSparkleBurstPrefab = prefab;
			}, false, false, false, true);
		
		// The callback reads the results back by position, so this path order must stay in step
		// with prefabs[0] to prefabs[3].
		yield return AssetBundleManager.GetAssetsFromBundle<GameObject>(
			ConfigManager.Config.GetBundleForGame(gameName),
			new List<string>() {
				"prefabs/Slots/Accumulators/FreeSpinAccumulator",
				"prefabs/Slots/Accumulators/MeterEffect",
				"prefabs/Slots/Accumulators/CountFilled",
				"prefabs/Slots/Accumulators/CountEmpty"
			},
			delegate(List<GameObject> prefabs)
			{
				accRoundelImagePrefab = prefabs[0];
				meterEffectPrefab = prefabs[1];
				accIconFilledPrefab = prefabs[2];
				accIconEmptyPrefab = prefabs[3];
			}, false, false, false);
			
		// This runs only after all three loads have been awaited, because it needs
		// accumulatorPrefab from the shared bundle.
		GameObject sideItem = sidebar.AddSideItem(accumulatorPrefab, "FreeSpinAccumulator");
		TextIconAccumulator accumulatorIcon = sideItem.GetComponent<TextIconAccumulator>();
		
		// If the game bundle gives no roundel prefab, Initialize and SetCountIcon are both
		// skipped, so the side item is added without being initialized or given count icons.
		if (accRoundelImagePrefab != null)
		{
			accumulatorIcon.Initialize(accRoundelImagePrefab, meterEffectPrefab);
			accumulatorIcon.SetCountIcon(accIconFilledPrefab, accIconEmptyPrefab, accIconSparkleBurstPrefab);
		}
		
		Util.SetLayerRecursively(sideItem, CommonConfig.LAYER_INDEX_DEFAULT);
		
		// The caller receives the item only after its whole hierarchy has been moved to the
		// default layer.
		accumCallback(sideItem);
	}
}
