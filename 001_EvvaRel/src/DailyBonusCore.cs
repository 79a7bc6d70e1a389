/*
 * Fits the bonus wheel to the daily bonus, with ten wedge colors, a wedge prefab and a label
 * prefab from the dailybonus bundle, and a flipper. ApplyTreatmentToWedgeAtIndex records each
 * wedge, colors it and adds a numbered label. updateWedgeColor later recolors a recorded wedge, so
 * it depends on that call having run first for the same index. The loaded prefabs are cached in
 * fields, so later wedges reuse them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyBonusCore : WheelBonusCore
{
    private GameObject[] wedges = new GameObject[10];
    private GameObject wedgePrefab;
    private GameObject wheelTextPrefab;



    #region Unity Methods
    /// <summary>
    /// Sets no start angle offset and moves the wheel 50000 units up its local y axis.
    /// </summary>
    void Awake()
    {
        wheelStartOffsetAngle = 0.0f;
        transform.localPosition = new Vector3(0f, 50000f, 0f);
    }
    #endregion

    /// <summary>
    /// Wedge i takes entry i, so there must be a color for every wheel section.
    /// </summary>
    public override void setWedgeIndexColors()
    {
        wedgeIndexColors = new Color[] {
                Util.col(0x50bdd4),
                Util.col(0xfff213),
                Util.col(0x3eaf4e),
                Util.col(0xa7eb5c),
                Util.col(0x838dff),
                Util.col(0xf47768),
                Util.col(0x4fdf94),
                Util.col(0xa875c8),
                Util.col(0xff893c),
                Util.col(0xc44b9c),
        };
    }

    public override Vector3 getGlintOffset()
    {
        return new Vector3(0, -1000000f, 0f);
    }

    /// <summary>
    /// The index is unused and all wedges share one prefab. The first call loads it, and later
    /// calls return the cached copy after a one-frame wait.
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
            Coroutine<GameObject> coGetView = AssetBundleManager.GetAssetFromBundle<GameObject>(
    			"dailybonus",
                "Prefabs/Wedge"
    			);
            yield return coGetView.coroutine;
            wedgePrefab = coGetView.Value;
            callback(wedgePrefab);
        }
    }

    public override void updateWedgeColor(int i)
    {
        wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = wedgeIndexColors[i];
    }


    public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
    {
        
        wedges[index] = wedgeGO;
        
        tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
        wedgeSprite.color = wedgeIndexColors[index];

        // The label prefab is loaded for the first wedge only; the later ones reuse it.
        if (wheelTextPrefab == null)
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                "dailybonus",
                "Prefabs/Text/WheelText",
                (prefab) =>
                {
                    wheelTextPrefab = prefab;
                },
                false, false, false, true);
        }

        GameObject textGo = GameObject.Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
        textGo.transform.parent = wedgeGO.transform;
        textGo.transform.localPosition = new Vector3(0.0f, 350f, -10f);
        // Turns the label against the wedge's angle. With 10 sections, wedge 3 sits at 36 × 3 =
        // 108 degrees and its label is set to -108.
        float rot = (360.0f / wheelSections) * index;
        textGo.transform.eulerAngles = new Vector3(0.0f, 0.0f, -rot);

        tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(mesh, index.ToString());
        wheelTexts[index] = mesh;
    }

    /// <summary>
    /// The flipper goes under the wheel's parent beside it, is linked to this wheel and starts
    /// inactive.
    /// </summary>
    public override IEnumerator BuildDecor()
    {
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"dailybonus",
            "Prefabs/Flipper",
			(prefab) =>
			{
				GameObject flipperGO = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
				flipperGO.transform.parent = transform.parent;
				flipperGO.transform.localPosition = new Vector3(0f, 273f, -360f);
				
				flipperGO.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
				flipperGO.SetActive(false);
			},
            false, false, false, true);
	}
}
