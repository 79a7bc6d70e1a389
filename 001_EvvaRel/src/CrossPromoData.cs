/*
 * A promo asset that stores a title, three sprites and a position offset and scale for each
 * sprite, and writes them into a scene hierarchy. apply pairs each sprite with its offset and
 * scale, then finds the target objects under the root by a recursive, depth-first name search.
 * Each sprite is put on its object's SpriteRenderer, and the offset and scale go to that object's
 * parent. The title text is set last. build only logs a warning when given a root.
 */
using DorveRo;
using System;
using System.Linq;
using Diag = System.Diagnostics;
using UnityEngine;

[Serializable]
public class CrossPromoData : ScriptableObject
{
    #region Local Variables
    public string PromoId;
    public string Titletext;    
    
    /// <summary>
    /// Bundles one sprite with its offset and scale, so that apply can pair it by index with the
    /// matching scene object.
    /// </summary>
    private class SpriteFacade {
        public SpriteFacade(Sprite sprite, Vector3 position, Vector3 scale) {
            MySprite = sprite;
            MyPosition = position;
            MyScale = scale;
        }
        public Sprite MySprite { get; protected set; }
        public Vector3 MyPosition { get; protected set; }
        public Vector3 MyScale { get; protected set; }
    };

    public Sprite   CharacterSprite;
    public Sprite   BackgroundSprite;
    public Sprite   ButtonSprite ;
    
    /// <summary>
    /// An all-zero position means the parent is not moved. A zero scale vector means its scale is
    /// left unchanged.
    /// </summary>
    public Vector3  CharacterPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3  CharacterScale    = new Vector3(1.0f, 1.0f, 1.0f);
    public Vector3  BackgroundPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3  BackgroundScale    = new Vector3(1.0f, 1.0f, 1.0f);
    public Vector3  ButtonPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3  ButtonScale    = new Vector3(1.0f, 1.0f, 1.0f);
    #endregion

    /// <summary>
    /// Build our Cross Promo.
    /// </summary>
    /// <returns><c>true</c>, if build was successful, or <c>false</c> otherwise.</returns>
    /// <param name="root">Root.</param>
    public bool build(Transform root)
    {
        if (root != null)
        {
			// build changes nothing, and it returns true whether or not a root is given.
			Diag.Trace.TraceWarning("Cross Promo BUILD not supported.");
        }

        return true;
    }

    /// <summary>
    /// Apply the specified root.
    /// </summary>
    /// <returns><c>true</c>, if build was successful, or <c>false</c> otherwise.</returns>
    /// <param name="root">Root.</param>
    public bool apply(Transform root)
    {
        // The order here must match the objects array: the character sprite goes to "Sprite", the
        // background to "NP-background" and the button to "urlButton".
        SpriteFacade[] facades = new SpriteFacade[] {
            new SpriteFacade(CharacterSprite, CharacterPosition, CharacterScale),
            new SpriteFacade(BackgroundSprite, BackgroundPosition,BackgroundScale),
            new SpriteFacade(ButtonSprite, ButtonPosition, ButtonScale) 
        };

        if(root != null)
        {
            var sprite = findObjectOrSelf(root, "Sprite");
            var background = findObjectOrSelf(root, "NP-background");
            var button = findObjectOrSelf(root, "urlButton");
            var title = findObjectOrSelf(root, "DialogTitle");
            
            GameObject[] objects = new GameObject[] { sprite.gameObject, background.gameObject, button.gameObject };

            for (int showCharacter = 0; showCharacter < objects.Length; ++showCharacter) 
            {
                SetSprite(objects[showCharacter], facades[showCharacter]);
            }

            SetTitle(title.gameObject);
        }

        return true;
    }
    
    /// <summary>
    /// Sets our sprite.
    /// </summary>
    /// <param name="spriteObject">Sprite object.</param>
    /// <param name="facade">Facade.</param>
    private void SetSprite(GameObject spriteObject, SpriteFacade facade)
    {
        if (spriteObject != null)
        {
            // The sprite goes on the found object itself, but the position and scale below are
            // applied to its parent transform.
            spriteObject.GetComponent<SpriteRenderer>().sprite = facade.MySprite;

            // The offset is added to the parent's current localPosition. A parent at (1,2,0) with
            // offset (0,3,0) ends at (1,5,0), and applying again moves it further.
            if (facade.MyPosition != new Vector3(0, 0, 0))
            {
                float newX = spriteObject.transform.parent.localPosition.x + facade.MyPosition.x;
                float newY = spriteObject.transform.parent.localPosition.y + facade.MyPosition.y;
                float newZ = spriteObject.transform.parent.localPosition.z + facade.MyPosition.z;
                spriteObject.transform.parent.localPosition = new Vector3(newX, newY, newZ);
            }

            if (facade.MyScale != new Vector3(0, 0, 0))
            {
                // Replaces the parent's localScale rather than multiplying it.
                spriteObject.transform.parent.localScale = facade.MyScale;
            }
        }
    }


    private void SetTitle(GameObject titleObject)
    {
        if (titleObject != null)
        {
            tk2dTextMesh title = titleObject.GetComponent<tk2dTextMesh>();
            // Requires a tk2dTextMesh component on the found title object.
            title.text = Titletext;
        }
    }
    
    /// <summary>
    /// Find the object or self.
    /// </summary>
    /// <returns>The object or self.</returns>
    /// <param name="root">Root.</param>
    /// <param name="obj">Object.</param>
    public Transform findObjectOrSelf(Transform root, String obj)
    {
        // A node matches when its name contains obj, and this test is case-sensitive. If obj lacks
        // "container", nodes whose names contain "container" in any case are also passed over. For
        // example, with obj "Sprite", the node "SpriteContainer" is skipped and the search moves
        // into its children.
        bool containerRequired = obj.ToLower().Contains("container");
        bool rootIsContainer = !root.name.ToLower().Contains("container");
        bool foundObject = root.name.Contains(obj);
        if ((containerRequired && foundObject) || (!containerRequired && foundObject && rootIsContainer))
        {
            return root;
        }
        else
        {
            // Children are searched in index order, and the first match found in depth-first order
            // wins.
            for (int i = 0; i < root.childCount; ++i)
            {
                Transform foundTransform = findObjectOrSelf(root.GetChild(i), obj);
                if (foundTransform != null)
                {
                    return foundTransform;
                }
            }
        }
        // Null is returned when nothing in this subtree matches.
        return null;
    }
}
