/*
 * Holds this game's client-side metadata built from the server state DTO: the slot State, a
 * balance-of-fortune BonusState, common data, and the fixed 3x5 grid and payline tables. The
 * constructor registers the instance with GameManager before calling BonusModelUpdater, which
 * reads the metadata back from GameManager, so that order must be kept. GameToLaunch starts as the
 * configured slots game name. It is replaced by the bonus type when the DTO carries
 * balance-of-fortune entries or when the first available entry has BScreen set.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Garvetra.LionFestival;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
		public const int ROWS = 3;
		public const int COLUMNS = 5;
		public const int PAYLINE_PER_PAGE = 20;
		public const int NUM_PAYLINES = 20;
		/// <summary>
		/// Built once from the four constants above and shared by every instance through
		/// GetPaylineDisplayConfig.
		/// </summary>
		private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

		public State SlotsState { get; private set; }
		public BonusState BalanceState { get; private set; }


		#region Constructor
		public MetaData(
			LionFestivalGameStateDTO gameStateDto)
			: base()
		{

			// Set before the null check, so metadata built from a null DTO still names the slots
			// game.
			GameToLaunch = ConfigManager.Config.GetGameName ("LionFestival", CommonConfig.CommonGameTypes.Slots);

			if (null == gameStateDto)
			{
				Trace.TraceWarning(string.Format(
					"DataContract {0} should not be null when constructing {1}",
					typeof(LionFestivalGameStateDTO),
					GetType()));
				// With a null DTO, SlotsState, BalanceState and Common are not assigned and the
				// instance is not registered with GameManager.
				return;
			}

			this.Common = gameStateDto.Common;

			SlotsState = new State(gameStateDto);
			// Only the first balance-of-fortune entry is passed on; a null or empty array passes
			// null, and a BonusState is created in either case.
			BalanceState = new BonusState (gameStateDto.BalanceOfFortuneState == null || gameStateDto.BalanceOfFortuneState.Length == 0 ? null : gameStateDto.BalanceOfFortuneState [0]);
			// The updater casts whatever GameManager returns to this MetaData class and reads
			// BalanceState from it, so both must be in place before the call below.
			GameManager.GetInstance().SetMetaData(this);

			// && binds tighter than ||: activation happens when the DTO has any balance entries,
			// or when SlotsState has availability entries and the first has BScreen set.
			if (gameStateDto.BalanceOfFortuneState != null && gameStateDto.BalanceOfFortuneState.Length > 0 || SlotsState.BOFA != null && SlotsState.BOFA.Length > 0 && SlotsState.BOFA [0].BScreen) {
				BonusModelUpdater.ActivateAndInitBonus ("BalanceOfFortune", null);
			}
		}

		public override void SetState(IGameModelsState newState)
		{
			// The check admits any slots State, but the cast needs this game's State; a new state
			// of any other type leaves SlotsState unchanged.
			if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
			{
				SlotsState = (State)newState;
			}
		}

		public override IGameModelsState GetState(string stateName)
		{
			// Only "SlotsState" is recognized, with exact case; any other name, including one for
			// the bonus state, returns null.
			switch(stateName)
			{
			case "SlotsState":
				return SlotsState;
			}
			return null;

		}

		public override IPaylineDisplayConfig GetPaylineDisplayConfig()
		{
			return paylinesConfig;
		}

		#endregion

		/// <summary>
		/// Forty lines: the five-of-a-kind check treats entries 0-19 as using even and 20-39 as
		/// using odd rows on the tall middle reel. The ChinaMystery machine shares this table.
		/// </summary>
		internal static List<List<int>> PAYLINES = new List<List<int>>() {
			/*paylineNumber 1:*/ new List<int>() { 1, 1, 1, 1, 1 },
			/*paylineNumber 2:*/ new List<int>() { 0, 0, 0, 0, 0 },
			/*paylineNumber 3:*/ new List<int>() { 2, 2, 2, 2, 2 },
			/*paylineNumber 4:*/ new List<int>() { 0, 1, 2, 1, 0 },
			/*paylineNumber 5:*/ new List<int>() { 2, 1, 0, 1, 2 },
			/*paylineNumber 6:*/ new List<int>() { 1, 2, 2, 2, 1 },
			/*paylineNumber 7:*/ new List<int>() { 1, 0, 0, 0, 1 },
			/*paylineNumber 8:*/ new List<int>() { 2, 2, 1, 2, 2 },  
			/*paylineNumber 9:*/ new List<int>() { 0, 0, 1, 0, 0 },
			/*paylineNumber 10:*/ new List<int>() { 1, 1, 2, 1, 1 },
			/*paylineNumber 11:*/ new List<int>() { 1, 1, 0, 1, 1 },
			/*paylineNumber 12:*/ new List<int>() { 0, 2, 0, 2, 0 },
			/*paylineNumber 13:*/ new List<int>() { 2, 0, 2, 0, 2 },
			/*paylineNumber 14:*/ new List<int>() { 0, 1, 0, 1, 0 },  
			/*paylineNumber 15:*/ new List<int>() { 2, 1, 2, 1, 2 },
			/*paylineNumber 16:*/ new List<int>() { 1, 0, 1, 0, 1 },
			/*paylineNumber 17:*/ new List<int>() { 1, 2, 1, 2, 1 },
			/*paylineNumber 18:*/ new List<int>() { 0, 1, 1, 1, 0 },
			/*paylineNumber 19:*/ new List<int>() { 2, 1, 1, 1, 2 },
			/*paylineNumber 20:*/ new List<int>() { 0, 2, 2, 2, 0 },
			/*paylineNumber 1:*/ new List<int>() { 1, 1, 1, 1, 1 },
			/*paylineNumber 2:*/ new List<int>() { 0, 0, 0, 0, 0 },
			/*paylineNumber 3:*/ new List<int>() { 2, 2, 2, 2, 2 },
			/*paylineNumber 4:*/ new List<int>() { 0, 1, 2, 1, 0 },
			/*paylineNumber 5:*/ new List<int>() { 2, 1, 0, 1, 2 },
			/*paylineNumber 6:*/ new List<int>() { 1, 2, 2, 2, 1 },
			/*paylineNumber 7:*/ new List<int>() { 1, 0, 0, 0, 1 },
			/*paylineNumber 8:*/ new List<int>() { 2, 2, 1, 2, 2 },
			/*paylineNumber 9:*/ new List<int>() { 0, 0, 1, 0, 0 },
			/*paylineNumber 10:*/ new List<int>() { 1, 1, 2, 1, 1 },
			/*paylineNumber 11:*/ new List<int>() { 1, 1, 0, 1, 1 },
			/*paylineNumber 12:*/ new List<int>() { 0, 2, 0, 2, 0 },
			/*paylineNumber 13:*/ new List<int>() { 2, 0, 2, 0, 2 },
			/*paylineNumber 14:*/ new List<int>() { 0, 1, 0, 1, 0 },
			/*paylineNumber 15:*/ new List<int>() { 2, 1, 2, 1, 2 },
			/*paylineNumber 16:*/ new List<int>() { 1, 0, 1, 0, 1 },
			/*paylineNumber 17:*/ new List<int>() { 1, 2, 1, 2, 1 },
			/*paylineNumber 18:*/ new List<int>() { 0, 1, 1, 1, 0 },
			/*paylineNumber 19:*/ new List<int>() { 2, 1, 1, 1, 2 },
			/*paylineNumber 20:*/ new List<int>() { 0, 2, 2, 2, 0 }
		};

		/// <summary>
		/// Returns the shared static forty-entry table rather than a copy, so a change made by a
		/// caller reaches every instance; the five-of-a-kind check indexes it with payline indices
		/// taken from PLW.
		/// </summary>
		public override List<List<int>> GetSlotPaylines()
		{
			return PAYLINES;
		}
	}
}
