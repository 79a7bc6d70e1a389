/*
 * Turns a paid or free spin response into the Glee spin result, attaching an instant free-spin
 * component and a swipe-bonus trigger component wired to BonusModelUpdater. Both constructors use
 * one generic builder helper, then copy each payline's first flush suit into Suits.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Glee;
using DorveRo.Network.Models.Games.TypicalDTO;
using Newtonsoft.Json;

namespace EvvaRel.Games.Glee
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Paid> reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            BuildSuits(reelSpinDto.PaylineWins);
        }

        public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Free> reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            BuildSuits(reelSpinDto.PaylineWins);
        }

        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            // New component instances are created for each result.
            return new List<ISlotsModelComponent>
            {
                new InstantFreeSpinsSpinResult(),
                new SwipeBonusTriggeredComponent("Glee", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        private static SpinResultBuilder GetSpinResultBuilder<TType>(ReelSpinDTO<TType> reelSpinDto)
        {
            SpinResultBuilder spinResultBuilder = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each event goes through Json.NET and back into a string-keyed dictionary, the
                // form the builder takes. Null entries stay null, and a result that is not a
                // dictionary becomes null through the as cast.
                spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.Newtonsoft) as IDictionary<string, object>).ToList());
            }
            if (reelSpinDto.Progressive != null)
            {
                spinResultBuilder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.Newtonsoft) as IDictionary<string, object>).ToList());
            }
            return spinResultBuilder;
        }

        private void BuildSuits(PerPaylineWinDTO[] perPaylineWins)
        {
            // With no payline wins, Suits is left untouched.
            if (perPaylineWins == null)
            {
                return;
            }
            for (int i = 0; i < perPaylineWins.Length; i++)
            {
                // Only the first flush win and its first suit are kept. For example, payline entry
                // 3 whose first flush lists suits {"A", "B"} sets Suits[3] to "A". Entries with no
                // flush or no suit are skipped, and Suits must accept every index up to the last
                // payline win.
                FlushWinDTO[] flushWins = perPaylineWins[i].S;
                if (flushWins == null || flushWins.Length == 0)
                {
                    continue;
                }
                string[] suits = flushWins[0].Suit;
                if (suits == null || suits.Length == 0)
                {
                    continue;
                }
                Suits[i] = suits[0];
            }
        }
    }
}
