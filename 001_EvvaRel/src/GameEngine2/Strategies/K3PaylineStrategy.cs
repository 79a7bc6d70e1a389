/*
 * Highlights a winning payline with one box per reel, placed over that payline's symbols. Init
 * loads a generic payline box prefab from the "_games/commonkonami" bundle as a template, reads
 * the payline table from the current stage metadata, and precomputes the world positions of each
 * payline's symbols on every reel. CyclePaylineOutcome picks one precomputed payline, and
 * TraceSinglePayline creates boxes as needed, reuses them across outcomes, moves them into place,
 * and lights or darkens each one from a bit mask. EndCycleOutcomes destroys the boxes so the next
 * cycle starts fresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class K3PaylineStrategy : AWinCyclerSubStrategy
	{
		// member variables
		protected string evalType { get; set; }
		protected float resolveSpeed { get; set; }
		protected float waitTime { get; set; }

		// strategy-specific variables
		protected GameObject paylinePattern;
		protected int maximumNumReels;
		protected GameObject paylineObject;
		protected float paylineSpreadFactor = 1.0f;
		protected Vector3 symbolDimensions = new Vector3(300.0f, 280.0f, 0.0f);
		/// <summary>
		/// Holds one entry per parsed payline in the same order, so processedPaylines[i] belongs to
		/// payline ID i.
		/// </summary>
		protected List<SinglePayline> processedPaylines = new List<SinglePayline>();
		protected List<List<int>> parsedPaylines;
		/// <summary>
		/// Boxes persist across CyclePaylineOutcome calls until ClearBoxes empties the list. Box i
		/// belongs to reel i.
		/// </summary>
		protected List<GameObject> paylineSquares = new List<GameObject>();
		protected string bonusSymbolName = "Bonus";

		// asset naming variables
		protected string paylinePatternBundle = "main";
		protected string paylinePatternAsset = "prefabs/GameEngine2/Garvetra/PaylinePattern";

		// Z depth variables
		protected float paylineZDepth = -30.0f;
		protected float paylineMaskZDepth = -100.0f;
		#region props
		public override string EvalType
		{
			get { return evalType; }
			set { evalType = value; }
		}

		public GameObject PaylineObject
		{
			get { return paylineObject; }
			set { paylineObject = value; }
		}

		public float PaylineSpreadFactor
		{
			get { return paylineSpreadFactor; }
			set { paylineSpreadFactor = value; }
		}

		public Vector3 SymbolDimensions
		{
			get { return symbolDimensions; }
			set { symbolDimensions = value; }
		}

		public override float ResolveSpeed
		{
			get { return resolveSpeed; }
			set { resolveSpeed = value; }
		}

		public override float WaitTime
		{
			get { return waitTime; }
			set { waitTime = value; }
		}

		public override string BonusSymbolName
		{
			get { return bonusSymbolName; }
			set { bonusSymbolName = value; }
		}

		public string PaylinePatternBundle
		{
			get { return paylinePatternBundle; }
			set { paylinePatternBundle = value; }
		}

		public string PaylinePatternAsset
		{
			get { return paylinePatternAsset; }
			set { paylinePatternAsset = value; }
		}

		public float PaylineZDepth
		{
			get { return paylineZDepth; }
			set { paylineZDepth = value; }
		}

		public float PaylineMaskZDepth
		{
			get { return paylineMaskZDepth; }
			set { paylineMaskZDepth = value; }
		}
		#endregion

		// basic constructor
		public K3PaylineStrategy()
			: base()
		{

		}

		public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
		{
			SlotReelStrategies = slotReelStrategies;
			ResolveSpeed = resolveSpeed;
			WaitTime = waitTime;

			parsedPaylines = GameEngine2.GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;

			yield return GameObjectUtilities.BuildGameObject(
				"_games/commonkonami",
				"Prefabs/Slots/PaylineBoxGeneric",
				(GameObject returnValue) =>
				{
					if(returnValue != null)
					{
						paylinePattern = returnValue;
						// The template stays in the scene, parked far off-screen. The visible
						// boxes are clones made by TraceSinglePayline.
						paylinePattern.transform.localPosition = new Vector3(-10000.0f, -10000.0f);
					}
				},
				paylineObject,
				new Vector3() { x = 0.0f, y = 0.0f, z = 0.0f },
				GameObjectUtilities.LAYER.GE
				);

			// list calculations for payline
			foreach (ASlotReelStrategy slot in slotReelStrategies)
			{
				// Keeps the largest ReelBySymbolIndex length seen. The field is never reset, so
				// calling Init again can only raise it.
				if (slot.ReelBySymbolIndex.Length > maximumNumReels)
				{
					maximumNumReels = slot.ReelBySymbolIndex.Length;
				}
			}
			// Runs after the reel strategies are stored, because control points are read from the
			// symbols' current transforms.
			BuildAllPaylines();

			yield return null;
		}

		protected void BuildAllPaylines()
		{
			if (parsedPaylines != null)
			{
				int paylineId = 0;
				processedPaylines = new List<SinglePayline>();
				// iterates for symbols inside paylines list
				foreach (List<int> singlePayline in parsedPaylines)
				{
					SinglePayline sp = new SinglePayline();
					BuildSinglePayline(ref sp, singlePayline, paylineId);
					processedPaylines.Add(sp);
					paylineId++;
				}
			}
		}

		/// <summary>
		/// Converts one payline's row indices, one per reel in order, into the world X and Y of the
		/// symbol at that row on each reel, dropping Z. Positions are captured at this moment, so
		/// symbols that move later are not followed.
		/// </summary>
		protected void BuildSinglePayline(ref SinglePayline payline, List<int> singlePayline, int paylineId)
		{
			payline.payLineControlPoints = new List<Vector3>();
			if (parsedPaylines != null)
			{
				if (parsedPaylines.Count >= paylineId)
				{
					int reelSet = 0;

					ASlotSymbolStrategy symbol = SlotReelStrategies[reelSet].GetSlotSymbol(singlePayline[reelSet]);

					GameObject symbolGO = symbol.SlotSymbolObject;

					// iterates for symbols inside singlePayline list
					foreach (int symbolIndex in singlePayline)
					{
						if(SlotReelStrategies.Count >= reelSet)
						{
							symbol = SlotReelStrategies[reelSet].GetSlotSymbol(symbolIndex);
							symbolGO = symbol.SlotSymbolObject;

							payline.payLineControlPoints.Add(new Vector3(symbolGO.transform.position.x, symbolGO.transform.position.y));
						}

						reelSet++;
					}
				}
			}
		}

		protected IEnumerator TraceSinglePayline(SinglePayline payline, int paylineMask)
		{
			// create payline squares
			int existingPaylineSquares = paylineSquares.Count;

			// Creates clones only up to the number of control points, so boxes left from an
			// earlier payline are reused rather than duplicated.
			while (existingPaylineSquares < payline.payLineControlPoints.Count)
			{
				if(paylinePattern != null)
				{
					GameObject paylineBox = GameObject.Instantiate(paylinePattern);
					paylineBox.transform.parent = SlotReelStrategies[existingPaylineSquares].transform;

					paylineSquares.Add(paylineBox);
					paylineBox.transform.position = payline.payLineControlPoints[existingPaylineSquares];
					// The scale is 2 minus the Light sprite's world size divided by the symbol
					// size. For example, 270 against 300 gives 1.1, so a box smaller than the
					// symbol is enlarged.
					float sizeMultX = 1 - ((paylineBox.transform.Find("Light").GetComponent<SpriteRenderer>().bounds.size.x / symbolDimensions.x)) + 1;
					float sizeMultY = 1 - ((paylineBox.transform.Find("Light").GetComponent<SpriteRenderer>().bounds.size.y / symbolDimensions.y)) + 1;
					paylineBox.transform.localScale = new Vector3(sizeMultX, sizeMultY, 1.0f);
				}

				existingPaylineSquares++;
			}

			// position paylines already existing

			int paylineIterator = 0;

			while (paylineIterator < payline.payLineControlPoints.Count)
			{
				// Each box slides over 0.25 s to its control point, after the point is converted
				// into its parent reel's local space.
				paylineSquares[paylineIterator].transform.localPositionTo(0.25f, paylineSquares[paylineIterator].transform.parent.InverseTransformPoint(payline.payLineControlPoints[paylineIterator]));

				// Bit i of the mask lights box i. For example, mask 7 lights the first three boxes
				// and darkens the rest.
				if (((paylineMask & (1 << paylineIterator)) >> paylineIterator) == 1)
				{
					paylineSquares[paylineIterator].transform.Find("Light").gameObject.SetActive(true);
					paylineSquares[paylineIterator].transform.Find("Dark").gameObject.SetActive(false);
				}
				else
				{
					paylineSquares[paylineIterator].transform.Find("Light").gameObject.SetActive(false);
					paylineSquares[paylineIterator].transform.Find("Dark").gameObject.SetActive(true);
				}
				paylineIterator++;
			}
			// Holds the outcome on screen for ResolveSpeed plus WaitTime.
			yield return new WaitForSeconds(ResolveSpeed + WaitTime);

		}

		// INTO
		public override IEnumerator ShowOutcomes()
		{
			var plineModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ModelStrategies.PaylineModelStrategy>(string.Empty, string.Empty, true);

			if ((plineModel != null) && (plineModel.PLW != null))
			{
				var PayLineWins = plineModel.PLW;
			}

			yield return null;
		}

		// OUT
		public override IEnumerator HideOutcomes()
		{
			yield return null;
		}


		public override IEnumerator EndCycleOutcomes()
		{
			ClearBoxes();

			yield return null;
		}

		/// <summary>
		/// Destroys every box and empties the list, so the next trace creates fresh clones from the
		/// template.
		/// </summary>
		protected void ClearBoxes()
		{
			foreach(GameObject square in paylineSquares)
			{
				UnityEngine.Object.Destroy(square);
			}
			paylineSquares.Clear();
		}

		// SHOW
		public override IEnumerator CyclePaylineOutcome(long[] winParameters)
		{
			// winParameters[0] selects the precomputed payline and winParameters[2] is its light
			// mask. winParameters[1] is not read here.
			yield return StartCoroutine(TraceSinglePayline(processedPaylines[(int)winParameters[0]], (int)winParameters[2]));
		}


		// BONUS OUTCOME : SHOW AND HIDE
		public override IEnumerator ShowBonusHighlight()
		{
			yield return null;
		}

		public override IEnumerator HideBonusHighlight()
		{
			yield return null;
		}

		public override IEnumerator CleanUp()
		{
			yield return null;
		}

		#region privates and protected internals
		/// <summary>
		/// Ordered world-space points, one per reel, where the boxes for one payline are placed.
		/// </summary>
		protected internal class SinglePayline
		{
			public List<Vector3> payLineControlPoints = new List<Vector3>();
		}
		#endregion
	}
}
