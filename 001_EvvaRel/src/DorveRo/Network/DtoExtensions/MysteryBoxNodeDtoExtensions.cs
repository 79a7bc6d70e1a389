/*
 * Builds a MysteryBoxNode from a parsed JSON dictionary: its QuestId and Id, how many times it was
 * collected, and its award amount, currency type and name. All six keys must be present, as
 * checked by DtoUtils, before the node is built.
 */
namespace DorveRo.Network.DtoExtensions
{
    using System.Collections.Generic;
    using DorveRo.Network.Models;
    using DorveRo.Network.Models.Quests;
    using UnityEngine;

    public static class MysteryBoxNodeDtoExtensions
    {
        private const string QuestIdKey = "QuestId";
        private const string IdKey = "Id";
        private const string TimesCollectedKey = "TimesCollected";
        private const string AwardKey = "Award";
        private const string AwardTypeKey = "AwardType";
        private const string NameKey = "Name";

        private static readonly List<string> MandatoryKeys = new List<string>
        {
            QuestIdKey,
            IdKey,
            TimesCollectedKey,
            AwardKey,
            AwardTypeKey,
            NameKey,
        };

        public static MysteryBoxNode UpdateFromDictionary(this MysteryBoxNode mysteryBoxNode, IDictionary<string, object> dictionary)
        {
            // When a key is missing, the errors are logged and the receiver comes back untouched.
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(MysteryBoxNode)))
            {
                Debug.LogError(string.Format("Trying to construct a {0} from an invalid dictionary.", mysteryBoxNode.GetType()));

                return mysteryBoxNode;
            }

            // AwardType is the only enum and is read into CurrencyType through GetEnumOrDefault,
            // while QuestId and Id are kept as strings.
            mysteryBoxNode = new MysteryBoxNode()
            {
                QuestId = JsonParsingExtensions.GetString(dictionary, QuestIdKey),
                Id = JsonParsingExtensions.GetString(dictionary, IdKey),
                TimesCollected = JsonParsingExtensions.GetInt(dictionary, TimesCollectedKey),
                Award = JsonParsingExtensions.GetDecimal(dictionary, AwardKey),
                AwardType = JsonParsingExtensions.GetEnumOrDefault<CurrencyType>(dictionary, AwardTypeKey),
                Name = JsonParsingExtensions.GetString(dictionary, NameKey),
            };

            return mysteryBoxNode;
        }
    }
}
