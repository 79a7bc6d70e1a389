/*
 * Luxor-specific bonus wheel that fills in WheelBonusCore hooks: the wedge colours, the wedge
 * prefab, per-wedge number text and spokes, and how values are shown. updateDisplayValues writes
 * slice values into the text meshes. An empty slice becomes a purple Collect wedge once hasSpun is
 * set, and shows the average of its neighbours before that. showCollectWedges animates that change
 * after the first spin, and BuildDecor adds a flipper aimed at this wheel. Prefabs are loaded on
 * first use and kept in fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class LuxorWheelBonusCore : WheelBonusCore {

	public override void setWedgeIndexColors()
	{
		// One colour per wedge index, ten in all, matching the wedges array; updateWedgeColor
		// resets a wedge to its index colour.
		wedgeIndexColors = new Color[] {
			new Color( Util.col(196), Util.col(62), Util.col(127) ),
			new Color( Util.col(101), Util.col(134), Util.col(220) ),
			new Color( Util.col(155), Util.col(225), Util.col(196) ),
			new Color( Util.col(210), Util.col(102), Util.col(94) ),
			new Color( Util.col(125), Util.col(175), Util.col(241) ),
			new Color( Util.col(247), Util.col(178), Util.col(43) ),
			new Color( Util.col(255), Util.col(255), Util.col(255) ),
			new Color( Util.col(247), Util.col(222), Util.col(74) ),
			new Color( Util.col(208), Util.col(149), Util.col(240) ),
			new Color( Util.col(188), Util.col(214), Util.col(120) ),
		};
	}

	public override void updateWedgeColor(int i)
	{
		wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = wedgeIndexColors[i];
	}

	public override Vector3 getGlintOffset()
	{
		return new Vector3(0, -100, 0);
	}

	private GameObject wedgePrefab;

	/// <summary>
	/// Waits a frame, then hands back the cached wedge prefab, loading it from the Luxor bundle on
	/// the first call.
	/// </summary>
	public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
	{
		yield return null;
		if(wedgePrefab != null){
			callback(wedgePrefab);
		} else {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>( ConfigManager.Config.GetBundleForGame("Luxor"),
				"prefabs/WheelBonus/Wedge",
				delegate(GameObject prefab) {
					wedgePrefab = prefab;
					callback(wedgePrefab);
				}
			);
		}
	}


	/// <summary>
	/// Set once a spin has happened; switches empty slices from neighbour averages to Collect
	/// wedges.
	/// </summary>
	public bool hasSpun;
	private GameObject wheelTextPrefab;
	private GameObject wheelSpokePrefab;
	/// <summary>
	/// Filled by ApplyTreatmentToWedgeAtIndex and sized for ten wedges.
	/// </summary>
	private GameObject[] wedges = new GameObject[10];

	/// <summary>
	/// Records and colours the wedge, adds a text mesh 360 units out from the centre, and adds a
	/// spoke rotated half a wedge further on. Example: with wheelSections of 10, wedge 3 gets text
	/// at -108 degrees and a spoke at 126 degrees.
	/// </summary>
	public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
	{
		wedges[index] = wedgeGO;
		tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
		wedgeSprite.color = wedgeIndexColors[index];

		if (!wheelTextPrefab) {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				ConfigManager.Config.GetBundleForGame("Luxor"),
				"prefabs/WheelBonus/WheelText",
				delegate(GameObject prefab) {
					wheelTextPrefab = prefab;
				}
			);
		}

		// The text starts as the index number until updateDisplayValues replaces it.
		GameObject textGo = Instantiate( wheelTextPrefab , Vector3.zero, Quaternion.identity );
		textGo.transform.parent = wedgeGO.transform;
		textGo.transform.localPosition = new Vector3( 0, 360, -2 );
		float rot = (360.0f/wheelSections)*index;
		textGo.transform.eulerAngles = new Vector3( 0, 0, -rot );
		tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
		mesh.SetText( index.ToString() );
		wheelTexts[index] = mesh;
		

		if (!wheelSpokePrefab) {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				ConfigManager.Config.GetBundleForGame("Luxor"),
				"Prefabs/WheelBonus/Arm",
				delegate(GameObject prefab) {
					wheelSpokePrefab = prefab;
				}
			);
		}
		GameObject spokeGO = Instantiate( wheelSpokePrefab , Vector3.zero, Quaternion.identity );
		spokeGO.transform.parent = this.transform;
		spokeGO.transform.localPosition = new Vector3( 0, 0, -1 );
		float spokeRot = (360.0f/wheelSections)*(index+0.5f);
		spokeGO.transform.eulerAngles = new Vector3( 0, 0, spokeRot );
	}
	
	/// <summary>
	/// For each value, resets the wedge colour and writes the value in short format, or leaves it
	/// empty. Horizontal display gets wide lines and larger text, and text containing "X" always
	/// gets wide lines. "COLLECT" text is shrunk, given a black shaded font and moved in to 350.
	/// With shouldShowEffects, a flash sound plays and an effect spawns on each wedge 0.05 seconds
	/// apart.
	/// </summary>
	public override IEnumerator updateDisplayValues(string[] values, bool shouldShowEffects = false)
	{
		GameObject efxPrefab = null;
		if (shouldShowEffects) {
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_bonuswheel_sliceflash, 0.5f );
		}

		for( int i = 0; i < values.Length; i++ ) {
			updateWedgeColor(i);
			if (values[i] == string.Empty) {
				wheelTexts[i].SetText( values[i] );
			} else {
				wheelTexts[i].SetText( NumberFormatter.FormatNumber( System.Convert.ToInt64(values[ i ]), NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2 ) );
			}
			wheelTexts[i].wordWrapWidth = horizontalDisplay ? 100000 : 1;
			if (wheelTexts[i].text.Contains("X")) {
				wheelTexts[i].wordWrapWidth = 100000;
			}
			wheelTexts[i].scale = Vector3.one * (horizontalDisplay ? 0.36f : 0.28f);

			if (wheelTexts[i].text.Contains("COLLECT")) {
				wheelTexts[i].scale = Vector3.one * 0.2f;
				yield return AssetBundleManager.GetAssetFromBundle<Material>("main", "FontData/System_CoopBlackShaded-Whitematerial", delegate(Material fontMaterial) {
					wheelTexts[i].GetComponent<Renderer>().material = fontMaterial;
				});
				wheelTexts[i].color = Color.black;
				wheelTexts[i].transform.localPosition = new Vector3( 0, 350, -1 );
			}

			wheelTexts[i].Commit();


			if( wheelTexts[i].text == string.Empty ) {
				// After a spin, an empty slice hides its number, shows the wedge's Collect child
				// and turns the wedge purple.
				if (hasSpun) {
					wheelTexts[i].gameObject.SetActive(false);
					wheelTexts[i].transform.parent.FindChild("Collect").gameObject.SetActive(true);
					wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color ( Util.col(63f), Util.col(5f), Util.col(106f) );
				} else {
					// Before the first spin an empty slice shows the average of its neighbours,
					// for example 400 and 600 give 500. The wheel wraps round, and a slice without
					// two numeric neighbours stays blank.
					int prevValue, nextValue;
					if (int.TryParse(values[(i + values.Length - 1) % values.Length], out prevValue) && int.TryParse(values[(i + 1) % values.Length], out nextValue)) {
						int value = (prevValue+nextValue)/2 ;
						wheelTexts[i].SetText(NumberFormatter.FormatNumber( value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2 ));
					}
				}
			}

			if (shouldShowEffects) {
				if (!efxPrefab) {
					yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
						"main",
						"Prefabs/WheelBonus/Effects/WheelEffects/WheelBonusNumberChangeEffect",
						delegate(GameObject prefab) {
							efxPrefab = prefab;
                        }
                    );
                }
                EvvaRel.Framework.SlotsEffectsManager.GetInstance().SpawnEffectOnWedge(wheelTexts[i].gameObject, efxPrefab);
				yield return new WaitForSeconds(0.05f);
			}
		}
	}

	/// <summary>
	/// Animated form of the Collect conversion: each slice without values hides its text, scales in
	/// its Collect symbol and fades the wedge to purple, 0.15 seconds apart.
	/// </summary>
	public IEnumerator showCollectWedges( int[][] values )
	{
		for (int i = 0; i < values.Length; i++) {
			if (values[i].Length <= 0) {
				if (hasSpun) {
					wheelTexts[i].gameObject.SetActive(false);
					StartCoroutine(enterSymbol(wheelTexts[i].transform.parent.FindChild("Collect").gameObject));
					Color dest = new Color ( Util.col(63f), Util.col(5f), Util.col(106f) );
					Color src = wedges[i].GetComponentInChildren<tk2dBaseSprite>().color;
					tk2dBaseSprite sprite = wedges[i].GetComponentInChildren<tk2dBaseSprite>();

					StartCoroutine(changeColor(sprite,src,dest));
					yield return new WaitForSeconds(0.15f);
				} else {
					int value = (System.Convert.ToInt32(values[i-1])+System.Convert.ToInt32(values[i+1]))/2 ;
					wheelTexts[i].SetText(value.ToString());
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Time advances 2.5 units per second, so the fade takes about 0.4 seconds; the final colour is
	/// then set exactly.
	/// </summary>
	public IEnumerator changeColor(tk2dBaseSprite sprite, Color src, Color dest)
	{
		float currentTime = 0;
		while (currentTime < 1.0f) {
			sprite.color = Color.Lerp(src, dest, currentTime);
			currentTime += Time.deltaTime*2.5f;
			yield return null;
		}

		sprite.color = dest;
	}
	
	/// <summary>
	/// Shows the symbol after 0.05 seconds and scales it to 1 over 0.15 seconds with a back-in-out
	/// ease.
	/// </summary>
	public IEnumerator enterSymbol(GameObject symbol)
	{
		yield return new WaitForSeconds(0.05f);
		symbol.SetActive (true);
		GoTween tween = symbol.transform.scaleTo (0.15f, 1.0f, false);
		tween.easeType = GoEaseType.BackInOut;
	}

	/// <summary>
	/// Places the flipper under the wheel's parent, 210 units below and in front, and gives it this
	/// wheel as its target.
	/// </summary>
	public override IEnumerator BuildDecor()
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			ConfigManager.Config.GetBundleForGame("Luxor"),
			"Prefabs/WheelBonus/Flipper",
			delegate(GameObject prefab) {

				GameObject flipper = Instantiate( prefab, Vector3.zero, Quaternion.identity );
				flipper.transform.parent = this.transform.parent;
				flipper.transform.localPosition = new Vector3( 0, -210, -6 );
				flipper.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
			}
		);
	}
}
