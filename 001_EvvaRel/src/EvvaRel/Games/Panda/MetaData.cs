namespace EvvaRel.Games.Panda
{
  using System.Collections.Generic;
  using System.Diagnostics;


  using EvvaRel.Framework;

  using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
  using DorveRo.Network.Models.Games.Panda;

  /// <summary>
  /// Data object mapping to what Server provides for this game
  /// </summary>
  public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
  {
    public const int ROWS = 3;
    public const int COLUMNS = 5;
    public const int PAYLINE_PER_PAGE = 30;
    public const int NUM_PAYLINES = 30;

    /// The data definition for the slot paylines for this game.
    private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

    public State SlotsState { get; private set; }

    //Missile Bonus Level
    public MissileBonusState MissileBonusState { get; private set; }

    public MetaData(GameStateDTO gameStateDto)
    {
      // The slot game is the default launch target, even when the DTO is null.
      GameToLaunch = ConfigManager.Config.GetGameName("Panda", CommonConfig.CommonGameTypes.Slots);
      if (gameStateDto == null)
      {
        Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",
                                         typeof(GameStateDTO), GetType()));
        // A null DTO leaves SlotsState and MissileBonusState null and does not register this
        // instance.
        return;
      }

      Common = gameStateDto.Common;

      SlotsState = new State(gameStateDto);

      // Only the first in-progress missile bonus is used; when there is none, a state with no data
      // is still built.
      MissileBonusState = new MissileBonusState((gameStateDto.MissileBonusInProgress == null || gameStateDto.MissileBonusInProgress.Length == 0) ? null : gameStateDto.MissileBonusInProgress[0]);

      // Must come before CheckBonusGame, because ActivateAndInitBonus reads the metadata back from
      // GameManager.
      GameManager.GetInstance().SetMetaData(this);
      SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
    }

    /// <summary>
    /// This is used by Payline Cycler to cycle the active line display and highlighting.
    /// I put the slot paylines as a static of MetaData because a new instance of this class is generated for each game
    /// but the paylines never change.
    /// </summary>
    private static List<List<int>> PAYLINES = new List<List<int>>()
    {
      new List<int>() {1, 1, 1, 1, 1},
      new List<int>() {0, 0, 0, 0, 0},
      new List<int>() {2, 2, 2, 2, 2},
      new List<int>() {0, 1, 2, 1, 0},
      new List<int>() {2, 1, 0, 1, 2},
      new List<int>() {0, 0, 1, 2, 2},
      new List<int>() {2, 2, 1, 0, 0},
      new List<int>() {1, 0, 1, 2, 1},
      new List<int>() {1, 2, 1, 0, 1},
      new List<int>() {0, 1, 1, 1, 2},
      new List<int>() {2, 1, 1, 1, 0},
      new List<int>() {1, 0, 0, 1, 2},
      new List<int>() {1, 2, 2, 1, 0},
      new List<int>() {1, 1, 0, 1, 2},
      new List<int>() {1, 1, 2, 1, 0},
      new List<int>() {0, 0, 1, 2, 1},
      new List<int>() {2, 2, 1, 0, 1},
      new List<int>() {0, 1, 0, 1, 2},
      new List<int>() {2, 1, 2, 1, 0},
      new List<int>() {0, 0, 2, 0, 0},
      new List<int>() {2, 2, 0, 2, 2},
      new List<int>() {0, 2, 0, 2, 0},
      new List<int>() {2, 0, 2, 0, 2},
      new List<int>() {0, 2, 2, 2, 0},
      new List<int>() {2, 0, 0, 0, 2},
      new List<int>() {1, 0, 2, 0, 1},
      new List<int>() {1, 2, 0, 2, 1},
      new List<int>() {0, 2, 1, 2, 0},
      new List<int>() {2, 0, 1, 0, 2},
      new List<int>() {1, 0, 0, 0, 1}
    };

    public override void SetState(IGameModelsState newState)
    {
      // States of any other type are ignored and the current one is kept.
      if (newState is State)
      {
        SlotsState = (State)newState;
      }
    }

    /// <summary>
    /// Retrieve a state of the requested type from the metadata.
    /// </summary>
    /// <param name="stateName">the name of the requested state</param>
    /// <returns>a reference to a meta data state or null if stateName is not valid</returns>
    public override IGameModelsState GetState(string stateName)
    {
      switch (stateName)
      {
        case "SlotsState":
          return SlotsState;
      }
      return null;
    }

    /// <summary>
    /// Returns the configuration for displaying paylines for this game.
    /// </summary>
    /// <returns>the config defined in GetPaylineDisplayConfig</returns>
    public override IPaylineDisplayConfig GetPaylineDisplayConfig()
    {
      return paylinesConfig;
    }

    /// <summary>
    /// Returns the matrix of paylines for this game.
    /// </summary>
    public override List<List<int>> GetSlotPaylines()
    {
      return PAYLINES;
    }
  }
}
