/*
 * Request body for buying a reward: the reward id plus the player's email, first name and last
 * name.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    public class RewardPurchaseRequest
    {
        public RewardPurchaseRequest()
        { }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int RewardId { get; set; }
    }
}

#pragma warning restore 1591
