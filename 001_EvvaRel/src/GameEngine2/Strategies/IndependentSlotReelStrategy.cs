/*
 * After the base reel setup, gives every object under the assigned reel object a material stencil
 * value derived from this reel's index. Init starts a depth-first walk of the transform hierarchy,
 * and each visited object that has a renderer with a material gets the value. SlotReelObject must
 * be assigned before Init runs; otherwise nothing is changed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


namespace GameEngine2.Strategies
{
    public class IndependentSlotReelStrategy : SlotReelStrategy
    {
        // <summary>
        // The slot reel object
        // <summary>
        protected GameObject slotReelObject;

        public GameObject SlotReelObject
        {
            set 
            { 
                this.slotReelObject = value; 
            }
            get 
            { 
                return this.slotReelObject; 
            }
        }

        // <summary>
        // Initialize the slot reel strategy.
        // <summary>
        public override void Init(int reelIndex, int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter, List<int> reelStrip)
        {
            // Base setup runs first; the stencil value written later is computed from ReelIndex.
            base.Init(reelIndex, reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter, reelStrip);

            // With no object or no children the walk is skipped; the root object itself never
            // receives the value, only its descendants.
            if ((SlotReelObject != null) && (SlotReelObject.transform.childCount > 0))
            {
                this.SetObjectChildrenStencilRef(SlotReelObject);
            }
        }

        // <summary>
        // Set the stencil ref of this object and all of its children.
        // <summary>
        protected void SetObjectChildrenStencilRef(GameObject gameObject)
        {
            foreach (Transform transform in gameObject.transform)
            {
                GameObject g = transform.gameObject;

                // Set the object's stenci ref.
                this.SetObjectStencilRef(g);

                if (transform.childCount > 0)
                {
                    // Recursion reaches grandchildren and deeper levels, so the whole subtree is
                    // covered.
                    SetObjectChildrenStencilRef(g);
                }
            }
        }

        // <summary>
        // Set the stencil ref of this object's material.
        // <summary>
        protected void SetObjectStencilRef(GameObject gameObject)
        {
            // A null object or one without a renderer leaves material null, so it is skipped.
            bool hasRenderer = (gameObject != null) && (gameObject.GetComponent<Renderer>() != null);
            Renderer renderer = (hasRenderer) ? gameObject.GetComponent<Renderer>() : null;

            bool hasMaterial = hasRenderer && renderer.material != null;
            Material material = (hasMaterial) ? renderer.material : null;
            
            if(material != null)
            {
                // The value is ReelIndex + 1, e.g. reel 0 writes 1 and reel 2 writes 3.
                material.SetFloat("_StencilRef", this.ReelIndex + 1);
            }
        }        
    }
}
