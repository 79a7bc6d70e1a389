using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Garvetra.ChinaMystery;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	/// <summary>
	/// Game model of this Garvetra machine: its slots state and the balance-of-fortune bonus,
	/// with twenty lines shown a page on the Garvetra payline table.
	/// </summary>
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
		/// <summary>
		/// The names GetState answers to.
		/// </summary>
		public static class APIStateKey
		{
			public const string SlotsState = "SlotsState";
		}

		public const int ROWS = 3;
		public const int COLUMNS = 5;
		public const int PAYLINE_PER_PAGE = 20;
		public const int NUM_PAYLINES = 20;
		private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

		public State SlotsState { get; private set; }
		public BonusState BalanceState { get; private set; }

		public MetaData(ChinaMysteryGameStateDTO gameStateDto)
		{
			GameToLaunch = ConfigManager.Config.GetGameName("Chinamystery", CommonConfig.CommonGameTypes.Slots);

			if (gameStateDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ChinaMysteryGameStateDTO), GetType()));
				return;
			}

			Common = gameStateDto.Common;
			SlotsState = new State(gameStateDto);
			BalanceState = new BonusState(gameStateDto.BalanceOfFortuneState == null || gameStateDto.BalanceOfFortuneState.Length == 0 ? null : gameStateDto.BalanceOfFortuneState[0]);
			// Registered before the bonus check, which reads the metadata back from the manager.
			GameManager.GetInstance().SetMetaData(this);

			// The balance screen comes back if the server kept its state or the first offer says
			// the player is on it.
			if (gameStateDto.BalanceOfFortuneState != null && gameStateDto.BalanceOfFortuneState.Length > 0 || SlotsState.BOFA != null && SlotsState.BOFA.Length > 0 && SlotsState.BOFA[0].BScreen)
			{
				BonusModelUpdater.ActivateAndInitBonus("BalanceOfFortune", null);
			}
		}

		public override void SetState(IGameModelsState newState)
		{
			if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
			{
				SlotsState = (State)newState;
			}
		}

		public override IGameModelsState GetState(string stateName)
		{
			return stateName == APIStateKey.SlotsState ? SlotsState : null;
		}

		public T GetState<T>(string stateName) where T : class, IGameModelsState
		{
			return GetState(stateName) as T;
		}

		public override IPaylineDisplayConfig GetPaylineDisplayConfig()
		{
			return paylinesConfig;
		}

		public override List<List<int>> GetSlotPaylines()
		{
			return LionFestival.MetaData.PAYLINES;
		}
	}
}
