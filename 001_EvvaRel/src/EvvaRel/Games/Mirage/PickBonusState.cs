/*
 * Holds the pick bonus as jagged decimal arrays of future, unpicked and already won chip picks,
 * plus the money left. It is filled either from the server DTO when the game loads or from a bonus
 * dictionary through Update. BonusModelUpdater calls Update before checking whether any future
 * picks remain.
 */
using System.Linq;
using System.Collections.Generic;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_002;

namespace EvvaRel.Games.Mirage
{
    public sealed class PickBonusState : BonusState
    {
        public PickBonusState(string type, IDictionary<string, object> dictionary) : base(type, dictionary)
        {

        }

        public PickBonusState(PickMiniGameEntryDTO pickMiniGameEntryDto)
        {
            // Type is set before the null check so a state built from a null entry still names its
            // bonus game; its arrays then stay null.
            this.Type = ConfigManager.Config.GetGameName("Mirage", CommonConfig.CommonGameTypes.PickBonus);

            if(pickMiniGameEntryDto == null)
            {
                return;
            }

            this.ChipPicksFuture = pickMiniGameEntryDto.ChipPicksFuture;
            this.ChipPicksUnpicked = pickMiniGameEntryDto.ChipPicksUnpicked;
            this.ChipPicksWinHistory = pickMiniGameEntryDto.ChipPicksWinHistory;
            this.MoneyLeft = pickMiniGameEntryDto.MoneyLeft;
        }

        public decimal[][] ChipPicksFuture { get; private set; }
        public decimal[][] ChipPicksUnpicked { get; private set; }
        public decimal[][] ChipPicksWinHistory { get; private set; }
        public decimal MoneyLeft { get; private set; }

        /// <summary>
        /// Overwrites all four fields from the dictionary; "MoneyLeft" must be present and
        /// convertible to decimal.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            // Each outer entry becomes one row of decimals; for example, [[5,10],[20]] gives
            // {{5,10},{20}}.
            ChipPicksFuture = dictionary.GetEnumerable("ChipPicksFuture").Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
            ChipPicksWinHistory = dictionary.GetEnumerable("ChipPicksWinHistory").Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
            ChipPicksUnpicked = dictionary.GetEnumerable("ChipPicksUnpicked").Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
            MoneyLeft = System.Convert.ToDecimal(dictionary["MoneyLeft"]);
        }
    }
}
