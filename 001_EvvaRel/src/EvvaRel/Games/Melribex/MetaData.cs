/*
 * Holds the Melribex client model built from the server state: common data, the slot state, the
 * wheel and pick bonus states, a fixed 30-line payline table and a one-shot remainder bonus. The
 * constructor registers the instance with GameManager before it asks SlotsState to check for a
 * bonus game. That order matters because the callback, BonusModelUpdater.ActivateAndInitBonus,
 * reads this instance back from GameManager. The callback sets the remainder bonus when a wheel
 * bonus has no unshown entries, and RedeemRemainingBonus consumes it.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_003;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_003;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.Melribex
{
  public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
  {
    public const int ROWS = 3;
    public const int COLUMNS = 5;
    public const int PAYLINE_PER_PAGE = 30;
    public const int NUM_PAYLINES = 30;

    /// <summary>
    /// With a null DTO only GameToLaunch is set. The states stay null and the instance is never
    /// registered with GameManager.
    /// </summary>
    public MetaData(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport> gameStateDto)
    {
      GameToLaunch = ConfigManager.Config.GetGameName("Melribex", CommonConfig.CommonGameTypes.Slots);

      if (gameStateDto == null)
      {
        System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",
          typeof(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>), GetType()));
        return;
      }

      Common = gameStateDto.Common;
      SlotsState = new State(gameStateDto);
      // Only the first in-progress wheel entry is used. A null or empty array gives the state a
      // null entry, and the same rule applies to the pick bonus below.
      WheelBonusState = new WheelBonusState(gameStateDto.WheelCosmeticSupport,
        gameStateDto.WheelBonusInProgress == null || gameStateDto.WheelBonusInProgress.Length == 0
        ? null : gameStateDto.WheelBonusInProgress[0]);
      PickBonusState = new PickBonusState(gameStateDto.PickBonusInProgress == null || gameStateDto.PickBonusInProgress.Length == 0
        ? null : gameStateDto.PickBonusInProgress[0]);
      // If this moved after CheckBonusGame, the callback would update whatever metadata
      // GameManager held before, or none at all.
      GameManager.GetInstance().SetMetaData(this);
      SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
    }


    #region PaylinesConfig

    /// <summary>
    /// Static, so every MetaData instance shares one config.
    /// </summary>
    static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

    /// <summary>
    /// Each inner list gives a row index from 0 to 2 for each of the five columns, and there are 30
    /// lines to match NUM_PAYLINES. The list is static and GetSlotPaylines returns it directly, so
    /// a caller that changes it affects every instance.
    /// </summary>
    static List<List<int>> PAYLINES = new List<List<int>>
    {
      new List<int> {1, 1, 1, 1, 1}, new List<int> {0, 0, 0, 0, 0}, new List<int> {2, 2, 2, 2, 2},
		  new List<int> {0, 1, 2, 1, 0}, new List<int> {2, 1, 0, 1, 2}, new List<int> {0, 0, 1, 2, 2},
		  new List<int> {2, 2, 1, 0, 0}, new List<int> {1, 0, 1, 2, 1}, new List<int> {1, 2, 1, 0, 1},
		  new List<int> {0, 1, 1, 1, 2}, new List<int> {2, 1, 1, 1, 0}, new List<int> {1, 0, 0, 1, 2},
		  new List<int> {1, 2, 2, 1, 0}, new List<int> {1, 1, 0, 1, 2}, new List<int> {1, 1, 2, 1, 0},
		  new List<int> {0, 0, 1, 2, 1}, new List<int> {2, 2, 1, 0, 1}, new List<int> {0, 1, 0, 1, 2},
		  new List<int> {2, 1, 2, 1, 0}, new List<int> {0, 0, 2, 0, 0}, new List<int> {2, 2, 0, 2, 2},
		  new List<int> {0, 2, 0, 2, 0}, new List<int> {2, 0, 2, 0, 2}, new List<int> {0, 2, 2, 2, 0},
		  new List<int> {2, 0, 0, 0, 2}, new List<int> {1, 0, 2, 0, 1}, new List<int> {1, 2, 0, 2, 1},
		  new List<int> {0, 2, 1, 2, 0}, new List<int> {2, 0, 1, 0, 2}, new List<int> {1, 0, 0, 0, 1}
    };
    #endregion


    #region SlotsState
    public State SlotsState { get; private set; }
    #endregion


    #region WheelBonusState
    public WheelBonusState WheelBonusState { get; private set; }
    #endregion


    #region PickBonusState
    public PickBonusState PickBonusState { get; private set; }
    #endregion


    #region implementation

    public override void SetState(IGameModelsState newState)
    {
      // A value that is not a State is ignored, and SlotsState keeps its old value.
      if (newState is State)
        SlotsState = newState as State;
    }


    public override IGameModelsState GetState(string stateName)
    {
      // Only "SlotsState" is recognised. Every other name, including the bonus states, returns
      // null.
      switch (stateName)
      {
        case "SlotsState":
          return SlotsState;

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
      return PAYLINES;
    }
    #endregion


    #region remainder bonus

    public int[] possibleRemainderBonus { get; private set; }

    public void SetRemainderBonusGame(int chipsLeft)
    {
      // Replaces any pending remainder instead of adding to it.
      possibleRemainderBonus = new int[] { chipsLeft };
    }

    public bool HasRemainingBonus()
    {
      return possibleRemainderBonus != null && possibleRemainderBonus.Length > 0;
    }

    public int RedeemRemainingBonus()
    {
      // After SetRemainderBonusGame(500), the first call returns 500 and later calls return 0,
      // because the array is cleared here.
      int bonus = HasRemainingBonus() ? possibleRemainderBonus[0] : 0;
      possibleRemainderBonus = null;
      return bonus;
    }
    #endregion
  }
}
