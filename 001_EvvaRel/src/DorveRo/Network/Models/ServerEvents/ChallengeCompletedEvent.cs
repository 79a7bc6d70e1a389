/*
 * Server event that carries the progress of a completed challenge as a single ChallengeProgress
 * object.
 */
#pragma warning disable 1591

using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.Models.ServerEvents
{
    public class ChallengeCompletedEvent
    {
        public ChallengeCompletedEvent()
        { }

        public ChallengeProgress ChallengeProgress { get; set; }
    }
}

#pragma warning restore 1591
