#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    /// <summary>
    /// Where the player stands in the adventure: the stage and node indices, how many of each
    /// there are, and the node being played.
    /// </summary>
    public class AdventureStageStateDTO
    {
        public AdventureStageStateDTO()
        {
        }

        public int StageCount { get; set; }

        public int CurrentStageIndex { get; set; }

        public int StageNodeCount { get; set; }

        public int CurrentNodeIndex { get; set; }

        public AdventureNodeStateDTO CurrentNodeState { get; set; }
    }
}
