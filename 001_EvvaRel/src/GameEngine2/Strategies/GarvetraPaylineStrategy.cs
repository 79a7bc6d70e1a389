/*
 * Draws one winning payline as a chain of pre-placed segment objects, one for each gap between
 * adjacent reels. Init stores the reel strategies and timings, reads the payline row table from
 * the current stage metadata and hides every segment. For a given payline index,
 * CyclePaylineOutcome picks, in each segment, the child named by the prefix plus the row
 * difference between its two reels, and moves that segment vertically to sit between the two
 * symbols. HideOutcomes, EndCycleOutcomes and CleanUp just hide the segments again, while
 * ShowOutcomes and the bonus-highlight methods only yield once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class GarvetraPaylineStrategy : AWinCyclerSubStrategy
	{
		// member variables
		protected string evalType { get; set; }
		protected float waitTime { get; set; }

		/// <summary>
		/// Each inner list holds one row index per reel, and the outer list is indexed by payline
		/// ID.
		/// </summary>
		protected List<List<int>> parsedPaylines;

		protected Vector3 symbolDimensions = new Vector3(330.0f, 330.0f, 0.0f);

		protected List<GameObject> paylineSegments = new List<GameObject>();
		/// <summary>
		/// Optional per-reel row offsets, added before the row difference is taken. Reels past the
		/// end of this list get no offset.
		/// </summary>
		protected List<float> reelRowOffsets = new List<float>();

		protected string segmentNamePrefix = "segment_";

		#region props
		public override string EvalType
		{
			get { return evalType; }
			set { evalType = value; }
		}

		public Vector3 SymbolDimensions
		{
			get { return symbolDimensions; }
			set { symbolDimensions = value; }
		}

		public override float WaitTime
		{
			get { return waitTime; }
			set { waitTime = value; }
		}

		public List<GameObject> PaylineSegments
		{
			get { return paylineSegments; }
			set { paylineSegments = value; }
		}

		public List<float> ReelRowOffsets
		{
			get { return reelRowOffsets; }
			set { reelRowOffsets = value; }
		}

		public string SegmentNamePrefix
		{
			get { return segmentNamePrefix; }
			set { segmentNamePrefix = value; }
		}
		#endregion

		// basic constructor
		public GarvetraPaylineStrategy()
			: base()
		{

		}

		public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
		{
			SlotReelStrategies = slotReelStrategies;
			ResolveSpeed = resolveSpeed;
			WaitTime = waitTime;

			parsedPaylines = GameEngine2.GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;

			// Initially hide the payline
			HidePayline();
			yield return null;
		}

		protected void HidePayline()
		{
			// Deactivates only the segment parents. Their children keep their state until the next
			// cycle resets them.
			foreach (GameObject paylineSegment in PaylineSegments)
			{
				paylineSegment.SetActive(false);
			}
		}

		public override IEnumerator ShowOutcomes()
		{
			yield return null;
		}

		public override IEnumerator HideOutcomes()
		{
			HidePayline();
			yield return null;
		}

		public override IEnumerator EndCycleOutcomes()
		{
			HidePayline();
			yield return null;
		}

		public override IEnumerator CyclePaylineOutcome(long[] winParameters)
		{
			// winParameters[0] is the payline index. Null or empty input, and out-of-range
			// indices, draw nothing.
			if (winParameters == null || winParameters.Length == 0)
			{
				yield break;
			}

			int paylineIndex = (int)winParameters[0];
			// If the ID passed is invalid, we break here
			if (paylineIndex < 0 || parsedPaylines.Count <= paylineIndex)
			{
				yield break;
			}

			List<int> paylineRowIndices = parsedPaylines[paylineIndex];

			// The index of the payline
			int paylineIterator = 0;

			// Loops trough the paylines
			while (paylineIterator < PaylineSegments.Count)
			{
				// Segment i joins reel i to reel i+1, so the row list needs at least one more
				// entry than there are segments.
				GameObject paylineSegment = PaylineSegments[paylineIterator];

				// Hides the child objects
				foreach (Transform child in paylineSegment.transform)
				{
					child.gameObject.SetActive(false);
				}

				// Get the differences
				float startingRowIndex = paylineRowIndices[paylineIterator];
				if (ReelRowOffsets.Count > paylineIterator)
				{
					startingRowIndex += ReelRowOffsets[paylineIterator];
				}

				float endingRowIndex = paylineRowIndices[paylineIterator + 1];
				if (ReelRowOffsets.Count > paylineIterator + 1)
				{
					endingRowIndex += ReelRowOffsets[paylineIterator + 1];
				}
				// For example, rows 0 and 2 with no offsets give 2 and look up "segment_2". An
				// offset of 0.5 on the first reel gives 1.5 and looks up "segment_1.5", so child
				// names must match the float ToString output.
				float rowDifference = endingRowIndex - startingRowIndex;

				// Find the right child payline segment to activated based on the width of the segments and the name prefix
				Transform segmentTransform = paylineSegment.transform.FindChild(SegmentNamePrefix + rowDifference.ToString());

				// If a payline exists
				if (segmentTransform != null)
				{
					GameObject segmentObject = segmentTransform.gameObject;

					ASlotSymbolStrategy startingSlotSymbol = SlotReelStrategies[paylineIterator].GetSlotSymbol(paylineRowIndices[paylineIterator]);
					ASlotSymbolStrategy endingSlotSymbol = SlotReelStrategies[paylineIterator + 1].GetSlotSymbol(paylineRowIndices[paylineIterator + 1]);

					float startingY = startingSlotSymbol.SlotSymbolObject.transform.localPosition.y;
					float endingY = endingSlotSymbol.SlotSymbolObject.transform.localPosition.y;
					// Y is the midpoint of the two symbols' local Y values, e.g. 100 and -230 give
					// -65. X and Z are kept.
					float paylineSegmentY = startingY + (endingY - startingY) / 2.0f;

					// Gets the current local position of the payline segment
					Vector3 paylineSegmentPosition = paylineSegment.transform.localPosition;
					// Sets the correct Y value
					paylineSegmentPosition.y = paylineSegmentY;
					// Sets the new position
					paylineSegment.transform.localPosition = paylineSegmentPosition;

					// Sets the payline segment to active
					segmentObject.SetActive(true);
					// and the payline as well
					paylineSegment.SetActive(true);
				}
				// When no child matched, this gap's children all stay off and its segment keeps
				// whatever active state it had.
				paylineIterator++;
			}
			yield return null;
		}

		//BONUS OUTCOME : SHOW AND HIDE
		public override IEnumerator ShowBonusHighlight()
		{
			yield return null;
		}

		public override IEnumerator HideBonusHighlight()
		{
			yield return null;
		}

		public void CleanUp()
		{
			HidePayline();
		}
	}
}
