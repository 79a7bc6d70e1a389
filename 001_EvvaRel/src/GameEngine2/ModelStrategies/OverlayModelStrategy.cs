/*
 * Turns raw overlay arrays on a model into a ProcessedOverlayState. processData builds a new state
 * when either the per-reel multiplier data or the center-reel lock rows are present, and sets it
 * to null otherwise. The state's constructor turns the per-reel data into ReelMultiplier entries
 * plus a bitmask of the reels that got one. It adds a single ReelLock for reel CENTER_REEL when
 * lock rows exist.
 */
using System.Collections.Generic;

namespace GameEngine2.ModelStrategies
{
	internal class OverlayModelStrategy : AModelStrategy
	{
		protected override eOverwriteType overwriteType { get { return eOverwriteType.eOverwriteClear; } }
		public int[][][] PerReelPossibleCoinLocksPossibleMultiplier { get; set; }
		public ProcessedOverlayState processedOverlay { get; set; }
		public int[] CenterReelHorseLockRows {get;set;}

		public override void processData()
		{
			//update the df if we have some
			if (PerReelPossibleCoinLocksPossibleMultiplier != null || CenterReelHorseLockRows != null)
			{
				processedOverlay = new ProcessedOverlayState(PerReelPossibleCoinLocksPossibleMultiplier, CenterReelHorseLockRows);
			}
			else
			{
				processedOverlay = null;
			}
		}
	}

	public class ProcessedOverlayState
	{
		public List<ReelMultiplier> ExpandingSymbolOverlay = new List<ReelMultiplier>();
		public List<ReelLock> StickySymbolOverlay = new List<ReelLock>();

		/// <summary>
		/// Bit n is set exactly when reel n received an ExpandingSymbolOverlay entry, so the list
		/// and the mask describe the same reels.
		/// </summary>
		public BitMask<int> ExpandingSymbolReelsEnabled = new BitMask<int>(0);
		public BitMask<int> StickySymbolReelsEnabled = new BitMask<int>(0);

		public const int CENTER_REEL = 2;

		//process pure net response in to state that header doesnt know about
		public ProcessedOverlayState(int[][][] perReel, int[] LockRows)
		{
			if (perReel != null)
			{
				int reelIndex = 0;
				foreach(var reelMultA in perReel)
				{
					// A null or empty reel entry gets no overlay, but reelIndex still advances
					// below, so indexes keep matching positions in the array.
					if (reelMultA != null && reelMultA.Length > 0)
					{
						// Only the first value of the first inner array is used, and an empty
						// inner array defaults to 1; for example, reel 3 holding [[5, 9]] gives
						// ReelMultiplier(3, 5), and reel 3 holding [[]] gives ReelMultiplier(3,
						// 1).
						if (reelMultA[0].Length > 0)
						{
							ExpandingSymbolOverlay.Add(new ReelMultiplier(reelIndex, reelMultA[0][0]));
						}
						else
						{
							ExpandingSymbolOverlay.Add(new ReelMultiplier(reelIndex, 1));
						}
                        ExpandingSymbolReelsEnabled.SetBit(reelIndex);
					}
					reelIndex += 1;
				}
			}

			// The sticky lock is added whenever lock rows are present, with or without perReel.
			if (LockRows != null && LockRows.Length > 0)
			{
				//this is for center reel sticky symbol
				StickySymbolOverlay.Add(new ReelLock(CENTER_REEL, LockRows));
				StickySymbolReelsEnabled.SetBit(CENTER_REEL);
			}
		}
	}

	public class ReelMultiplier
	{
		public int? reel;
		public int? mulitplier;

		public ReelMultiplier(int r, int m)
		{
			reel = r;
			mulitplier = m;
		}
	}

	public class ReelLock
	{
		public int? reel;
		public int[] lockRows;

		public ReelLock(int r, int[] l)
		{
			reel = r;
			lockRows = l;
		}
	}
}
