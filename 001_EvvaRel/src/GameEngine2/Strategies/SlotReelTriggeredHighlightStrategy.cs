/*
 * Uses the base highlight effect but shows it only when the reel's ReelStopSoundTriggered flag is
 * set, with no SymbolNames check.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class SlotReelTriggeredHighlightStrategy : SlotReelHighlightStrategy
	{

		
		public override void HighlightReel(ASlotReelStrategy slotReel)
        {
			if (! slotReel.ReelStopSoundTriggered)
			{
				return; 
			}
			StartCoroutine(coCreateHighlightEffect(slotReel));
		}
	}
}
