#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    /// <summary>
    /// Progress on the current node: the goal, how much of it is reached, and whether it is done.
    /// </summary>
    public class AdventureNodeProgressDTO
    {
        public AdventureNodeProgressDTO()
        {
        }

        public long GoalTarget { get; set; }

        public long GoalAccrued { get; set; }

        public bool Complete { get; set; }
    }
}
