/*
 * Holds one banner's settings (id, subtitle text, a sprite and its local position and scale) and
 * moves them to and from a scene hierarchy. apply copies the sprite, position and scale onto the
 * first transform whose name contains "Icon_Placement", but only if it has a SpriteRenderer. build
 * goes the other way, reading that transform's current local position and scale back into the
 * fields; it searches from the top of the whole hierarchy rather than from the transform passed
 * in. Each public method returns true whatever happens.
 */
using UnityEngine;
using System;
using System.Diagnostics;

[Serializable]
public class PromoBannerGroup : ScriptableObject
{
    public string id;

    public string SubTitleText;
    public Sprite spriteImage;
    public Vector3 spritePosition = new Vector3(0, 0, 0);
    public Vector3 spriteScale = new Vector3(1, 1, 1);

    public bool apply(Transform root)
    {
        if (root != null)
        {
            Transform iconPlacement = findObjectOrSelf(root, "Icon_Placement");

            if (iconPlacement != null)
            {
                SpriteRenderer img = iconPlacement.GetComponent<SpriteRenderer>();

                if (img != null)
                {
                    img.sprite = null;
                    img.sprite = spriteImage;

                    // Position and scale are written only when a SpriteRenderer was found, so an
                    // "Icon_Placement" without one is left untouched.
                    iconPlacement.transform.localPosition = spritePosition;
                    iconPlacement.transform.localScale = spriteScale;
                }
            }
        }

        return true;
    }

    public bool build(Transform root)
    {
        if (root != null)
        {
            Trace.TraceWarning("Promo Banner BUILD not yet entirely supported.");

            if (root != null)
            {
                // root.root is the topmost transform of the hierarchy, so the search can reach
                // placements outside the subtree of root.
                Transform iconPlacement = findObjectOrSelf(root.root, "Icon_Placement");

                if (iconPlacement != null)
                {
                    spritePosition = iconPlacement.localPosition;
                    spriteScale = iconPlacement.localScale;
                }
            }
        }

        return true;
    }

    public bool applyEditor(Transform root)
    {
        return true;
    }

    /// <summary>
    /// Depth-first, pre-order search with a case-sensitive substring test that returns the first
    /// hit, checking the node itself before its children. For example, a child named
    /// "Icon_Placement_Left" matches "Icon_Placement". root must be non-null, because root.name is
    /// read before anything else.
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

}
