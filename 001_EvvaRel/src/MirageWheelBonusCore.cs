/*
 * Customises the shared wheel bonus for Mirage. It sets ten wedge colours, loads the wedge, label
 * and peg prefabs from the Mirage bundle and caches them, and labels each wedge with its 1-based
 * number. It adds a peg per wedge and a flipper that targets this wheel. SwitchToMultiplierMode
 * rewrites each label with an "X" suffix. ApplyTreatmentToWedgeAtIndex fills wedges and
 * updateWedgeColor reads it, so colour updates need treatment to have run for that index first.
 */
using UnityEngine;
using System.Collections;

using EvvaRel;
using EvvaRel.Framework;

public class MirageWheelBonusCore : WheelBonusCore
{
    private GameObject wedgePrefab; 

    public bool IsInMultiplierMode = false;

    private GameObject wheelTextPrefab;
    private GameObject wheelSpokePrefab;
	//Wedges aren't children of this gameobject, this just keeps track of everything
	private GameObject[] wedges = new GameObject[10];

    public override void setWedgeIndexColors()
    {
        // Entry i is the colour of wedge i, used both at treatment time and by updateWedgeColor.
        wedgeIndexColors = new Color[] {
			new Color(Util.col(255), Util.col(255), Util.col(255)),
			new Color(Util.col(83), Util.col(178), Util.col(242)),
			new Color(Util.col(134), Util.col(229), Util.col(128)),
			new Color(Util.col(226), Util.col(86), Util.col(86)),
			new Color(Util.col(199), Util.col(179), Util.col(247)),
			new Color(Util.col(244), Util.col(224), Util.col(129)),
			new Color(Util.col(112), Util.col(115), Util.col(232)),
			new Color(Util.col(235), Util.col(169), Util.col(105)),
			new Color(Util.col(236), Util.col(116), Util.col(218)),
			new Color(Util.col(83), Util.col(218), Util.col(228))
        };
    }

    public override void updateWedgeColor(int i)
    {
        wedges[i].GetComponentInChildren<tk2dBaseSprite>().color = wedgeIndexColors[i];
    }

    public override Vector3 getGlintOffset()
    {
        return new Vector3(0, -105, 0);
    }

    /// <summary>
    /// Waits one frame, then hands back the cached prefab or loads it once from the bundle and
    /// caches it for later wedges.
    /// </summary>
    public override IEnumerator GetWedgePrefab(int index, AssetBundleManager.AssetLoadedCallback<GameObject> callback)
    {
		yield return null;
        if (wedgePrefab != null){
            callback(wedgePrefab);
        }
        else{
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage"), "prefabs/sprites/wedge", (prefab) =>{
                wedgePrefab = prefab;
                callback(wedgePrefab);
            }, false, false);
        }
    }

    public void SwitchToMultiplierMode()
    {
        IsInMultiplierMode = true;

        // Wedge i gets label i + 1 followed by "X", so wedge 0 shows "1X".
        for (int i = 0; i < WheelPiecesReference.Count; i++)
        {
            SwitchToMultiplierModeForWedgeAtIndex(WheelPiecesReference[i], i);
        }
    }

    public override IEnumerator ApplyTreatmentToWedgeAtIndex(GameObject wedgeGO, int index)
    {
		wedges[index] = wedgeGO;
        
        tk2dBaseSprite wedgeSprite = wedgeGO.GetComponentInChildren<tk2dBaseSprite>();
        wedgeSprite.color = wedgeIndexColors[index];

        
        if (!wheelTextPrefab){
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage"), "prefabs/WheelBonus/WheelText", (prefab) =>{
                wheelTextPrefab = prefab;
            }, false, false);
        }
        GameObject textGo = Instantiate(wheelTextPrefab, Vector3.zero, Quaternion.identity);
        textGo.transform.parent = wedgeGO.transform;
        // The label sits 400 units out along the wedge's local y, slightly in front at z -2.
        textGo.transform.localPosition = new Vector3(0, 400, -2);

        // With 10 sections, index 3 gives 108, so the label's world z rotation is set to -108.
        float rot = 360f / wheelSections * index;
        textGo.transform.eulerAngles = new Vector3(0, 0, -rot);

        tk2dTextMesh mesh = textGo.GetComponent<tk2dTextMesh>();
        // The 1-based text is also stored in wheelTexts at the same index.
        tk2dTextMeshUtils.SetText(mesh, (index + 1).ToString());
        wheelTexts[index] = mesh;




        if (!wheelSpokePrefab){
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage"), "Prefabs/WheelBonus/Pegs", (prefab) =>{
                wheelSpokePrefab = prefab;
            }, false, false);
        }
        
        GameObject spokeGO = Instantiate(wheelSpokePrefab, Vector3.zero, Quaternion.identity);
        // Pegs are parented to the wheel itself, not to the wedge, at z -1.
        spokeGO.transform.parent = this.transform;
        spokeGO.transform.localPosition = new Vector3(0, 0, -1);

        // Half a section past the wedge index: with 10 sections, index 3 gives 126, applied with a
        // positive sign whereas labels use a negative one.
        float spokeRot = 360f / wheelSections * (index + 0.5f);
        spokeGO.transform.eulerAngles = new Vector3(0, 0, spokeRot);

    }


    public void SwitchToMultiplierModeForWedgeAtIndex(GameObject wedgeGO, int index)
    {
        if (wedgeGO != null)
        {
            // Takes the first text mesh under the wedge, which is the label added during treatment
            // unless the wedge prefab has its own.
            var textComponent = wedgeGO.transform.GetComponentInChildren<tk2dTextMesh>();
            if (textComponent != null)
            {
                tk2dTextMeshUtils.SetText(textComponent, (index + 1).ToString() + "X");
            }
        }
    }

    /// <summary>
    /// Loads the flipper, makes it a sibling of this wheel at local (0, -20, -2) and points its
    /// WheelBonusFlipper at this wheel.
    /// </summary>
    public override IEnumerator BuildDecor()
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Mirage")
			, "prefabs/WheelBonus/Flipper", (prefab) =>
		{
			GameObject flipper = Instantiate(prefab, Vector3.zero, Quaternion.identity);
			flipper.transform.parent = this.transform.parent;
            flipper.transform.localPosition = new Vector3(0, -20, -2);
			flipper.GetComponent<WheelBonusFlipper>().setTargetWheel(this);
		}, false, false);
	}
}
