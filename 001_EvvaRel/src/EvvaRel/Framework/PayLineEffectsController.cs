/*
 * Highlights winning slot symbols and adds the payline, particle and shroud effects around them. A
 * highlight records the symbol's local z in highlightedObjs, shifts that z by an offset and
 * switches on marked children. It then asks coEnableBlockingPanel to show a shared panel 2 units
 * below the symbol's world z, and coHighLightSymbol adds a payline box that is kept in boxObjs.
 * coClearEffects hides the panel, then DisableAllHighlights restores every recorded z, switches
 * the children off and destroys the boxes; the clear time starts a short cooldown during which new
 * highlights and particle effects do nothing. Prefabs are loaded on first use and cached in
 * fields, and the _togglingBlockingPanel enumerator stops highlight and clear from starting a
 * second panel toggle while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

namespace EvvaRel.Framework
{
    /// <summary>
    /// Slots effects controller.
    /// </summary>
    public class PayLineEffectsController : EffectsControllerBase
    {
        // For slots game payline effects
        private Dictionary<GameObject, float> highlightedObjs;
        /// <summary>
        /// Payline box instances made by coAddBoxToObjectToHighlight, while highlightedObjs above
        /// maps each highlighted symbol to its local z before the move; DisableAllHighlights
        /// empties both.
        /// </summary>
        private List<GameObject> boxObjs;
        /// <summary>
        /// Instantiated by the first coTracePayline and then repositioned by every later trace.
        /// </summary>
        private GameObject paylineMask;

        /// <summary>
        /// Created the first time coEnableBlockingPanel is asked to enable it; later toggles only
        /// move, show or hide this instance.
        /// </summary>
        private GameObject blockingPanel;
        /// <summary>
        /// World z for the blocking panel, set by each highlight to the symbol's world z minus 2
        /// and applied on every toggle, hiding included.
        /// </summary>
        private float blockingPanelDepth = 0;
        /// <summary>
        /// Extra panel used only while ScreenUtils.shouldBlockAtMain() is true, created on the
        /// first enabling toggle.
        /// </summary>
        private GameObject blockingPanelMain;
        /// <summary>
        /// Time.time of the last completed clear; highlight and particle calls within
        /// highlightCooldown seconds of it return without effect.
        /// </summary>
        private float lastTimeToClearHighlights = 0;
        /// <summary>
        /// Holds the running coEnableBlockingPanel enumerator; non-null means a toggle is in
        /// progress, and coEnableBlockingPanel sets it back to null when it finishes or bails out.
        /// </summary>
        private IEnumerator _togglingBlockingPanel = null;

        // For the Rainbow Slingshot bonus game effects
        private GameObject wild;
        /// <summary>
        /// Prefabs are cached after the first load, while wild and box keep only the most recent
        /// instance.
        /// </summary>
        private GameObject wildPrefab;
        private GameObject box;
        private GameObject boxPrefab;
        /// <summary>
        /// Replaced by the offset argument of each coHighLightSymbolWithoutBox call, even a call
        /// that then returns early.
        /// </summary>
        private float highlightDepthOffset = -80f;
        /// <summary>
        /// In seconds: after a clear at Time.time 5.00, a call at 5.05 is skipped because 0.05 &lt;
        /// 0.1, and a call at 5.12 goes ahead.
        /// </summary>
        private float highlightCooldown = 0.1f;
        /// <summary>
        /// Compared with the game name when a payline box is added; when they differ, the
        /// PaylineBox prefab is loaded again from that game's bundle.
        /// </summary>
        private string lastGameName = string.Empty;
        /// <summary>
        /// Cached PaylineBox prefab; boxObj holds the most recent instance of it.
        /// </summary>
        private GameObject paylineBox;
        private GameObject boxObj;

        /// <summary>
        /// Makes a wild-star effect at pos.x, pos.y with a fixed z of 330 and hands it to
        /// AddObjToClearList for the base clear. Inside the cooldown it stops without creating
        /// anything or calling callback.
        /// </summary>
        public IEnumerator coCreateWildParticleEffect(Vector3 pos, Action<GameObject> callback = null)
        {
            if (Time.time - lastTimeToClearHighlights < highlightCooldown)
            {
                yield break;
            }
            if (wildPrefab == null)
            {
                // Yields only when the prefab is not cached; the load hands the prefab back
                // through the lambda.
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/Box_Wild_Bonus_Stars", (prefab) => wildPrefab = prefab);
            }
            wild = GameObject.Instantiate(wildPrefab);
            AddObjToClearList(wild);
            wild.transform.position = new Vector3(pos.x, pos.y, 330);
            if (callback != null)
            {
                callback(wild);
            }
            yield break;
        }

        /// <summary>
        /// The synchronous forms: a prefab not loaded yet is taken from the main resource bundle,
        /// so the effect is made before they return (null during the post-clear cooldown).
        /// </summary>
        public GameObject CreateWildParticleEffect(Vector3 pos)
        {
            if (wildPrefab == null)
            {
                wildPrefab = AssetBundleManager.GetAssetFromResourceBundle<GameObject>("Prefabs/Effects/Box_Wild_Bonus_Stars");
            }
            GameObject created = null;
            // A started coroutine runs up to its first yield before StartCoroutine returns. With
            // the prefab preloaded, the coroutine reaches its callback without yielding, so
            // created is already set here. If the resource bundle gave null, the coroutine waits
            // on the main-bundle load instead, this returns null and the effect appears later.
            StartCoroutine(coCreateWildParticleEffect(pos, (go) => created = go));
            return created;
        }

        public BoxParticles CreateBoxParticleEffect(Vector3 pos, float width = 320, float height = 340)
        {
            if (boxPrefab == null)
            {
                boxPrefab = AssetBundleManager.GetAssetFromResourceBundle<GameObject>("Prefabs/Effects/Box_Sparkle_Normal");
            }
            BoxParticles created = null;
            // Same path as CreateWildParticleEffect; created is also null when the prefab has no
            // BoxParticles component.
            StartCoroutine(coCreateBoxParticleEffect(pos, width, height, (particles) => created = particles));
            return created;
        }

        /// <summary>
        /// Makes a sparkle box around pos, sized width by height; the callback gets the
        /// BoxParticles component, or null if the prefab lacks one.
        /// </summary>
        public IEnumerator coCreateBoxParticleEffect(Vector3 pos, float width = 320, float height = 340, Action<BoxParticles> callback = null)
        {
            if (Time.time - lastTimeToClearHighlights < highlightCooldown)
            {
                yield break;
            }
            if (boxPrefab == null)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/Box_Sparkle_Normal", (prefab) => boxPrefab = prefab);
            }
            box = GameObject.Instantiate(boxPrefab);
            var boxParticles = box.GetComponent<BoxParticles>();
            // The instance is registered for clearing whether or not it has BoxParticles.
            AddObjToClearList(box);
            if (boxParticles != null)
            {
                // looks a little off center, so tweak it a little
                Vector3 offset = new Vector3(5, -5, -120);
                // Example: pos (100, 50, 0) gives Position (105, 45, 310), since z is fixed at 430
                // and the offset subtracts 120.
                boxParticles.Position = new Vector3(pos.x, pos.y, 430) + offset;
                boxParticles.boxWidth = width;
                boxParticles.boxHeight = height;
            }
            if (callback != null)
            {
                callback(boxParticles);
            }
            yield break;
        }

        /// <summary>
        /// Highlights one symbol without a payline box; xIndex, yIndex and gameName are not read
        /// here.
        /// </summary>
        public IEnumerator coHighLightSymbolWithoutBox(GameObject objToHighLight, int xIndex, int yIndex, string gameName, string suit, float zPosHighlightOffset = -80)
        {
            highlightDepthOffset = zPosHighlightOffset;
            if (objToHighLight == null)
            { 
                yield break; 
            }
            if (Time.time - lastTimeToClearHighlights < highlightCooldown)
            {
                yield break;
            }

            if (highlightedObjs == null)
            {
                highlightedObjs = new Dictionary<GameObject, float>();
            }

            // Switches on the marked children and shows only the suit child whose name is suit.
            ActiveWhenHighlit(objToHighLight, true, suit);
            // Dictionary.Add throws on a duplicate key, so a symbol already highlighted since the
            // last clear stops the coroutine here, before it is moved or the panel is toggled.
            highlightedObjs.Add(objToHighLight, objToHighLight.transform.localPosition.z);

            // Taken from the world z before the move below; for example, a symbol at world z 100
            // puts the panel at 98.
            blockingPanelDepth = objToHighLight.transform.position.z - 2;
            // Shifts from the recorded original rather than from the current z: local z 10 with
            // the default -80 becomes -70.
            objToHighLight.transform.localPosition = new Vector3(objToHighLight.transform.localPosition.x,
                                       objToHighLight.transform.localPosition.y,
                                       highlightedObjs[objToHighLight] + highlightDepthOffset);

            // Only a highlight that finds no toggle running starts one; highlights made during
            // that toggle only update blockingPanelDepth.
            if (_togglingBlockingPanel == null)
            {
                Trace.TraceInformation("Begin toggling blocking panel to TRUE");
                _togglingBlockingPanel = coEnableBlockingPanel(true);

                yield return StartCoroutine(_togglingBlockingPanel);
            }
            else
            {
                Trace.TraceInformation("_togglingBlockingPanel was already running to ENABLE");
            }
        }

        /// <summary>
        /// Runs the highlight to completion, including any panel toggle it starts, and only then
        /// adds the payline box.
        /// </summary>
        public IEnumerator coHighLightSymbol(GameObject objToHighLight, int xIndex, int yIndex, string gameName, Color color, string suit, float zPosHighlightOffset = -80f)
        {
            yield return StartCoroutine(coHighLightSymbolWithoutBox(objToHighLight, xIndex, yIndex, gameName, suit, zPosHighlightOffset));

            yield return StartCoroutine(coAddBoxToObjectToHighlight(objToHighLight, gameName, color));
        }

        private IEnumerator coAddBoxToObjectToHighlight(GameObject objToHighLight, string gameName, Color color)
        {
            // Waits one frame before the box is added.
            yield return null;

            if (objToHighLight != null)
            {
                // instantiate the payline box
                if (paylineBox == null || lastGameName != gameName)
                {
                    yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                        ConfigManager.Config.GetBundleForGame(gameName),
                        "Prefabs/Slots/Paylines/PaylineBox",
                        (prefab) => paylineBox = prefab);
                }

                // Unity's == reports a destroyed object as null, so this checks that neither the
                // controller nor the symbol was destroyed during the load, and that the load
                // produced a prefab.
                if (this != null && objToHighLight != null && paylineBox != null)
                {
                    boxObj = GameObject.Instantiate(paylineBox);
                    if (boxObj != null)
                    {
                        if (boxObjs == null)
                        {
                            boxObjs = new List<GameObject>();
                        }
                        boxObjs.Add(boxObj);
                        // The box goes under the symbol's own parent rather than under the symbol.
                        boxObj.transform.parent = objToHighLight.transform.parent;
                        boxObj.transform.localPosition = new Vector3(0, 0, 40);
                        // The world position is set to one unit along -z from the symbol
                        // (Vector3.back).
                        boxObj.transform.position = objToHighLight.transform.position + Vector3.back;
                    }
                    else
                    {
                        Trace.TraceError("PayLineEffectController::coAddBoxToObjectToHighlight - couldn't create boxObj from paylineBox in game " + gameName);
                    }
                }
                else 
                {
                    Trace.TraceError("PayLineEffectsController::coAddBoxToObjectToHighlight - gone away in background, so not trying to add highlight.");
                }
            }
        }

        /// <summary>
        /// Turns a symbol's highlight-only children on or off. For each direct child that is itself
        /// active, the grandchildren named ActiveWhenHighlit and Suit follow active. Under Suit,
        /// only the entry whose name equals suit is switched on and every other entry is switched
        /// off, whatever active is.
        /// </summary>
        public void ActiveWhenHighlit(GameObject go, bool active, string suit = null)
        {
            if (go == null)
            {
                return;
            }
            foreach (Transform child in go.transform)
            {
                // Inactive children are left as they are.
                if (child.gameObject.activeSelf)
                {
                    Transform awh = child.Find("ActiveWhenHighlit");
                    if (awh != null)
                    {
                        awh.gameObject.SetActive(active);
                    }
                    Transform s = child.Find("Suit");
                    if (s != null)
                    {
                        s.gameObject.SetActive(active);
                        // Example: suit "S" with Suit children S and H leaves S on and H off; a
                        // null suit, as DisableAllHighlights passes, turns them all off.
                        foreach (Transform c in s.gameObject.transform)
                        {
                            if (c.gameObject.name == suit)
                            {
                                c.gameObject.SetActive(true);
                            }
                            else
                            {
                                c.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        #region EffectsControllerBase Override Methods

        /// <summary>
        /// Hides the panel first and waits for that toggle, then restores highlights, stamps the
        /// cooldown and runs the base clear last. While another toggle is running, the whole clear
        /// is skipped, including the restore and the cooldown stamp.
        /// </summary>
        public override IEnumerator coClearEffects()
        {
            if(_togglingBlockingPanel == null)
            {
                Trace.TraceInformation("Begin toggling blocking panel to FALSE");
                _togglingBlockingPanel = coEnableBlockingPanel(false);

                yield return StartCoroutine(_togglingBlockingPanel);
            }
            else
            {
                Trace.TraceInformation("_togglingBlockingPanel was already running tp DISABLE");
                yield break;
            }

            DisableAllHighlights();
            lastTimeToClearHighlights = Time.time;

            yield return StartCoroutine(Base_EffectsControllerBase_coClearEffects());
        }

        /// <summary>
        /// Moves every highlighted symbol back to its recorded local z and switches its highlight
        /// children off, then destroys the payline boxes and empties both collections. Entries
        /// whose object was destroyed in the meantime are skipped.
        /// </summary>
        public void DisableAllHighlights()
        {
            // Stops every coroutine running on this component, including highlight, box and panel
            // coroutines started on it.
            StopAllCoroutines();

            if (highlightedObjs != null)
            {
                foreach (var objAndZ in highlightedObjs)
                {
                    if (objAndZ.Key != null)
                    {
                        objAndZ.Key.transform.localPosition = new Vector3(objAndZ.Key.transform.localPosition.x,
                                objAndZ.Key.transform.localPosition.y,
                                objAndZ.Value);
                        ActiveWhenHighlit(objAndZ.Key, false);
                    }
                }
                highlightedObjs.Clear();
            }

            if (boxObjs != null)
            {
                foreach (GameObject obj in boxObjs)
                {
                    if( obj != null )
                    {
                        Destroy(obj);
                    }
                }
                boxObjs.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Loads the mask once and parents it to the main view's middle-center anchor. On every
        /// call it puts the mask at local x 0 and local z 2 below paylinePos, then passes it to
        /// positionTo with a 4000-unit rightward vector.
        /// </summary>
        public IEnumerator coTracePayline(float paylinePos)
        {
            if (paylineMask == null)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/PaylineMask",
                                                               (prefab) =>
                                                               {
                                                                   paylineMask = GameObject.Instantiate(prefab);
                                                                   paylineMask.transform.parent = ViewManager.GetInstance().GetMainView().viewAnchors.middleCenter.transform;
                                                               });
            }

            paylineMask.transform.localPosition = new Vector3(0, 0, paylinePos - 2);
            paylineMask.transform.positionTo(1, Vector3.right * 4000, true);
        }

        /// <summary>
        /// Shows or hides the shroud panel and, where required, a second panel at main. Panels are
        /// created only when enabling, so disabling before one exists leaves it absent. offset is
        /// only logged.
        /// </summary>
        public IEnumerator coEnableBlockingPanel(bool enable, float offset = 0)
        {
            Trace.TraceInformation("coEnableBlockingPanel enable {0} offset {1}", enable, offset);
            if (!SlotsEffectsManager.GetInstance().shouldShowShroud)
            {
                Trace.TraceInformation("shouldn't show shroud, breaking out");
                _togglingBlockingPanel = null;
                yield break;
            }
            Trace.TraceInformation("should show shroud, continuing");

            if (blockingPanel == null && enable)
            {
                Trace.TraceInformation("Creating new blocking panel");
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/BlockingPanel",
                                                               (prefab) =>
                                                               {
                                                                   blockingPanel = GameObject.Instantiate(prefab);
                                                               });

                // Prefers the SlotsSubView's middle-center anchor and falls back to the main
                // view's.
                Transform subview = ScreenUtils.GetSubview();
                if (subview != null && subview.GetComponent<SlotsSubView>() != null)
                {
                    SlotsSubView slotsSubView = subview.GetComponent<SlotsSubView>();
                    Trace.TraceInformation("Adding blocking panel to SlotsSubView {0}", slotsSubView.name);

                    blockingPanel.transform.parent = slotsSubView.viewAnchors.middleCenter.transform;                 // there is no SlotsSubView if this is called from LoadingScreen.
                }                                                                                                     // work around for now is to look for MainView
                else
                {
                    Trace.TraceInformation("Adding blocking panel to Main View {0}", ViewManager.GetInstance().GetMainView().name);
                    blockingPanel.transform.parent = ViewManager.GetInstance().GetMainView().viewAnchors.middleCenter.transform;
                }
            }

            if (blockingPanel != null)
            {
                Trace.TraceInformation("Toggling blocking panel to {0}", enable);
                // Converts the world point (0, 0, blockingPanelDepth) into the parent's local
                // space and keeps only its z, so the panel sits at that world depth at the
                // anchor's local origin in x and y.
                blockingPanel.transform.localPosition = new Vector3(0, 0, blockingPanel.transform.parent.InverseTransformPoint(Vector3.forward * blockingPanelDepth).z);
                blockingPanel.SetActive(enable);
            }

            if (ScreenUtils.shouldBlockAtMain())
            {
                Trace.TraceInformation("should add blocking panel at main");
                if (blockingPanelMain == null && enable)
                {
                    Trace.TraceInformation("Creating new Blocking Panel for Main");
                    yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/BlockingPanel",
                                                               (prefab) =>
                                                               {
                            blockingPanelMain = GameObject.Instantiate(prefab);
                                blockingPanelMain.transform.parent = ScreenUtils.GetSubview();
                                // Placed 3 units along +z from the reels center and moved to the
                                // Effects layer.
                                blockingPanelMain.transform.position = ScreenUtils.GetReelsCenter().transform.position + (Vector3.forward * 3);
                                CameraUtils.SetLayerRecursively(blockingPanelMain, (int)LayerOverride.ObjectLayer.Effects);
                                                               });
                }

                if (blockingPanelMain != null)
                {
                    Trace.TraceInformation("Toggling blocking panel at main to {0}", enable);
                    blockingPanelMain.SetActive(enable);
                }
            }

            // Cleared at the end so the next highlight or clear can start a new toggle.
            if (_togglingBlockingPanel != null)
            {
                Trace.TraceInformation("Setting _togglineBlockingPanel to NULL");
                _togglingBlockingPanel = null;
            }
        }
    }
}
