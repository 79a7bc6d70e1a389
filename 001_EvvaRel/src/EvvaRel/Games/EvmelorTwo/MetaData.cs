/*
 * Holds the Evmelor2 game-wide model: grid and payline constants, the slots State and the
 * DiceBonusState. The constructor builds both states from the server's GameStateDTO, registers
 * itself with GameManager and then has the slots state check for a bonus. That check can reach
 * BonusModelUpdater, which reads this registered instance back, so registration has to come first.
 * GetState returns the states by name.
 */
namespace EvvaRel.Games.EvmelorTwo
{
  using System.Collections.Generic;

  using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
  using DorveRo.Network.Models.Games;
  using DorveRo.Network.Models.Games.Evmelor2;

  public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
  {
    public const int ROWS = 4;
    public const int COLUMNS = 5;

    public const int PAYLINE_PER_PAGE = 30;
    public const int NUM_PAYLINES = 40;

    public bool transitionOutOfBonus = false;

    /// <summary>
    /// This is static and so shared by every instance, and it is built from the constants above.
    /// </summary>
    static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
    /// <summary>
    /// The table holds 40 lists, matching NUM_PAYLINES, and each has five values between 0 and 3,
    /// matching COLUMNS and the range of ROWS.
    /// </summary>
    internal static List<List<int>> PAYLINES = new List<List<int>> {
                new List<int>{ 1,1,1,1,1 },
                new List<int>{ 0,0,0,0,0 },
                new List<int>{ 2,2,2,2,2 },
                new List<int>{ 3,3,3,3,3 },
                new List<int>{ 0,0,1,2,3 },
                new List<int>{ 3,3,2,1,0 },
                new List<int>{ 2,1,0,1,2 },
                new List<int>{ 1,2,3,2,1 },
                new List<int>{ 0,1,2,3,2 },
                new List<int>{ 3,2,1,0,1 },
                new List<int>{ 1,0,1,0,1 },
                new List<int>{ 3,2,3,2,3 },
                new List<int>{ 0,1,0,1,0 },
                new List<int>{ 2,3,2,3,2 },
                new List<int>{ 1,2,1,2,1 },
                new List<int>{ 2,1,2,1,2 },
                new List<int>{ 0,3,0,3,0 },
                new List<int>{ 3,0,3,0,3 },
                new List<int>{ 1,3,1,3,1 },
                new List<int>{ 2,0,2,0,2 },
                new List<int>{ 0,2,0,2,0 },
                new List<int>{ 3,1,3,1,3 },
                new List<int>{ 0,1,2,1,0 },
                new List<int>{ 3,2,1,2,3 },
                new List<int>{ 0,2,1,2,0 },
                new List<int>{ 3,1,2,1,3 },
                new List<int>{ 0,3,2,3,0 },
                new List<int>{ 3,0,1,0,3 },
                new List<int>{ 1,3,2,3,1 },
                new List<int>{ 2,0,1,0,2 },
                new List<int>{ 1,0,0,0,1 },
                new List<int>{ 2,3,3,3,2 },
                new List<int>{ 1,2,0,2,1 },
                new List<int>{ 2,1,3,1,2 },
                new List<int>{ 2,0,0,0,2 },
                new List<int>{ 1,3,3,3,1 },
                new List<int>{ 0,2,3,2,0 },
                new List<int>{ 3,1,0,1,3 },
                new List<int>{ 1,0,3,0,1 },
                new List<int>{ 2,3,0,3,2 },
            };

    public State SlotsState { get; private set; }

    public DiceBonusState DiceBonusState { get; private set; }

    public MetaData(GameStateDTO gameStateDto)
    {
      // This is set before the null check, so a null DTO still defaults to the slots game; the
      // constructor then returns with both states null and nothing registered.
      this.GameToLaunch = ConfigManager.Config.GetGameName("Evmelor2", CommonConfig.CommonGameTypes.Slots);
      if (gameStateDto == null)
      {
        System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO).ToString(), this.GetType()));
        return;
      }
      this.Common = gameStateDto.Common;
      this.SlotsState = new State(gameStateDto);
      // Only the first in-play record is used; a null or empty array yields a DiceBonusState built
      // from null, which has its Type and otherwise default values.
      this.DiceBonusState = new DiceBonusState(gameStateDto.DiceGameInPlay == null || gameStateDto.DiceGameInPlay.Length == 0 ? null : gameStateDto.DiceGameInPlay[0]);
      // This must run before CheckBonusGame, because ActivateAndInitBonus fetches and casts this
      // registered instance.
      GameManager.GetInstance().SetMetaData(this);
      this.SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
    }

    public override void SetState(IGameModelsState newState)
    {
      // Only slots states are accepted, and any other state is ignored, so DiceBonusState cannot
      // be replaced through this method.
      if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
      {
        this.SlotsState = (State)newState;
      }
    }

    public override IGameModelsState GetState(string stateName)
    {
      // The match is case-sensitive, and an unknown name returns null.
      switch (stateName)
      {
        case "SlotsState":
          return SlotsState;
        case "DiceBonusState":
          return DiceBonusState;
        default:
          return null;
      }
    }

    public override IPaylineDisplayConfig GetPaylineDisplayConfig()
    {
      return paylinesConfig;
    }

    public override List<List<int>> GetSlotPaylines()
    {
      // The static list itself is returned, so a change made by a caller is seen by every
      // instance.
      return PAYLINES;
    }
  }
}
