/*
 * Defines a store colour theme and paints it onto a store dialog hierarchy. apply finds the named
 * parts by searching names, recolours the containers and store items through the applyX helpers,
 * and sets gradients on the top and bottom backgrounds and a colour on the middle one. It then
 * repeats the item and container colouring for each store item child of Body/Base/ItemList.
 * Finally, it replaces every child of the effect placement with new instances of the configured
 * effects. KeyValueStore maps StoreHookKey values to strings, which are read through
 * getValueForKey.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class EffectsGroup
{
    /// <summary>
    /// Prefab that apply instantiates under the effect placement; entries with a null Effect are
    /// skipped.
    /// </summary>
    public GameObject Effect;
    /// <summary>
    /// Applied as local position and scale after the instance is parented, so both are relative to
    /// the effect placement.
    /// </summary>
    public Vector3 Position;
    public Vector3 Scale;
}

[Serializable]
public class KeyValuePair
{
    /// <summary>
    /// Matched with == in getValueForKey; when several entries share a key, the last one wins.
    /// </summary>
    public StoreHookKey Key;
    public string Value;
}

[Serializable]
public class PromoStoreGroup : ScriptableObject
{
    [Tooltip("Used for defining behavior beyond the default store.\nKey - Enum of an in-game hook in code.\nValue - Text name of the dialog to show the user, fails softly.")]
    public KeyValuePair[] KeyValueStore;

    public string id;

    public string SubTitleText;
    public EffectsGroup[] Effects;
    public bool Gradiant;

    public Color TopStartBackgroundColor;
    public Color TopEndBackgroundColor;

    public Color BottomStartBackgroundColor;
    public Color BottomEndBackgroundColor;

    public Color BaseColor;

    public Color ContinerBaseColor;
    public Color ContinerHighlightColor;

    public Color BestValueBaseColor;
    public Color BestValueHighlightColor;
    public Color BestValueTextColor;

    public Color MostPopularBaseColor;
    public Color MostPopularHighlightColor;
    public Color MostPopularTextColor;

    public Color TextColor;
    public Color HighlightTextColor;

    public bool apply(Transform root)
    {
        if (root != null)
        {
            // Each lookup below returns the first transform, depth-first, whose name contains the
            // text. "StoreItem", for instance, also matches "StoreItem(Clone)". A null result
            // makes the matching apply helper do nothing.
            Transform storeDialog = findObjectOrSelf(root, "StoreDialog");
            Transform basicContainer = findObjectOrSelf(root, "BasicContainer");
            Transform mostPopularContainer = findObjectOrSelf(root, "MostPopularContainer");
            Transform bestValueContainer = findObjectOrSelf(root, "BestValueContainer");
            Transform storeItem = findObjectOrSelf(root, "StoreItem");
            // Unlike the name searches, Find takes an exact path relative to root and does not
            // search deeper.
            Transform itemList = root.Find("Body/Base/ItemList");
            Transform effectPlacement = findObjectOrSelf(root, "StoreEffectPlacement");

            if (effectPlacement == null && storeDialog != null)
            {
                // This fallback runs only when the first search failed, and it looks under the
                // store dialog for a name containing this whole string.
                effectPlacement = findObjectOrSelf(storeDialog, "Base/Old/StoreEffectPlacement");
            }

            // Each helper returns at once when given null, so missing parts are simply skipped.
            applyBasicContainer(basicContainer);
            applyBestValueContainer(bestValueContainer);
            applyMostPopularContainer(mostPopularContainer);
            applyStoreItem(storeItem);

            if (storeDialog != null)
            {
                // The nested "Body/Old" layout is tried first; each part falls back to a direct
                // child of the dialog on its own.
                Transform NPBackgroundTOP = storeDialog.Find("Body/Old/NP-backgroundTop");
                Transform NPBackgroundBOTTOM = storeDialog.Find("Body/Old/NP-backgroundBottom");
                Transform NPBackgroundMIDDLE = storeDialog.Find("Body/Old/Base");

                if (NPBackgroundTOP == null)
                {
                    NPBackgroundTOP = storeDialog.Find("NP-backgroundTop");
                }

                if (NPBackgroundBOTTOM == null)
                {
                    NPBackgroundBOTTOM = storeDialog.Find("NP-backgroundBottom");
                }

                if (NPBackgroundMIDDLE == null)
                {
                    NPBackgroundMIDDLE = storeDialog.Find("Base");
                }

                // Whichever layout is found must supply all three transforms with these
                // components. Otherwise the GetComponent or colour assignments below throw.
                tk2dSprite topBackground = NPBackgroundTOP.GetComponent<tk2dSprite>();
                tk2dSprite bottomBackground = NPBackgroundBOTTOM.GetComponent<tk2dSprite>();
                tk2dSlicedSprite middleBackground = NPBackgroundMIDDLE.GetComponent<tk2dSlicedSprite>();
                GradientController topGradient = NPBackgroundTOP.GetComponent<GradientController>();
                GradientController bottomGradiant = NPBackgroundBOTTOM.GetComponent<GradientController>();

                // The flat sprite colours use the start colours in both branches below.
                topBackground.color = TopStartBackgroundColor;
                bottomBackground.color = BottomStartBackgroundColor;

                if (Gradiant)
                {
                    // The midpoint averages BottomEnd and TopStart channel by channel, with alpha
                    // forced to 1. For example, TopStart (1,0,0) and BottomEnd (0,0,1) give
                    // (0.5,0,0.5,1). The two halves then meet at that colour, and TopEnd and
                    // BottomStart play no part in the gradients.
                    var middleColor = new Color((BottomEndBackgroundColor.r + TopStartBackgroundColor.r) / 2, (BottomEndBackgroundColor.g + TopStartBackgroundColor.g) / 2, (BottomEndBackgroundColor.b + TopStartBackgroundColor.b) / 2, 1.0f);
                    topGradient.SetGradient(GradientController.Direction.TopToBottom, TopStartBackgroundColor, middleColor, true);
                    bottomGradiant.SetGradient(GradientController.Direction.TopToBottom, middleColor, BottomEndBackgroundColor, true);
                }
                else
                {
                    // Without the shared midpoint, each half runs between its own start and end
                    // colour, so a seam can show where they meet.
                    topGradient.SetGradient(GradientController.Direction.TopToBottom, TopStartBackgroundColor, TopEndBackgroundColor, true);
                    bottomGradiant.SetGradient(GradientController.Direction.TopToBottom, BottomStartBackgroundColor, BottomEndBackgroundColor, true);
                }

                middleBackground.color = BaseColor;
            }

            // If we have an item list, go through all assigned store items and adjust the coloring accordingly.
            if (itemList != null)
            {
                // Only direct children of the item list are visited.
                for (int i = 0; i < itemList.childCount; i++)
                {
                    Transform child = itemList.GetChild(i);

                    // The name test ignores case, so "StoreItem(Clone)" and "storeitem" both pass.
                    if (child != null && child.name.ToLower().Contains("storeitem"))
                    {
                        applyStoreItem(child);

                        // Grab the containers too, in case people missed those.
                        Transform childBasicContainerCheck = findObjectOrSelf(child, "BasicContainer(Clone)");
                        // The "(Clone)" suffix limits these case-sensitive searches to
                        // instantiated copies inside the item; a missing container is skipped by
                        // the helper.
                        applyBasicContainer(childBasicContainerCheck);
                        childBasicContainerCheck = findObjectOrSelf(child, "BestValueContainer(Clone)");
                        applyBestValueContainer(childBasicContainerCheck);
                        childBasicContainerCheck = findObjectOrSelf(child, "MostPopularContainer(Clone)");
                        applyMostPopularContainer(childBasicContainerCheck);
                    }
                }
            }

            if (effectPlacement != null)
            {
                // Clean out Leftovers
                for (int i = effectPlacement.childCount - 1; i >= 0; i--)
                {
                    // Children are visited from last to first so that DestroyImmediate, which
                    // removes the child at once, does not shift the indexes still to be visited.
                    Transform child = effectPlacement.GetChild(i);
                    GameObject.DestroyImmediate(child.gameObject);
                }

                // Effects must be non-null here, since a foreach over a null array throws.
                foreach (var effectsGroup in Effects)
                {
                    if (effectsGroup != null && effectsGroup.Effect != null)
                    {
                        GameObject fx = GameObject.Instantiate(effectsGroup.Effect);
                        if (fx != null)
        			    {
        				    // Assigning parent keeps the world pose, so scale and position are
        				    // overwritten next to make the placement relative to effectPlacement.
        				    fx.transform.parent = effectPlacement;
        				    fx.transform.localScale = effectsGroup.Scale;
        				    fx.transform.localPosition = effectsGroup.Position;
        			    }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Needs children "Body" (tk2dSlicedSprite) and "PercentHighlight" (tk2dSprite); "Burst" is
    /// optional and takes the base colour, not the highlight colour.
    /// </summary>
    public void applyBasicContainer(Transform basicContainer)
    {
        if (basicContainer != null)
        {
            Transform basicBody = basicContainer.Find("Body");
            Transform basicPercentHighlight = basicContainer.Find("PercentHighlight");
            Transform basicBurst = basicContainer.Find("Burst");

            basicBody.GetComponent<tk2dSlicedSprite>().color = ContinerBaseColor;
            basicPercentHighlight.GetComponent<tk2dSprite>().color = ContinerHighlightColor;
            if (basicBurst)
            {
                basicBurst.GetComponent<tk2dSprite>().color = ContinerBaseColor;
            }
        }
    }

    /// <summary>
    /// All five children are required, with the two labels nested under Burst; a missing one makes
    /// the colour assignments throw.
    /// </summary>
    public void applyBestValueContainer(Transform bestValueContainer)
    {
        if (bestValueContainer != null)
        {
            Transform bestBody = bestValueContainer.Find("Body");
            Transform bestBurst = bestValueContainer.Find("Burst");
            Transform bestPercentHighlight = bestValueContainer.Find("PercentHighlight");
            Transform bestLabel = bestValueContainer.Find("Burst/BestText");
            Transform bestValueLabel = bestValueContainer.Find("Burst/ValueText");

            bestBody.GetComponent<tk2dSlicedSprite>().color = BestValueBaseColor;
            bestBurst.GetComponent<tk2dSprite>().color = BestValueBaseColor;
            bestPercentHighlight.GetComponent<tk2dSprite>().color = BestValueHighlightColor;
            bestLabel.GetComponent<tk2dTextMesh>().color = BestValueTextColor;
            bestValueLabel.GetComponent<tk2dTextMesh>().color = BestValueTextColor;
        }
    }

    /// <summary>
    /// Same shape as the best-value container: body and burst take the base colour, the highlight
    /// takes its own colour, and both Burst labels take the text colour.
    /// </summary>
    public void applyMostPopularContainer(Transform mostPopularContainer)
    {
        if (mostPopularContainer != null)
        {
            Transform mostPopularBody = mostPopularContainer.Find("Body");
            Transform mostPopularBurst = mostPopularContainer.Find("Burst");
            Transform mostPopularPercentHighlight = mostPopularContainer.Find("PercentHighlight");
            Transform mostPopularMostLabel = mostPopularContainer.Find("Burst/MostText");
            Transform mostPopularPopularLabel = mostPopularContainer.Find("Burst/PopularText");

            mostPopularBody.GetComponent<tk2dSlicedSprite>().color = MostPopularBaseColor;
            mostPopularBurst.GetComponent<tk2dSprite>().color = MostPopularBaseColor;
            mostPopularPercentHighlight.GetComponent<tk2dSprite>().color = MostPopularHighlightColor;
            mostPopularMostLabel.GetComponent<tk2dTextMesh>().color = MostPopularTextColor;
            mostPopularPopularLabel.GetComponent<tk2dTextMesh>().color = MostPopularTextColor;
        }
    }

    /// <summary>
    /// The two credit labels take TextColor and the bonus percent takes HighlightTextColor; all
    /// three children must exist.
    /// </summary>
    public void applyStoreItem(Transform storeItem)
    {
        if (storeItem != null)
        {
            Transform detailLabel = storeItem.Find("BaseCredits");
            Transform sizeLabel = storeItem.Find("CreditsTotal");
            Transform bonusLabel = storeItem.Find("BonusCreditsPercent");

            detailLabel.GetComponent<tk2dTextMesh>().color = TextColor;
            sizeLabel.GetComponent<tk2dTextMesh>().color = TextColor;
            bonusLabel.GetComponent<tk2dTextMesh>().color = HighlightTextColor;
        }
    }

    /// <summary>
    /// Same depth-first, case-sensitive substring search as in the banner group: the node itself
    /// first, then each child subtree in order. root must be non-null.
    /// </summary>
    public Transform findObjectOrSelf(Transform root, string obj)
    {
        if (root.name.Contains(obj))
        {
            return root;
        }

        for (int i = 0; i < root.childCount; i++)
        {
            Transform n = findObjectOrSelf(root.GetChild(i), obj);

            if (n != null)
            {
                return n;
            }
        }

        return null;
    }

	/// <summary>
	/// Scans every pair without stopping early, so the last match wins. For example, pairs (A,"x")
	/// and (A,"y") with key A return "y". Returns null when KeyValueStore is null or no key
	/// matches; group itself must be non-null.
	/// </summary>
	public static string getValueForKey(PromoStoreGroup group, StoreHookKey key)
	{
		string val = null;

		if (group.KeyValueStore != null) 
		{
			foreach(KeyValuePair pair in group.KeyValueStore)
			{
				if (key == pair.Key) 
				{
					val = pair.Value;
				}
			}
		}

		return val;
	}
}
