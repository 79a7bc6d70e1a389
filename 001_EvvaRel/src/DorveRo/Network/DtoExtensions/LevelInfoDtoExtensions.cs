/*
 * Builds a LevelInfo from a parsed JSON dictionary only when all eight fields are present. Reward
 * amounts and experience bounds are read as decimals, Level and VipTier as ints, and VipColor as a
 * string. MandatoryKeys feeds DtoUtils.IsDictionaryValid, so a new field needs its key constant
 * added to that list too; otherwise a payload missing it would reach the Get calls unchecked.
 */
namespace DorveRo.Network.DtoExtensions
{
    using System.Collections.Generic;
    using DorveRo.Network.Models;
    using UnityEngine;

    public static class LevelInfoDtoExtensions
    {
        private const string CreditsAwardedForCompletionKey = "CreditsAwardedForCompletion";
        private const string CreditsAwardedForVideoBonusKey = "CreditsAwardedForVideoBonus";
        private const string LoyaltyAwardedForCompletionKey = "LoyaltyAwardedForCompletion";
        private const string ExperienceBeginKey = "ExperienceBegin";
        private const string ExperienceEndKey = "ExperienceEnd";
        private const string LevelKey = "Level";
        private const string VipTierKey = "VipTier";
        private const string VipColorKey = "VipColor";

        /// <summary>
        /// Every key read below is in this list, which lets the parsing step call the Get helpers
        /// without a ContainsKey check for each key.
        /// </summary>
        private static readonly List<string> MandatoryKeys = new List<string>
        {
            CreditsAwardedForCompletionKey,
            CreditsAwardedForVideoBonusKey,
            LoyaltyAwardedForCompletionKey,
            ExperienceBeginKey,
            ExperienceEndKey,
            LevelKey,
            VipTierKey,
            VipColorKey,
        };

        public static LevelInfo UpdateFromDictionary(this LevelInfo levelInfo, IDictionary<string, object> dictionary)
        {
            // On a null dictionary or any missing key, the per-key errors from DtoUtils are
            // followed by this summary error. The caller then gets the receiver back unchanged
            // rather than a partial object.
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(LevelInfo)))
            {
                Debug.LogError(string.Format("Trying to construct a {0} from an invalid dictionary.", levelInfo.GetType()));

                return levelInfo;
            }

            levelInfo = new LevelInfo()
            {
                CreditsAwardedForCompletion = JsonParsingExtensions.GetDecimal(dictionary, CreditsAwardedForCompletionKey),
                CreditsAwardedForVideoBonus = JsonParsingExtensions.GetDecimal(dictionary, CreditsAwardedForVideoBonusKey),
                LoyaltyAwardedForCompletion = JsonParsingExtensions.GetDecimal(dictionary, LoyaltyAwardedForCompletionKey),
                ExperienceBegin = JsonParsingExtensions.GetDecimal(dictionary, ExperienceBeginKey),
                ExperienceEnd = JsonParsingExtensions.GetDecimal(dictionary, ExperienceEndKey),
                Level = JsonParsingExtensions.GetInt(dictionary, LevelKey),
                VipTier = JsonParsingExtensions.GetInt(dictionary, VipTierKey),
                VipColor = JsonParsingExtensions.GetString(dictionary, VipColorKey),
            };

            return levelInfo;
        }
    }
}
