/*
 * Adapts the generic slots sub view for one game by setting up its spin controllers, highlighting
 * bonus symbols after a spin and playing reel-stop and bonus audio. Both a normal and a free-spin
 * controller are always created, and the free-spin one becomes current when the incoming state
 * carries free-spin data. The three bonus tallies are cleared when reel 0 stops and grow as later
 * reels stop, so OnIndexedReelStopped expects each spin's reels to report from 0 through 4. The
 * sounds cached in preloadSoundFiles are the per-reel and bonus cues that the stop and free-spin
 * accumulation handlers play.
 */
using EvvaRel.Framework;
using EvvaRel.Games.Generic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using Object = UnityEngine.Object;

namespace EvvaRel.Games.MonsterManiacs
{
    public class MonsterManiacsSlotsSubView : GenericSlotsSubView
    {
        /// <summary>
        /// Per-spin tallies of stopped reels whose symbols include a pick, wheel or free-spin
        /// bonus; a reel adds one however many matching symbols it shows, because the check is
        /// symbols.Contains.
        /// </summary>
        private int pickSymbols;
        private int wheelSymbols;
        private int fsSymbols;

        public MonsterManiacsSlotsSubView()
        {

        }

        protected override void SetInitialMPFScale(GameObject mpfGO)
        {
            mpfGO.transform.localScale = Vector3.one * 0.9f;
        }

        /// <summary>
        /// Rebuilds SpinControllers from an empty list on every call, so controllers from an
        /// earlier call are not kept; only the choice of CurrentSpinController depends on the
        /// state.
        /// </summary>
        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SpinControllers = new List<ISpinController>();

            MonsterManiacsSlotsSpinController normal = AddSpinController<MonsterManiacsSlotsSpinController>(slotsState);
            MonsterManiacsFreeSpinController free = AddSpinController<MonsterManiacsFreeSpinController>(slotsState);

            CurrentSpinController = normal;

            //if we have FreeSpinState it's a free spin
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                CurrentSpinController = free;
            }

