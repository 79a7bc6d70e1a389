/*
 * One mystery box node of a quest: quest and node ids, times collected, award amount with its
 * currency type, and a name.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Quests
{
    public class MysteryBoxNode
    {
        public MysteryBoxNode()
        { }

        public string QuestId { get; set; }

        public string Id { get; set; }

        public int TimesCollected { get; set; }

        public decimal Award { get; set; }

        public CurrencyType AwardType { get; set; }

        public string Name { get; set; }
    }
}

#pragma warning restore 1591
