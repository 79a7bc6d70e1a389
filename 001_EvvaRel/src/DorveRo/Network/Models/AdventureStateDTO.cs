#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    /// <summary>
    /// The player's adventure: its id, when it ends, whether it is done, and the stage the player
    /// is on (absent once the adventure is complete).
    /// </summary>
    public class AdventureStateDTO
    {
        public AdventureStateDTO()
        {
        }

        public string Id { get; set; }

        public System.DateTime EndDateTime { get; set; }

        public bool Complete { get; set; }

        public AdventureStageStateDTO PossibleStageState { get; set; }
    }
}
