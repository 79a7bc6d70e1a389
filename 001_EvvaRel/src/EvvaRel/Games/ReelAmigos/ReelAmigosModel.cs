/*
 * Describes the game's 3-row, 5-column board and turns the server's state reply into the slot
 * state model. MetaData sets the game name and the shared payline display settings, and it holds
 * the 50 fixed paylines. It wraps the reply in a State and registers itself with the GameManager.
 * State feeds the reply into the base StateBuilder along with the free-spin batches. It also
 * registers one choice-based free-spin component and keeps the pick-game entries from the reply.
 */
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network.Models.Games;
using System.Collections.Generic;
using DorveRo.Network.Models.Games.Nero;
using EvvaRel.Framework;
using OnReelChoiceBasedFreeSpinModel = EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;

namespace EvvaRel.Games.ReelAmigos
{
    public class MetaData : global::DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData {
        public const int ROWS = 3;
        public const int COLUMNS = 5;
				public const int PAYLINE_PER_PAGE = 30;
				public const int NUM_PAYLINES = 50;

        /// <summary>
        /// GameToLaunch is set before the null check, so a null reply still leaves a named game,
        /// but with no Common, no SlotsState and no GameManager registration.
        /// </summary>
        public MetaData(GameStateDTO gameStateDto) {
            GameToLaunch = ConfigManager.Config.GetGameName("Reelamigos", CommonConfig.CommonGameTypes.Slots);
            if (gameStateDto == null) {
                System.Diagnostics.Trace.TraceWarning(
                    string.Format("DataContract {0} should not be null when constructing {1}",
                        typeof(GameStateDTO), GetType()));
                return;
            }
            Common = gameStateDto.Common;
            SlotsState = new State(gameStateDto);
            // Registration comes last, so the GameManager only receives metadata whose SlotsState
            // is already built.
            GameManager.GetInstance().SetMetaData(this);
        }
        public State SlotsState { get; private set; }
        public string CurrentState { get; set; }

        /// <summary>
        /// Static, so one display config (3 rows, 5 columns, 30 paylines per page, 50 in all) is
        /// shared by every MetaData instance.
        /// </summary>
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig( ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES );

        /// <summary>
        /// Any state that is not a slots State is ignored and leaves the current SlotsState in
        /// place.
        /// </summary>
        public override void SetState(IGameModelsState newState) {
            if (newState is global::DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State) {
                SlotsState = (State) newState;
            }
        }

        /// <summary>
        /// "SlotsState" is the only name recognised, and any other name returns null. The spin
        /// controller uses this key to apply free-spin results.
        /// </summary>
        public override IGameModelsState GetState(string stateName) {
            switch (stateName) {
                case "SlotsState":
                    return SlotsState;
            }
            return null;
        }

        public override IPaylineDisplayConfig GetPaylineDisplayConfig() {
            return paylinesConfig;
        }

