/*
 * Game metadata for the Frontier slot. The constructor turns a full game-state DTO into a slots
 * State plus three bonus states: hi-lo in play, hi-lo game over and pick. It then registers itself
 * with the GameManager and lets the slots state check for a pending bonus game. It also supplies
 * the fixed 3-row, 5-column layout and 30 paylines used for display. SetState can later swap the
 * slots state, and clearGameOverState drops the game-over flag and data.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using NetSlotsModels = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using GameModelsMetaData = DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData;
using DorveRo.Network.Models.Games.Frontier;
using Common = DorveRo.Network.Models.Common;

namespace EvvaRel.Games.Frontier
{
public class MetaData : GameModelsMetaData
{	
	public const int ROWS = 3;
	public const int COLUMNS = 5;
	public const int PAYLINE_PER_PAGE = 30;
	public const int NUM_PAYLINES = 30;

	public bool InGameOver{ get; set; }

	public int[][] MatchBonusPrizes { get; set; }

	public State SlotsState {get; private set;}
	public HiLoBonusState HiloBonusState {get; private set;}
	public HiLoBonusGameOverState HiloGameOverState {get; private set;}
	public PickBonusState PickBonusState {get; private set;}

	public MetaData(GameStateDTO gameStateDto)
	{
		// GameToLaunch is set before the null check, so even a null DTO yields metadata naming the
		// slots game, with every state left null.
		GameToLaunch = ConfigManager.Config.GetGameName("Frontier", CommonConfig.CommonGameTypes.Slots);

		if (gameStateDto == null)
		{
			Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType());
			return;
		}
		Common = gameStateDto.Common;
        
        this.MatchBonusPrizes = gameStateDto.NaturalChipWinProgressionSeries;
        this.SlotsState = new State(gameStateDto);

        // A missing or empty bonus array is replaced by a freshly constructed empty DTO, so all
        // three bonus states are always built from non-null input. Only the first array entry is
        // used.
        var hiloBonus = gameStateDto.HiLoGameInProgress == null || gameStateDto != null && gameStateDto.HiLoGameInProgress.Length == 0
            ? new HILOGameInPlayDTO()
            : gameStateDto.HiLoGameInProgress[0];
        var hiloBonusGameOverState = gameStateDto.HiLoGameOver == null || gameStateDto != null && gameStateDto.HiLoGameOver.Length == 0
            ? new HiLoGameOverDTO()
            : gameStateDto.HiLoGameOver[0];
        var pickBonusDto = gameStateDto.PickGameInProgress == null || gameStateDto != null && gameStateDto.PickGameInProgress.Length == 0
            ? new PickGameInPlayDTO()
            : gameStateDto.PickGameInProgress[0];

        this.HiloBonusState = new HiLoBonusState(hiloBonus);
        this.HiloGameOverState = new HiLoBonusGameOverState(hiloBonusGameOverState);
        this.PickBonusState = new PickBonusState(pickBonusDto);

        // InGameOver follows the raw array, not the substituted empty DTO, so it becomes true only
        // when at least one game-over entry arrived.
        if (gameStateDto.HiLoGameOver != null && gameStateDto.HiLoGameOver.Length > 0)
        {
            InGameOver = true;
        }

        // Registration with the GameManager happens before CheckBonusGame runs. CheckBonusGame
        // receives the same ActivateAndInitBonus callback that the bonus components use.
        GameManager.GetInstance().SetMetaData(this);


        this.SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
	}

    private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(
        ROWS,
        COLUMNS,
        PAYLINE_PER_PAGE,
        NUM_PAYLINES);


    public override void SetState(IGameModelsState newState)
    {
        // Only a network slots State is taken and cast to this game's State; any other type leaves
        // SlotsState unchanged.
        if (newState is NetSlotsModels.State)
        {
            SlotsState = (State)newState;
        }
    }

	public override IGameModelsState GetState(string stateName)
	{
		// Only "SlotsState" is recognised here; any other name returns null.
		switch(stateName)
		{
			case "SlotsState":
				return SlotsState;
			default:
				return null;
		}
	}


    public void clearGameOverState()
    {
        this.InGameOver = false;
        this.HiloGameOverState = null;
    }

    public override IPaylineDisplayConfig GetPaylineDisplayConfig()
    {
        return paylinesConfig;
    }

    /// <summary>
    /// Each of the 30 lines gives one row index, 0 to ROWS-1, for each of the COLUMNS reels. For
    /// example, {0,1,2,1,0} runs from row 0 down to row 2 on the middle reel and back.
    /// </summary>
    private static List<List<int>> PAYLINES = new List<List<int>>()
    {
        new List<int>{ 1,1,1,1,1 },
        new List<int>{ 0,0,0,0,0 },
        new List<int>{ 2,2,2,2,2 },
        new List<int>{ 0,1,2,1,0 },
        new List<int>{ 2,1,0,1,2 },
        new List<int>{ 0,0,1,2,2 },
        new List<int>{ 2,2,1,0,0 },
        new List<int>{ 1,0,1,2,1 },
        new List<int>{ 1,2,1,0,1 },
        new List<int>{ 0,1,1,1,2 },
        new List<int>{ 2,1,1,1,0 },
        new List<int>{ 1,0,0,1,2 },
        new List<int>{ 1,2,2,1,0 },
        new List<int>{ 1,1,0,1,2 },
        new List<int>{ 1,1,2,1,0 },
        new List<int>{ 0,0,1,2,1 },
        new List<int>{ 2,2,1,0,1 },
        new List<int>{ 0,1,0,1,2 },
        new List<int>{ 2,1,2,1,0 },
        new List<int>{ 0,0,2,0,0 },
        new List<int>{ 2,2,0,2,2 },
        new List<int>{ 0,2,0,2,0 },
        new List<int>{ 2,0,2,0,2 },
        new List<int>{ 0,2,2,2,0 },
        new List<int>{ 2,0,0,0,2 },
        new List<int>{ 1,0,2,0,1 },
        new List<int>{ 1,2,0,2,1 },
        new List<int>{ 0,2,1,2,0 },
        new List<int>{ 2,0,1,0,2 },
        new List<int>{ 1,0,0,0,1 },
    };

    public override List<List<int>> GetSlotPaylines()
    {
        return PAYLINES;
    }
}
}
