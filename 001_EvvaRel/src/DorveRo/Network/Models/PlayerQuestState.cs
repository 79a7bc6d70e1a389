/*
 * Describes a player's progress in one quest: identity, state, type, recurrence, optional end
 * time, its stages and its own milestones. Each stage lists PlayerStageMilestone entries, while
 * quest-level milestones use PlayerMilestoneState. The two milestone classes share member names,
 * but stage milestones hold ProgressIndication and PrizeType as strings, and quest-level ones hold
 * them as the ProgressIndicationType and AwardType enums.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    public class PlayerQuestState
    {
        public PlayerQuestState()
        {
        }

        public string QuestId { get; set; }

        public decimal NumericId { get; set; }
        public QuestState State { get; set; }

        public PlayerQuestType QuestType { get; set; }

        public int Recurrence { get; set; }

        public System.Collections.Generic.List<PlayerQuestState.PlayerStageState> Stages { get; set; }

        public System.Collections.Generic.List<PlayerQuestState.PlayerMilestoneState> Milestones { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays null rather than DateTime.MinValue.
        /// </summary>
        public System.Nullable<System.DateTime> EndTime { get; set; }

        public class PlayerStageState
        {
            public PlayerStageState() { }

            public string StageId { get; set; }

            public System.Collections.Generic.List<PlayerQuestState.PlayerStageMilestone> Milestones { get; set; }
        }

        public class PlayerStageMilestone
        {
            public PlayerStageMilestone() { }

            public string MilestoneId { get; set; }

            public string ProgressIndication { get; set; }

            /// <summary>
            /// Progress is kept as two raw numbers, accrued and target; no ratio or completed flag
            /// is stored here.
            /// </summary>
            public decimal GoalAccrued { get; set; }

            public decimal GoalTarget { get; set; }

            public string PrizeType { get; set; }

            public decimal PrizeAmount { get; set; }
        }

        public class PlayerMilestoneState
        {
            public PlayerMilestoneState() { }

            public string MilestoneId { get; set; }

            public ProgressIndicationType ProgressIndication { get; set; }

            public decimal GoalAccrued { get; set; }

            public decimal GoalTarget { get; set; }

            public AwardType PrizeType { get; set; }

            public decimal PrizeAmount { get; set; }
        }
    }
}
#pragma warning restore 1591