        /// <summary>
        /// Each row is one payline: five row indices in 0..2, one for each column from left to
        /// right. For example {1,1,1,1,1} runs straight along the middle row, and {0,1,2,1,0} uses
        /// row 0 in columns 1 and 5 and row 2 in column 3. The row count must stay equal to
        /// NUM_PAYLINES.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>() {
            new List<int>() { 1, 1, 1, 1, 1 },
            new List<int>() { 0, 0, 0, 0, 0 },
            new List<int>() { 2, 2, 2, 2, 2 },
            new List<int>() { 0, 1, 2, 1, 0 },
            new List<int>() { 2, 1, 0, 1, 2 },
            new List<int>() { 0, 0, 1, 2, 2 },
            new List<int>() { 2, 2, 1, 0, 0 },
            new List<int>() { 1, 0, 1, 2, 1 },
            new List<int>() { 1, 2, 1, 0, 1 },
            new List<int>() { 0, 1, 1, 1, 2 },
            new List<int>() { 2, 1, 1, 1, 0 },
            new List<int>() { 1, 0, 0, 1, 2 },
            new List<int>() { 1, 2, 2, 1, 0 },
            new List<int>() { 1, 1, 0, 1, 2 },
            new List<int>() { 1, 1, 2, 1, 0 },
            new List<int>() { 0, 0, 1, 2, 1 },
            new List<int>() { 2, 2, 1, 0, 1 },
            new List<int>() { 0, 1, 0, 1, 2 },
            new List<int>() { 2, 1, 2, 1, 0 },
            new List<int>() { 0, 0, 2, 0, 0 },
            new List<int>() { 2, 2, 0, 2, 2 },
            new List<int>() { 0, 2, 0, 2, 0 },
            new List<int>() { 2, 0, 2, 0, 2 },
            new List<int>() { 0, 2, 2, 2, 0 },
            new List<int>() { 2, 0, 0, 0, 2 },
            new List<int>() { 1, 0, 2, 0, 1 },
            new List<int>() { 1, 2, 0, 2, 1 },
            new List<int>() { 0, 2, 1, 2, 0 },
            new List<int>() { 2, 0, 1, 0, 2 },
            new List<int>() { 1, 0, 0, 0, 1 },
            new List<int>() { 1, 2, 2, 2, 1 },
            new List<int>() { 0, 1, 0, 1, 0 },
            new List<int>() { 2, 1, 2, 1, 2 },
            new List<int>() { 2, 1, 0, 0, 1 },
            new List<int>() { 0, 1, 2, 2, 1 },
            new List<int>() { 1, 0, 1, 0, 1 },
            new List<int>() { 1, 2, 1, 2, 1 },
            new List<int>() { 0, 2, 0, 1, 2 },
            new List<int>() { 2, 0, 2, 1, 0 },
            new List<int>() { 0, 2, 1, 0, 1 },
            new List<int>() { 0, 1, 1, 2, 2 },
            new List<int>() { 2, 1, 1, 0, 0 },
            new List<int>() { 1, 1, 0, 1, 1 },
            new List<int>() { 1, 1, 2, 1, 1 },
            new List<int>() { 0, 0, 1, 0, 0 },
            new List<int>() { 2, 2, 1, 2, 2 },
            new List<int>() { 2, 0, 0, 1, 2 },
            new List<int>() { 0, 2, 2, 1, 0 },
            new List<int>() { 1, 0, 2, 1, 0 },
            new List<int>() { 1, 2, 0, 1, 2 }
        };

        public override List<List<int>> GetSlotPaylines() {
            return PAYLINES;
        }
    }
    public class State : global::DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        /// <summary>
        /// Null when the reply has no pick-game list. Inside the list, a null entry stays null
        /// instead of being dropped, so positions still match the reply.
        /// </summary>
        public List<OnReelChoiceBasedFreeSpinModel.PickGameData> PickGameInformation;

	    /// <summary>
	    /// The base constructor runs GetStateBuilder on the reply before this body's null check is
	    /// reached.
	    /// </summary>
	    public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents()) {
	        if (gameStateDto == null) {
                System.Diagnostics.Trace.TraceWarning(
                    string.Format("DataContract {0} should not be null when constructing {1}",
                        typeof(GameStateDTO), GetType()));
	            return;
	        }

	        PickGameInformation = gameStateDto.PickGameState == null ? null : gameStateDto.PickGameState.Select(entry => entry == null ? null : new OnReelChoiceBasedFreeSpinModel.PickGameData(entry)).ToList();
	    }

	    /// <summary>
	    /// Registers exactly one bonus component. The spin controller's BonusTriggered reads
	    /// BonusComponents[0] as this type, so adding a component ahead of it would break that
	    /// cast.
	    /// </summary>
	    private static List<ISlotsModelComponent> GetModelComponents() {
	        return new List<ISlotsModelComponent>() {new OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel()};
	    }

	    private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto) {
	        var builder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
	       
	        // Maps each reply batch to a FreeSpinState with the last argument null. A null list
	        // stays null, and null entries stay null at their positions.
	        var freeSpinStates = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers, null)).ToArray();
	        builder.SetFreeSpinState(freeSpinStates);

	        return builder;
	    }
	}
}
