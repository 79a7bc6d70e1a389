/*
 * Customizes a wheel bonus by supplying ten fixed wedge colors, loading the wedge, label and spoke
 * prefabs from the game's bundle once and reusing them, and giving each wedge a label and a spoke.
 * Display updates rewrite the labels, turn on icons for multiplier values and recolor the wedges,
 * optionally with a sound and a timed particle effect. A flipper is also built beside the wheel.
 * ApplyTreatmentToWedgeAtIndex must have run for an index before updateDisplayValues reaches it,
 * because that method reads the wedge and label stored there.
 */
using EvvaRel.Framework;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using EvvaRel.Audio;

public class MonsterManiacsWheelBonusCore : WheelBonusCore
{
    private GameObject wedgePrefab;
    private GameObject wheelTextPrefab;
    private GameObject wheelSpokePrefab;

    /// <summary>
    /// Filled by ApplyTreatmentToWedgeAtIndex and read by updateDisplayValues for recoloring; with
    /// room for ten, an index of 10 or more throws.
    /// </summary>
    private GameObject[] wedges = new GameObject[10];

    public MonsterManiacsWheelBonusCore()
    {

    }

    /// <summary>
    /// Ten colors, one per wedge index, read by ApplyTreatmentToWedgeAtIndex as each wedge's
    /// starting tint.
    /// </summary>
    public override void setWedgeIndexColors()
    {
        wedgeIndexColors = new Color[]
        {
            new Color(Util.col(255), Util.col(255), Util.col(255)),
            new Color(Util.col(101), Util.col(134), Util.col(220)),
            new Color(Util.col(155), Util.col(225), Util.col(196)),
            new Color(Util.col(210), Util.col(102), Util.col(94)),
            new Color(Util.col(125), Util.col(175), Util.col(241)),
            new Color(Util.col(247), Util.col(178), Util.col(43)),
            new Color(Util.col(196), Util.col(62), Util.col(127)),
            new Color(Util.col(247), Util.col(222), Util.col(74)),
            new Color(Util.col(208), Util.col(149), Util.col(240)),
            new Color(Util.col(188), Util.col(214), Util.col(120)),
        };
    }

    /// <summary>
    /// Left empty, so its call in updateDisplayValues changes nothing; wedge colors there come from
    /// the assignments made after each label is committed.
    /// </summary>
    public override void updateWedgeColor(int i)
    {
    }

    public override Vector3 getGlintOffset()
    {
        return new Vector3(0, -100, 0);
    }

