#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    /// <summary>
    /// The adventure part of a response's common data: node progress made by this request and a
    /// reward collected by it, either absent when nothing happened.
    /// </summary>
    public class AdventureCommonDTO
    {
        public AdventureCommonDTO()
        {
        }

        public AdventureNodeProgressDTO PossibleNodeProgress { get; set; }

        public AdventureCollectDTO PossibleCollect { get; set; }
    }
}
