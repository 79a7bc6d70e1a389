/*
 * Builds a PlayerQuestState and its milestone list from a parsed JSON dictionary, using two levels
 * of validation. UpdateFromDictionary checks the seven quest keys with DtoUtils, then
 * GetMilestoneStates checks each milestone entry against its own six keys. A bad quest dictionary
 * rejects the whole object, but a bad milestone only drops that milestone, so the returned list
 * can be shorter than the server's.
 */
namespace DorveRo.Network.DtoExtensions
{
    using System.Collections.Generic;
    using DorveRo.Network.Models;
    using UnityEngine;

    public static class PlayerQuestStateDtoExtensions
    {
        private const string QuestIdKey = "QuestId";
        private const string StateKey = "State";
        private const string MilestonesKey = "Milestones";
        private const string EndTimeKey = "EndTime";
        private const string NumericIdKey = "NumericId";
        private const string RecurrenceKey = "Recurrence";
        private const string QuestTypeKey = "QuestType";

        private const string MilestoneIdKey = "MilestoneId";
        private const string ProgressIndicationKey = "ProgressIndication";
        private const string PrizeTypeKey = "PrizeType";
        private const string GoalAccruedKey = "GoalAccrued";
        private const string GoalTargetKey = "GoalTarget";
        private const string PrizeAmountKey = "PrizeAmount";

        /// <summary>
        /// MilestonesKey is mandatory here, so GetMilestoneStates can read the list without first
        /// checking that the key exists.
        /// </summary>
        private static readonly List<string> MandatoryPlayerQuestStateKeys = new List<string>
        {
            QuestIdKey,
            StateKey,
            MilestonesKey,
            EndTimeKey,
            NumericIdKey,
            RecurrenceKey,
            QuestTypeKey,
        };

        /// <summary>
        /// These keys are checked once per milestone entry, not at quest level.
        /// </summary>
        private static readonly List<string> MandatoryPlayerMilestoneStateKeys = new List<string>
        {
            MilestoneIdKey,
            ProgressIndicationKey,
            PrizeTypeKey,
            GoalAccruedKey,
            GoalTargetKey,
            PrizeAmountKey,
        };

        public static PlayerQuestState UpdateFromDictionary(this PlayerQuestState playerQuestState, IDictionary<string, object> dictionary)
        {
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryPlayerQuestStateKeys, typeof(PlayerQuestState)))
            {
                Debug.LogError(string.Format("Trying to construct a {0} from an invalid dictionary.", playerQuestState.GetType()));
                // The receiver is returned unchanged, and no milestone parsing happens in this
                // case.
                return playerQuestState;
            }

            // EndTime is read as nullable and QuestType goes through GetEnumOrDefault, whereas
            // State uses GetEnum.
            playerQuestState = new PlayerQuestState
            {
                QuestId = JsonParsingExtensions.GetString(dictionary, QuestIdKey),
                State = JsonParsingExtensions.GetEnum<QuestState>(dictionary, StateKey),
                EndTime = JsonParsingExtensions.GetNullableDateTime(dictionary, EndTimeKey),
                Milestones = GetMilestoneStates(dictionary),
                NumericId = JsonParsingExtensions.GetDecimal(dictionary, NumericIdKey),
                QuestType = JsonParsingExtensions.GetEnumOrDefault<PlayerQuestType>(dictionary, QuestTypeKey),
                Recurrence = JsonParsingExtensions.GetInt(dictionary, RecurrenceKey),
            };
            return playerQuestState;
        }

        /// <summary>
        /// Walks the Milestones list in order and keeps only valid entries. For example, three
        /// entries where the second lacks GoalTarget produce a two-item list holding the first and
        /// third.
        /// </summary>
        private static List<PlayerQuestState.PlayerMilestoneState> GetMilestoneStates(IDictionary<string, object> dictionary)
        {
            var playerMilestoneStates = new List<PlayerQuestState.PlayerMilestoneState>();
            var milestoneList = JsonParsingExtensions.GetList(dictionary, MilestonesKey);
            foreach (var obj in milestoneList)
            {
                // Entries that are not Dictionary<string, object> become null here.
                // IsDictionaryValid rejects them without a per-key log, so only the summary error
                // below appears.
                var milestoneDictionary = obj as Dictionary<string, object>;
                if (!DtoUtils.IsDictionaryValid(milestoneDictionary, MandatoryPlayerMilestoneStateKeys, typeof(PlayerQuestState.PlayerMilestoneState)))
                {
                    // An invalid milestone is logged and skipped instead of aborting the quest.
                    Debug.LogError(string.Format("Trying to construct a {0} from an invalid dictionary.", typeof(PlayerQuestState.PlayerMilestoneState)));
                }
                else
                {
                    // ProgressIndication and PrizeType use GetEnum, as State does, and the goal
                    // and prize amounts are decimals.
                    playerMilestoneStates.Add(new PlayerQuestState.PlayerMilestoneState
                    {
                        MilestoneId = JsonParsingExtensions.GetString(milestoneDictionary, MilestoneIdKey),
                        ProgressIndication = JsonParsingExtensions.GetEnum<ProgressIndicationType>(milestoneDictionary, ProgressIndicationKey),
                        PrizeType = JsonParsingExtensions.GetEnum<AwardType>(milestoneDictionary, PrizeTypeKey),
                        GoalAccrued = JsonParsingExtensions.GetDecimal(milestoneDictionary, GoalAccruedKey),
                        GoalTarget = JsonParsingExtensions.GetDecimal(milestoneDictionary, GoalTargetKey),
                        PrizeAmount = JsonParsingExtensions.GetDecimal(milestoneDictionary, PrizeAmountKey),
                    });
                }
            }

            return playerMilestoneStates;
        }
    }
}
