/*
 * Draws a box prefab around a highlighted symbol. The first call to initilizeInternal loads a base
 * box from an asset bundle; a concurrent call sees isBoxLoading and waits until the load is done
 * or a base exists. Each call then clones the base under the slot symbol's object at Offset, names
 * the clone BoxName and leaves both hidden. ShowHighlight finds the clone among the symbol's
 * children by BoxName and builds one if it is missing. It activates the clone only for listed
 * symbols. HideHighlight deactivates the clone if one is found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace GameEngine2.Strategies
{
    internal class SymbolBox : ASlotSymbolSubStrategy
    {
    // Constants
        const string PaylineBoxBundlePath = "main";
        const string PaylineBoxPath = "prefabs/GameEngine2/PaylineBox/PaylineBox";

    // Private Variables
        protected GameObject baseBoxObject = null;
        /// <summary>
        /// Set once any clone has been made; it is shared by the instance, not tracked per symbol.
        /// </summary>
        protected bool isBoxLoaded = false;
        /// <summary>
        /// Guards against starting the bundle load more than once.
        /// </summary>
        protected bool isBoxLoading = false;
        /// <summary>
        /// Set after the load attempt ends, even when it produced nothing, so waiting calls can
        /// stop waiting.
        /// </summary>
        protected bool isBoxLoadDone = false;
        protected Color paylineBoxColor;

    // Serialized variables
        protected string boxName = "SymbolBox";
        /// <summary>
        /// Local position of the box relative to the symbol object.
        /// </summary>
        protected Vector3 offset = new Vector3(0, 0, -100);
        /// <summary>
        /// Symbols that show the box; an entry at index 0 equal to AllSymbolsName makes any symbol
        /// show it.
        /// </summary>
        protected List<string> symbolNames = new List<string>();
        protected string paylineBoxBundle = PaylineBoxBundlePath;
        protected string paylineBoxAsset = PaylineBoxPath;

    // Constructor
        public SymbolBox()
        {
        }

        public override void Init(ASlotSymbolStrategy slotSymbol)
        {
        }

        /// <summary>
        /// Builds one box for the given symbol; the bundle load itself happens at most once per
        /// instance.
        /// </summary>
        protected System.Collections.IEnumerator initilizeInternal(ASlotSymbolStrategy slotSymbol)
        {
            GameObject boxObject = null;

            // Only the first caller loads; callers that find a base already present go to the else
            // branch, where the loop exits at once.
            if (baseBoxObject == null && !isBoxLoading)
            {
                isBoxLoading = true;

                // The callback keeps the built object only when it is not null, so a failed build
                // leaves baseBoxObject null.
                yield return GameObjectUtilities.BuildGameObject(PaylineBoxBundle, paylineBoxAsset, delegate(GameObject returnValue)
                {
                    if (returnValue != null)
                    {
                        baseBoxObject = returnValue;
                    }
                },
                null, //This is the parent behavior to attached to if any
                new Vector3(), //Position of the GameObject
                GameObjectUtilities.LAYER.UI);

                // Set even when the build failed, so waiting callers leave their loop and find no
                // base.
                isBoxLoadDone = true;
            }
            else
            {
                // Another call may still be loading the base; wait for it to finish.
                while (baseBoxObject == null && !isBoxLoadDone)
                {
                    // Polls once per frame until the first caller's load finishes.
                    yield return null;
                }
            }

            // With no base, nothing is cloned and isBoxLoaded keeps its earlier value.
            if (baseBoxObject != null)
            {
                // The base is switched on only while it is cloned; both are switched off below, so
                // the clone stays hidden until ShowHighlight activates it.
                baseBoxObject.SetActive(true);
                boxObject = GameObject.Instantiate(baseBoxObject);

                if (boxObject == null)
                {
                    isBoxLoaded = false;
                    yield break;
                }

                isBoxLoaded = true;
                // Parents the clone to this symbol, so ShowHighlight and HideHighlight can find it
                // by name among the symbol's children.
                boxObject.transform.parent = slotSymbol.SlotSymbolObject.transform;
                boxObject.transform.localPosition = Offset;
                boxObject.name = BoxName;

                baseBoxObject.SetActive(false);
                boxObject.SetActive(false);
            }
        }

    // Public Accessors
        public string BoxName
        {
            get
            {
                return boxName;
            }
            set
            {
                boxName = value;
            }
        }

        public Vector3 Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        public override List<string> SymbolNames
        {
            get
            {
                return symbolNames;
            }
            set
            {
                symbolNames = value;
            }
        }

        public string PaylineBoxBundle
        {
            get
            {
                return paylineBoxBundle;
            }
            set
            {
                paylineBoxBundle = value;
            }
        }

        public string PaylineBoxAsset
        {
            get
            {
                return paylineBoxAsset;
            }
            set
            {
                paylineBoxAsset = value;
            }
        }

        public Color PaylineBoxColor
        {
            get
            {
                return paylineBoxColor;
            }
            set
            {
                paylineBoxColor = value;
            }
        }

        public override System.Collections.IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            // Because this flag is shared, later symbols skip this branch and rely on the
            // missing-child branch below to build their own box.
            if (!isBoxLoaded)
            {
                yield return StartCoroutine(initilizeInternal(slotSymbol));

                // Still false means no clone could be made, so there is nothing to show.
                if (!isBoxLoaded)
                {
                    Trace.TraceWarning("SymbolBox.cs - Box Prefab could not be loaded in time to display");
                    yield break;
                }
            }

            GameObject boxObject = null;

            // FindChild looks at direct children by name, so BoxName must not clash with another
            // child of the symbol.
            Transform boxTransform = slotSymbol.SlotSymbolObject.transform.FindChild(BoxName);

            if (boxTransform != null)
            {
                boxObject = boxTransform.gameObject;
            }
            else
            {
                // The base is already loaded at this point, so initilizeInternal skips the bundle
                // and only clones the base for this symbol.
                yield return StartCoroutine(initilizeInternal(slotSymbol));

                boxTransform = slotSymbol.SlotSymbolObject.transform.FindChild(BoxName);
                if (boxTransform == null)
                {
                    Trace.TraceWarning("SymbolBox.cs - Box Prefab could not be loaded in time to display");
                    yield break;
                }

                boxObject = boxTransform.gameObject;
            }

            if (boxObject != null)
            {
                // When the current name is not listed, index 0 is read, so SymbolNames needs at
                // least one entry.
                if (SymbolNames.Contains(slotSymbol.CurrentSymbolName) || SymbolNames[0] == AllSymbolsName)
                {
                    boxObject.SetActive(true);
                }
            }

            yield return null;
        }

        public override System.Collections.IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            GameObject boxObject = null;

            // A symbol that never had a box built has no such child, and the hide does nothing.
            Transform boxTransform = slotSymbol.SlotSymbolObject.transform.FindChild(BoxName);

            if (boxTransform != null)
            {
                boxObject = boxTransform.gameObject;
            }

            if (boxObject != null)
            {
                boxObject.SetActive(false);
            }

            yield return null;
        }
    }
}
