/*
 * Data models for the journey and challenge endpoints: a journey summary with unlock and star
 * progress, per-challenge progress with its goals, the challenge strip state, and the request and
 * reply used to switch the active journey and challenge. All properties are plain get/set with no
 * validation.
 */
using System;
using System.Collections.Generic;

namespace DorveRo.Network.Models.Challenges
{
    /// <summary>
    /// Members take default values counting up from 0, so DynamicChallenge is 0; the controller
    /// uses -1, outside this range, when no journey is given.
    /// </summary>
    public enum JourneyId
    {
        DynamicChallenge,
        Journey_PlanetHunters,
        Journey_MagicConvey,
        Journey_TinSoldiers,
        Journey_BobsRocketToys,
        Journey_CatsLab,
        Journey_BarberToby,
        Journey_Entertainment,
        Journey_FarmToFork,
        Journey_Temperance,
        Journey_Magicians,
        Journey_DeeperTheDark,
        Journey_Merfolk
    }
    
    public class JourneySummary
    {
        public bool JourneysEnabled { get; set; }
        /// <summary>
        /// Held as a string here, while JourneyAndChallengeProgress holds the active journey as a
        /// JourneyId; ChallengesController.ActivateChallenge parses such a name into the enum.
        /// </summary>
        public string ActiveJourney { get; set; }
        public List<JourneyUnlock> AvailableJourneys { get; set; }
        public List<JourneyProgress> JourneyProgress { get; set; }
        public ChallengeProgress ActiveChallenge { get; set; }
    }

    public class JourneyUnlock
    {
        public DateTime LockDate { get; set; }
        public DateTime UnlockDate { get; set; }
        public int UnlockLevel { get; set; }
        public bool Unlocked { get; set; }
        public string Name { get; set; }
    }

    public class JourneyProgress
    {
        public string Journey { get; set; }
        public Progress BronzeStars { get; set; }
        public Progress SilverStars { get; set; }
        public Progress GoldStars { get; set; }
        public Progress NodesUnlocked { get; set; }
        
        /// <summary>
        /// A counter pair, e.g. Current 3 of Max 5 gold stars; nothing here enforces Current &lt;=
        /// Max.
        /// </summary>
        public class Progress
        {
            public int Current { get; set; }
            public int Max { get; set; }
        }
    }

    public class ChallengeProgress
    {
        public int ChallengeId { get; set; }
        public int Zone { get; set; }
        public string ZoneLocKey { get; set; }
        public int CompletedStars { get; set; }
        public string ChallengeTitleLocKey { get; set; }
        public string ZoneChallengeIndex { get; set; }
        public string GoalRelationship { get; set; }
        public long ChipAward { get; set; }
        public long LoyaltyAward { get; set; }
        public string SkipIap { get; set; }        
        public bool Skippable { get; set; }
        public bool PlayerCanActivate { get; set; }
        public int CurrentGoalsForStar { get; set; }
        public List<GoalProgress> CurrentGoals { get; set; }
    }

    public class GoalProgress
    {
        public bool Complete { get; set; }
        public string ActionId { get; set; }
        public string TargetTextLocKey { get; set; }
        public int TargetNum { get; set; }
        public string TargetImage { get; set; }
        public int TargetImageCount { get; set; }
        /// <summary>
        /// Stored as a decimal; this code does not fix whether the scale runs 0 to 1 or 0 to 100.
        /// </summary>
        public decimal PercentComplete { get; set; }
    }

    public class JourneyStateResponse
    {
        public int ActiveChallengeId { get; set; }
        public List<ChallengeProgress> Challenges { get; set; }
        public int ChallengeTotal { get; set; }
    }

    public class JourneyAndChallengeProgress
    {
        public JourneyId ActiveJourney { get; set; }
        public ChallengeProgress ChallengeProgress { get; set; }
    }

    /// <summary>
    /// Request body posted by ActivateChallenge; NewJourneyId holds -1 when no journey was given.
    /// </summary>
    public class ActiveJourneyAndChallengeUpdateModel
    {
        public int NewChallengeId { get; set; }
        public JourneyId NewJourneyId { get; set; }
    }
}
