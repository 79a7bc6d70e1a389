using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// A dynamic trigger strategy that adds tween animation from a gameObject to a slotSymbol within the ReelSet.
	/// </summary>
	public class TweenAssetToSymbolPositionStrategy : TweenAssetPositionStrategy
	{
        public class DefaultReelAndSymbolIndicesGetter : AReelAndSymbolIndicesGetter
		{
            /// <summary>
            /// Ignores startingSymbol and returns an empty list when there is no wild feature, so
            /// callers tween nothing rather than fail.
            /// </summary>
            public override List<Vector2> GetReelAndSymbolIndices(ASlotSymbolStrategy startingSymbol, RevealOutcomesModelStrategy result)
            {
                List<Vector2> reelAndSymbolIndices = new List<Vector2>();
                if (result != null && result.PossibleWildFeature != null && result.PossibleWildFeature.Length > 0)
                {
        	        // Reads the model from the game manager instead of the passed result; only the
        	        // null and length checks use result.
        	        RevealOutcomesModelStrategy revealOutcomeModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
                    // Only the first wild feature is used; outer index is the reel, inner values
                    // are row indices on that reel.
                    int[][] symbolPositionsToTween = revealOutcomeModel.PossibleWildFeature[0].PerReelRowIndicesForOverlay;
                    if (revealOutcomeModel.PossibleWildFeature[0].PerReelRowIndicesForOverlay != null)
                    {
                        for (int i = 0; i < symbolPositionsToTween.Length; ++i)
                        {
                            for (int j = 0; j < symbolPositionsToTween[i].Length; ++j)
                            {
                                // Shifts by one to skip the buffer row on the reel, e.g. overlay
                                // row 0 on reel 2 becomes Vector2(2, 1).
                                int rowIndex = symbolPositionsToTween[i][j] + 1; // Adding one here because this model does not have the bufferring row.
                                reelAndSymbolIndices.Add(new Vector2(i, rowIndex));
                            }
                        }
                    }
                }
                return reelAndSymbolIndices;
            }
        }

        // Item objects in the scene.
        protected List<GameObject> tweenObjects = null; // A dynamic list of Item objects added iteratively.

        /// <summary>
        /// Decremented by each finished TweenToSymbol; the group helper polls it to know when every
        /// parallel tween is done.
        /// </summary>
        protected int tweensRemainingInGroup = 0; // keep track of total remaining tweens in the Tween Group.

        public AReelAndSymbolIndicesGetter reelAndSymbolIndicesGetter;
        public AReelAndSymbolIndicesGetter ReelAndSymbolIndicesGetter
        {
            get
            {
                // The default getter component is added to this GameObject on first use;
                // assign the property to replace it.
                if (reelAndSymbolIndicesGetter == null)
                {
                    reelAndSymbolIndicesGetter = this.gameObject.AddComponent<DefaultReelAndSymbolIndicesGetter>();
                }
                return reelAndSymbolIndicesGetter;
            }
            set { reelAndSymbolIndicesGetter = value; }
        }

        /// <summary>
        /// PROPERTIES
        /// </summary>
        
		// ReelSet gameObject properties.
		public AReelSetStrategy ReelSet { get; set; }

        // Pre-Tween Method: set gameobjects to proper position at symbols and then set to desire active state. 
		protected void ActivateTweenGroupObjects(ASlotSymbolStrategy symbol, bool active, int count)
        {
			if (active)
            {
                // With too few children nothing is activated and tweenObjects keeps its old
                // contents, so the group helper then indexes it as if filled.
                if (TweenObjectsParent.transform.childCount < count)
                {
                    System.Diagnostics.Trace.TraceError("[ActivateTweenGroupObjects] " + TweenObjectsParent.name + " doesn't have enough children to activate within group.");
                }
                else
                {
                    tweenObjects = new List<GameObject>();
                    foreach (Transform childObject in TweenObjectsParent.transform)
                    {
                        // Limit the number of objects to {count} using a foreach loop.
                        if (tweenObjects.Count == count)
                        {
                            break;
                        }

                        // Children are taken in hierarchy order, so the first count children are
                        // the ones used.
                        childObject.gameObject.SetActive(active);

                        // A null symbol leaves the children where they already sit instead of
                        // moving them to the start position.
                        if (symbol != null)
                        {
                            childObject.localPosition = symbol.LocalPosition;
                        }

                        tweenObjects.Add(childObject.gameObject);
                    }
                }
			}
            else
            {
				// Deactivation assumes an earlier activation created tweenObjects; calling it
				// first would hit a null list.
				tweenObjects.ForEach(delegate(GameObject o)
				{
					o.SetActive(active);
				});

				// prepare another tween group.
				tweenObjects.Clear();
			}
        }

        /// <summary>
        /// Overloaded SlotReelSymbolAtPosition method using ReelIndex and Symbol Name.
        /// </summary>
        protected ASlotSymbolStrategy SlotReelSymbolAtPosition(int reelIndex, string symbolName)
        {
            // Only the empty string is rejected here; a null name goes on to the search and
            // matches nothing visible.
            if (String.Empty == symbolName) 
            {
                System.Diagnostics.Trace.TraceError ("[SlotReelSymbolPostion] Symbol Name does not exist.");
                return null;
			}

			List<ASlotSymbolStrategy> symbolStrategies = ReelSet.SlotReelStrategies[reelIndex].SlotSymbolStrategies;
            for (int i = 0; i < symbolStrategies.Count; ++i)
            {
                ASlotSymbolStrategy symbol = symbolStrategies[i];
                if (symbol.CurrentSymbolName == symbolName)
				{
                    // The first visible symbol with the name wins; null is returned when none is
                    // visible, and TweenToSymbol then dereferences it.
                    if (IsSymbolVisibleOnReelSet(symbol))
                    {
                        return symbol;
                    }
                }
            }

			return null;
        }
        

        /// <summary>
        /// Tween using dynamic Vector2 as an object array model, where x corresponds to the reel index and y corresponds to the symbol index on that reel.
        /// Apply a wait within the tweenTask if there is a cuePoint center on a symbol.
        /// </summary>
        protected IEnumerator TweenToReelAndSymbolIndex(GameObject tweenObject, Vector2 reelAndSymbolIndex, string rowColumnPositionOnly = "", bool triggerCuePointOnComplete = false)
		{                
			// x and y are truncated to int, so index values must be whole numbers within the reel
			// and symbol lists.
			ASlotReelStrategy reel =ReelSet.SlotReelStrategies[(int)reelAndSymbolIndex.x];
			ASlotSymbolStrategy symbol = reel.SlotSymbolStrategies[(int)reelAndSymbolIndex.y];

            yield return StartCoroutine(TweenToSymbol(tweenObject, symbol, rowColumnPositionOnly, triggerCuePointOnComplete));
        }

        protected IEnumerator TweenToSymbol(GameObject tweenObject, ASlotSymbolStrategy symbol, string rowColumnPositionOnly = "", bool triggerCuePointOnComplete = false)
        {
            // Only "row"/"Row" and "column"/"Column" are recognised; any other text moves to the
            // full symbol position.
            bool useRowOnly = (0 == rowColumnPositionOnly.CompareTo("row") || 0 == rowColumnPositionOnly.CompareTo("Row"));
            bool useColumnOnly = (0 == rowColumnPositionOnly.CompareTo("column") || 0 == rowColumnPositionOnly.CompareTo("Column"));
            Vector3 toPosition = Vector3.zero;
            if (useColumnOnly || useRowOnly)
            {
                // Row mode keeps x and column mode keeps y from the tweenObject argument;
                // z always stays the moving object's own.
                toPosition = new Vector3(
                    useRowOnly ? tweenObject.transform.localPosition.x : symbol.SlotSymbolObject.transform.localPosition.x,
                    useColumnOnly ? tweenObject.transform.localPosition.y : symbol.SlotSymbolObject.transform.localPosition.y,
                    tweenObject.transform.localPosition.z);
            }
            else
                toPosition = new Vector3(symbol.SlotSymbolObject.transform.localPosition.x, symbol.SlotSymbolObject.transform.localPosition.y, tweenObject.transform.localPosition.z);
			if (Duration > 0) {
                // Bezier moves in world space through a raised midpoint used as both control
                // points, and ignores the row/column restriction.
                if (0 == TweenType.CompareTo("Bezier"))
                {
                    Vector3 middle = tweenObject.transform.position + (symbol.SlotSymbolObject.transform.position - tweenObject.transform.position) / 2;
                    // The height is random between BezierHeightMin and the target's world y plus
                    // BezierHeightMax, e.g. y 100 gives 35 to 175 units.
                    middle = middle + (Vector3.up * UnityEngine.Random.Range(this.BezierHeightMin, symbol.SlotSymbolObject.transform.position.y + this.BezierHeightMax));
                    yield return StartCoroutine(BezierCurve.BezierAnimation(tweenObject, Duration, symbol.SlotSymbolObject.transform.position, middle, middle, GoEaseLinear.EaseNone));
                }
                else {
                    yield return StartCoroutine(tweenObject.transform.localPositionTo(Duration, toPosition, false).waitForCompletion());
                }

			} else {
				// A Duration of zero or less snaps to the target without a tween.
				tweenObject.transform.localPosition = toPosition;
			}		
			if (WaitBeforeSwap > float.Epsilon) {
				yield return new WaitForSeconds (WaitBeforeSwap);
			}
			if (triggerCuePointOnComplete) {
                // When not waiting, the swap and animation run alongside and this tween counts as
                // finished before they end.
                if (this.waitForSwapSymbolStrategy)
                {
                    yield return StartCoroutine(PlayCuePointStrategy(symbol));
                }
                else
                {
                    StartCoroutine(PlayCuePointStrategy(symbol));
                }
			}
			// Guarded so direct single tweens, which never set the counter, leave it at zero
			// rather than negative.
			if (tweensRemainingInGroup > 0) {
				tweensRemainingInGroup--;
			}
        }

        /// <summary>
        /// This triggers the animation for the symbol that the flying asset has landed on. Triggering these animations here will ensure that they happen at the correct time.
        /// </summary>
		protected IEnumerator PlayCuePointStrategy(ASlotSymbolStrategy symbol)
        {
            // The swap finishes before the animation starts, so the animation runs on the swapped
            // symbol's name.
            if (SwapSymbolStrategy != null)
            {
                yield return StartCoroutine(SwapSymbolStrategy.SwapSymbolAsset(symbol, true));
            }
            if (AnimateSymbolStrategy != null)
            {
                AnimateSymbolStrategy.Init(symbol);
                AnimateSymbolStrategy.Animate(symbol.CurrentSymbolName, cuePointSymbolAnimationName);
            }
			yield return null;
        }

        protected bool IsSymbolVisibleOnReelSet(ASlotSymbolStrategy symbol)
        {
            // A negative ReelIndex marks a symbol that is not on the reel set.
            return symbol.ReelIndex > -1;
        }
        
        public ASwapSymbolStrategy SwapSymbolStrategy { get; set; }
        public AnimateSymbolSubStrategy AnimateSymbolStrategy { get; set; }
        public GameObject TweenObjectsParent { get; set; }
        
        // Name of the animation used at the CuePoint at the end of the flight  
        protected string cuePointSymbolAnimationName = string.Empty;
        public string CuePointSymbolAnimationName
        {
            get { return cuePointSymbolAnimationName; }
            set { cuePointSymbolAnimationName = value; }
        }
        protected string tweenType = "Linear";
        public string TweenType
        {
            get { return tweenType; }
            set { tweenType = value; }
        }
        
        protected int bezierHeightMin = 35;
        public int BezierHeightMin
        {
            get { return bezierHeightMin; }
            set { bezierHeightMin = value; }
        }
        
        protected int bezierHeightMax = 75;
        public int BezierHeightMax
        {
            get { return bezierHeightMax; }
            set { bezierHeightMax = value; }
        }
        
        // Dynamic strategy wait properties.
        public float WaitBeforeSwap { get; set; }
        public float WaitBeforeDeactivation { get; set; }

        /// <summary>
        /// Defaults to true, so the group's completion count waits for each cue-point swap.
        /// </summary>
        protected bool waitForSwapSymbolStrategy = true;
        public bool WaitForSwapSymbolStrategy
        {
            get { return waitForSwapSymbolStrategy; }
            set { waitForSwapSymbolStrategy = value; }
        }

        /// <summary>
        /// A backwards compatible dynamicStrategy using only 4 array elements.
        /// </summary>
        public IEnumerator TweenToSymbolPositionOnReel(string[] param)
        {			
			if (null == TweenObject) {
				System.Diagnostics.Trace.TraceError ("[TweenToSymbolPosition] Tween Object has no reference");
                yield break;
			}

			// Initialize dynamicStrategy parameters.
			if (null == ReelSet) {
				System.Diagnostics.Trace.TraceError("[TweenToSymbolPosition] Reel Set has no reference");
				yield break;
			}
			int reelIndex =  0;
			if (param.Length > 0) 
			{
				reelIndex = Int32.Parse (param [0]);
			}
			string symbolNameStr = string.Empty;
			if (param.Length > 1) 
			{
				symbolNameStr = param [1];
			}
			bool hasCuePoints = false;
			if (param.Length > 2) 
			{
				hasCuePoints = bool.Parse(param[2]);
			}
			string rowColPositionOnly = string.Empty;
			if (param.Length > 3) 
			{
				rowColPositionOnly = param[3];
			}

			ASlotSymbolStrategy symbol = SlotReelSymbolAtPosition(reelIndex, symbolNameStr);
			if (null == symbol) {
				System.Diagnostics.Trace.TraceError ("[TweenToSymbolPosition] Symbol is not visible on the reel.");
				yield break;
			}
			yield return StartCoroutine(TweenToSymbol(TweenObject, symbol, rowColPositionOnly, hasCuePoints));
        }
 
        /// <summary>
        /// Dynamic play flying asset to location using result symbol.
        /// TEST DYNAMIC STRATEGY PARAM: SingleRiggedWildBonus_LaunchBonus_Child_AssetFly_PlayToOutcomePosition__all__cuePoint__row
        /// </summary>
        public override IEnumerator PlayToRevealOutcomePosition(string[] param)
		{			
			if (null == TweenObject) {
				System.Diagnostics.Trace.TraceError ("[PlayToRevealOutcomePosition] Tween Object has no reference");
				yield break;
			}

			// Reveal Outcome Model needs to have been initialized at this point.
            RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
			if (null == result) {
				System.Diagnostics.Trace.TraceError ("[PlayToRevealOutcomePosition] Reveal Outcome Result does not exist.");
				yield break;
			}

			// No starting symbol is passed here, so getters must handle a null startingSymbol.
			List<Vector2> symbolIndicies = this.ReelAndSymbolIndicesGetter.GetReelAndSymbolIndices(null, result);
			if (null == symbolIndicies) {
				System.Diagnostics.Trace.TraceError ("[PlayToRevealOutcomePosition] Unabled to retreieve symbol positions from Reveal Outcome Result.");
				yield break;
			}

			// Initialize dynamicStrategy parameters.
			string indexStr = "single";
			if (param.Length > 0) 
			{
				indexStr = param [0];
			}

			bool hasCuePoints = false;
			if (param.Length > 1) 
			{
				hasCuePoints = bool.Parse(param[1]);
			}

			string rowColPositionOnly = string.Empty;
			if (param.Length > 2) 
			{
				rowColPositionOnly = param[2];
			}

			// Calculate all symbol indices.				
			int indexCount = indexStr.CompareTo ("all") == 0 ? symbolIndicies.Count : Math.Min(1, symbolIndicies.Count);
			for (int i = 0; i < indexCount; ++i) 
			{
				yield return StartCoroutine (TweenToReelAndSymbolIndex (TweenObject, symbolIndicies [i], rowColPositionOnly, hasCuePoints));
			}
        }

        /// <summary>
        /// Dynamic Group Tween Method 
        /// Third argument for cuePointTweenObject corresponds to optional animation name for the tweenResult
        /// </summary>
		// StartingSymbolNameStr, hasCuePoints?
		public IEnumerator TweenGroupFromSymbolPositionToRevealOutcomes(string[] param)
        {	
            // Assign TweenObject and TweenObjectParent properties.
			if (TweenObjectsParent == null && TweenObject == null) {
				System.Diagnostics.Trace.TraceError ("[TweenGroupFromSymbolPositionToRevealOutcomes] TweenObjectsParent has no reference.");
				yield break;
			}

			// Reveal Outcome Model needs to have been initialized at this point.
            RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
			if (null == result) {
				System.Diagnostics.Trace.TraceError ("[TweenGroupFromSymbolPositionToRevealOutcomes] Reveal Outcome Result does not exist.");
				yield break;
			}

			// Initialize dynamicStrategy parameters.
			int reelIndex = 0;
			if (param.Length > 0) 
			{
				reelIndex = Int32.Parse (param [0]);
			}

			string symbolNameStr = string.Empty;
			if (param.Length > 1) 
			{
				symbolNameStr = param [1];
			}

			bool hasCuePoints = false;
			if (param.Length > 2) 
			{
				hasCuePoints = bool.Parse(param[2]);
			}

			string rowColPositionOnly = string.Empty;
			if (param.Length > 3) 
			{
				rowColPositionOnly = param [3];
			}

			ASlotSymbolStrategy symbol = SlotReelSymbolAtPosition(reelIndex, symbolNameStr);
			List<Vector2> symbolIndicies = this.ReelAndSymbolIndicesGetter.GetReelAndSymbolIndices(symbol, result);
			if (null == symbolIndicies) {
				System.Diagnostics.Trace.TraceError ("[TweenGroupFromSymbolPositionToRevealOutcomes] Unabled to retreieve symbol positions from Reveal Outcome Result.");
				yield break;
			}

			// The group helper flies one child per index at once; the single-object helper flies
			// TweenObject to each index in turn.
			Func<ASlotSymbolStrategy, List<Vector2>, string, bool, IEnumerator> tweenFunc = TweenGroupFromSymbolPositionToRevealOutcomesHelper;
			if (TweenObject != null) {
				tweenFunc = TweenObjectFromSymbolPositionToRevealOutcomeHelper;
			}
			yield return StartCoroutine(tweenFunc(symbol, symbolIndicies, rowColPositionOnly, hasCuePoints));
			yield return null;
		}

		protected IEnumerator TweenGroupFromSymbolPositionToRevealOutcomesHelper(ASlotSymbolStrategy symbol, List<Vector2> symbolIndicies, string rowColPositionOnly, bool hasCuePoints)
		{
			// Stage 1 (Mask Off): Activate all objects in the Group and set to proper position.
			this.ActivateTweenGroupObjects(symbol, true, symbolIndicies.Count);

			// Stage 2 (Mask On): Start iterative tweens of static objects. 
			this.tweensRemainingInGroup = symbolIndicies.Count;
			for (int i = 0; i < symbolIndicies.Count; ++i) 
			{
				// Use new sequential method for moving artifacts.
				this.StartCoroutine(TweenToReelAndSymbolIndex(tweenObjects [i], symbolIndicies [i], rowColPositionOnly, hasCuePoints));
			}


			// An empty index list leaves the counter at zero and skips straight to deactivation.
			while (this.tweensRemainingInGroup > 0) {
				yield return null;
			}

			// Wait for a few moments before deactivating group objects.
			if (this.WaitBeforeDeactivation > 0.0f) {
				yield return new WaitForSeconds (this.WaitBeforeDeactivation);
			}

			// Stage 3 (Reset ): Prepare for other iterative groups.
			this.ActivateTweenGroupObjects(symbol, false, symbolIndicies.Count);
			// Set to inactive.
			yield return null;
		}
		protected IEnumerator TweenObjectFromSymbolPositionToRevealOutcomeHelper(ASlotSymbolStrategy symbol, List<Vector2> symbolIndicies, string rowColPositionOnly, bool hasCuePoints)
		{
			// Stage 1 (Mask Off): Set the single object to the starting position and activate it.
			if (symbol != null)
			{
				this.TweenObject.transform.localPosition = symbol.LocalPosition;
			}
			this.TweenObject.SetActive(true);

			// Stage 2 (Mask On): Start sequential tweens of the object. 
			for (int i = 0; i < symbolIndicies.Count; ++i) 
			{
				// Use new sequential method for moving artifacts.
				yield return this.StartCoroutine(TweenToReelAndSymbolIndex(TweenObject, symbolIndicies [i], rowColPositionOnly, hasCuePoints));
			}

			// Stage 3 (Reset ): Prepare for other iterative groups.
			this.TweenObject.SetActive(false);
			yield return null;
		}
	}
}
