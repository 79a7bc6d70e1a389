/*
 * Server data on one friend's challenge progress, copied field by field into the mobile
 * StripFriend.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class StripFriend
    {
        public StripFriend()
        {
        }

        public int ChallengeId { get; set; }

        public string ChallengeTitleLocKey { get; set; }

        public long FacebookId { get; set; }

        public int Level { get; set; }

        public int StarsCompleted { get; set; }

        /// <summary>
        /// Read by position: 0 is bronze, 1 is silver and 2 is gold. A list shorter than three
        /// gives 0 for each missing tier.
        /// </summary>
        public List<int> StarsCompletedTotals { get; set; }

        public string ZoneChallengeIndex { get; set; }
    }
}

#pragma warning restore 1591
