/*
 * Builds and holds the client model of an Excalibur slots session from the server's game-state
 * DTO. The constructor splits the DTO into a base-game State, a WheelBonusState and a
 * PickBonusState, registers itself with GameManager, and then lets the slots state check whether a
 * bonus must be resumed. It also serves the fixed 3x5, 30-line payline layout. It keeps at most
 * one pending remainder bonus amount, which can be redeemed once.
 */
using System.Collections.Generic;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_001;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_001;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.Network;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace EvvaRel.Games.Excalibur
{
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
		public const int ROWS = 3;
		public const int COLUMNS = 5;
		public const int PAYLINE_PER_PAGE = 30;
		public const int NUM_PAYLINES = 30;

		public MetaData(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport> gameStateDto)
		{
			GameToLaunch = ConfigManager.Config.GetGameName("Excalibur", CommonConfig.CommonGameTypes.Slots);

			// GameToLaunch is already set by this point, but a null DTO is logged and the
			// constructor stops here. Common and all three states then stay null, and the instance
			// is never registered with GameManager.
			if (gameStateDto == null)
			{
				System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>), GetType()));
				return;
			}

			Common = gameStateDto.Common;
			SlotsState = new State(gameStateDto);
			WheelBonusState = new WheelBonusState(gameStateDto.WheelCosmeticSupport);
			// Only the first in-progress pick bonus entry is used; a null or empty array gives the
			// pick state a null entry, so it keeps default values.
			PickBonusState = new PickBonusState(gameStateDto.PickBonusInProgress == null || gameStateDto.PickBonusInProgress.Length == 0 ? null : gameStateDto.PickBonusInProgress[0]);

			// Registration happens after all states exist and before the bonus check, so the check
			// runs with this instance already set on GameManager.
			GameManager.GetInstance().SetMetaData(this);

			SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
		}

		/// <summary>
		/// Static and shared by every instance; its dimensions come from ROWS, COLUMNS,
		/// PAYLINE_PER_PAGE and NUM_PAYLINES.
		/// </summary>
		private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

		/// <summary>
		/// Each of the 30 inner lists gives one row index in 0..2 for each of the 5 columns; for
		/// example {0, 1, 2, 1, 0} goes from row 0 to row 2 at the middle column and back to row 0.
		/// </summary>
		private static List<List<int>> PAYLINES = new List<List<int>>{
			new List<int>(){1, 1, 1, 1, 1},
			new List<int>(){0, 0, 0, 0, 0},
			new List<int>(){2, 2, 2, 2, 2},
			new List<int>(){0, 1, 2, 1, 0},
			new List<int>(){2, 1, 0, 1, 2},
			new List<int>(){0, 0, 1, 2, 2},
			new List<int>(){2, 2, 1, 0, 0},
			new List<int>(){1, 0, 1, 2, 1},
			new List<int>(){1, 2, 1, 0, 1},
			new List<int>(){0, 1, 1, 1, 2},
			new List<int>(){2, 1, 1, 1, 0},
			new List<int>(){1, 0, 0, 1, 2},
			new List<int>(){1, 2, 2, 1, 0},
			new List<int>(){1, 1, 0, 1, 2},
			new List<int>(){1, 1, 2, 1, 0},
			new List<int>(){0, 0, 1, 2, 1},
			new List<int>(){2, 2, 1, 0, 1},
			new List<int>(){0, 1, 0, 1, 2},
			new List<int>(){2, 1, 2, 1, 0},
			new List<int>(){0, 0, 2, 0, 0},
			new List<int>(){2, 2, 0, 2, 2},
			new List<int>(){0, 2, 0, 2, 0},
			new List<int>(){2, 0, 2, 0, 2},
			new List<int>(){0, 2, 2, 2, 0},
			new List<int>(){2, 0, 0, 0, 2},
			new List<int>(){1, 0, 2, 0, 1},
			new List<int>(){1, 2, 0, 2, 1},
			new List<int>(){0, 2, 1, 2, 0},
			new List<int>(){2, 0, 1, 0, 2},
			new List<int>(){1, 0, 0, 0, 1},
		};

		public State SlotsState { get; private set; }
		public WheelBonusState WheelBonusState { get; private set; }
		public PickBonusState PickBonusState { get; private set; }

		/// <summary>
		/// Only a State replaces SlotsState; any other state type is ignored without error.
		/// </summary>
		public override void SetState(IGameModelsState newState)
		{
			if (newState is State)
			{
				SlotsState = (State)newState;
			}
		}

		/// <summary>
		/// Only the name "SlotsState" is resolved; the wheel and pick states are reached through
		/// their properties, and any other name gives null.
		/// </summary>
		public override IGameModelsState GetState(string stateName)
		{
			switch (stateName)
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

		/// <summary>
		/// Returns the shared static list itself, so changes made by a caller affect every
		/// instance.
		/// </summary>
		public override List<List<int>> GetSlotPaylines()
		{
			return PAYLINES;
		}

		/* extra functions to save the possible remainder bonus */
		public long[] possibleRemainderBonus { get; private set; }

		public void SetRemainderBonusGame(long chipsLeft)
		{
			possibleRemainderBonus = new long[] { chipsLeft };
		}

		public bool HasRemainingBonus()
		{
			return possibleRemainderBonus != null && possibleRemainderBonus.Length > 0;
		}

		/// <summary>
		/// One-shot: after SetRemainderBonusGame(500), RedeemRemainingBonus() returns 500 and
		/// clears the slot, so a second call returns 0 and HasRemainingBonus becomes false.
		/// </summary>
		public long RedeemRemainingBonus()
		{
			long resultValue = HasRemainingBonus() ? possibleRemainderBonus[0] : 0;
			possibleRemainderBonus = null;
			return resultValue;
		}
	}
}
