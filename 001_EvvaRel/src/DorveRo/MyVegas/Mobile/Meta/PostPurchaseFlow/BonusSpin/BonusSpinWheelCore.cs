/*
 * Builds a ten-wedge bonus wheel on top of WheelBonusCore by supplying wedge colors, the wedge
 * prefab, a numbered label on each wedge and a flipper decoration. The wedge and label prefabs
 * come from the "dailybonus" asset bundle and are cached in fields after loading, so later wedges
 * reuse them. ApplyTreatmentToWedgeAtIndex stores each wedge in the wedges array that
 * updateWedgeColor reads, so a wedge has to be treated before it is recolored. Both methods index
 * wedgeIndexColors, so setWedgeIndexColors has to run before either of them.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.PostPurchaseFlow.BonusSpin
{
	internal class BonusSpinWheelCore : WheelBonusCore
	{
		public GameObject wedgePrefab;

		private GameObject wheelTextPrefab;

		private GameObject[] wedges = new GameObject[10];

		private void Awake()
		{
			// Starts the wheel with no rotation offset; the field is inherited from
			// WheelBonusCore.
			this.wheelStartOffsetAngle = 0f;
		}

		public override void setWedgeIndexColors()
		{
			// Holds one color for each wedge index from 0 to 9, matching the ten slots in the
			// wedges array.
			this.wedgeIndexColors = new Color[]
			{
				Util.col(5291476U),
				Util.col(16773651U),
				Util.col(4108110U),
				Util.col(11004764U),
				Util.col(8621567U),
				Util.col(16021352U),
				Util.col(5234580U),
				Util.col(11040200U),
				Util.col(16746812U),
				Util.col(12864412U)
			};
		}

		public override Vector3 getGlintOffset()
		{
			return new Vector3(0f, -1000000f, 0f);
		}

		public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
		{
			// Waits one frame, then passes the cached prefab to the callback, or loads it from the
			// bundle, caches it and passes it on; index is not used.
			yield return null;
			if (this.wedgePrefab != null)
			{
				callback.Invoke(this.wedgePrefab);
			}
			else
			{
				Coroutine<GameObject> coGetView = AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonus", "Prefabs/Wedge", false, false, false, true);
				yield return coGetView.coroutine;
				this.wedgePrefab = coGetView.Value;
				callback.Invoke(this.wedgePrefab);
			}
			yield break;
		}

		public override void updateWedgeColor(int i)
		{
			// Throws if wedge i has not yet gone through ApplyTreatmentToWedgeAtIndex, because the
			// slot is still null.
			this.wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = this.wedgeIndexColors[i];
		}

		public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
		{
			// Stored so that updateWedgeColor can recolor this wedge later; index has to be below
			// 10.
			this.wedges[index] = wedgeGO;
			tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
			wedgeSprite.color = this.wedgeIndexColors[index];
			// The label prefab is fetched only while the cached field is empty; later wedges reuse
			// it.
			if (!this.wheelTextPrefab)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonus", "Prefabs/text/WheelText", delegate(GameObject prefab)
				{
					this.wheelTextPrefab = prefab;
				}, false, false, false, true);
			}
			GameObject textGo = UnityEngine.Object.Instantiate(this.wheelTextPrefab, Vector3.zero, Quaternion.identity);
			textGo.transform.parent = wedgeGO.transform;
			// Assigning parent keeps the world position, so the local position is set afterwards:
			// 350 units up the wedge and -10 on z.
			textGo.transform.localPosition = new Vector3(0f, 350f, -10f);
			// With 10 sections, index 3 gives 360 / 10 * 3 = 108, so the label is turned -108
			// degrees about z to line up with its wedge.
			float rot = 360f / this.wheelSections * index;
			textGo.transform.eulerAngles = new Vector3(0f, 0f, -rot);
			tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(mesh, index.ToString());
			// Stored in the inherited wheelTexts array at the same index as the wedge.
			this.wheelTexts[index] = mesh;
			yield break;
		}

		public override IEnumerator BuildDecor()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("dailybonus", "Prefabs/Flipper", delegate(GameObject prefab)
			{
				GameObject flipper = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
				// The flipper is parented beside the wheel rather than under it, is pointed at
				// this wheel and is created inactive.
				flipper.transform.parent = base.transform.parent;
				flipper.transform.localPosition = new Vector3(0f, 273f, -360f);
				flipper.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
				flipper.SetActive(false);
			}, false, false, false, true);
			yield break;
		}
	}
}
