/*
 * Lists friends as a Facebook id string and an int level each, inside an ICollection, which offers
 * no indexer.
 */
using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class GiftingFriends
    {
        public ICollection<Friend> Friends { get; set; }

        public class Friend
        {
            public string FacebookId { get; set; }
            public int Level { get; set; }
        }
    }
}
