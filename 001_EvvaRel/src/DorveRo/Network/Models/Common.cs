/*
 * Response section bundling balances, challenge and journey state, unlocks, loyalty, level-up,
 * quest, adventure, jackpot, mystery box, treasure hunt and gamble data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


using DorveRo.Network.Models.Challenges;
using DorveRo.Network.Models.ServerEvents;
using DorveRo.Network.Models.Gamble;
using DorveRo.Network.Models.Quests;

namespace DorveRo.Network.Models
{
  public class Common
  {
    public Balances Balances { get; set; }
    public ChallengeProgress ChallengeProgress { get; set; }
    public JourneySummary JourneySummary { get; set; }
    public Unlocks Unlocks { get; set; }
    public bool IsLoyaltyAvailable { get; set; }
    public LoyaltyAccumulator LoyaltyAccumulator { get; set; }
    public LevelInfo LevelUpEvent { get; set; }
    public ChallengeCompletedEvent ChallengeCompletedEvent { get; set; }
    public List<PlayerQuestState> QuestStates { get; set; }
    public AdventureCommonDTO AdventureCommon { get; set; }
    public JackpotInfo Jackpots3 { get; set; }
    public List<MysteryBoxNode> MysteryBoxes { get; set; }
    public TreasureHuntTrigger TreasureTrigger { get; set; }
    public GambleTrigger GambleTrigger { get; set; }

    /// <summary>
    /// Runs after deserialization and rebuilds GambleTrigger from the StreamingContext's Context,
    /// cast to IJsonPathQueryable. The deserializer must be given such a context, because an object
    /// of another type makes the cast throw.
    /// </summary>
    [OnDeserialized]
    public void Deserialize(StreamingContext context)
    {
        GambleTrigger = GambleTrigger.Build((IJsonPathQueryable)context.Context);
    }
  }
}
