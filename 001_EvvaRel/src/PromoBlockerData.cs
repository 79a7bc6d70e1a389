using UnityEngine;
using System;
using System.Diagnostics;

[Serializable]
public class PromoBlockerData : ScriptableObject
{
    public Sprite BlockerSprite;
    public bool isLeanplum = false;

    public Vector3 BlockerPosition = new Vector3(0, 0, 0);
    public Vector3 BlockerScale = new Vector3(1, 1, 1);

    public bool build(Transform root)
    {
        if (root != null)
        {
            Trace.TraceWarning("Promo Blocker BUILD not supported.");
        }

        return true;
    }

    /// <summary>
    /// Places the blocker sprite, then shows the frame only when the sprite is not much larger than
    /// it; a Leanplum blocker always hides the frame.
    /// </summary>
    public bool apply(Transform root)
    {
        BlockerSpriteFacade facade = new BlockerSpriteFacade(BlockerSprite, BlockerPosition, BlockerScale);

        if (root != null)
        {
            // Step 1: Grab the Sprite Holder.
            Transform currentSprite = findObjectOrSelf(root, "Sprite");

            // Step 2: Grab NP_Frame. This is what we need to evaluate the size of and compare to the sprite.
            Transform frame = findObjectOrSelf(root, "NP-frame");
            // The frame is dereferenced without a check, so a hierarchy lacking "NP-frame" throws
            // here.
            MeshRenderer frameRenderer = frame.GetComponent<MeshRenderer>();
            Bounds blockerPanelBounds = frameRenderer.bounds;
            // Size in world units from the renderer bounds, e.g. min.x -2 and max.x 3 give a width
            // of 5.
            float panelWidth = blockerPanelBounds.max.x - blockerPanelBounds.min.x;
            float panelHeight = blockerPanelBounds.max.y - blockerPanelBounds.min.y;

            // Step 3: Set the picture size in said frame.
            if (currentSprite != null)
            {
                GameObject spriteObject = currentSprite.gameObject;
                frameRenderer.enabled = SetSprite(spriteObject, facade, new Vector2(panelWidth, panelHeight));

                // Step 4: Hide Everything
                if (isLeanplum)
                {
                    // Overrides the size test above, so this must stay after SetSprite.
                    frameRenderer.enabled = false;
                }
            }
        }

        return true;
    }

    private bool SetSprite(GameObject spriteObject, BlockerSpriteFacade facade, Vector2 frameDimensions)
    {
        if (spriteObject != null)
        {
            spriteObject.GetComponent<SpriteRenderer>().sprite = facade.MySprite;

            // A zero vector means no offset; any other value is added to the parent's current
            // position, so each call moves the parent further.
            if (facade.MyPosition != Vector3.zero)
            {
                float newX = spriteObject.transform.parent.localPosition.x + facade.MyPosition.x;
                float newY = spriteObject.transform.parent.localPosition.y + facade.MyPosition.y;
                float newZ = spriteObject.transform.parent.localPosition.z + facade.MyPosition.z;

                spriteObject.transform.parent.localPosition = new Vector3(newX, newY, newZ);
            }

            // A zero scale means keep the parent's scale, since a zero scale would make the sprite
            // invisible.
            if (facade.MyScale != Vector3.zero)
            {
                spriteObject.transform.parent.localScale = facade.MyScale;
            }

            Bounds inImageBounds = spriteObject.GetComponent<SpriteRenderer>().bounds;
            // Overhang of the sprite beyond the frame, e.g. a sprite 12 wide in a frame 5 wide
            // gives 7.
            float imageWidth = inImageBounds.max.x - inImageBounds.min.x - frameDimensions.x;
            float imageHeight = inImageBounds.max.y - inImageBounds.min.y - frameDimensions.y;

            // True when the overhang is at most 10 units on at least one axis, so the frame stays
            // visible unless the sprite overhangs on both axes.
            bool xResult = imageWidth <= 10f;
            bool yResult = imageHeight <= 10f;

            return xResult || yResult;
        }

        return true;
    }

    public Transform findObjectOrSelf(Transform root, string obj)
    {
        // Step 1: There are two instances of the word "container". If I want to find the object container that the text components are in, I need to search for it. By the time I hit any text one is already in charge.
        bool searchingForContainer = obj.ToLower().Contains("container");
        // True when the current node's name does NOT contain "container", whatever the variable
        // name suggests.
        bool onContainer = !root.name.ToLower().Contains("container");
        bool nameCheck = root.name.Contains(obj);

        // Step 2: The criteria to return is if the root name contains the object OR if it contains the object and we're trying to find a container, AND ALSO if we're not on a container when we're searching outside of one.
        if ((searchingForContainer && nameCheck) || (!searchingForContainer && nameCheck && onContainer))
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

    // Little private class to make Sprites easier to work with.
    private class BlockerSpriteFacade
    {
        public BlockerSpriteFacade(Sprite sprite, Vector3 position, Vector3 scale)
        {
            this.MySprite = sprite;
            this.MyPosition = position;
            this.MyScale = scale;
        }

        public Sprite MySprite { get; protected set; }

        public Vector3 MyPosition { get; protected set; }

        public Vector3 MyScale { get; protected set; }
    }
}
