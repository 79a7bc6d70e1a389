/*
 * Turns Atw server spin messages into the shared slots SpinResult model. Each constructor hands
 * the base class a SpinResultBuilder made by the matching static helper, plus a bonus component
 * list, and then reads game-specific data from the first spin event. A normal reel spin yields the
 * accumulated bonus symbol count. A free reel spin yields copies of its game-over and
 * non-game-over entries. The helpers pass the message's common data, reels and PLW to the builder,
 * re-encode event and progressive DTOs as dictionaries, and set the transform target symbol index.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Atw;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace EvvaRel.Games.Atw
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public List<GameOverDTO> GameOver { get; set; }
        public List<NonGameOverDTO> NonGameOver { get; set; }
        /// <summary>
        /// Taken from the first element of the first event's BonusAccumulatedSymbols. It is 0 when
        /// that array is null or empty.
        /// </summary>
        public int BonusAccumulatedSymbols { get; set; }

        public SpinResult(ReelSpinDTO reelSpin) : base(GetSpinResultBuilder(reelSpin), GetBonusComponents())
        {
            if (reelSpin == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinDTO), GetType()));
                return;
            }
            // Reads only the first event. A null or empty event array leaves
            // BonusAccumulatedSymbols at 0.
            ReelSpinEventDTO reelSpinEvent = reelSpin.ReelSpinEvents == null || reelSpin.ReelSpinEvents.Length == 0 ? null : reelSpin.ReelSpinEvents[0];
            if (reelSpinEvent != null)
            {
                this.BonusAccumulatedSymbols = reelSpinEvent.BonusAccumulatedSymbols == null || 
                    reelSpinEvent.BonusAccumulatedSymbols.Length == 0 ? 0 : 
                    reelSpinEvent.BonusAccumulatedSymbols[0];
            }
        }

        public SpinResult(FreeReelSpinDTO freeReelSpin) : base(GetSpinResultBuilder(freeReelSpin), GetBonusComponents())
        {
            if (freeReelSpin == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(FreeReelSpinDTO), GetType()));
                return;
            }
            FreeReelSpinEventDTO freeReelSpinEvent = freeReelSpin.ReelSpinEvents == null || freeReelSpin.ReelSpinEvents.Length == 0 ? null : freeReelSpin.ReelSpinEvents[0];
            if (freeReelSpinEvent != null)
            {
                // Each list stays null unless its source array has at least one entry. When it
                // does, the list is a new copy of that array.
                if (freeReelSpinEvent.GameOver != null && freeReelSpinEvent.GameOver.Length > 0)
                {
                    List<GameOverDTO> overEvent = new List<GameOverDTO>(freeReelSpinEvent.GameOver);
                    GameOver = overEvent;
                }

                if (freeReelSpinEvent.NonGameOver != null && freeReelSpinEvent.NonGameOver.Length > 0)
                {
                    List<NonGameOverDTO> nonGameOverEvents = new List<NonGameOverDTO>(freeReelSpinEvent.NonGameOver);
                    NonGameOver = nonGameOverEvents;
                }
            }
        }

        private static List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent> GetBonusComponents()
        {
            // One component, keyed "Atw", which is given BonusModelUpdater.ActivateAndInitBonus as
            // its callback.
            return new List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent>
            {
                new HogBonusTriggeredComponent("Atw", BonusModelUpdater.ActivateAndInitBonus),
            };
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
        {
            SpinResultBuilder builder =
                new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);

            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each event DTO is serialized to JSON with Newtonsoft and read back through
                // JSONWrapper as a dictionary. A null entry, or a result that is not an
                // IDictionary, becomes null in the list, so list positions still match the source
                // array.
                builder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(
                    entry => entry == null ? null :
                             JSONWrapper.Deserialize(
                               Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                                JSONWrapper.JSONLibrary.NewtonsoftJSON) as IDictionary<string, object>).ToList());
            }

            if (reelSpinDto.Progressive != null)
            {
                // Progressives get the same JSON round trip. They are set only here, as the
                // free-spin helper below does not read them.
                builder.SetProgressives(reelSpinDto.Progressive.Select(
                    entry => entry == null ? null :
                             JSONWrapper.Deserialize(
                                 Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                                JSONWrapper.JSONLibrary.NewtonsoftJSON) as IDictionary<string, object>).ToList());
            }
            builder.SetTransformTargetSymbolIndex(reelSpinDto.TransformTargetSymbolIndex);
            return builder;
        }

        private static SpinResultBuilder GetSpinResultBuilder(FreeReelSpinDTO freeReelSpinDto)
        {
            SpinResultBuilder builder = new SpinResultBuilder(freeReelSpinDto.Common, freeReelSpinDto.ReelIndex,
                freeReelSpinDto.ReelsBySymbolIndex, freeReelSpinDto.PLW, freeReelSpinDto);

            if (freeReelSpinDto.ReelSpinEvents != null)
            {
                // Free-spin events are converted the same way as the reel-spin events above.
                builder.SetReelSpinEvents(freeReelSpinDto.ReelSpinEvents.Select(
                    entry => entry == null ? null :
                             JSONWrapper.Deserialize(
                               Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                                JSONWrapper.JSONLibrary.NewtonsoftJSON) as IDictionary<string, object>).ToList());
            }
            builder.SetTransformTargetSymbolIndex(freeReelSpinDto.TransformTargetSymbolIndex);
            return builder;
        }
    }
}
