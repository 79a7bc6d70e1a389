/*
 * Adapts VALRALIN paid and free spin responses into the shared slots SpinResult model. Each
 * constructor hands the base class a builder and two bonus components. The builder holds the DTO's
 * common reel data, with its event lists re-parsed into string-keyed dictionaries. The constructor
 * then copies game-specific extras from the DTO. Paid spins keep the first accumulated bonus
 * symbol. Free spins keep the next song id, game-over events and new stars, and also write new
 * stars into the VALRALINGameData singleton, so building a free-spin result changes that shared
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.Network.Models.Games.VALRALIN;
using EvvaRel.Framework;

namespace EvvaRel.Games.VALRALIN
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public List<GameOverDTO> GameOver { get; set; }
        public int BonusAccumulatedSymbols { get; set; }
        public List<int> NewStars { get; set; }
        public int NextSongId { get; set; }

        public SpinResult(ReelSpinDTO reelSpinDto) : 
            base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            if (reelSpinDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinDTO), GetType()));
                return;
            }

            if (reelSpinDto.ReelSpinEvents != null && reelSpinDto.ReelSpinEvents.Length > 0 && reelSpinDto.ReelSpinEvents[0].BonusAccumulatedSymbols != null && reelSpinDto.ReelSpinEvents[0].BonusAccumulatedSymbols.Length > 0)
            {
                // Only the first event's first accumulated count is kept, so events [[3,5],[7]]
                // give 3; when nothing is present the property stays 0.
                BonusAccumulatedSymbols = reelSpinDto.ReelSpinEvents[0].BonusAccumulatedSymbols[0];
                System.Diagnostics.Trace.TraceInformation("BonusAccumulatedSymbols: " + BonusAccumulatedSymbols);
            }
        }

        public SpinResult(FreeReelSpinDTO freeReelSpinDto) : 
            base(GetSpinResultBuilder(freeReelSpinDto), GetBonusComponents())
        {
            if (freeReelSpinDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(FreeReelSpinDTO), GetType()));
                return;
            }

            if (freeReelSpinDto.NextSongId != null && freeReelSpinDto.NextSongId.Length > 0)
            {
                // Only the first next-song id is used; with no ids NextSongId keeps its default of
                // 0.
                NextSongId = freeReelSpinDto.NextSongId[0];
            }
            // GameOver stays null unless at least one game-over event came back.
            if (freeReelSpinDto.GameOverEvent != null && freeReelSpinDto.GameOverEvent.Length > 0)
            {
                GameOver = (freeReelSpinDto.GameOverEvent == null) ? null : freeReelSpinDto.GameOverEvent.ToList();
            }
            // The shared star list in VALRALINGameData is replaced only when stars arrive, so an
            // empty or missing array keeps the previous stars.
            if (freeReelSpinDto.NewStars != null && freeReelSpinDto.NewStars.Length > 0)
            {
                NewStars = freeReelSpinDto.NewStars.ToList();
                if(NewStars.Count != 0)
                {
                    VALRALINGameData.Instance.VALRALINStars = NewStars;
                }

            }
        }

        /// <summary>
        /// A fresh component list is built for every result; the trigger component gets
        /// BonusModelUpdater.ActivateAndInitBonus so it can start the song bonus when a response
        /// reports one.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>
                {
                    new SongBonusTriggeredComponent("Valralin", BonusModelUpdater.ActivateAndInitBonus),
                    new BonusFreeSpinsSpinResult(),
                };
        } 

        /// <summary>
        /// Builds from the paid spin's common data, reel index, symbol-indexed reels and PLW;
        /// events and progressives are optional and set only when present.
        /// </summary>
        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
        {
            var spinResultBuilder = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);

            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each event is serialized with Newtonsoft and parsed back through JSONWrapper, so
                // the builder gets plain string-keyed dictionaries. Null entries stay null, which
                // keeps positions aligned, and anything that doesn't parse to a dictionary becomes
                // null through the as cast.
                spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.THIRD_PARTY) as IDictionary<string, object>).ToList());
            }

            if (reelSpinDto.Progressive != null)
            {
                // Progressive entries take the same serialize-and-parse route.
                spinResultBuilder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.THIRD_PARTY) as IDictionary<string, object>).ToList());
            }

            return spinResultBuilder;
        }

        /// <summary>
        /// The free-spin variant reads the same fields, but it only sets reel-spin events;
        /// progressives are not passed to the builder here.
        /// </summary>
        private static SpinResultBuilder GetSpinResultBuilder(FreeReelSpinDTO freeReelSpinDto)
        {
            var spinResultBuilder = new SpinResultBuilder(freeReelSpinDto.Common,
                freeReelSpinDto.ReelIndex, freeReelSpinDto.ReelsBySymbolIndex, freeReelSpinDto.PLW, freeReelSpinDto);

            if (freeReelSpinDto.ReelSpinEvents != null)
            {
                spinResultBuilder.SetReelSpinEvents(
                    freeReelSpinDto.ReelSpinEvents.Select(
                        entry => entry == null ? null : JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry),
                            JSONWrapper.JSONLibrary.THIRD_PARTY)as IDictionary<string, object>).ToList());
            }

            return spinResultBuilder;
        }
    }
}
