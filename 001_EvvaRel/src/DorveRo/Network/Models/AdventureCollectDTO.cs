#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    /// <summary>
    /// A reward collected from the adventure: the credits, the adventure state after it (absent
    /// when unchanged), and whether the adventure is now over.
    /// </summary>
    public class AdventureCollectDTO
    {
        public AdventureCollectDTO()
        {
        }

        public long CreditsCollected { get; set; }

        public AdventureStateDTO NewState { get; set; }

        public bool AdventureComplete { get; set; }
    }
}
