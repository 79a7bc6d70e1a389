/*
 * Builds the look of a ten-colour bonus wheel by loading wedge, text, spoke and flipper prefabs
 * from the game's bundle. The wedge, text and spoke prefabs are cached in fields after their first
 * load and reused for later wedges. ApplyTreatmentToWedgeAtIndex tints each wedge from
 * wedgeIndexColors, labels it with its index, and places a spoke halfway to the next wedge.
 * setWedgeIndexColors must run before any wedge is treated or recoloured.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Framework;

namespace EvvaRel.Games.Melribex
{
	public class MelribexWheelBonusCore : WheelBonusCore
	{
		/// <summary>
		/// Null until the first load; afterwards the cached prefab is reused.
		/// </summary>
		GameObject wedgePrefab;
		GameObject wheelTextPrefab;
		GameObject wheelSpokePrefab;

		/// <summary>
		/// Holds one slot per wedge index, 0 to 9, filled by ApplyTreatmentToWedgeAtIndex.
		/// </summary>
		GameObject[] wedges = new GameObject[10];


		public override void setWedgeIndexColors()
		{
			// There is one colour per wedge index 0 to 9, so the number of entries must match the
			// wedges array.
			wedgeIndexColors = new Color[] {
				new Color(Util.col(255), Util.col(255), Util.col(255)),		//0
				new Color(Util.col(101), Util.col(134), Util.col(220)),		//1
				new Color(Util.col(155), Util.col(225), Util.col(196)),		//2
				new Color(Util.col(210), Util.col(102), Util.col(94  )),	//3
				new Color(Util.col(125), Util.col(175), Util.col(241)),		//4
				new Color(Util.col(247), Util.col(178), Util.col(43 )),		//5
				new Color(Util.col(196), Util.col(62 ), Util.col(127)),		//6
				new Color(Util.col(247), Util.col(222), Util.col(74 )),		//7
				new Color(Util.col(208), Util.col(149), Util.col(240)),		//8
				new Color(Util.col(188), Util.col(214), Util.col(120)),		//9
			};
		}

		public override void updateWedgeColor(int i)
		{
			// Works only for an index that ApplyTreatmentToWedgeAtIndex has already stored.
			wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = wedgeIndexColors[i];
		}

		public override Vector3 getGlintOffset()
		{
			return new Vector3(0, -100, 0);
		}

		public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
		{
			// Waits one frame, then returns the cached prefab or loads it once and caches it.
			yield return null;

			if (wedgePrefab != null)
			{
				callback(wedgePrefab);
			}
			else
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "prefabs/WheelBonus/Wedge", delegate(GameObject prefab) {
					wedgePrefab = prefab;
					callback(wedgePrefab);
				});
			}
		}

		public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
		{
			wedges[index] = wedgeGO;

			tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
			wedgeSprite.color = wedgeIndexColors[index];


			if (!wheelTextPrefab)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "prefabs/WheelBonus/WheelText", delegate(GameObject prefab) {
					wheelTextPrefab = prefab;
				});
			}

			GameObject textGo = Object.Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
			textGo.transform.parent = wedgeGO.transform;
			textGo.transform.localPosition = new Vector3(0, 360, -2f);

			// With wheelSections 10 and index 3, the text turns to -108 degrees.
			float rot = (360.0f / wheelSections) * index;
			textGo.transform.eulerAngles = new Vector3(0, 0, -rot);

			tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(mesh, index.ToString());

			wheelTexts[index] = mesh;

			if (!wheelSpokePrefab)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "Prefabs/WheelBonus/Arm", delegate(GameObject prefab) {
					wheelSpokePrefab = prefab;
				});
			}

			GameObject spokeGO = Object.Instantiate(wheelSpokePrefab, Vector3.zero, Quaternion.identity);
			// Spokes are parented to the wheel itself, not to the wedge.
			spokeGO.transform.parent = transform;
			spokeGO.transform.localPosition = new Vector3(0, 0, -1f);

			// The half-step offset places each spoke between two wedges; for example, index 3 of
			// 10 gives 126 degrees.
			float spokeRot = (360.0f / wheelSections) * (index + 0.5f);
			spokeGO.transform.eulerAngles = new Vector3(0, 0, spokeRot);
		}

		public override IEnumerator BuildDecor()
		{
			// Both flippers are parented to the wheel's parent; only the first is linked back to
			// this wheel through setTargetWheel.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "Prefabs/WheelBonus/Flipper", delegate(GameObject prefab) {
				GameObject flipper = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
				flipper.transform.parent = transform.parent;
				flipper.transform.localPosition = new Vector3(0, 560, -6f);
				flipper.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
			});

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "Prefabs/WheelBonus/FlipperCenter", delegate(GameObject prefab) {
				GameObject flipper = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
				flipper.transform.parent = transform.parent;
				flipper.transform.localPosition = new Vector3(0, 550, -8f);
			});
		}
	}
}
