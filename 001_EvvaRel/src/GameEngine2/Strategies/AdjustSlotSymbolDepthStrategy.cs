/*
 * Keeps a reel's symbols layered in depth by rewriting each symbol's local z from a reference
 * taken from the first symbol. Init records the LocalPosition of list entry 0 as
 * TopSlotSymbolPosition and applies the layering once. Every spin-phase override reapplies it and
 * then yields one frame, so depths always follow each symbol's current index in the reel's symbol
 * list.
 */
using UnityEngine;
using System.Collections;

namespace GameEngine2.Strategies
{
	public class AdjustSlotSymbolDepthStrategy : AReelSpinSubStrategy
	{
		protected Vector3 topSlotSymbolPosition = new Vector3();
		/// <summary>
		/// Per-index step along z. The default of -1 puts each later symbol one unit further toward
		/// negative z than the one before it.
		/// </summary>
		protected float zDelta = -1.0f;

		public AdjustSlotSymbolDepthStrategy()
		{
		}

		public override void Init(AReelSpinStrategy baseStrategy)
		{
			// If any link in this chain is null, Init returns early and TopSlotSymbolPosition
			// keeps its default of (0,0,0).
			if (baseStrategy == null || baseStrategy.SlotReelStrategy == null || baseStrategy.SlotReelStrategy.SlotSymbolStrategies == null)
			{
				return;
			}
			// Only the z of this first entry is used as the reference. If the entry is null, the
			// old reference value stays in place.
			ASlotSymbolStrategy symbolStrategy = baseStrategy.SlotReelStrategy.SlotSymbolStrategies[0];

			if (symbolStrategy != null)
			{
				TopSlotSymbolPosition = symbolStrategy.LocalPosition;
			}

			adjustSlotSymbolZValues(baseStrategy);
		}

		/// <summary>
		/// Shared by Init and every phase override. It changes only z and leaves x and y untouched.
		/// </summary>
		protected void adjustSlotSymbolZValues(AReelSpinStrategy baseStrategy)
		{
			if (baseStrategy == null || baseStrategy.SlotReelStrategy == null || baseStrategy.SlotReelStrategy.SlotSymbolStrategies == null)
			{
				return;
			}
			System.Collections.Generic.List<ASlotSymbolStrategy> symbolStrategies = baseStrategy.SlotReelStrategy.SlotSymbolStrategies;

			for (int s = 0; s < symbolStrategies.Count; s++)
			{
				ASlotSymbolStrategy symbolStrategy = symbolStrategies[s];

				if (symbolStrategy != null)
				{
					Vector3 position = symbolStrategy.LocalPosition;
					// Example: a reference z of 5 with ZDelta -1 gives index 0 a z of 5, index 1 a
					// z of 4 and index 2 a z of 3. A null entry is skipped but still uses up its
					// index.
					position.z = TopSlotSymbolPosition.z + (ZDelta * s);
					symbolStrategy.LocalPosition = position;
				}
			}
		}

		public Vector3 TopSlotSymbolPosition
		{
			get{return topSlotSymbolPosition;}
			set{topSlotSymbolPosition = value;}
		}

		public float ZDelta
		{
			get{return zDelta;}
			set{zDelta = value;}
		}

		public override IEnumerator StartSpin(AReelSpinStrategy baseStrategy)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}
		
		public override IEnumerator ContinueSpin(AReelSpinStrategy baseStrategy)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}
		
		public override IEnumerator StopSpin(AReelSpinStrategy baseStrategy, int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}


		public override IEnumerator DoSpinBeginning(AReelSpinStrategy baseStrategy)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}

		public override IEnumerator DoSpinMiddle(AReelSpinStrategy baseStrategy)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}

		public override IEnumerator DoSpinEnding(AReelSpinStrategy baseStrategy)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}

		public override IEnumerator DoEndingDelay(AReelSpinStrategy baseStrategy)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}

		public override IEnumerator PlayIntro(AReelSpinStrategy baseStrategy)
		{
			adjustSlotSymbolZValues(baseStrategy);
			yield return null;
		}
	}
}
