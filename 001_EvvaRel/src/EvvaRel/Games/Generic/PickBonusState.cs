/*
 * Builds a pick-style bonus snapshot from one of three server DTO shapes, and lets later server
 * messages patch it through Update. Each constructor records the bonus type first and stops early
 * on a null DTO, which leaves the decimals at zero and the arrays null. Numeric arrays from the
 * DTOs are copied into decimal jagged arrays, and null inner rows stay null. Update overwrites
 * MoneyLeft on every call but changes other fields only when their keys are present, so fields
 * missing from a message keep their earlier values.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Luxor;
using DorveRo.Network.Models.Games.MonsterManiacs;
using DorveRo.Network.Models.Games.PiratesCove;

namespace EvvaRel.Games.Generic
{
    /// <summary>
    /// Note: In many instances where decimals are needed as IDictionary items,
    /// int (and sometimes null) are used merely to save space server-side.
    /// </summary>
    public sealed class PickBonusState : BonusState
    {
        /// <summary>
        /// Pyramid-entry constructor, the only one that fills PerceivedPicksRemaining and
        /// BottomUpUnpicked.
        /// </summary>
        public PickBonusState(PyramidBonusGameEntryDTO pyramidBonusGameEntryDto, string type)
        {
            Type = type;

            if (pyramidBonusGameEntryDto == null)
            {
                return;
            }

            MoneyLeft = pyramidBonusGameEntryDto.MoneyLeft;
            PerceivedPicksRemaining = pyramidBonusGameEntryDto.PerceivedPicksRemaining;

            if (pyramidBonusGameEntryDto.ChipPicksFuture != null)
            {
                // Each inner row is mapped on its own so a null row stays null instead of failing
                // in Select; for example, rows {1, 2} and null become {1m, 2m} and null.
                ChipPicksFuture = pyramidBonusGameEntryDto.ChipPicksFuture
                    .Select(x => x == null ? null : x.Select(y => (decimal)y).ToArray()).ToArray();
            }

            if (pyramidBonusGameEntryDto.ChipPicksWinHistory != null)
            {
                ChipPicksWinHistory = pyramidBonusGameEntryDto.ChipPicksWinHistory
                    .Select(x => x == null ? null : x.Select(y => (decimal) y).ToArray()).ToArray();
            }

            if (pyramidBonusGameEntryDto.BottomUpUnpicked != null)
            {
                // Works three levels deep: a null at the second or third level is kept as null,
                // and the innermost values are cast to decimal.
                BottomUpUnpicked = pyramidBonusGameEntryDto.BottomUpUnpicked
                    .Select(x => x == null
                        ? null
                        : x.Select(y => y == null ? null : y.Select(z => (decimal) z).ToArray()).ToArray()).ToArray();
            }
        }

        /// <summary>
        /// In-play constructor; its ChipWinsHistory feeds ChipPicksWinHistory, and it is the only
        /// constructor that sets PostReveal.
        /// </summary>
        public PickBonusState(PickGameInPlayDTO pickGameInPlayDto, string type)
        {
            Type = type;

            if (pickGameInPlayDto == null)
            {
                return;
            }

            MoneyLeft = pickGameInPlayDto.MoneyLeft;

            if (pickGameInPlayDto.ChipPicksFuture != null)
            {
                ChipPicksFuture = pickGameInPlayDto.ChipPicksFuture
                    .Select(x => x == null ? null : x.Select(y => (decimal)y).ToArray()).ToArray();
            }

            if (pickGameInPlayDto.ChipWinsHistory != null)
            {
                ChipPicksWinHistory = pickGameInPlayDto.ChipWinsHistory
                    .Select(x => x == null ? null : x.Select(y => (decimal)y).ToArray()).ToArray();
            }

            if (pickGameInPlayDto.PostReveal != null)
            {
                PostReveal = pickGameInPlayDto.PostReveal
                    .Select(x => x == null ? null : x.Select(y => (decimal)y).ToArray()).ToArray();
            }
        }

        /// <summary>
        /// Mini-game entry constructor sets only MoneyLeft and PlayerWon, so the chip arrays stay
        /// null.
        /// </summary>
        public PickBonusState(PickMiniGameEntryDTO pickMiniGameEntryDto, string type)
        {
            Type = type;

            if (pickMiniGameEntryDto == null)
            {
                return;
            }

            MoneyLeft = pickMiniGameEntryDto.MoneyLeft;
            // PlayerWon is kept as the text from the DTO value's ToString, the same text form that
            // Update stores through Convert.ToString.
            PlayerWon = pickMiniGameEntryDto.PlayerWon.ToString();
        }

        public decimal[][][] BottomUpUnpicked { get; private set; }
        public decimal[][] ChipPicksFuture { get; private set; }
        public decimal[][] ChipPicksWinHistory { get; private set; }

        /// <summary>
        /// Amount we just won picking.  Server will move it into bankroll as we play next round.  
        /// </summary>
        public decimal MoneyLeft { get; private set; }
        public decimal PerceivedPicksRemaining { get; private set; }
        public string PlayerWon { get; private set; }
        public decimal[][] PostReveal { get; private set; }

        /// <summary>
        /// Applies a partial update from a key-value message that may hold only some of the fields.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            // Read through the indexer with no ContainsKey check, so every message passed here
            // must carry MoneyLeft; Convert.ToDecimal accepts the int values the server sends in
            // place of decimals.
            MoneyLeft = System.Convert.ToDecimal(dictionary["MoneyLeft"]);

            if (dictionary.ContainsKey("PlayerWon"))
            {
                PlayerWon = System.Convert.ToString(dictionary["PlayerWon"]);
            }

            if (dictionary.ContainsKey("PerceivedPicksRemaining"))
            {
                PerceivedPicksRemaining = System.Convert.ToDecimal(dictionary["PerceivedPicksRemaining"]);
            }

            if (dictionary.ContainsKey("ChipPicksFuture"))
            {
                ChipPicksFuture = dictionary.GetEnumerable("ChipPicksFuture")
                    .Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
            }

            if (dictionary.ContainsKey("ChipPicksWinHistory"))
            {
                ChipPicksWinHistory = dictionary.GetEnumerable("ChipPicksWinHistory")
                    .Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
            }

            if (dictionary.ContainsKey("ChipWinsHistory"))
            {
                // Both history keys write to ChipPicksWinHistory; when one message holds both,
                // this later block wins.
                ChipPicksWinHistory = dictionary.GetEnumerable("ChipWinsHistory")
                    .Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
            }

            if (dictionary.ContainsKey("PostReveal"))
            {
                PostReveal = dictionary.GetEnumerable("PostReveal")
                    .Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
            }

            if (dictionary.ContainsKey("BottomUpUnpicked"))
            {
                // Rebuilds the same three-level shape that the pyramid constructor produces, this
                // time from nested enumerables.
                BottomUpUnpicked = dictionary.GetEnumerable("BottomUpUnpicked")
                    .Select(x => x.AsEnumerable().Select(y => y.AsEnumerable().Select(z => z.AsDecimal()).ToArray()).ToArray()).ToArray();
            }
        }
    }
}
