/*
 * Customizes the base wheel bonus for Reelchef: it loads the wedge, text, spoke and flipper
 * prefabs from the game bundle, lays out the labels and spokes around the wheel, and restyles the
 * wedge labels from a list of string values. Wedge GameObjects are stored by index in
 * ApplyTreatmentToWedgeAtIndex and later recolored through updateWedgeColor, so treatment must
 * happen before any color update. Loaded prefabs are cached in fields, so each prefab is loaded at
 * most once per instance. In updateDisplayValues, slices marked burnt are shown as empty, ordinary
 * score or highest score wedges, depending on their parsed value.
 */
using UnityEngine;
using System;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.ReelChef
{
    /// <summary>
    /// Sample wheel bonus core
    /// </summary>
    public class ReelChefWheelBonusCore : WheelBonusCore
    {

        private GameObject wedgePrefab;
        private GameObject wheelTextPrefab;
        private GameObject wheelSpokePrefab;
        /// <summary>
        /// Holds up to ten wedges; an index of 10 or more passed to ApplyTreatmentToWedgeAtIndex or
        /// updateWedgeColor throws.
        /// </summary>
        private GameObject[] wedges = new GameObject[10];

        public ReelChefWheelBonusCore()
        {

        }

        /// <summary>
        /// Sets the wedge index colors.
        /// This is games specific
        /// </summary>
        public override void setWedgeIndexColors()
        {
			// Ten entries, one per wedge slot, all built from identical arguments, so every wedge
			// receives the same color.
			this.wedgeIndexColors = new Color[] {
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
				new Color(Util.col(255), Util.col(255), Util.col(255)),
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

        /// <summary>
        /// Build the actual wedge
        /// Override to change prefabs
        /// </summary>
        public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
        {
            // Waits one frame. It then hands back the cached wedge prefab, or loads it, caches it
            // and passes it to the callback.
            yield return null;

            if (this.wedgePrefab != null)
            {
                callback.Invoke(this.wedgePrefab);
            }
            else
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                    ConfigManager.Config.GetBundleForGame("Reelchef"),
                    "prefabs/WheelBonus/Wedge",
                    (prefab) =>
                    {
                        this.wedgePrefab = prefab;
                        callback(this.wedgePrefab);
                    }
                );
            }
        }

        /// <summary>
        /// Stores and colors the wedge, then adds its text and spoke.
        /// </summary>
        public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
        {
            // store the wedge game object so its easy to change the color appropriately
            wedges[index] = wedgeGO;

            tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
            wedgeSprite.color = wedgeIndexColors[index];

            // Loaded only on the first wedge; later wedges reuse the cached prefab.
            if (!wheelTextPrefab)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                    ConfigManager.Config.GetBundleForGame("Reelchef"),
                    "prefabs/WheelBonus/WheelText",
                    (prefab) =>
                    {
                        wheelTextPrefab = prefab;
                    }
                );
            }

            // The label sits 360 units out along the wedge and is counter-rotated by the wedge's
            // angle. With 10 sections, index 3 gives rot = 108, so the label's z rotation is -108
            // degrees. Its initial text is the index and is later replaced by updateDisplayValues.
            GameObject textGo = GameObject.Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
            textGo.transform.parent = wedgeGO.transform;
            textGo.transform.localPosition = new Vector3(0, 360, -2);
            float rot = 360f / wheelSections * index;
            textGo.transform.eulerAngles = new Vector3(0, 0, -rot);

            tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
            tk2dTextMeshUtils.SetText(mesh, index.ToString());
            wheelTexts[index] = mesh;


            // add spokes which lines them up better with the pie chart
            if (!wheelSpokePrefab)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                    ConfigManager.Config.GetBundleForGame("Reelchef"),
                    "Prefabs/WheelBonus/Arm",
                    (prefab) =>
                    {
                        wheelSpokePrefab = prefab;
                    }
                );
            }
            GameObject spokeGO = GameObject.Instantiate(wheelSpokePrefab, Vector3.zero, Quaternion.identity);
            // Unlike the label, the spoke is parented to the wheel and rotated half a section
            // further. With 10 sections, index 3 sits at 36 × 3.5 = 126 degrees, on the border
            // between two wedges.
            spokeGO.transform.parent = this.transform;
            spokeGO.transform.localPosition = new Vector3(0, 0, -1);
            float spokeRot = 360f / wheelSections * (index + 0.5f);
            spokeGO.transform.eulerAngles = new Vector3(0, 0, spokeRot);

        }

        public override IEnumerator updateDisplayValues(string[] values, bool shouldShowEffects = false)
        {

            // First pass: among entries containing "_burnt", finds the one with the largest
            // integer before the first underscore. For example, ["500", "200_burnt", "800_burnt",
            // "0_burnt"] gives highestIndex 2 and highestValue 800. It stays -1 when no entry is
            // burnt.
            int highestIndex = -1;
            int highestValue = -1;
            for (int k = 0; k < values.Length; k++)
            {
                string text = values[k];
                if (text.Contains("_burnt"))
                {
                    int value = Convert.ToInt32(text.Split(new char[] { '_' })[0]);
                    if (value > highestValue)
                    {
                        highestIndex = k;
                        highestValue = value;
                    }
                }
            }

            if (shouldShowEffects)
            {
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_bonuswheel_sliceflash, 0.5f);
            }
            for (int i = 0; i < values.Length; i++)
            {
                string text = values[i];
                bool isBurntSlice = false;


                if (text.Contains("burnt"))
                {
                    isBurntSlice = true;
                }

                // Every entry must begin with an integer, with or without a suffix; otherwise
                // Convert.ToInt32 throws and the loop stops.
                int value = Convert.ToInt32(text.Split(new char[] { '_' })[0]);

                tk2dTextMeshUtils.SetText(wheelTexts[i], NumberFormatter.FormatNumber(value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
                // A width of 1 wraps the label in the vertical layout, while 100000 effectively
                // disables wrapping. Formatted text containing "X" never wraps.
                wheelTexts[i].wordWrapWidth = horizontalDisplay ? 100000 : 1;
                if (wheelTexts[i].text.Contains("X"))
                {
                    wheelTexts[i].wordWrapWidth = 100000;
                }
                wheelTexts[i].scale = Vector3.one * (horizontalDisplay ? 0.4f : 0.3f);

                if (isBurntSlice)
                {
                    // A burnt slice worth 0 or less shows no label and swaps the Wedge child for
                    // BurntWedge. Other burnt slices switch to ScoreWedge, or to HighScoreWedge
                    // for the single highest one, each with its own font color.
                    if (value <= 0)
                    {
                        tk2dTextMeshUtils.SetText(wheelTexts[i], string.Empty);
                        wheelTexts[i].gameObject.SetActive(false);
                        wheelTexts[i].transform.parent.FindChild("Wedge").gameObject.SetActive(false);
                        wheelTexts[i].transform.parent.FindChild("BurntWedge").gameObject.SetActive(true);
                    }
                    else if (i != highestIndex)
                    {
                        wheelTexts[i].transform.parent.FindChild("Wedge").gameObject.SetActive(false);
                        wheelTexts[i].transform.parent.FindChild("ScoreWedge").gameObject.SetActive(true);

                        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                            "main",
                            "FontData/System_CoopBlackShaded-NoneNonedata",
                            (fontDataPrefab) =>
                            {
                                wheelTexts[i].font = fontDataPrefab.GetComponent<tk2dFontData>();
                            }
                        );
                        wheelTexts[i].color = new Color(0.81960785f, 0.87058824f, 0.8980392f, 1f);
                    }
                    else
                    {
                        wheelTexts[i].transform.parent.FindChild("Wedge").gameObject.SetActive(false);
                        wheelTexts[i].transform.parent.FindChild("HighScoreWedge").gameObject.SetActive(true);

                        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                            "main",
                            "FontData/System_CoopBlackShaded-NoneNonedata",
                            (fontDataPrefab) =>
                            {
                                wheelTexts[i].font = fontDataPrefab.GetComponent<tk2dFontData>();
                            }
                        );
                        wheelTexts[i].color = new Color(0.5882353f, 0.18039216f, 0.09019608f, 1f);
                    }
                }

                wheelTexts[i].Commit();
                // Each wedge is committed and the routine waits a frame before the next, so the
                // labels update one per frame.
                yield return null;
            }
        }

        /// <summary>
        /// Build any overage if you want to, this is called after the wedges are built
        /// </summary>
        public override IEnumerator BuildDecor()
        {
            // The wheel is scaled down before the flippers are attached. Both flipper copies go
            // under the sibling objects "lFlipper" and "rFlipper" of the wheel's parent, and only
            // the right one is given this wheel as its target.
            this.transform.localScale = new Vector3(0.76f, 0.76f, 1);
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                ConfigManager.Config.GetBundleForGame("Reelchef"),
                "Prefabs/WheelBonus/Flipper",
                (prefab) =>
                {
                    GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                    go.transform.parent = this.transform.parent.Find("lFlipper");
                    go.transform.localPosition = new Vector3(0, 0, -1);
                    go.GetComponent<WheelBonusFlipper>().setWheelInfo(this);

                    GameObject go2 = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                    go2.transform.parent = this.transform.parent.Find("rFlipper");
                    go2.transform.localPosition = new Vector3(0, 0, -1);
                    go2.GetComponent<WheelBonusFlipper>().setWheelInfo(this);
                    go2.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
                    // Set inside the load callback, so DefaultAngle changes only once the flipper
                    // prefab has loaded.
                    DefaultAngle = 54f;
                }
            );

        }

        protected override IEnumerator IdlePass()
        {
            // Runs until the coroutine is stopped, tracking the seconds since currentAngle last
            // changed. The count resets when the angle moves or after it passes 5, and it is
            // checked and advanced once per frame.
            float timePassed = 0;
            float lastCurrentAngle = currentAngle;

            while (true)
            {
                if (timePassed > 5)
                {
                    timePassed = 0;
                }

                if (currentAngle != lastCurrentAngle)
                {
                    timePassed = 0;
                }

                lastCurrentAngle = currentAngle;

                yield return null;
                timePassed += Time.deltaTime;
            }
        }
    }
}
