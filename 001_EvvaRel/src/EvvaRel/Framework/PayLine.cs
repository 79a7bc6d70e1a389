/*
 * Builds and animates one slot payline. BuildPayLine turns the metadata row pattern for payLineId
 * into control points (one per reel plus an anchor past each end) and creates a mesh line renderer
 * under the view's middle anchor. TracePayline draws that line, optionally spawns sparkle
 * particles, and walks the reels, reading paylineMask bit by bit to choose which symbols to
 * animate, box and highlight. After the last flagged symbol it shows the win amount. BuildPayLine
 * must run before TracePayline, which reads the points it fills. ClearPayLine destroys the line
 * and this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System;

namespace EvvaRel.Framework
{
    public class PayLine : MonoBehaviour, IPayLine
    {
        public SlotsSubView slotsSubView;
        public int payLineId { get; set; }
        public float symbolWidth { get; set; }
        public float symbolHeight { get; set; }
        public int totalVisibleSymbols { get; set; }
        /// <summary>
        /// Symbol indices indexed [reel][row]. TracePayline uses them to ask whether a highlighted
        /// symbol is wild and skips reels whose array is empty.
        /// </summary>
        public int[][] reelsBySymbolIndex { get; set; } 

        private SlotsMeshLineRenderer renderedLine;
        private GameObject particles;
        private GameObject paylineWinText;

        /// <summary>
        /// Z of every control point and of the effects trace. BuildPayLine overwrites it with its
        /// zPos.
        /// </summary>
        private float ZPOS = -30;
        public float traceSpeed = 9;

        /// <summary>
        /// Filled only by BuildPayLine. For n reels it holds n + 2 points, and the outer two reach
        /// xOverflow beyond the reels.
        /// </summary>
        private List<ControlPoint> payLineControlPoints = new List<ControlPoint>();
        /// <summary>
        /// Animators started during traces, kept so HidePayLine and ClearPayLine can stop and reset
        /// them.
        /// </summary>
        private List<tk2dSpriteAnimator> animatedGameObjects = new List<tk2dSpriteAnimator>();
        
        /// <summary>
        /// One point of the drawn line. Every point BuildPayLine adds has isAnchor set to true.
        /// </summary>
        class ControlPoint { public bool isAnchor; public Vector3 pt = Vector3.zero; public ControlPoint(Vector3 p, bool a) { pt = p; isAnchor = a; } }
        
        /// <summary>
        /// Expects a SlotsSubView on the same GameObject, since BuildPayLine and TracePayline
        /// dereference it.
        /// </summary>
        private void Awake()
        {
            slotsSubView = gameObject.GetComponent<SlotsSubView>();
        }

        public void ShowPayLine()
        {
            if (renderedLine != null) { renderedLine.gameObject.SetActive(true); }
            if (particles != null) { particles.gameObject.SetActive(true); }
        }

        public void HidePayLine()
        {
            if (renderedLine != null) { renderedLine.gameObject.SetActive(false); }
            if (particles != null) { particles.gameObject.SetActive(false); }

            foreach (tk2dSpriteAnimator anim in animatedGameObjects)
            {
                if (anim != null) { anim.StopAndResetFrame(); }
            }
        }

        /// <summary>
        /// Under each active child of the symbol, looks for a transform named after the suit, both
        /// directly and under a child named Suit. It calls createBoxParticle with wild false and
        /// size 125 by 125 for each one found. A null suit does nothing.
        /// </summary>
        protected void HandleSuitHighlite(GameObject symbolObj, string suit, Action<GameObject, bool, float, float> createBoxParticle)
        {
            if (suit != null)
            {
                foreach (Transform child in symbolObj.transform)
                {
                    if (child.gameObject.activeSelf)
                    {
                        // We check Front of symbol structure.
                        Transform trans = child.Find(suit);
                        if (trans != null) { createBoxParticle(trans.gameObject, false, 125, 125); }

                        // We check Back of Symbol Structure.
                        trans = child.Find("Suit");
                        if (trans != null)
                        {
                            trans = trans.Find(suit);
                            if (trans != null) { createBoxParticle(trans.gameObject, false, 125, 125); }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// paylineMask holds one bit per reel, with the lowest bit for reel 0. Mask 7 (binary 111)
        /// on five reels highlights reels 0 to 2, and the win text follows reel 2 because the mask
        /// has then reached 0. Without showParticles only the line is drawn. The loops stop at
        /// Count - 2, which is one step per reel.
        /// </summary>
        public IEnumerator TracePayline(int paylineMask, Color color, bool showParticles = false, string gameName = "", Action<GameObject, bool, float, float> createBoxParticle = null, long paylineWin = 0, string suit = null)
        {

            int mask = paylineMask;
            if (showParticles)
            {
                // A previous sparkle object is destroyed before the new one loads, so repeated
                // traces do not stack particles.
                if (particles != null) { Destroy(particles); }
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/Payline_Sparkle_Normal", (GameObject particlesPrefab) =>
                {
                    if (particlesPrefab != null)
                    {
                        particles = Instantiate(particlesPrefab);
                        if (particles != null)
                        {
                            particles.transform.parent = gameObject.transform;
                        }
                        else
                        {
                            Trace.TraceError("Couldn't instantiate prefab: " + particlesPrefab + " returned null");
                        }
                    }
                    else
                    {
                        Trace.TraceError("Couldn't return particles prefab for bundle Prefabs//Effects//Payline_Sparkle_Normal");
                    }
                });

                //Pause the highlights if need be
                SlotsEffectsManager.GetInstance().DisableAllHighlights();
            }
            // The loop leaves pts as an in-order copy of all control points: after seeding index
            // 0, each step appends a point and then overwrites it with the next one. Fewer than
            // two points leaves pts empty.
            List<Vector3> ctlPts = GetViewRelativeControlPoints();
            List<Vector3> pts = new List<Vector3>();

            for (int i = 0; i < payLineControlPoints.Count - 1; i++)
            {
                if (i == 0)
                    pts.Add(ctlPts[i]);
                pts.Add(ctlPts[i]);
                pts[i + 1] = ctlPts[i + 1];
            }
            // The mesh is drawn only if BuildPayLine created a renderer and the effects manager
            // allows payline meshes. The symbol highlighting below runs either way.
            if (renderedLine && SlotsEffectsManager.GetInstance().shouldShowPaylineMesh)
            {
                renderedLine.DrawLine(pts, showParticles);
                if (showParticles) { SlotsEffectsManager.GetInstance().TracePayline(ZPOS); }
            }
            yield return new WaitForSeconds(0.1f);

            // One row per reel from metadata, flipped to totalVisibleSymbols - 1 - row. yVal below
            // flips it back, so yVal equals the metadata row.
            List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineId];

            payLineYValues = payLineYValues.Select(x => totalVisibleSymbols - 1 - x).ToList();

            // This first pass uses its own copy of the mask to start all flagged symbols' sprite
            // animations at once, before the slower per-symbol highlight pass.
            int remainingMask = paylineMask;
            for (int i = 0; i < payLineControlPoints.Count - 1; i++)
            {
                if (showParticles && i < payLineControlPoints.Count - 2)
                {
                    bool shouldShowHighlight = false;
                    // Reads and strips the lowest bit. Mask 5 (101) flags reel 0 and becomes 2,
                    // becomes 1 after reel 1, and then flags reel 2.
                    if (remainingMask % 2 == 1)
                    {
                        shouldShowHighlight = true;
                        remainingMask--;
                    }
                    remainingMask /= 2;
                    if (shouldShowHighlight)
                    {
                        int yVal = totalVisibleSymbols - 1 - payLineYValues[i];
                        GameObject symbolObj = slotsSubView.SlotReels[i].getSymbolByLocation(yVal);
                        if (symbolObj.GetComponent<SlotSymbolController>().GetActiveSymbol().GetComponent<tk2dSpriteAnimator>() != null)
                        {
                            animatedGameObjects.Add(symbolObj.GetComponent<SlotSymbolController>().GetActiveSymbol().GetComponent<tk2dSpriteAnimator>());
                            symbolObj.GetComponent<SlotSymbolController>().GetActiveSymbol().GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
                        }
                    }
                }
            }

            // The loop also ends if this component or its GameObject is destroyed between yields.
            // It breaks as soon as a new spin starts.
            for (int i = 0; this != null && gameObject != null && i < payLineControlPoints.Count - 1; i++)
            {
                if (showParticles)
                {
                    if (slotsSubView.CurrentSpinController.IsSpinning())
                    {
                        break;
                    }
                    if (i < payLineControlPoints.Count - 2)
                    {
                        bool shouldShowHighlight = false;
                        if (mask % 2 == 1)
                        {
                            shouldShowHighlight = true;
                            mask--;
                        }
                        mask /= 2;
                        if (shouldShowHighlight)
                        {
                            int xVal = i;
                            int yVal = totalVisibleSymbols - 1 - payLineYValues[i];
                            // On an expanded-wild reel the highlight is forced to row 1 instead of
                            // the payline's row.
                            if (slotsSubView.SlotReels[i].isExpandedWild)
                            {
                                yVal = 1;
                            }
                            GameObject symbolObj = slotsSubView.SlotReels[i].getSymbolByLocation(yVal);
                            // Box particles need this reel's symbol index table. IsCardWild
                            // selects the wild style, and the box is 320 by 340.
                            if (createBoxParticle != null && reelsBySymbolIndex[xVal].Length > 0)
                                createBoxParticle(symbolObj, slotsSubView.IsCardWild(reelsBySymbolIndex[xVal][yVal]), 320, 340);
                            // This handle the suits of the cards.
                            if (suit != null)
                            {
                                HandleSuitHighlite(symbolObj, suit, createBoxParticle);
                            }

                            if (gameObject != null)
                            {
                                // Each highlight is awaited and followed by 0.13 s, so the symbols
                                // light up one after another.
                                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, i, yVal, color, gameName, suit));
                                if (mask == 0)
                                {
                                    // The win text is shown once, when no mask bits remain, which
                                    // means this is the last flagged reel.
                                    if (paylineWin != 0 && (symbolObj != null || renderedLine != null))
                                    {
                                        if (gameObject != null)
                                        {
                                            yield return StartCoroutine(ShowPaylineWin(paylineWin, symbolObj));
                                        }
                                    }
                                }

                                if (gameObject != null)
                                {
                                    yield return new WaitForSeconds(0.13f);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the ChipWinSmall widget on first use and reuses it afterward, reparenting it to
        /// the given anchor each time. It pops in over 0.1 s, stays for 1 s, then hides.
        /// </summary>
        public IEnumerator ShowPaylineWin(long winnings, GameObject viewAnchor)
        {

            if (paylineWinText == null)
            {
                var paylineWinTextCoroutine = AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/ChipWinSmall");
                yield return paylineWinTextCoroutine.coroutine;

                paylineWinText = GameObjectUtils.AddAndPosition(paylineWinTextCoroutine.Value, viewAnchor);
            }
            paylineWinText.transform.parent = viewAnchor.transform;
            paylineWinText.transform.localPosition = Vector3.zero;
            paylineWinText.SetActive(true);

            tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(paylineWinText, "ChipWinAmount").GetComponent<tk2dTextMesh>();
            // The amount goes into the ChipWinAmount child, using NumberFormatter's
            // SHORT_TWO_ZEROS style.
            tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(winnings, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));

            yield return StartCoroutine(winShowText(paylineWinText));
            yield return new WaitForSeconds(1f);

            paylineWinText.SetActive(false);

        }

        /// <summary>
        /// Starts from zero scale and grows to full size over 0.1 s.
        /// </summary>
        public IEnumerator winShowText(GameObject text)
        {
            text.transform.localScale = Vector3.zero;
            yield return text.transform.scaleTo(.1f, new Vector3(1f, 1f, 1f)).waitForCompletion();
        }

        /// <summary>
        /// symbolWidth and symbolHeight must be set first, since they place every control point.
        /// Any exception is logged and swallowed, which keeps whatever was built so far.
        /// </summary>
        public void BuildPayLine(float reelsCenterOffsetToScreenCenter, int lineId, int totalVisibleSymbols, float xOffset, Material mat = null, float xOverflow = 1000f, float zPos = -30f, bool animateSymbol = false)
        {
            try
            {
                payLineId = lineId;
                this.totalVisibleSymbols = totalVisibleSymbols;

                GameObject paylineGO = new GameObject("PayLineRenderer+Line-" + payLineId);
                renderedLine = paylineGO.AddComponent<SlotsMeshLineRenderer>();

                renderedLine.transform.parent = slotsSubView.viewAnchors.middleCenter.transform;

                // For an even count of visible rows the line shifts down half a symbol. With 4
                // rows, (4 + 1) % 2 is 1, giving symbolHeight / 2. With 3 rows the shift is 0.
                Vector3 position = Vector3.up * reelsCenterOffsetToScreenCenter + Vector3.down * ((totalVisibleSymbols + 1) % 2 * symbolHeight / 2f);
                renderedLine.transform.localPosition = new Vector3(position.x, position.y, zPos);
                renderedLine.gameObject.layer = 15;

                ZPOS = zPos;
                renderedLine.facingCamera = CameraManager.GetInstance().GetSubViewCamera();

                renderedLine.SetMaterial(mat);
                renderedLine.SetLineWidth(15);

                List<int> payLineYs = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineId];
                payLineYs = payLineYs.Select(x => this.totalVisibleSymbols - 1 - x).ToList();

                var positionOffset = ((payLineId % (GameManager.GetInstance().GetMetaData().GetSlotPaylines().Count / 3)) * 10f) - 70f;

                for (int i = 0; i < payLineYs.Count; i++)
                {
                    float y = payLineYs[i];
                    // The leading anchor sits xOverflow left of the reels' edge at the first
                    // reel's height.
                    if (i == 0)
                        payLineControlPoints.Add(new ControlPoint(new Vector3(-xOverflow - payLineYs.Count / 2f * symbolWidth, y * symbolHeight - symbolHeight + positionOffset, ZPOS), true));

                    List<int> linePattern = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineId];
                    linePattern = linePattern.Select(x => this.totalVisibleSymbols - 1 - x).ToList();

                    // Each reel point is centred on its reel, with the reels centred on 0. For 5
                    // reels of width 100, reel 0 is at -200 and reel 4 at 200.
                    payLineControlPoints.Add(new ControlPoint(new Vector3((i + .5f) * symbolWidth - payLineYs.Count / 2f * symbolWidth, y * symbolHeight - symbolHeight + positionOffset, ZPOS), true));

                    // The trailing anchor sits xOverflow right of the last reel's edge at the last
                    // reel's height.
                    if (i == payLineYs.Count - 1)
                        payLineControlPoints.Add(new ControlPoint(new Vector3(payLineYs.Count * symbolWidth - payLineYs.Count / 2f * symbolWidth + xOverflow, y * symbolHeight - symbolHeight + positionOffset, ZPOS), true));

                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message + " Exception caught");
            }
        }

        /// <summary>
        /// Stops running traces, destroys the line, win text and particles, and optionally resets
        /// the animated symbols. It ends by destroying this component, so a new PayLine is needed
        /// afterwards.
        /// </summary>
        public void ClearPayLine(bool clearAnimations = true)
        {
            StopAllCoroutines();

            renderedLine.gameObject.SetActive(false);

            Destroy(renderedLine.gameObject);

            Destroy(paylineWinText);

            if (particles != null) { Destroy(particles); }

            if (clearAnimations)
            {
                foreach (tk2dSpriteAnimator anim in animatedGameObjects)
                {
                    if (anim != null) { anim.StopAndResetFrame(); }
                }
            }

            Destroy(this);
        }

        /// <summary>
        /// Copies the point positions in order, dropping the anchor flags.
        /// </summary>
        private List<Vector3> GetViewRelativeControlPoints()
        {
            List<Vector3> pts = new List<Vector3>();
            for (int i = 0; i < payLineControlPoints.Count; i++)
            {
                pts.Add(payLineControlPoints[i].pt);
            }
            return pts;
        }
    }
}
