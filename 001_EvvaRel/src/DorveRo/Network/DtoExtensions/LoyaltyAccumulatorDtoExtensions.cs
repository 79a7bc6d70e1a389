/*
 * Builds a LoyaltyAccumulator from a parsed JSON dictionary. The dictionary holds two meters,
 * banana and fishbowl, each with a fill percent, a full amount and a rolled-over flag, plus the
 * loyalty awarded. All seven keys are mandatory and are checked through DtoUtils before any value
 * is read.
 */
namespace DorveRo.Network.DtoExtensions
{
    using System.Collections.Generic;
    using DorveRo.Network.Models;
    using UnityEngine;

    public static class LoyaltyAccumulatorDtoExtensions
    {
        private const string BananaFillPercentKey = "BananaFillPercent";
        private const string BananaLoyaltyFullKey = "BananaLoyaltyFull";
        private const string LoyaltyAwardedKey = "LoyaltyAwarded";
        private const string BananaRolledOverKey = "BananaRolledOver";
        private const string FishbowlFillPercentKey = "FishbowlFillPercent";
        private const string FishbowlLoyaltyFullKey = "FishbowlLoyaltyFull";
        private const string FishbowlRolledOverKey = "FishbowlRolledOver";

        /// <summary>
        /// Keep this list in step with the keys read below, since it is the only guard before the
        /// Get calls.
        /// </summary>
        private static readonly List<string> MandatoryKeys = new List<string>
        {
            BananaFillPercentKey,
            BananaLoyaltyFullKey,
            LoyaltyAwardedKey,
            BananaRolledOverKey,
            FishbowlFillPercentKey,
            FishbowlLoyaltyFullKey,
            FishbowlRolledOverKey,
        };

        public static LoyaltyAccumulator UpdateFromDictionary(this LoyaltyAccumulator loyaltyAccumulator, IDictionary<string, object> dictionary)
        {
            // When validation fails, the errors are logged and the receiver is returned as it was,
            // so a caller holding the old accumulator keeps its previous values.
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(LoyaltyAccumulator)))
            {
                Debug.LogError(string.Format("Trying to construct a {0} from an invalid dictionary.", loyaltyAccumulator.GetType()));

                return loyaltyAccumulator;
            }

            // A fresh object replaces the receiver. LoyaltyAwarded is read as an int, the fill and
            // full amounts as decimals, and the rolled-over fields as bools.
            loyaltyAccumulator = new LoyaltyAccumulator()
            {
                BananaFillPercent = JsonParsingExtensions.GetDecimal(dictionary, BananaFillPercentKey),
                BananaLoyaltyFull = JsonParsingExtensions.GetDecimal(dictionary, BananaLoyaltyFullKey),
                LoyaltyAwarded = JsonParsingExtensions.GetInt(dictionary, LoyaltyAwardedKey),
                BananaRolledOver = JsonParsingExtensions.GetBool(dictionary, BananaRolledOverKey),
                FishbowlFillPercent = JsonParsingExtensions.GetDecimal(dictionary, FishbowlFillPercentKey),
                FishbowlLoyaltyFull = JsonParsingExtensions.GetDecimal(dictionary, FishbowlLoyaltyFullKey),
                FishbowlRolledOver = JsonParsingExtensions.GetBool(dictionary, FishbowlRolledOverKey),
            };

            return loyaltyAccumulator;
        }
    }
}
