/*
 * Server event payload announcing a completed challenge, carrying only that challenge's progress
 * record.
 */
using DorveRo.Network.Models.Challenges;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.ServerEvents
{
	[DataContract]
	public class ChallengeCompletedEvent
	{
		[DataMember(Name = "challengeProgress", IsRequired = true, Order = 0)]
        public ChallengeProgress ChallengeProgress
		{
			get; set;
		}
	}
}
