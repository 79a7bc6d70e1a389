/*
 * Chooses the active reel strip from an accumulator count. Init turns the parallel StripThresholds
 * and StripNames lists into a threshold-sorted list and applies it once. ChangeStrip can then be
 * called again whenever the count changes, and it switches the reel set only when the chosen strip
 * differs from the active one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using UnityEngine;

namespace GameEngine2.Strategies
{

	public class AccumulatorCountReelStripSwap : AViewStrategy
	{
		protected AAccumulatorValueGettor valueGettor;
        private SortedList<int, string> stripsSortedList;
		public AccumulatorCountReelStripSwap()
		{
		}

		public AAccumulatorValueGettor ValueGettor
		{
			get { return valueGettor; }
			set { valueGettor = value; }
		}

		public ReelSetStrategy ReelSet { get; set; }
		public List<int> StripThresholds { get; set; }
		public List<string> StripNames { get; set; }

		public void Init()
		{
			if (StripThresholds.Count != StripNames.Count)
			{
				Trace.TraceError("Keys and Names are not the same length");
			}

			stripsSortedList = new SortedList<int, string>();
			for(int index = 0; index < StripThresholds.Count; ++index)
			{
				// SortedList.Add throws on a repeated threshold, so each threshold must be unique.
				stripsSortedList.Add(StripThresholds[index], StripNames[index]);
			}

			ChangeStrip();
		}

		public void ChangeStrip()
		{
			int valueToCheck = ValueGettor.GetTotalCount();
			List<int> thresholds = stripsSortedList.Keys.ToList();
			// Picks the name of the largest threshold not above the count, and falls back to the
			// lowest threshold when the count is below all of them; with thresholds 0, 5 and 10
			// and a count of 7, the strip for 5 is used.
			string names = stripsSortedList.First().Value;
			for (int index = 0; index < thresholds.Count; ++index)
			{
				if (thresholds[index] > valueToCheck)
				{
					break;
				}

				names = stripsSortedList[thresholds[index]];
			}

			if (ReelSet.ActiveReel != names)
			{
				ReelSet.ChangeActiveReelStrip(new string[] { names });
			}
		}
	}
}