            DefaultSpinCompleteHandler handler = gameObject.AddComponent<DefaultSpinCompleteHandler>();
            handler.Initialize(this);
            SpinCompleteHandler = handler;
        }

        /// <summary>
        /// Collects bonus symbols from the visible reels and plays effects on them one at a time.
        /// Wheel bonus symbols win first; pick bonus symbols are searched only if fewer than three
        /// wheel ones were found, and card bonus symbols only if fewer than three pick ones were.
        /// Each pass restarts count at 0 and writes from the front of the arrays.
        /// </summary>
        public override IEnumerator coHandleBonusHighlights(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            yield return null;

            CalculateOffset();

            // Holds at most five bonus symbols; a sixth wheel or pick match across the 5 reels
            // would overflow these arrays and throw, while extra card bonus matches are skipped.
            GameObject[] bonusSymbols = new GameObject[5];

            // xIndex holds the reel and yIndex the row of the symbol stored in the same slot of
            // bonusSymbols; both are passed to coHighLightSymbol.
            int[] xIndex = new int[5] { 0, 0, 0, 0, 0 };
            int[] yIndex = new int[5] { 0, 0, 0, 0, 0 };
            int count = 0;

            //get slots
            for (int k = 0; k < 5; k++)
            {
                for (int j = 0; j < this.getVisibleSymbolsPerReel(); j++)
                {
                    if (IsCardWheelBonus(spinResult.ReelsBySymbolIndex[k][j]))
                    {
                        bonusSymbols[count] = SlotReels[k].getSymbolByLocation(j);
                        xIndex[count] = k;
                        yIndex[count] = j;
                        count++;
                    }
                }
            }

            // Example: two wheel symbols leave count at 2, so the pick pass runs; three or more
            // keep the wheel result and skip both later passes.
            if (count < 3)
            {
                count = 0;
                for (int k = 0; k < 5; k++)
                {
                    for (int j = 0; j < this.getVisibleSymbolsPerReel(); j++)
                    {
                        if (IsCardPickBonus(spinResult.ReelsBySymbolIndex[k][j]))
                        {
                            bonusSymbols[count] = SlotReels[k].getSymbolByLocation(j);
                            xIndex[count] = k;
                            yIndex[count] = j;
                            count++;
                        }
                    }
                }
            }

            if (count < 3)
            {
                count = 0;
                for (int k = 0; k < 5; k++)
                {
                    for (int j = 0; j < this.getVisibleSymbolsPerReel(); j++)
                    {
                        if (count < bonusSymbols.Length && IsCardBonus(spinResult.ReelsBySymbolIndex[k][j]))
                        {
                            bonusSymbols[count] = SlotReels[k].getSymbolByLocation(j);
                            xIndex[count] = k;
                            yIndex[count] = j;
                            count++;
                        }
                    }
                }
            }
           

            // Walks all five slots and skips empty ones; each symbol waits for its particle effect
            // and then its highlight before the next starts, while the bounce is started without
            // waiting.
            for (int i = 0; i < bonusSymbols.Length; i++)
            {
                // The effect lands at the symbol's position moved by subviewToMainOffset plus (-5,
                // -50, 0).
                Vector3 offset = SlotsSubView.subviewToMainOffset + Vector3.left * 5 + Vector3.down * 50;

                GameObject symbolObj = bonusSymbols[i];

                if (symbolObj != null)
                {
                    yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateWildParticleEffect(symbolObj.transform.position + offset));
                    yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, xIndex[i], yIndex[i], paylineColor, GameID, string.Empty));
                    SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 9, 5);
                }
            }
        }

        /// <summary>
        /// Per-reel repeat sounds are addressed by adding rd to sfx_mm_reel1_per_repeat, which
        /// relies on those SoundList entries being consecutive; the bound is inclusive, so a reel
        /// index count of 5 caches offsets 0 through 5.
        /// </summary>
        protected override void preloadSoundFiles()
        {

            for (int rd = 0; rd <= GameDataManager.GetReelIndexCount(GameID); rd++)
            {
                // Preload pers repeat sounds
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), (SoundList.sfx_mm_reel1_per_repeat + rd));

            }
            // Preload bonus sounds
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_any_bonus_1);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_any_bonus_2);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_bonus_3);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_freespin_instant);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_freespin_accumulate);

        }

        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            // Reel 0 stopping begins a new spin, so the tallies from the previous spin are cleared
            // here.
            if (index == 0)
            {
                pickSymbols = 0;
                wheelSymbols = 0;
                fsSymbols = 0;
            }

            // Play symbol stop sounds
            int rndpersindex = Random.Range(0, GameDataManager.GetReelIndexCount(GameID) - 1);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), (SoundList.sfx_mm_reel1_per_repeat + rndpersindex));

            // Free-spin symbols are tallied only outside free-spin mode; the first cue plays for
            // one on reel 0, and the third when the tally reaches 2 on reel 4.
            if (symbols.Contains("FreeSpinBonus") && !CurrentSpinController.IsFreeSpinMode())
            {
                fsSymbols++;

                if (fsSymbols == 1 && index == 0)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_any_bonus_1);
                }

                if (fsSymbols == 2 && index == 4)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_bonus_3, .7f);
                }

            }

            if (symbols.Contains("PickBonus"))
            {
                pickSymbols++;

                // Example: pick symbols on reels 0, 1 and 2 raise the tally to 1, 2, 3 at indices
                // 0, 1, 2 and play all three cues; if the first appears on reel 1 instead, no
                // later tally meets its reel and no cue plays. Wheel symbols follow the same
                // pattern on reels 2, 3 and 4.
                if (pickSymbols == 1 && index == 0)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_any_bonus_1);
                }

                if (pickSymbols == 2 && index == 1)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_any_bonus_2, .5f);
                }

                if (pickSymbols == 3 && index == 2)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_bonus_3, .7f);
                }

            }

            if (symbols.Contains("WheelBonus"))
            {
                wheelSymbols++;

                if (wheelSymbols == 1 && index == 2)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_any_bonus_1);
                }

                if (wheelSymbols == 2 && index == 3)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_any_bonus_2, .5f);
                }

                if (wheelSymbols == 3 && index == 4)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_bonus_3, .7f);
                }

            }


            // Reel 4 is the last to report, so looping sounds still playing are stopped once it
            // lands.
            if (index == 4)
            {
                // stop all repeat looping sounds
                SoundManager.GetInstance().StopAllLoopingSoundEffects();
            }
        }

        /// <summary>
        /// The instant cue plays only when the accumulator is exactly 4 and the accumulate cue for
        /// any other value, both with the delay from FreeSpinInstantSoundDelay.
        /// </summary>
        public override void handleFreeSpinAccumulatedSound()
        {
            if (GetSpinController<AccumulatedFreeSpinController>().freeSpinAccumulator.CurrentAccumulation == 4)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_freespin_instant, 0.5f, GameDataManager.FreeSpinInstantSoundDelay(GameID));
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_freespin_accumulate, 0.5f, GameDataManager.FreeSpinInstantSoundDelay(GameID));
            }
        }
    }
}
