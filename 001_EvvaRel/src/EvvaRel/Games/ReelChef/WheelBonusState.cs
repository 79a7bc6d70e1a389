using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.ReelChef;

namespace EvvaRel.Games.ReelChef
{
    /// <summary>
    /// The pizza wheel bonus: the player and the chef spin the same wheel, one SpinEntry a round,
    /// the rounds already shown first (PastSpins) and the ones still to show after (FutureSpins).
    /// Each wheel slice is a row of WheelSlicesChipsPizza: its chips, then 1 for a pizza slice or
    /// 0 for a burnt one.
    /// </summary>
    public sealed class WheelBonusState : BonusState
    {
        public WheelBonusState(WheelMiniGameEntryDTO wheelMiniGameEntryDto)
        {
            Type = ConfigManager.Config.GetGameName("Reelchef", CommonConfig.CommonGameTypes.WheelBonus);
            SpinEntries = new List<SpinEntry>();
            IndexedPrimarySlices = new long[0];
            WheelSlicesType = new int[0];
            ChipWheel = new SpinEntry();
            MultiplierWheel = new SpinEntry();

            if (wheelMiniGameEntryDto == null)
            {
                return;
            }

            IEnumerable<SpinEntry> past = (wheelMiniGameEntryDto.PastSpins ?? new WheelMiniGameEntryDTO.Entry[0]).Select(entry => new SpinEntry(entry.PSI, entry.PC, entry.PS, entry.CC, entry.CS, true));
            IEnumerable<SpinEntry> future = (wheelMiniGameEntryDto.FutureSpins ?? new WheelMiniGameEntryDTO.Entry[0]).Select(entry => new SpinEntry(entry.PSI, entry.PC, entry.PS, entry.CC, entry.CS, false));
            SetSpins(past.ToList(), future.ToList(), wheelMiniGameEntryDto.MoneyLeft, wheelMiniGameEntryDto.WheelSlicesChipsPizza);
        }

        public List<SpinEntry> SpinEntries { get; private set; }
        public long[] IndexedPrimarySlices { get; private set; }
        public int[] WheelSlicesType { get; private set; }
        public int numSpinsCompleted { get; private set; }
        public long MoneyLeft { get; private set; }

        /// <summary>
        /// The first round of the wheel, and the last: shown once the wheel has been seen and
        /// once every round has.
        /// </summary>
        public SpinEntry ChipWheel { get; private set; }
        public SpinEntry MultiplierWheel { get; private set; }

        /// <summary>
        /// Takes the same keys as the DTO, from a triggered or resumed bonus.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            List<SpinEntry> past = ReadEntries(dictionary, "PastSpins", true);
            List<SpinEntry> future = ReadEntries(dictionary, "FutureSpins", false);
            long[][] slices = dictionary.ContainsKey("WheelSlicesChipsPizza")
                ? dictionary.GetEnumerable("WheelSlicesChipsPizza").Select(row => row.AsEnumerable().Select(x => x.AsLong()).ToArray()).ToArray()
                : null;
            SetSpins(past, future, dictionary.GetLong("MoneyLeft"), slices);
        }

        private void SetSpins(List<SpinEntry> past, List<SpinEntry> future, long moneyLeft, long[][] slices)
        {
            numSpinsCompleted = past.Count;
            SpinEntries = past.Concat(future).ToList();
            MoneyLeft = moneyLeft;
            if (slices != null)
            {
                IndexedPrimarySlices = slices.Select(row => row[0]).ToArray();
                WheelSlicesType = slices.Select(row => row.Length > 1 ? (int)row[1] : 0).ToArray();
            }
            ChipWheel = SpinEntries.Count > 0 ? SpinEntries[0] : new SpinEntry();
            MultiplierWheel = SpinEntries.Count > 0 ? SpinEntries[SpinEntries.Count - 1] : new SpinEntry();
        }

        private static List<SpinEntry> ReadEntries(IDictionary<string, object> dictionary, string key, bool shown)
        {
            if (!dictionary.ContainsKey(key))
            {
                return new List<SpinEntry>();
            }
            return dictionary.GetEnumerable(key).Select(x => x.AsObjectDictionary())
                .Select(entry => new SpinEntry(entry.GetInt("PSI"), entry.GetLong("PC"), entry.GetBool("PS"), entry.GetLong("CC"), entry.GetBool("CS"), shown))
                .ToList();
        }

        /// <summary>
        /// One round: the slice the player's spin stopped on, the chips each side won, and 1 for
        /// each side that won a pizza slice.
        /// </summary>
        public sealed class SpinEntry
        {
            public SpinEntry()
            {
            }

            public SpinEntry(int playerSpunIndex, long playerChips, bool playerSlice, long chefChips, bool chefSlice, bool hasBeenShown)
            {
                PlayerSpunIndex = playerSpunIndex;
                PlayerChipsHere = (int)playerChips;
                PlayerSliceHere = playerSlice ? 1 : 0;
                ChefChipsHere = (int)chefChips;
                ChefSliceHere = chefSlice ? 1 : 0;
                HasBeenShown = hasBeenShown;
            }

            public int PlayerSpunIndex { get; private set; }
            public int PlayerChipsHere { get; private set; }
            public int PlayerSliceHere { get; private set; }
            public int ChefChipsHere { get; private set; }
            public int ChefSliceHere { get; private set; }
            public bool HasBeenShown { get; private set; }
        }
    }
}