    /// <summary>
    /// Ignores index, because every wedge uses the same prefab, which is loaded on the first
    /// request and returned from the field after that.
    /// </summary>
    public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
    {
        yield return null;
        if (wedgePrefab != null)
        {
            callback(wedgePrefab);
        }
        else
        { 
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), "prefabs/WheelBonus/Wedge", (GameObject prefab) =>
            {
                wedgePrefab = prefab;
                callback(wedgePrefab);
            });
        }
    }

    /// <summary>
    /// Stores and tints the wedge, adds a label showing its index, and adds a spoke to the wheel.
    /// The label and spoke prefabs are loaded and awaited only while their fields are empty, and
    /// Instantiate follows each awaited load.
    /// </summary>
    public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
    {
        wedges[index] = wedgeGO;
        tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
        wedgeSprite.color = wedgeIndexColors[index];

        if (!wheelTextPrefab)
        {
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), "prefabs/WheelBonus/WheelText", (GameObject prefab) =>
            {
                wheelTextPrefab = prefab;
            });
        }

        // The label sits 360 units up from the wedge's origin with its world rotation set to minus
        // the wedge angle: with 10 sections, index 3 gives 108 degrees, so -108.
        GameObject textGo = Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
        textGo.transform.parent = wedgeGO.transform;
        textGo.transform.localPosition = new Vector3(0f, 360f, -6f);
        float rot = (360f / wheelSections) * index;
        textGo.transform.eulerAngles = new Vector3(0f, 0f, -rot);
        tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(mesh, index.ToString());
        wheelTexts[index] = mesh;


        // Spokes

        if (!wheelSpokePrefab)
        {
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), "Prefabs/WheelBonus/Arm", (GameObject prefab) =>
            {
                wheelSpokePrefab = prefab;
            });
        }

        // Spokes are children of the wheel itself and are turned half a section past their index:
        // with 10 sections, index 3 gives 3.5 × 36 = 126 degrees.
        GameObject spokeGO = Instantiate(wheelSpokePrefab, Vector3.zero, Quaternion.identity);
        spokeGO.transform.parent = transform;
        spokeGO.transform.localPosition = new Vector3(0f, 0f, -1f);
        float spokeRot = (360f / wheelSections) * (index + .5f);
        spokeGO.transform.eulerAngles = new Vector3(0f, 0f, spokeRot);

    }

    /// <summary>
    /// For each value the method rewrites the label, styles it and then recolors its wedge. Values
    /// containing X show the Collect icon with a sprite chosen by multiplier and get a fixed color
    /// for an exact 10X, 7X, 4X or 2X. With effects on, each wedge waits 0.1 s, so ten values take
    /// about a second.
    /// </summary>
    public override IEnumerator updateDisplayValues(string[] values, bool shouldShowEffects = false)
    {
        if (shouldShowEffects)
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_bonuswheel_sliceflash);
        }
        // Show some snazziness in the middle
        if (shouldShowEffects)
        {
            // Started without waiting, so the particle effect runs alongside the wedge updates
            // below.
            StartCoroutine(createWheelChangeEffect());
        }

        for (int i = 0; i < values.Length; i++)
        {

            updateWedgeColor(i);

            tk2dTextMeshUtils.SetText(wheelTexts[i], values[i]);
            wheelTexts[i].wordWrapWidth = horizontalDisplay ? 100000 : 1;
            if (wheelTexts[i].text.Contains("X"))
            {
                wheelTexts[i].wordWrapWidth = 100000;

                GameObject icon = wheelTexts[i].transform.parent.FindChild("Collect").gameObject;
                icon.SetActive(true);
                if (wheelTexts[i].text.Contains("10X"))
                {
                    icon.GetComponent<tk2dSprite>().SetSprite("MM_Bonus2_WheelSlice_Dad");
                }
                if (wheelTexts[i].text.Contains("7X"))
                {
                    icon.GetComponent<tk2dSprite>().SetSprite("MM_Bonus2_WheelSlice_Mom");
                }
                if (wheelTexts[i].text.Contains("4X"))
                {
                    icon.GetComponent<tk2dSprite>().SetSprite("MM_Bonus2_WheelSlice_Teen");
                }
                if (wheelTexts[i].text.Contains("2X"))
                {
                    icon.GetComponent<tk2dSprite>().SetSprite("MM_Bonus2_WheelSlice_Boy");
                }
            }
            wheelTexts[i].scale = Vector3.one * (horizontalDisplay ? 0.4f : 0.3f);
            // COLLECT labels are made smaller, black and moved to (0, 350, -1); they contain no X,
            // so their wedges take the alternating-color branch below.
            if (wheelTexts[i].text.Contains("COLLECT"))
            {
                wheelTexts[i].scale = Vector3.one * 0.2f;
                yield return AssetBundleManager.GetAssetFromBundle("main", "FontData/System_CoopBlackShaded-Whitematerial", (Material fontMaterial) =>
                {
                    wheelTexts[i].GetComponent<Renderer>().material = fontMaterial;
                });

                wheelTexts[i].color = Color.black;
                wheelTexts[i].transform.localPosition = new Vector3(0, 350, -1);
            }
            wheelTexts[i].Commit();

            if (wheelTexts[i].text.Contains("X"))
            {
                if (wheelTexts[i].text == "10X")
                    wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color(1.0f, .84705883f, .0f);

                if (wheelTexts[i].text == "7X")
                    wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color(.47058824f, .84705883f, 1.0f);

                if (wheelTexts[i].text == "4X")
                    wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color(1.0f, .5568628f, .1254902f);

                if (wheelTexts[i].text == "2X")
                    wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color(.4117647f, .74509805f, .5058824f);
            }
            else
            {
                // Example: index 3 is odd and gets the dark color; index 5 is odd too but is then
                // overwritten with white.
                if (i % 2 == 1)
                {
                    wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color(0.08627451f, 0.078431375f, 0.21568628f);
                }
                else
                {
                    wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color(0.5372549f, 0.5803922f, 0.77254903f);
                }

                if (i == 5)
                {
                    wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = new Color(1f, 1f, 1f);
                }
            }

            if (shouldShowEffects)
            {
                yield return new WaitForSeconds(.1f);
            }
        }
    }

    /// <summary>
    /// Plays the change sound and spawns the transition particle at the wheel, parented to it, then
    /// destroys it after five seconds; the null check covers a load whose callback never set
    /// particle.
    /// </summary>
    private IEnumerator createWheelChangeEffect()
    {
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), SoundList.monster_wheel_change);

        GameObject particle = null;
        yield return
        AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), "FX/WheelValueTransition", (GameObject prefab) =>
        {
            particle = Instantiate<GameObject>(prefab);
            particle.transform.position = transform.position;
            particle.transform.rotation = transform.rotation;
            particle.transform.parent = transform;
        });

        yield return new WaitForSeconds(5);
        if (particle != null)
        {
            Destroy(particle);
        }
    }

    /// <summary>
    /// The flipper is parented to the wheel's parent rather than the wheel, placed 180 units below,
    /// and given this wheel as its target.
    /// </summary>
    public override IEnumerator BuildDecor()
    {
        yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), "Prefabs/WheelBonus/Flipper", (GameObject prefab) =>
        {
            GameObject flipperGO = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            flipperGO.transform.parent = transform.parent;
            flipperGO.transform.localPosition = new Vector3(0f, -180f, -6f);
            flipperGO.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
        });
    }
}
