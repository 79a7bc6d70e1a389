/*
 * Spawns a particle prefab on a slot symbol while it is highlighted and removes it when the
 * highlight is hidden. ShowHighlight decides whether the symbol qualifies. CreateEffect builds the
 * prefab under the overlay object, or under the symbol object when there is no overlay.
 * InitEffectObject then names it, can swap the material of its "Boxes" particle system, and sets
 * up its BoxParticles size and position. HideHighlight finds the effect again by EffectName under
 * the same parent and destroys it, so the name set during init is what links the two steps.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2.Strategies;
using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;

using GameEngine2;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Every setting is exposed through a property backed by a protected field, so subclasses and
    /// configuration can change the defaults below.
    /// </summary>
    class BoxParticleEffect : ASlotSymbolSubStrategy
    {
        protected ASlotSymbolStrategy slotSymbol = null;
        protected string effectName = "BoxParticleEffect";
        protected string bundleName = "main";
        protected string pathName = "Prefabs/Reels/Box_Sparkle_Normal";
        protected string materialPathName = string.Empty;
        /// <summary>
        /// Added both to the local position when the prefab is built and to the parent's world
        /// position for BoxParticles. The default moves it 102 units along negative z.
        /// </summary>
        protected Vector3 offset = new Vector3(0f, 0f, -102f);
        protected float boxWidth = 0f;
        protected float boxHeight = 0f;
        protected List<string> symbolNames = new List<string>();

        public BoxParticleEffect() { }

        public override void Init(ASlotSymbolStrategy slotSymbol)
        {
        }

        /// <summary>
        /// Stores the slot symbol in a field because InitEffectObject reads it to find the parent
        /// again.
        /// </summary>
        protected IEnumerator CreateEffect(ASlotSymbolStrategy slotSymbol)
        {
            this.slotSymbol = slotSymbol;

            GameObject parentObject = slotSymbol.OverlayObject != null ? slotSymbol.OverlayObject : slotSymbol.SlotSymbolObject;
            GameObject effectObject = null;
            // The builder hands the created object back through the callback. If it supplies
            // nothing, effectObject stays null and init skips all setup.
            yield return GameObjectUtilities.BuildGameObject(BundleName, PathName, (effectObj) => { effectObject = effectObj; }, parentObject, offset, GameObjectUtilities.LAYER.SLOT_FX);

            yield return StartCoroutine(InitEffectObject(effectObject));
        }

        /// <summary>
        /// Waits one frame before touching the new object. All later steps are skipped when the
        /// build produced no object.
        /// </summary>
        protected IEnumerator InitEffectObject(GameObject effectObject)
        {
            yield return null;

            GameObject parentObject = slotSymbol.OverlayObject != null ? slotSymbol.OverlayObject : slotSymbol.SlotSymbolObject;

            if (effectObject != null)
            {
                // HideHighlight finds the effect by this name, so it must match EffectName at hide
                // time.
                effectObject.name = EffectName;

                // An empty MaterialPathName keeps the prefab's own material. The material is
                // always loaded from the "main" bundle, whatever BundleName holds.
                if (MaterialPathName != string.Empty)
                {
                    Transform boxesTransform = effectObject.transform.Find("Boxes");
                    if (boxesTransform != null)
                    {
                        ParticleSystem particleSystem = boxesTransform.GetComponent<ParticleSystem>();

                        // The callback captures particleSystem and reads its Renderer once the
                        // asset arrives.
                        yield return AssetBundleManager.GetAssetFromBundle<Material>("main", MaterialPathName, delegate(Material material)
                        {
                            Renderer renderer = particleSystem.GetComponent<Renderer>();
                            if (renderer != null)
                            {
                                renderer.material = material;
                            }
                            else
                            {
                                Trace.TraceError(BundleName + ": BoxParticleEffect init couldn't access particle renderer for " + MaterialPathName + " from BUNDLE_MAIN");
                            }
                        });
                    }
                }

                BoxParticles boxParticles = effectObject.GetComponent<BoxParticles>();
                if (boxParticles != null)
                {
                    // Example: a parent at world (1, 2, 0) with the default offset gives a
                    // particle position of (1, 2, -102).
                    boxParticles.Position = parentObject.transform.position + offset;
                    boxParticles.boxWidth = BoxWidth;
                    boxParticles.boxHeight = BoxHeight;
                }
                effectObject.layer = 15;
            }
        }

        #region Properties
        public string EffectName
        {
            get { return effectName; }
            set { effectName = value; }
        }

        public string BundleName
        {
            get { return bundleName; }
            set { bundleName = value; }
        }

        public string PathName
        {
            get { return pathName; }
            set { pathName = value; }
        }

        public string MaterialPathName
        {
            get { return materialPathName; }
            set { materialPathName = value; }
        }

        public Vector3 Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public float BoxWidth
        {
            get { return boxWidth; }
            set { boxWidth = value; }
        }

        public float BoxHeight
        {
            get { return boxHeight; }
            set { boxHeight = value; }
        }

        public override List<string> SymbolNames
        {
            get { return symbolNames; }
            set { symbolNames = value; }
        }
        #endregion

        #region HighlightSubStrategy
        public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            // A symbol qualifies when its current name is listed, or when the first entry is
            // "All". The list is read at index 0 whenever the name is not listed.
            if (SymbolNames.Contains(slotSymbol.CurrentSymbolName) || SymbolNames[0] == AllSymbolsName)
            {
                // Waits until the effect has been built and initialised before this coroutine
                // finishes.
                yield return StartCoroutine(CreateEffect(slotSymbol));
            }
            yield return null;
        }

        public override IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            GameObject effectObject = null;
            GameObject parentObject = slotSymbol.OverlayObject != null ? slotSymbol.OverlayObject : slotSymbol.SlotSymbolObject;
            // Looks only at direct children of the current parent. If the overlay object has been
            // set or cleared since the effect was created, the search runs under a different
            // parent than the one used at creation.
            Transform effectTransform = parentObject.transform.FindChild(EffectName);
            if (effectTransform != null)
            {
                effectObject = effectTransform.gameObject;
            }

            if (effectObject != null)
            {
                GameObject.Destroy(effectObject);
                effectObject = null;
            }
            yield return null;
        }
        #endregion
    }
}
