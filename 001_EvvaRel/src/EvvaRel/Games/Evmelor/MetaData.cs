/*
 * Builds the client model of this game from the server's game state. It resolves the name to
 * launch and feeds the state's reels, wagers, celebration thresholds and free-spin entries into a
 * StateBuilder. It wraps that builder in a slots State with an InstantFreeSpinsState component and
 * registers itself with the GameManager. Callers reach the slots state through
 * GetState("SlotsState") and replace it through SetState, while the payline layout and the forty
 * lines come from static data shared by every instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Evmelor
{
	/// <summary>
	/// Game model of this four-row, forty-line machine: its slots state with instant free spins, built from
	/// the server's game state (DorveRo.Network.Models.Games.Evmelor.GameStateDTO), on the forty-line table EvmelorTwo uses.
	/// </summary>
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
		public const int ROWS = 4;
		public const int COLUMNS = 5;
		public const int PAYLINE_PER_PAGE = 30;
		public const int NUM_PAYLINES = 40;
		/// <summary>
		/// Built once from the constants above and shared by every instance.
		/// </summary>
		private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

		public DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State SlotsState { get; private set; }

		public MetaData(DorveRo.Network.Models.Games.Evmelor.GameStateDTO gameStateDto) : this(gameStateDto, "Evmelor")
		{
		}

		/// <summary>
		/// For the machines on this model that launch under another game name (ForbiddenSeven).
		/// </summary>
		protected MetaData(DorveRo.Network.Models.Games.Evmelor.GameStateDTO gameStateDto, string gameName)
		{
			// Set before the null check, so even a model made from a null state still names its
			// game.
			GameToLaunch = ConfigManager.Config.GetGameName(gameName, CommonConfig.CommonGameTypes.Slots);

			if (gameStateDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(DorveRo.Network.Models.Games.Evmelor.GameStateDTO), GetType()));
				// On a null state Common and SlotsState stay null and the model is never
				// registered.
				return;
			}

			Common = gameStateDto.Common;
			var stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
			// A missing free-spin list stays null, and null entries stay null at their positions.
			stateBuilder.SetFreeSpinState(gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry)).ToArray());
			SlotsState = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State(stateBuilder, new List<ISlotsModelComponent> { new InstantFreeSpinsState() });
			// Registration comes last, once SlotsState exists for whoever reads the model.
			GameManager.GetInstance().SetMetaData(this);
		}

		public override void SetState(IGameModelsState newState)
		{
			if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
			{
				SlotsState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)newState;
			}
		}

		public override IGameModelsState GetState(string stateName)
		{
			return stateName == "SlotsState" ? SlotsState : null;
		}

		public override IPaylineDisplayConfig GetPaylineDisplayConfig()
		{
			return paylinesConfig;
		}

		public override List<List<int>> GetSlotPaylines()
		{
			return EvmelorTwo.MetaData.PAYLINES;
		}
	}
}
