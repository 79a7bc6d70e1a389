/*
 * Creates one hidden line renderer for each payline in the current stage's metadata, then shows,
 * hides or cycles those lines while win outcomes are displayed. Init stores the reel strategies
 * and timings, reads the payline list and loads the pattern prefab from its bundle. Only if that
 * prefab loads does it take the prefab's material and build one child object per payline under
 * PaylineObject, so PaylineObject must be set before Init. The showCycling flag is shared state:
 * ShowOutcomes sets it, while EndCycleOutcomes and HideBonusHighlight clear it, and it gates both
 * TraceSinglePayline and CyclePaylineOutcome.
 */
namespace GameEngine2.Strategies
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using GameEngine2;

    [AddComponentMenu("GameEngine2/Payline/NorviroPaylineStrategy")]
    public class NorviroPaylineStrategy : AWinCyclerSubStrategy
    {
		/// <summary>
		/// Horizontal distance, in world units, by which a line's end points extend past the centre
		/// of a symbol.
		/// </summary>
		private const float SYMBOL_HALF_WIDTH = 150f;
        /// <summary>
        /// Filled only by BuildAllPaylines, with one entry per parsed payline, so a payline number
        /// from the model indexes straight into it.
        /// </summary>
        protected List<SinglePayline> processedPaylines;

        protected GameObject paylinePattern;
        protected Material matPrefab;

        /// <summary>
        /// Each inner list holds, for each reel in order, the row index of the symbol that the
        /// payline passes through.
        /// </summary>
        protected List<List<int>> parsedPaylines;

		protected bool showCycling = true;
		
		protected string bonusSymbolName = "Bonus";

        protected internal class SinglePayline
        {
            public GameObject containerObject = null;
            public SlotsMeshLineRenderer renderedLine = null;
            /// <summary>
            /// World positions of the symbols along the line, which DrawLine turns into the
            /// rendered mesh.
            /// </summary>
            public List<Vector3> payLineControlPoints = new List<Vector3>() ;
        }

        protected GameObject paylineObject;

        protected string paylinePatternBundle = "main";

        protected string paylinePatternAsset = "prefabs/GameEngine2/Payline/NorviroPaylinePattern";

        protected List<Color> paylinePatternColor;

        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
        {
            this.SlotReelStrategies = slotReelStrategies;
            this.ResolveSpeed = resolveSpeed;
            this.WaitTime = waitTime;

            // Must be read before BuildAllPaylines, which iterates this list.
            parsedPaylines = GameEngine2.GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;

            // STEP 1 Load Sprite from Assetbundle
            yield return GameObjectUtilities.BuildGameObject(
                this.PaylinePatternBundle,
                this.PaylinePatternAsset,
                delegate(GameObject returnValue)
                {
                    // A null result leaves paylinePattern as it was, and the check after the yield
                    // then skips building the lines.
                    if (returnValue != null)
                    {
                        paylinePattern = returnValue;
                    }
                },
                paylineObject
            );
            if (paylinePattern != null)
            {
                matPrefab = paylinePattern.GetComponent<Renderer>().material;
                // Built here because each line copies matPrefab, and matPrefab only exists once
                // the prefab has loaded.
                BuildAllPaylines();
            }
        }

        protected void BuildAllPaylines()
        {
            if (parsedPaylines != null)
            {
                int paylineId = 0;
                processedPaylines = new List<SinglePayline>();
                foreach (List<int> singlePayline in parsedPaylines)
                {
                    SinglePayline payline = new SinglePayline();
                    BuildSinglePayline(ref payline, singlePayline, paylineId);
                    processedPaylines.Add(payline);

                    paylineId++;
                }
            }
        }

        protected void BuildSinglePayline(ref SinglePayline payline, List<int> singlePayline, int paylineId)
        {

            // The index in the name matches this payline's position in processedPaylines.
            payline.containerObject = new GameObject("PayLineRenderer+Line-" + paylineId);
            payline.containerObject.transform.parent = this.PaylineObject.transform;

            Material mat = null;
            // Each payline gets its own copy of the material, so setting the colour on one line
            // does not recolour the others.
            if (matPrefab != null) mat = GameObject.Instantiate(matPrefab);

            payline.renderedLine = payline.containerObject.AddComponent<SlotsMeshLineRenderer>();
            payline.renderedLine.gameObject.layer = (int)GameObjectUtilities.LAYER.GE2_GenericLayer;
            payline.renderedLine.facingCamera = CameraManager.GetInstance().GetSubViewCamera();
            payline.renderedLine.SetLineWidth(15f);
            payline.renderedLine.SetMaterial(mat);
            if (PaylinePatternColor != null && PaylinePatternColor.Count > 0)
            {
                // Colours repeat in a cycle; with 3 colours, payline 4 uses colour 4 % 3 = 1.
                mat.SetColor("_Color", PaylinePatternColor[(paylineId % PaylinePatternColor.Count)]);
            }

            float offsetSymbolHeight = 0f;

            bool isHorizontalConnected = false;
            int lastSymbol = -1;
            foreach (int symbolIndex in singlePayline)
            {
                // A jump of two or more rows between neighbouring reels switches to per-symbol
                // drawing; rows 1-1-2 stay a single polyline, while 0-2-1 sets the flag.
                if (lastSymbol != -1 && Math.Abs(lastSymbol - symbolIndex) >= 2)
                {
                    // line is like 3-1-2-3 or 2-0-3-1,
                    isHorizontalConnected = true;
                }
				
                lastSymbol = symbolIndex;
            }

            payline.payLineControlPoints = new List<Vector3>();
			
			if (parsedPaylines != null  && parsedPaylines.Count >= paylineId)
			{
	            int reelIndex = 0;

	            // First reel's symbol, used as the left anchor of the polyline.
	            ASlotSymbolStrategy symbol = this.SlotReelStrategies[reelIndex].GetSlotSymbol(singlePayline[reelIndex]);
	            GameObject symbolObject = symbol.SlotSymbolObject;

	            //draw right
	            if (!isHorizontalConnected)
				{
				
	                // The start point sits half a symbol left of the first symbol's centre, so the
	                // line begins at the symbol's edge.
	                payline.payLineControlPoints.Add(new Vector3(symbolObject.transform.position.x - SYMBOL_HALF_WIDTH, offsetSymbolHeight + symbolObject.transform.position.y));

	                //draw line
	                foreach (int symbolIndex in singlePayline)
				    {
                        if (this.SlotReelStrategies.Count >= reelIndex)
                        {
					        symbol = this.SlotReelStrategies[reelIndex].GetSlotSymbol(symbolIndex);
					        symbolObject = symbol.SlotSymbolObject;
					        payline.payLineControlPoints.Add(new Vector3(symbolObject.transform.position.x, offsetSymbolHeight + symbolObject.transform.position.y));
                        }
					
					    reelIndex++;
				    }
				
	                //draw left
	                symbol = this.SlotReelStrategies[reelIndex - 1].GetSlotSymbol(singlePayline[reelIndex - 1]);
	                symbolObject = symbol.SlotSymbolObject;
	
	                payline.payLineControlPoints.Add(new Vector3(symbolObject.transform.position.x + SYMBOL_HALF_WIDTH, offsetSymbolHeight + symbolObject.transform.position.y));
				}
				else
				{
					// For steep lines, each symbol adds a left-edge point and a right-edge point,
					// so the line crosses every symbol flat at its own row.
					foreach (int symbolIndex in singlePayline)
				    {
                        if (this.SlotReelStrategies.Count >= reelIndex)
                        {
					        symbol = this.SlotReelStrategies[reelIndex].GetSlotSymbol(symbolIndex);
					        symbolObject = symbol.SlotSymbolObject;
                            payline.payLineControlPoints.Add(new Vector3(symbolObject.transform.position.x - SYMBOL_HALF_WIDTH, offsetSymbolHeight + symbolObject.transform.position.y));
                            payline.payLineControlPoints.Add(new Vector3(symbolObject.transform.position.x + SYMBOL_HALF_WIDTH, offsetSymbolHeight + symbolObject.transform.position.y));
                        }
					
					    reelIndex++;
				    }
				}
			}	
			
            payline.renderedLine.DrawLine(payline.payLineControlPoints, false);

            // Lines start hidden and are enabled only by ShowOutcomes or TraceSinglePayline.
            payline.containerObject.SetActive(false);
        }

        /// <summary>
        /// Splits ResolveSpeed + WaitTime into four equal waits; with 1s and 1s, each wait is 0.5s.
        /// The line is shown, moved to local z -30, hidden, and then flashed once more.
        /// </summary>
        protected IEnumerator TraceSinglePayline(SinglePayline payline)
        {
            if (showCycling)
			{
	            payline.containerObject.SetActive(true);
	            yield return new WaitForSeconds((ResolveSpeed + WaitTime) * 0.25f);
				// The depth change persists after the trace, because nothing here restores the
				// original z.
				payline.containerObject.transform.localPosition = new Vector3(payline.containerObject.transform.localPosition.x, payline.containerObject.transform.localPosition.y, -30f);
	            yield return new WaitForSeconds((ResolveSpeed + WaitTime) * 0.25f);
	            payline.containerObject.SetActive(false);
			}
            // This middle wait runs even when cycling is off, so the coroutine still takes at
            // least a quarter of the cycle.
            yield return new WaitForSeconds((ResolveSpeed + WaitTime) * 0.25f);

			// Rechecked because EndCycleOutcomes or HideBonusHighlight may clear the flag during
			// the earlier waits.
			if (showCycling)
            {
                payline.containerObject.SetActive(true);
                yield return new WaitForSeconds((ResolveSpeed + WaitTime) * 0.25f);
                payline.containerObject.SetActive(false);
            }
        }

        protected string evalType { get; set; }
        public override string EvalType { get { return evalType; } set { evalType = value; } }

        // Payline object to render to
        public GameObject PaylineObject { get { return paylineObject; } set { paylineObject = value; } }
        // Time to resolve one payline
        protected float resolveSpeed { get; set; }
        public override float ResolveSpeed { get { return resolveSpeed; } set { resolveSpeed = value; } }

        // Wait time before cycling next payline
        protected float waitTime { get; set; }
        public override float WaitTime { get { return waitTime; } set { waitTime = value; } }
		
		public override string BonusSymbolName { get { return bonusSymbolName; } set { bonusSymbolName = value; } }

        public string PaylinePatternBundle { get { return paylinePatternBundle; } set { paylinePatternBundle = value; } }
        public string PaylinePatternAsset { get { return paylinePatternAsset; } set { paylinePatternAsset = value; } }

        //http://unity3d.com/support/documentation/Components/class-MeshRenderer.html
        public List<Color> PaylinePatternColor { get { return paylinePatternColor; } set { paylinePatternColor = value; } }

        public override IEnumerator ShowOutcomes()
        {
            // PLW is read in steps of three, and the first value of each group is used as the
            // payline index to show.
            var paylineModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ModelStrategies.PaylineModelStrategy>(String.Empty, String.Empty, true);
            long[] PayLineWins = paylineModel.PLW;
            for (int i = 0; i < PayLineWins.Length; i += 3)
            {
                processedPaylines[(int)PayLineWins[i]].containerObject.SetActive(true);
            }
			
			// Turns cycling back on after EndCycleOutcomes or HideBonusHighlight turned it off.
			showCycling = true;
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
			// Clearing the flag stops new traces from starting and also cancels the second flash
			// of a trace already running.
			showCycling = false;
			
			foreach (SinglePayline payline in processedPaylines)
            {
                payline.containerObject.SetActive(false);
            }
			
            yield return null;
        }

        /// <summary>
        /// Only index[0] is used, as the payline number in processedPaylines.
        /// </summary>
        public override IEnumerator CyclePaylineOutcome(long[] index)
        { 
            if (showCycling)
			{
            	yield return StartCoroutine(TraceSinglePayline(processedPaylines[(int)index[0]]));
			}
			else
			{
				yield break;
			}
        }
		
		public override IEnumerator ShowBonusHighlight()
		{
			yield return null;
		}
		
		public override IEnumerator HideBonusHighlight()
		{
			// Hiding the bonus highlight also stops payline cycling until ShowOutcomes runs again.
			showCycling = false;
			yield return null;
		}

        /// <summary>
        /// Destroys the line objects but keeps processedPaylines, so later calls still reach the
        /// destroyed entries.
        /// </summary>
        public void CleanUp()
        {
            foreach (SinglePayline payline in processedPaylines)
            {
                if (payline.containerObject != null)
                {
                    GameObject.Destroy(payline.containerObject);
                }
            }
        }
    }
}
