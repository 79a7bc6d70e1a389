/*
 * Data contract for one friend entry on the strip, pairing the friend's id and level with progress
 * on a challenge.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Commons.Utils;
using UnityEngine;

namespace DorveRo.Network.Models
{
    [DataContract]
    public class StripFriend
    {
        [DataMember(Name = "challengeId", IsRequired = true, Order = 1)]
        public int ChallengeId
        {
            get; set;
        }

        [DataMember(Name = "challengeTitleLocKey", IsRequired = true, Order = 2)]
        public string ChallengeTitleLocKey
        {
            get; set;
        }

        /// <summary>
        /// A long, since Facebook ids can exceed the int range.
        /// </summary>
        [DataMember(Name = "facebookId", IsRequired = true, Order = 3)]
        public long FacebookId
        {
            get; set;
        }

        /// <summary>
        /// Used as sent; no scaling between a 0–1 fraction and a 0–100 percent happens here.
        /// </summary>
        [DataMember(Name = "goalsPercentComplete", IsRequired = true, Order = 4)]
        public decimal GoalsPercentComplete
        {
            get; set;
        }

        [DataMember(Name = "level", IsRequired = true, Order = 5)]
        public int Level
        {
            get; set;
        }

        [DataMember(Name = "starsCompleted", IsRequired = true, Order = 6)]
        public int StarsCompleted
        {
            get; set;
        }

        /// <summary>
        /// Required list of ints whose length and per-element meaning come only from the server.
        /// </summary>
        [DataMember(Name = "starsCompletedTotals", IsRequired = true, Order = 7)]
        public List<int> StarsCompletedTotals
        {
            get; set;
        }
        
        /// <summary>
        /// A string despite the name, so it is stored and compared as text rather than as a number.
        /// </summary>
        [DataMember(Name="zoneChallengeIndex", IsRequired = true, Order = 8)]
        public string ZoneChallengeIndex
        {
            get; set;
        }
    }
}
