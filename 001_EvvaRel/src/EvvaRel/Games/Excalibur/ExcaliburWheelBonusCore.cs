/*
 * Builds the Excalibur bonus wheel on top of WheelBonusCore. It gives each wedge a color, loads
 * the wedge, text and spoke prefabs from the game's asset bundle once and keeps them in fields,
 * and decorates each wedge with its index label and a spoke. ApplyTreatmentToWedgeAtIndex must run
 * for a wedge before updateWedgeColor touches it, since that call is what fills the wedges array.
 * BuildDecor adds the flipper, the center shield and the frog, and the frog step needs
 * WheelPiecesReference to hold at least one piece.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.Excalibur
{
	public class ExcaliburWheelBonusCore : WheelBonusCore 
	{
	
		GameObject wedgePrefab;
		GameObject wheelTextPrefab;
		GameObject wheelSpokePrefab;

		/// <summary>
		/// Holds each treated wedge under its index so updateWedgeColor can recolor it later; the
		/// ten slots match the ten colors below, so indexes run 0 to 9.
		/// </summary>
		GameObject[] wedges 				= new GameObject[10];

		public ExcaliburWheelBonusCore()
		{
			
		}

		public override void setWedgeIndexColors()
		{
			// One color per wedge index, read by ApplyTreatmentToWedgeAtIndex and
			// updateWedgeColor; each channel is written as 0–255 and passed through Util.col.
			wedgeIndexColors = new Color[]
			{
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(198), Util.col(45)),
				new Color(Util.col(215), Util.col(0),   Util.col(44)),
				new Color(Util.col(255), Util.col(135), Util.col(184)),
				new Color(Util.col(125), Util.col(212), Util.col(255)),
				new Color(Util.col(192), Util.col(206), Util.col(2)),
				new Color(Util.col(255), Util.col(255), Util.col(0)),
				new Color(Util.col(247), Util.col(169), Util.col(66)),
				new Color(Util.col(64),  Util.col(81),  Util.col(207)),
                new Color(Util.col(195), Util.col(137),  Util.col(255))

            };

		}
		
		public override Vector3 getGlintOffset()
		{

			return new Vector3(0, -200, 0);
		}



		public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
		{
			// Yields one frame first, so the callback is never invoked inside the call itself,
			// even when the prefab is already cached.
			yield return null;

			if (this.wedgePrefab != null)
			{
				callback(wedgePrefab);
			}
			else
			{
				// The first call loads the wedge prefab from the Excalibur bundle and caches it;
				// later calls hand back the cached field.
				yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/Wedge",(GameObject prefab) => {
					wedgePrefab = prefab;
					
					callback(wedgePrefab); }
				);
			} 
			
		}

		public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
		{
			tk2dBaseSprite wedgeSprite = null;

			Transform sprite = wedgeGO.transform.FindChild("Sprite");
			if (sprite != null)
			{
				wedgeSprite = sprite.GetComponent<tk2dBaseSprite>();
			}
			wedgeSprite.color = wedgeIndexColors[index];
			wedges[index] = wedgeGO;

			// The text and spoke prefabs load only when their field is still empty, so in practice
			// on the first wedge; the coroutine waits on each load so that Instantiate below
			// receives the asset.
			if (!wheelTextPrefab)
			{
				yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/WheelText",(GameObject prefab) => {
					wheelTextPrefab = prefab;
				}
				);
			}

			GameObject textGo = Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
			textGo.transform.parent = wedgeGO.transform;
			textGo.transform.localPosition = new Vector3(0, 400, -2);

			// do math for rotation here
			float rot = (360.0f / wheelSections) * index;
			// Each label turns clockwise by its share of the circle: with 10 sections, index 3
			// gives rot = 36 * 3 = 108, so z = -108.
			textGo.transform.eulerAngles = new Vector3(0, 0, -rot);

			tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(mesh, index.ToString());

			wheelTexts[index] = mesh;

			if (!wheelSpokePrefab)
			{
				
				yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/Spoke",(GameObject prefab) => {
					wheelSpokePrefab = prefab;
				} );
			}



			GameObject spokeGO = Instantiate(wheelSpokePrefab, Vector3.zero, Quaternion.identity);
			// Spokes are parented to the wheel itself rather than to the wedge, and sit at z -1.
			spokeGO.transform.parent = transform;
			spokeGO.transform.localPosition = new Vector3(0, 0, -1);

			// do math for rotation here
			float spokeRot = (360.0f / wheelSections) * (index + 0.5f);
			// The extra 0.5 places a spoke halfway through a section: with 10 sections, index 0
			// gives 36 * 0.5 = 18 degrees.
			spokeGO.transform.eulerAngles = new Vector3(0, 0, spokeRot);

		}
		
		public override void updateWedgeColor(int i)
		{
			wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = wedgeIndexColors[i];
		}
		
		
		
		public override IEnumerator BuildDecor()
		{
			// The flipper and the shield are parented to the wheel's parent rather than to the
			// wheel, and the flipper is given this wheel as its target.
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/Flipper",(GameObject prefab) => {
				GameObject flipper = Instantiate(prefab, Vector3.zero, Quaternion.identity);
				flipper.transform.parent = transform.parent;
				flipper.transform.localPosition = new Vector3(0, 428, -10);
				
				flipper.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
				
				});
			
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/CenterShield",(GameObject prefab) => {
				GameObject centerShield = Instantiate(prefab, Vector3.zero, Quaternion.identity);
				centerShield.transform.parent = transform.parent;
				centerShield.transform.localPosition = new Vector3(0, -215, -5);
				});
			
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Excalibur"), "prefabs/WheelBonus/Frog",(GameObject prefab) => {
				GameObject frogPrefab = Instantiate(prefab, Vector3.zero, Quaternion.identity);
				// The frog is attached to the sprite of the first wheel piece, so it moves with
				// that piece.
				frogPrefab.transform.parent = WheelPiecesReference[0].transform.GetComponentInChildren<tk2dSprite>().transform;
				frogPrefab.transform.localPosition = new Vector3(130, 350, -1);
				});
			
		}
		
	}
}
