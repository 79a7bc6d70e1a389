#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    /// <summary>
    /// One node of an adventure stage: its goal, the least payline wager that counts toward it,
    /// and the progress made.
    /// </summary>
    public class AdventureNodeStateDTO
    {
        public AdventureNodeStateDTO()
        {
        }

        public string Id { get; set; }

        public string GoalType { get; set; }

        public int MinimumPaylineWager { get; set; }

        public AdventureNodeProgressDTO NodeProgress { get; set; }
    }
}
