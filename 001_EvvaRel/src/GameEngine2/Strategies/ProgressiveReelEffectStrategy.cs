/*
 * Draws a colored outline around the reel grid for a progressive level and caches one outline
 * group per level, so later activations only toggle visibility. Awake subscribes to a static
 * progressive-effect event, and OnDestroy removes that subscription and destroys everything built.
 * Each event goes to showEffect, which shows the cached group for the matching level, hides the
 * rest, and starts the buildEffect coroutine when that level has no group yet. buildEffect loads
 * one line prefab a single time, clones it along the outer edges of the visible symbols, joins the
 * top and bottom runs between reels, and stores the result as a new cached group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Progressive;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Line positions and lengths come from symbolHoriz and symbolVert, taken as the cell width and
    /// height around each symbol's center, plus per-level offsets.
    /// </summary>
    class ProgressiveReelEffectStrategy : AViewStrategy
    {
        protected ReelSetStrategy reelSet;
        /// <summary>
        /// Bundle and path passed to GameObjectUtilities.BuildGameObject to load the line prefab
        /// that every segment is cloned from.
        /// </summary>
        protected string effectBundleName = "main";
        protected string effectPathName = "prefabs/Dialogs/Meta/ProgressivePlatform/Effects/MultiProgressiveReelsHighlightLine";
        protected float symbolVert = 250.0f;
        protected float symbolHoriz = 300.0f;

        /// <summary>
        /// One entry per level that has been built; created lazily in showEffect and destroyed in
        /// OnDestroy.
        /// </summary>
        private List<CachedEffectInstance> cachedEffectInstances;
        /// <summary>
        /// Line prefab loaded once and reused as the clone source for every level; it stays alive
        /// until OnDestroy.
        /// </summary>
        private GameObject cachedEffectGo;

        /// <summary>
        /// Pairs a built outline group with the level it was built for.
        /// </summary>
        protected class CachedEffectInstance
        {
            public GameObject Effect;
            public int Level = -1;

            public CachedEffectInstance(int level, GameObject effect)
            {
                Level = level;
                Effect = effect;
            }

            /// <summary>
            /// Shows the group and returns true only on a level match; any other level hides it, so
            /// calling this on every entry leaves only the groups for that level visible.
            /// </summary>
            public bool ShouldShow(int level)
            {
                if (level == Level)
                {
                    Show();
                    return true;
                }
                Hide();
                return false;
            }

            /// <summary>
            /// Activates the group first, then asks each child Animator to play its On state;
            /// fetching the Animators after SetActive finds the children of the just-activated
            /// group.
            /// </summary>
            public void Show()
            {
                Effect.SetActive(true);
                Animator[] anims = Effect.GetComponentsInChildren<Animator>();
                for (int i = 0; i < anims.Length; i++)
                {
                    if (anims[i] != null)
                        anims[i].Play("On");
                }
            }

            public void Hide()
            {
                Effect.SetActive(false);
            }
        }

        public ProgressiveReelEffectStrategy()
        {

        }

        /// <summary>
        /// buildEffect reads ReelSet.SlotReelStrategies without a null check, so this must be
        /// assigned before any effect is built.
        /// </summary>
        public ReelSetStrategy ReelSet
        {
            get
            {
                return reelSet;
            }
            set
            {
                reelSet = value;
            }
        }

        public string EffectBundleName
        {
            get
            {
                return effectBundleName;
            }
            set
            {
                effectBundleName = value;
            }
        }

        public string EffectPathName
        {
            get
            {
                return effectPathName;
            }
            set
            {
                effectPathName = value;
            }
        }

        public float SymbolVert
        {
            get
            {
                return symbolVert;
            }
            set
            {
                symbolVert = value;
            }
        }

        /// <summary>
        /// The getter reports the stored width plus 15, but buildEffect reads the symbolHoriz field
        /// directly, so this padding does not change the drawn layout.
        /// </summary>
        public float SymbolHoriz
        {
            get
            {
                return symbolHoriz + 15.0f;
            }
            set
            {
                symbolHoriz = value;
            }
        }

        /// <summary>
        /// Per-level offsets, indexed by level - 1, so level 1 uses element 0. A missing list, or a
        /// level beyond the list's length, falls back to 0.
        /// </summary>
        public List<float> RightOffset
        {
            get;
            set;
        }

        public List<float> LeftOffset
        {
            get;
            set;
        }

        public List<float> TopOffset
        {
            get;
            set;
        }

        public List<float> BotOffset
        {
            get;
            set;
        }

        /// <summary>
        /// A static event keeps a reference to this handler, which is why OnDestroy must remove it
        /// before the object goes away.
        /// </summary>
        public void Awake()
        {
            MultiLevelProgressiveContainerController.OnProgressiveEffectActivated += showEffectExternal;
        }

        public void OnDestroy()
        {
            MultiLevelProgressiveContainerController.OnProgressiveEffectActivated -= showEffectExternal;

            // Destroys the shared clone source first and then every cached group.
            if (cachedEffectGo != null)
            {
                GameObject.Destroy(cachedEffectGo);
            }

            if (cachedEffectInstances != null)
            {
                foreach (var cached in cachedEffectInstances)
                {
                    UnityEngine.Object.Destroy(cached.Effect);
                }
            }
        }

        /// <summary>
        /// Public handler with the event's signature; it forwards unchanged to showEffect.
        /// </summary>
        public void showEffectExternal(int level, int reels, Color color, bool show)
        {
            showEffect(level, reels, color, show);
        }

        /// <summary>
        /// Existing groups are toggled only by whether their level matches, and show matters only
        /// when a new group must be built. Example: groups for levels 1 and 2 exist and level 2
        /// arrives, so group 1 is hidden, group 2 shown, and nothing is built.
        /// </summary>
        protected void showEffect(int level, int reels, Color color, bool show)
        {
            if (cachedEffectInstances == null)
            {
                cachedEffectInstances = new List<CachedEffectInstance>();
            }

            bool created = false;
            foreach (var cached in cachedEffectInstances)
            {
                cached.ShouldShow(level);

                if (cached.Level == level)
                    created = true;
            }

            // The new level is built asynchronously, so no group for it exists until the coroutine
            // finishes; the loop above has already hidden all other groups.
            if (!created)
                StartCoroutine(buildEffect(level, reels, color, show));
        }
        /// <summary>
        /// Builds one level's outline under a new parent named after the level and parented to this
        /// object, then caches it. It lines the left edge of reel 0, the right edge of reel reels -
        /// 1, the top of each reel's first visible symbol and the bottom of its last, and finally
        /// fills the joins between neighbouring reels.
        /// </summary>
        protected IEnumerator buildEffect(int level, int reels, Color color, bool show)
        {
            if (cachedEffectGo == null)
            {
                // The prefab loads only the first time; the clone source is placed at -10000,
                // -10000 under this object on the interface layer and reused for every later
                // level.
                yield return GameObjectUtilities.BuildGameObject(
                    EffectBundleName,
                    EffectPathName,
                    (returnValue) =>
                    {
                        if (returnValue != null)
                        {
                            //rather not have this in memory, but we will see
                            cachedEffectGo = returnValue;
                        }
                    },
                    this.gameObject,
                    new Vector3(-10000.0f, -10000.0f, 0.0f),
                    GameObjectUtilities.LAYER.INTERFACE);
            }

            GameObject BaseGo = new GameObject();
            BaseGo.name = "ReelEffectLevel-" + level;
            BaseGo.transform.parent = this.transform;

            // Points where one reel's top or bottom line ends and the next begins, collected in
            // reel order so that consecutive pairs span each gap.
            List<Vector3> topConnectPoints = new List<Vector3>();
            List<Vector3> bottomConnectPoints = new List<Vector3>();

            //Offsets
            float leftOffset = 0f;
            float rightOffset = 0f;
            float topOffset = 0f;
            float botOffset = 0f;

            // Level 0 or below keeps every offset at 0. Example: level 2 with LeftOffset {5, 8}
            // gives leftOffset 8; with LeftOffset {5} it stays 0.
            if (level > 0)
            {
                if (LeftOffset != null && LeftOffset.Count >= level)
                {
                    leftOffset = LeftOffset[level - 1];
                }

                if (RightOffset != null && RightOffset.Count >= level)
                {
                    rightOffset = RightOffset[level - 1];
                }

                if (TopOffset != null && TopOffset.Count >= level)
                {
                    topOffset = TopOffset[level - 1];
                }

                if (BotOffset != null && BotOffset.Count >= level)
                {
                    botOffset = BotOffset[level - 1];
                }
            }

            // reels sets how many columns are outlined; indexes the reel set does not have are
            // skipped.
            for (int i = 0; i < reels; i++)
            {
                if (ReelSet.SlotReelStrategies.Count > i)
                {
                    ASlotReelStrategy reel = ReelSet.SlotReelStrategies[i];
                    // OutcomeSymbolsCount gives the visible rows; row j uses symbol index j + 1.
                    int symbolAmount = reel.OutcomeSymbolsCount;

                    for (int j = 0; j < symbolAmount; j++)
                    {
                        if (reel.SlotSymbolStrategies.Count > j + 1)//first symbol is not visible, so skip it
                        {
                            ASlotSymbolStrategy symbol = reel.SlotSymbolStrategies[j + 1];

                            // With reels == 1, reel 0 takes only this left branch, so no right
                            // edge is drawn.
                            if (i == 0)//left side symbols
                            {
                                GameObject LeftSideInstance = GameObject.Instantiate(cachedEffectGo);
                                LeftSideInstance.transform.parent = BaseGo.transform;
                                LeftSideInstance.transform.position = symbol.SlotSymbolObject.transform.position;
                                LeftSideInstance.transform.localPosition = new Vector3(LeftSideInstance.transform.localPosition.x - symbolHoriz / 2.0f + leftOffset,
                                                                                        LeftSideInstance.transform.localPosition.y,
                                                                                        LeftSideInstance.transform.localPosition.z);
                                // Scaling x by the cell height and then rotating 90 degrees about
                                // z turns the horizontal prefab into a vertical line one cell
                                // tall.
                                LeftSideInstance.transform.localScale = new Vector3(symbolVert, 1.0f, 1.0f);
                                LeftSideInstance.transform.Rotate(new Vector3(0.0f, 0.0f, 1.0f), 90.0f, Space.Self);

                                MultiObjectColorControl colorComp = LeftSideInstance.GetComponent<MultiObjectColorControl>();
                                if (colorComp != null)
                                {
                                    colorComp.ColorPicker = color;
                                }
                            }
                            else if (i == reels - 1)//right side symbols
                            {
                                GameObject RightSideInstance = GameObject.Instantiate(cachedEffectGo);
                                RightSideInstance.transform.parent = BaseGo.transform;
                                RightSideInstance.transform.position = symbol.SlotSymbolObject.transform.position;
                                // Mirror of the left side: pushed half a cell to the right, plus
                                // rightOffset, so a positive offset moves the line outward.
                                RightSideInstance.transform.localPosition = new Vector3(RightSideInstance.transform.localPosition.x + symbolHoriz / 2.0f + rightOffset,
                                                                                        RightSideInstance.transform.localPosition.y,
                                                                                        RightSideInstance.transform.localPosition.z);
                                RightSideInstance.transform.localScale = new Vector3(symbolVert, 1.0f, 1.0f);
                                RightSideInstance.transform.Rotate(new Vector3(0.0f, 0.0f, 1.0f), 90.0f, Space.Self);

                                MultiObjectColorControl colorComp = RightSideInstance.GetComponent<MultiObjectColorControl>();
                                if (colorComp != null)
                                {
                                    colorComp.ColorPicker = color;
                                }
                            }

                            // Row 0 gets the top line and the last row gets the bottom line; with
                            // a single visible row, only the top branch runs.
                            if (j == 0)//top side symbols
                            {
                                GameObject TopSideInstance = GameObject.Instantiate(cachedEffectGo);
                                TopSideInstance.transform.parent = BaseGo.transform;
                                TopSideInstance.transform.position = symbol.SlotSymbolObject.transform.position;
                                // Raised by half the cell height plus topOffset; for example,
                                // symbolVert 250 with topOffset 0 puts it 125 above the symbol
                                // center.
                                TopSideInstance.transform.localPosition = new Vector3(TopSideInstance.transform.localPosition.x,
                                                                                        TopSideInstance.transform.localPosition.y + symbolVert / 2.0f + topOffset,
                                                                                        TopSideInstance.transform.localPosition.z);

                                // Corner reels resize the line to meet the shifted side lines.
                                // With symbolHoriz 300, leftOffset 10 gives 280 on reel 0,
                                // spanning -140..140 to meet the left line at -140. rightOffset 10
                                // gives 320 on the last reel, meeting the right line at 160.
                                // Middle reels use the plain width.
                                if (i == 0)
                                {
                                    TopSideInstance.transform.localScale = new Vector3((symbolHoriz - leftOffset * 2.0f), 1.0f, 1.0f);
                                }
                                else if (i == reels - 1)
                                {
                                    TopSideInstance.transform.localScale = new Vector3((symbolHoriz + rightOffset * 2.0f), 1.0f, 1.0f);
                                }
                                else
                                {
                                    TopSideInstance.transform.localScale = new Vector3(symbolHoriz, 1.0f, 1.0f);
                                }

                                MultiObjectColorControl colorComp = TopSideInstance.GetComponent<MultiObjectColorControl>();
                                if (colorComp != null)
                                {
                                    colorComp.ColorPicker = color;
                                }

                                // Records the top line's ends at plus or minus half the plain
                                // width, with offsets ignored. The left end is kept for every reel
                                // but the first, the right end for every reel but the last. With 3
                                // reels the list reads reel0 right, reel1 left, reel1 right, reel2
                                // left, so pairs (0,1) and (2,3) each span one gap.
                                if (i != 0)
                                {
                                    topConnectPoints.Add(new Vector3(TopSideInstance.transform.localPosition.x - symbolHoriz / 2.0f,
                                                                    TopSideInstance.transform.localPosition.y,
                                                                    TopSideInstance.transform.localPosition.z));
                                }

                                if (i != reels - 1)
                                {
                                    topConnectPoints.Add(new Vector3(TopSideInstance.transform.localPosition.x + symbolHoriz / 2.0f,
                                                                    TopSideInstance.transform.localPosition.y,
                                                                    TopSideInstance.transform.localPosition.z));
                                }
                            }
                            else if (j == symbolAmount - 1)//bottom side symbols
                            {
                                GameObject BottomSideInstance = GameObject.Instantiate(cachedEffectGo);
                                BottomSideInstance.transform.parent = BaseGo.transform;
                                BottomSideInstance.transform.position = symbol.SlotSymbolObject.transform.position;
                                // Lowered by half the cell height, with botOffset added, so a
                                // negative botOffset moves the bottom line further down.
                                BottomSideInstance.transform.localPosition = new Vector3(BottomSideInstance.transform.localPosition.x,
                                                                                        BottomSideInstance.transform.localPosition.y - symbolVert / 2.0f + botOffset,
                                                                                        BottomSideInstance.transform.localPosition.z);
                                // Same corner-length rule as the top line, so the bottom corners
                                // meet the side lines too.
                                if (i == 0)
                                {
                                    BottomSideInstance.transform.localScale = new Vector3((symbolHoriz - leftOffset * 2.0f), 1.0f, 1.0f);
                                }
                                else if (i == reels - 1)
                                {
                                    BottomSideInstance.transform.localScale = new Vector3((symbolHoriz + rightOffset * 2.0f), 1.0f, 1.0f);
                                }
                                else
                                {
                                    BottomSideInstance.transform.localScale = new Vector3(symbolHoriz, 1.0f, 1.0f);
                                }

                                MultiObjectColorControl colorComp = BottomSideInstance.GetComponent<MultiObjectColorControl>();
                                if (colorComp != null)
                                {
                                    colorComp.ColorPicker = color;
                                }

                                // Bottom ends are recorded the same way as the top ends, giving
                                // one pair per gap between reels.
                                if (i != 0)
                                {
                                    bottomConnectPoints.Add(new Vector3(BottomSideInstance.transform.localPosition.x - symbolHoriz / 2.0f,
                                                                    BottomSideInstance.transform.localPosition.y,
                                                                    BottomSideInstance.transform.localPosition.z));
                                }
                                if (i != reels - 1)
                                {
                                    bottomConnectPoints.Add(new Vector3(BottomSideInstance.transform.localPosition.x + symbolHoriz / 2.0f,
                                                                    BottomSideInstance.transform.localPosition.y,
                                                                    BottomSideInstance.transform.localPosition.z));
                                }
                            }
                        }
                    }
                }
            }

            // Walks the top points two at a time; each pair is the right end of one reel's line
            // and the left end of the next reel's.
            for (int i = 0; i < topConnectPoints.Count; i += 2)
            {
                // An unpaired last point is dropped rather than read past the end of the list.
                if (i + 1 > topConnectPoints.Count - 1)
                {
                    break;
                }

                // Ends more than 10 units apart vertically are joined by a step: a vertical piece
                // at the midpoint plus two horizontal halves. Otherwise one straight piece spans
                // the gap.
                if (Math.Abs(topConnectPoints[i].y - topConnectPoints[i + 1].y) > 10.0f)
                {
                    GameObject VertfillInstance = GameObject.Instantiate(cachedEffectGo);
                    VertfillInstance.transform.parent = BaseGo.transform;
                    VertfillInstance.transform.position = new Vector3((topConnectPoints[i].x + topConnectPoints[i + 1].x) * 0.5f,
                                                                      (topConnectPoints[i].y + topConnectPoints[i + 1].y) * 0.5f,
                                                                       (topConnectPoints[i].z + topConnectPoints[i + 1].z) * 0.5f);
                    // Scale x is the signed height difference, which the 90 degree rotation turns
                    // into the vertical span between the two ends.
                    VertfillInstance.transform.localScale = new Vector3((topConnectPoints[i].y - topConnectPoints[i + 1].y), 1.0f, 1.0f);
                    VertfillInstance.transform.Rotate(new Vector3(0.0f, 0.0f, 1.0f), 90.0f, Space.Self);

                    MultiObjectColorControl colorComp = VertfillInstance.GetComponent<MultiObjectColorControl>();
                    if (colorComp != null)
                    {
                        colorComp.ColorPicker = color;
                    }

                    GameObject HorizfillInstanceL = GameObject.Instantiate(cachedEffectGo);
                    HorizfillInstanceL.transform.parent = BaseGo.transform;
                    // Each half is half the gap long and centered a quarter of the gap in from its
                    // own end, at that end's height. Example: ends at x 150 and 170 give a gap
                    // term of -20, so the halves are centered at 155 and 165 with scale -10 and
                    // meet at 160, where the vertical piece stands.
                    HorizfillInstanceL.transform.position = new Vector3(topConnectPoints[i].x - ((topConnectPoints[i].x - topConnectPoints[i + 1].x) * 0.25f),
                                                                      topConnectPoints[i].y,
                                                                       (topConnectPoints[i].z + topConnectPoints[i + 1].z) * 0.5f);
                    HorizfillInstanceL.transform.localScale = new Vector3(((topConnectPoints[i].x - topConnectPoints[i + 1].x) * 0.5f), 1.0f, 1.0f);

                    MultiObjectColorControl colorCompL = HorizfillInstanceL.GetComponent<MultiObjectColorControl>();
                    if (colorCompL != null)
                    {
                        colorCompL.ColorPicker = color;
                    }

                    GameObject HorizfillInstanceR = GameObject.Instantiate(cachedEffectGo);
                    HorizfillInstanceR.transform.parent = BaseGo.transform;
                    HorizfillInstanceR.transform.position = new Vector3(topConnectPoints[i + 1].x + ((topConnectPoints[i].x - topConnectPoints[i + 1].x) * 0.25f),
                                                                            topConnectPoints[i + 1].y,
                                                                            (topConnectPoints[i].z + topConnectPoints[i + 1].z) * 0.5f);
                    HorizfillInstanceR.transform.localScale = new Vector3(((topConnectPoints[i].x - topConnectPoints[i + 1].x) * 0.5f), 1.0f, 1.0f);

                    MultiObjectColorControl colorCompR = HorizfillInstanceR.GetComponent<MultiObjectColorControl>();
                    if (colorCompR != null)
                    {
                        colorCompR.ColorPicker = color;
                    }
                }
                else
                {
                    // Ends at nearly the same height get one piece at their midpoint, scaled by
                    // the signed x difference between them.
                    GameObject HorizfillInstance = GameObject.Instantiate(cachedEffectGo);
                    HorizfillInstance.transform.parent = BaseGo.transform;
                    HorizfillInstance.transform.position = new Vector3((topConnectPoints[i].x + topConnectPoints[i + 1].x) * 0.5f,
                                                                        (topConnectPoints[i].y + topConnectPoints[i + 1].y) * 0.5f,
                                                                        (topConnectPoints[i].z + topConnectPoints[i + 1].z) * 0.5f);
                    HorizfillInstance.transform.localScale = new Vector3((topConnectPoints[i].x - topConnectPoints[i + 1].x), 1.0f, 1.0f);

                    MultiObjectColorControl colorComp = HorizfillInstance.GetComponent<MultiObjectColorControl>();
                    if (colorComp != null)
                    {
                        colorComp.ColorPicker = color;
                    }
                }
            }

            // Joins the bottom line between reels with the same pairing and the same 10-unit step
            // threshold as the top.
            for (int i = 0; i < bottomConnectPoints.Count; i += 2)
            {
                if (i + 1 > bottomConnectPoints.Count - 1)
                {
                    break;
                }

                if (Math.Abs(bottomConnectPoints[i].y - bottomConnectPoints[i + 1].y) > 10.0f)
                {
                    GameObject VertfillInstance = GameObject.Instantiate(cachedEffectGo);
                    VertfillInstance.transform.parent = BaseGo.transform;
                    VertfillInstance.transform.position = new Vector3((bottomConnectPoints[i].x + bottomConnectPoints[i + 1].x) * 0.5f,
                                                                      (bottomConnectPoints[i].y + bottomConnectPoints[i + 1].y) * 0.5f,
                                                                       (bottomConnectPoints[i].z + bottomConnectPoints[i + 1].z) * 0.5f);
                    VertfillInstance.transform.localScale = new Vector3((bottomConnectPoints[i].y - bottomConnectPoints[i + 1].y), 1.0f, 1.0f);
                    VertfillInstance.transform.Rotate(new Vector3(0.0f, 0.0f, 1.0f), 90.0f, Space.Self);

                    MultiObjectColorControl colorComp = VertfillInstance.GetComponent<MultiObjectColorControl>();
                    if (colorComp != null)
                    {
                        colorComp.ColorPicker = color;
                    }

                    GameObject HorizfillInstanceL = GameObject.Instantiate(cachedEffectGo);
                    HorizfillInstanceL.transform.parent = BaseGo.transform;
                    HorizfillInstanceL.transform.position = new Vector3(bottomConnectPoints[i].x - ((bottomConnectPoints[i].x - bottomConnectPoints[i + 1].x) * 0.25f),
                                                                      bottomConnectPoints[i].y,
                                                                       (bottomConnectPoints[i].z + bottomConnectPoints[i + 1].z) * 0.5f);
                    HorizfillInstanceL.transform.localScale = new Vector3(((bottomConnectPoints[i].x - bottomConnectPoints[i + 1].x) * 0.5f), 1.0f, 1.0f);

                    MultiObjectColorControl colorCompL = HorizfillInstanceL.GetComponent<MultiObjectColorControl>();
                    if (colorCompL != null)
                    {
                        colorCompL.ColorPicker = color;
                    }

                    GameObject HorizfillInstanceR = GameObject.Instantiate(cachedEffectGo);
                    HorizfillInstanceR.transform.parent = BaseGo.transform;
                    HorizfillInstanceR.transform.position = new Vector3(bottomConnectPoints[i + 1].x + ((bottomConnectPoints[i].x - bottomConnectPoints[i + 1].x) * 0.25f),
                                                                            bottomConnectPoints[i + 1].y,
                                                                            (bottomConnectPoints[i].z + bottomConnectPoints[i + 1].z) * 0.5f);
                    HorizfillInstanceR.transform.localScale = new Vector3(((bottomConnectPoints[i].x - bottomConnectPoints[i + 1].x) * 0.5f), 1.0f, 1.0f);

                    MultiObjectColorControl colorCompR = HorizfillInstanceR.GetComponent<MultiObjectColorControl>();
                    if (colorCompR != null)
                    {
                        colorCompR.ColorPicker = color;
                    }
                }
                else
                {
                    GameObject HorizfillInstance = GameObject.Instantiate(cachedEffectGo);
                    HorizfillInstance.transform.parent = BaseGo.transform;
                    HorizfillInstance.transform.position = new Vector3((bottomConnectPoints[i].x + bottomConnectPoints[i + 1].x) * 0.5f,
                                                                        (bottomConnectPoints[i].y + bottomConnectPoints[i + 1].y) * 0.5f,
                                                                        (bottomConnectPoints[i].z + bottomConnectPoints[i + 1].z) * 0.5f);
                    HorizfillInstance.transform.localScale = new Vector3((bottomConnectPoints[i].x - bottomConnectPoints[i + 1].x), 1.0f, 1.0f);

                    MultiObjectColorControl colorComp = HorizfillInstance.GetComponent<MultiObjectColorControl>();
                    if (colorComp != null)
                    {
                        colorComp.ColorPicker = color;
                    }
                }               
            }     

            // The group is cached only now, after every piece exists; it starts active and is
            // deactivated when show is false.
            CachedEffectInstance newInst = new CachedEffectInstance(level, BaseGo);
            cachedEffectInstances.Add(newInst);

            if (!show)
            {
                BaseGo.SetActive(false);
            }
        }
    }
}
