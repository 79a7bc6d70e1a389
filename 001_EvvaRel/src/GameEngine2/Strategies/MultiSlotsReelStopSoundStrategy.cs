/*
 * Chooses a reel stop sound in a sequence of configuration steps, counting reels that land the
 * configured symbol inside each reel set. The counter and the step index are kept across calls and
 * are reset whenever the first reel of a reel set stops.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
    public class MultiSlotsReelStopSoundStrategy : ReelStopSoundStrategy
    {
        /// <summary>
        /// Count of matching reels in the current reel set; it is not reset when the step advances.
        /// </summary>
        protected int symbolCounter;
        protected int audioTriggerAmount = 3;

        public MultiSlotsReelStopSoundStrategy()
        {
        }

        public int AudioTriggerAmount
        {
            get
            {
                return audioTriggerAmount;
            }
            set
            {
                audioTriggerAmount = value;
            }
        }

        public AMultiSlotsReelSetUtilityStrategy MultiSlotsReelSetUtilityStrategy
        {
            get;
            set;
        }

        public override string FindReelStopSoundName(ASlotReelStrategy slotReel)
        {
            // Sound should not be triggered yet
			string reelStopSoundName = string.Empty;
            // Cleared on every call, before any early return.
            slotReel.ReelStopSoundTriggered = false;

			int stoppingIndex = slotReel.StopSpinReelOrderIndex;

            // The first reel of each set, for example reels 0, 5 and 10 with 5 reels per set,
            // resets the sequence and never gets a sound itself.
            if ((slotReel.ReelIndex % this.MultiSlotsReelSetUtilityStrategy.TotalReelsPerReelSet()) == 0)
            {
                symbolCounter = 0;
                CurrentSoundConfigurationsIndex = 0;    //reset the soundconfigIndex to 0 - game restarted
                return reelStopSoundName;
            }
            // All steps are used up; no sound plays until the next reset.
            if (CurrentSoundConfigurationsIndex > (SoundConfigurations.Count - 1))
            {
                return reelStopSoundName;
            }
			ReelStopSoundConfiguration soundConfig = SoundConfigurations[CurrentSoundConfigurationsIndex];
            // A step applies only to reels whose stop order index is listed in ValidIndices.
            if (this.MultiSlotsReelSetUtilityStrategy == null || soundConfig == null || !soundConfig.ValidIndices.Contains(stoppingIndex))
            {
                return reelStopSoundName;
            }
			// Each match advances the counter. The step advances once the counter reaches the
			// configuration's minimum within the same reel set.
			if (slotReel.SymbolCount(SymbolName) >= 1 && ++symbolCounter >= soundConfig.MinimumSymbolCount)
			{
                // Example: with MinimumSymbolCount 2, the first matching reel makes the counter 1
                // and plays nothing. The second makes it 2, plays this step's sound and moves to
                // the next step.
                CurrentSoundConfigurationsIndex++;
                reelStopSoundName = soundConfig.SoundName;
			}

			return reelStopSoundName;
        }
    }
}
