using System.Collections;
using System.Collections.Generic;
using System;
using GameEngine2.ModelStrategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// This class will handle processing 
    /// </summary>
    public class PaylineStrategy : AWinCyclerSubStrategy
    {
        #region Protected Methods

        /// <summary>
        /// One pre-built payline: its container, the mesh line drawn in it, and the points it
        /// passes through.
        /// </summary>
        protected internal class SinglePayline
        {
            public GameObject containerObject;
            public SlotsMeshLineRenderer renderedLine;
            public List<Vector3> payLineControlPoints = new List<Vector3>();
        }

        #endregion
        #region Fields

        /// <summary>
        /// This method will provided processed paylines
        /// </summary>
        protected List<SinglePayline> processedPaylines;

        /// <summary>
        /// This method will maskGameObject of the payline when tracing
        /// </summary>
        protected GameObject paylineMask;

        /// <summary>
        /// This gameObject will take paylinePatternAsset asset from bundle
        /// </summary>
        protected GameObject paylinePattern;

        /// <summary>
        /// This value will hold maximum reel count in all stages
        /// </summary>
        protected int maximumNumReels;

        /// <summary>
        /// This value will hold the pre-processed payline Information
        /// </summary>
        protected List<List<int>> parsedPaylines;

        #endregion
        #region Editor Fields

        /// <summary>
        /// Thie variable will hold the parent gameObject of paylines
        /// </summary>
        protected GameObject paylineObject;

        /// <summary>
        /// bundle that holds need of the payline Pattern
        /// </summary>
        protected string paylinePatternBundle = "main";

        /// <summary>
        /// path to the assetName payline pattern
        /// </summary>
        protected string paylinePatternAsset = "prefabs/GameEngine2/Payline/PaylinePattern";

        /// <summary>
        /// paylinePatternAsset Color
        /// </summary>
        protected Color paylinePatternColor;

        /// <summary>
        /// Spread factor indicates that how far will payline lay from each other vertically. 100 indicates full range
        /// </summary>
        protected float paylineSpreadFactor = 1f;

        /// <summary>
        /// This value indicates the each symbol's dimensions
        /// </summary>
        protected Vector3 symbolDimensions = new Vector3(300, 280, 0);

        /// <summary>
        /// Will indicate the Side Value of the full line
        /// </summary>
        protected float paylineStartXOffset;

        /// <summary>
        /// Will indicate the Side Value of the full line
        /// </summary>
        protected float paylineEndXOffset;
        #endregion

        #region Special Settings

        /// <summary>
        /// Thi Value will hold the name of the bonus symbol. This name is needed to highlight bonus symbols
        /// </summary>
        protected string bonusSymbolName = "Bonus";

        /// <summary>
        /// This value will indicate the zDepth of the payline prefab drawn through Win
        /// </summary>
        protected float paylineZDepth = -30f;

        /// <summary>
        /// This value will indicate the zDepth of the payline Prefab Mask
        /// </summary>
        protected float paylineMaskZDepth = -100f;

        /// <summary>
        /// This value will indicate the layer of the payline pattern and it's Mask
        /// </summary>
        protected int paylineLayerIndex = 15;

        #endregion

        #region Inherited Methods

        public PaylineStrategy()
        {

        }

        /// <summary>
        /// Thid function is coroutine that initiates class
        /// </summary>
        /// <param name="slotReelStrategies">Slot Reel Strategies</param>
        /// <param name="resolveSpeed">Resolve Speed given by the reel Spinner</param>
        /// <param name="waitTime">Wait Time between Cycling</param>
        /// <returns></returns>
        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
        {
            SlotReelStrategies = slotReelStrategies;
            ResolveSpeed = resolveSpeed;
            WaitTime = waitTime;

            // The stage metadata lists, for each payline, one symbol index per reel.
            parsedPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;

            // Loads the payline pattern prefab. Only its material is reused for every drawn line.
            yield return GameObjectUtilities.BuildGameObject(PaylinePatternBundle, PaylinePatternAsset,
                delegate (GameObject returnValue) {
                    if (returnValue != null)
                    {
                        paylinePattern = returnValue;
                    }
                },
                parent: paylineObject,
                layerName: GameObjectUtilities.LAYER.Payline);

            // Keeps the largest reel count across all reel strategies. The vertical spread in
            // BuildSinglePayline divides by this value.
            foreach(ASlotReelStrategy strategy in slotReelStrategies)
            {
                if(strategy.ReelBySymbolIndex.Length > maximumNumReels)
                {
                    maximumNumReels = strategy.ReelBySymbolIndex.Length;
                }
            }
            // Paylines are built only when the pattern loaded. Otherwise processedPaylines stays
            // null.
            if (paylinePattern != null)
            {
				BuildAllPaylines();
            }
        }

        protected Vector3 paylineMaskStart { get; set; }  // Mask's Start Position
        protected Vector3 paylineMaskEnd { get; set; }  // Mask's End Position
        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds one hidden line per metadata payline, in metadata order. A payline's position in
        /// processedPaylines therefore equals the payline index used in win parameters.
        /// </summary>
        protected virtual void BuildAllPaylines()
        {
            if (parsedPaylines != null)
            {
                int index = 0;
                processedPaylines = new List<SinglePayline>();
                foreach (List<int> singlePayline in parsedPaylines)
                {
                    SinglePayline actualPayline = new SinglePayline();

                    BuildSinglePayline(ref actualPayline, singlePayline, index);
                    processedPaylines.Add(actualPayline);
                    index++;
                }
            }
        }

        /// <summary>
        /// This method will create a parsed Payline
        /// </summary>
        /// <param name="payline">payline that will hold all the inforamtion about payline 
        /// containerObject - holds the GameObject containing payline
        /// renderedLine - holds what is actually renderd</param>
        /// <param name="singlePayline">payline subject</param>
        /// <param name="paylineId">payline numeric Id</param>
        protected void BuildSinglePayline(ref SinglePayline payline, List<int> singlePayline, int paylineId)
        {
            // Create container gameObject
            payline.containerObject = new GameObject("PayLineRenderer+Line-" + paylineId.ToString());
            // PaylineObject must be set before Init runs.
            payline.containerObject.transform.parent = PaylineObject.transform;
            payline.containerObject.transform.localPosition = new Vector3(payline.containerObject.transform.localPosition.x,
                payline.containerObject.transform.localPosition.y,
                PaylineZDepth);

            // Get Payline Pattern Material
            Material stripeLineMaterial = null; 

            if (paylinePattern != null)
            {
                stripeLineMaterial = paylinePattern.GetComponent<Renderer>().material;
            }

            payline.renderedLine = payline.containerObject.AddComponent<SlotsMeshLineRenderer>();
            GameObjectUtilities.SetLayerRecursively(payline.renderedLine.gameObject, PaylineLayerIndex);
            payline.renderedLine.facingCamera = CameraManager.GetInstance().GetSubViewCamera();
            payline.renderedLine.SetMaterial(stripeLineMaterial);
            payline.renderedLine.SetLineWidth(15f);
            int totalPaylines = parsedPaylines.Count; // Number of all paylines
            // Offsets lines sharing a row so they don't overlap. The payline count is split into
            // groups of totalPaylines / maximumNumReels (integer division, at least 1), and a line's position
            // within its group picks the offset. Example: 20 paylines, 5 reels, spread 1 gives
            // groups of 4. Payline 6 is then at 6 % 4 = 2, so y = 2 * (100 / 4) - 50 = 0. Offsets
            // run from -50 upward in steps of 25.
            int paylineGroupSize = Math.Max(1, totalPaylines / maximumNumReels);
            float y = paylineId % paylineGroupSize * (PaylineSpreadFactor * 100 / paylineGroupSize) - PaylineSpreadFactor * 50; // Set a certain range for y cordinate of the payline 
            payline.payLineControlPoints = new List<Vector3>();
            if (parsedPaylines != null && parsedPaylines.Count >= paylineId)
			{
                // The first point reuses reel 0's symbol.
                int reelId = 0;
                ASlotSymbolStrategy slotSymbol = SlotReelStrategies[reelId].GetSlotSymbol(singlePayline[reelId]);
                GameObject symbolGameObject = slotSymbol.SlotSymbolObject;
                // Starts half a symbol width left of reel 0's symbol, plus PaylineStartXOffset, so
                // the line begins at the symbol's outer edge.
                payline.payLineControlPoints.Add(new Vector3(symbolGameObject.transform.position.x - symbolDimensions.x / 2 - PaylineStartXOffset, y + symbolGameObject.transform.position.y));
                foreach (int index in singlePayline)
                {
                    if (SlotReelStrategies.Count >= reelId) // Single payline can't have more reels than SlotReelStrategies.Count
                    {
                        slotSymbol = SlotReelStrategies[reelId].GetSlotSymbol(index);
                        symbolGameObject = slotSymbol.SlotSymbolObject;
                        // One control point per reel, at the centre of the symbol this payline
                        // passes through, raised or lowered by the spread offset y.
                        payline.payLineControlPoints.Add(new Vector3(symbolGameObject.transform.position.x, y + symbolGameObject.transform.position.y));
                    }
                    reelId++;
                }
                // After the loop, reelId equals the number of reels in the payline, so reelId - 1
                // is the last reel.
                slotSymbol = SlotReelStrategies[reelId - 1].GetSlotSymbol(singlePayline[reelId - 1]);
                symbolGameObject = slotSymbol.SlotSymbolObject;
                // Ends half a symbol width right of the last symbol, plus PaylineEndXOffset,
                // mirroring the start point.
                payline.payLineControlPoints.Add(new Vector3(symbolGameObject.transform.position.x + symbolDimensions.x / 2 + PaylineEndXOffset, y + symbolGameObject.transform.position.y));
            }
            // The mask travels along x from 0 to 2500 at PaylineMaskZDepth. Both positions are
            // shared by all paylines.
            paylineMaskStart = new Vector3(0, 0, PaylineMaskZDepth);
            paylineMaskEnd = new Vector3(2500, 0, PaylineMaskZDepth);
            payline.renderedLine.DrawLine(payline.payLineControlPoints);
            // Lines are drawn once and hidden. Showing a payline later only toggles the container.
            payline.containerObject.SetActive(false);
        }

        /// <summary>
        /// This method will trace the given payline
        /// </summary>
        /// <param name="payline"></param>
        /// <returns></returns>
        protected virtual IEnumerator TraceSinglePayline(SinglePayline payline)
        {
            payline.containerObject.SetActive(true);
            // The mask is instantiated, and its sweep tweened, only while paylineMask is null.
            if (paylineMask == null)
            {
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Effects/PaylineMask",
                    delegate (GameObject prefab) {
                        paylineMask = GameObject.Instantiate(prefab);
                        paylineMask.transform.parent = PaylineObject.transform;
                        paylineMask.SetActive(true);
                        payline.containerObject.transform.localPosition = new Vector3(payline.containerObject.transform.localPosition.x,
                            payline.containerObject.transform.localPosition.y,
                            PaylineZDepth);
                        paylineMask.transform.localPosition = paylineMaskStart;
                        // Moves the mask across the line over ResolveSpeed seconds, which reveals
                        // the payline as it travels.
                        paylineMask.transform.localPositionTo(ResolveSpeed, paylineMaskEnd);
                    });
            }
            // The line stays visible for the trace plus the between-payline wait, then hides.
            yield return new UnityEngine.WaitForSeconds(ResolveSpeed + WaitTime);
            payline.containerObject.SetActive(false);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Evaluation Type that will be used on the current stage
        /// </summary>
        protected string evalType { get; set; }
        public override string EvalType
        {
            get { return evalType; }
            set
            {
                evalType = value;
            }
        }

        /// <summary>
        /// This game Object holds all the paylines
        /// </summary>
        public GameObject PaylineObject
        {
            get
            {
                return paylineObject;
            }
            set
            {
                paylineObject = value;
            }
        }

        /// <summary>
        /// This value will indicate the spread Factor of the multiple paylines is enabled.
        /// </summary>
        public float PaylineSpreadFactor
        {
            get
            {
                return paylineSpreadFactor;
            }
            set
            {
                paylineSpreadFactor = value;
            }
        }

        /// <summary>
        /// Depenidng on the number of symbols and the scale this value is needed to
        /// create payline that will touch symbol exactly
        /// </summary>
        public Vector3 SymbolDimensions
        {
            get
            {
                return symbolDimensions;
            }
            set
            {
                symbolDimensions = value;
            }
        }

        /// <summary>
        /// ResolveSpeed that will be used to animate the processed symbols
        /// </summary>
        protected float resolveSpeed { get; set; }
        public override float ResolveSpeed
        {
            get { return resolveSpeed; }
            set
            {
                resolveSpeed = value;
            }
        }

        /// <summary>
        /// WaitTime that will be used between each payline cycles
        /// </summary>
        protected float waitTime { get; set; }
        public override float WaitTime
        {
            get { return waitTime; }
            set
            {
                waitTime = value;
            }
        }

        /// <summary>
        /// Thi Value will hold the name of the bonus symbol. This name is needed to highlight bonus symbols
        /// </summary>
        public override string BonusSymbolName
        {
            get
            {
                return bonusSymbolName;
            }
            set
            {
                bonusSymbolName = value;
            }
        }

        /// <summary>
        /// bundle that holds need of the payline Pattern
        /// </summary>
        public string PaylinePatternBundle
        {
            get
            {
                return paylinePatternBundle;
            }
            set
            {
                paylinePatternBundle = value;
            }
        }

        /// <summary>
        /// path to the assetName payline pattern
        /// </summary>
        public string PaylinePatternAsset
        {
            get
            {
                return paylinePatternAsset;
            }
            set
            {
                paylinePatternAsset = value;
            }
        }

        /// <summary>
        /// paylinePatternAsset Color
        /// </summary>
        public Color PaylinePatternColor
        {
            get
            {
                return paylinePatternColor;
            }
            set
            {
                paylinePatternColor = value;
            }
        }

        /// <summary>
        /// This value will indicate the zDepth of the payline prefab drawn through Win
        /// </summary>
        public float PaylineZDepth
        {
            get
            {
                return paylineZDepth;
            }
            set
            {
                paylineZDepth = value;
            }
        }

        /// <summary>
        /// This value will indicate the zDepth of the payline Prefab Mask
        /// </summary>
        public float PaylineMaskZDepth
        {
            get
            {
                return paylineMaskZDepth;
            }
            set
            {
                paylineMaskZDepth = value;
            }
        }

        /// <summary>
        /// This value will indicate PaylineStartXOffset
        /// </summary>
        public float PaylineStartXOffset
        {
            get
            {
                return paylineStartXOffset;
            }
            set
            {
                paylineStartXOffset = value;
            }
        }

        /// <summary>
        /// This value will indicate PaylineEndOffet
        /// </summary>
        public float PaylineEndXOffset
        {
            get
            {
                return paylineEndXOffset;
            }
            set
            {
                paylineEndXOffset = value;
            }
        }

        public int PaylineLayerIndex
        {
            get
            {
                return paylineLayerIndex;
            }
            set
            {
                paylineLayerIndex = value;
            }
        }
        #region Show Win Outcomes

        public override IEnumerator ShowOutcomes()
        {
            PaylineModelStrategy paylineModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<PaylineModelStrategy>();
            if (paylineModel != null)
            {
                if (paylineModel.PLW != null)
                {
                    long[] PayLineWins = paylineModel.PLW;
                    // PLW is read as flat triples. The first value of each triple is a zero-based
                    // payline index.
                    for (int index = 0; index < PayLineWins.Length; index += 3)
                    {
                        processedPaylines[(int)PayLineWins[index]].containerObject.SetActive(true);
                    }
                }
            }

            yield return null;
        }

        public override IEnumerator HideOutcomes()
        {
            foreach (SinglePayline payline in processedPaylines)
            {
                payline.containerObject.SetActive(false);
            }
            yield return null;
        }

        public override IEnumerator EndCycleOutcomes()
        {
            foreach (SinglePayline payline in processedPaylines)
            {
                payline.containerObject.SetActive(false);
            }
            // Hiding the mask stops it from covering later spins. It is not destroyed.
            if (paylineMask != null)
            {
                paylineMask.SetActive(false);
            }
            yield return null;
        }

        public override IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            // Parameter [0] is the zero-based index into processedPaylines.
            yield return StartCoroutine(TraceSinglePayline(processedPaylines[(int)winParameters[0]]));
        }
        #endregion

        #region Highlight Bonus Symbols

        public override IEnumerator ShowBonusHighlight()
        {
            yield return null;
        }

        public override IEnumerator HideBonusHighlight()
        {
            yield return null;
        }

        /// <summary>
        /// Destroys only the line containers. The mask object and pattern are left in place.
        /// </summary>
        public virtual void CleanUp()
        {
            foreach (PaylineStrategy.SinglePayline payline in processedPaylines)
            {
                if (payline.containerObject != null)
                {
                    Destroy(payline.containerObject);
                }
            }
        }
        #endregion

        #endregion
    }
}
