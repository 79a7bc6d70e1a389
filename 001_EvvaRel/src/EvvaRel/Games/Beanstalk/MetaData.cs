/*
 * Builds Beanstalk's game metadata from the server's state DTO and registers it with GameManager.
 * It also holds the fixed board layout: 3 rows by 5 columns, 40 paylines shown 30 per page.
 * PAYLINES gives each line's row for every column. GetState serves the slot state under the name
 * "SlotsState"; SetState replaces it.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Beanstalk;
using Trace = System.Diagnostics.Trace;

namespace EvvaRel.Games.Beanstalk
{
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
		public State SlotsState { get; private set; }

		/// <summary>
		/// These hide the base constants with new, so code typed against the base class still reads
		/// the base values, not these.
		/// </summary>
		public new const int ROWS = 3;
		public new const int COLUMNS = 5;
		public new const int PAYLINE_PER_PAGE = 30;
		public new const int NUM_PAYLINES = 40;
		/// <summary>
		/// One static config is built once from the constants above and shared by every instance.
		/// </summary>
		static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

		public MetaData (GameStateDTO gameStateDto)
		{
			GameToLaunch = ConfigManager.Config.GetGameName("Beanstalk", CommonConfig.CommonGameTypes.Slots);

			// With a null DTO, only GameToLaunch is set. Common and SlotsState stay unset, the
			// object is never registered, and GetState("SlotsState") returns null.
			if (gameStateDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), this.GetType()));
				return;
			}
			
			Common = gameStateDto.Common;
			SlotsState = new State(gameStateDto);
			
			// SlotsState is assigned before registration, so GameManager never receives this
			// object without its state. The bonus check runs after both.
			GameManager.GetInstance().SetMetaData(this);
			
			// check for any bonus games
			SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
		}

		public override void SetState (IGameModelsState newState)
		{
			// Any other state type is ignored, so the current SlotsState stays in place.
			if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
			{
				SlotsState = (State)newState;
			}
		}

		public override IGameModelsState GetState(string stateName)
		{
			switch(stateName)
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

		/// <summary>
		/// Each row lists a row index (0 to 2) for each of the 5 columns. For example, {0, 1, 2, 1,
		/// 0} goes down to row 2 at the middle column and back up. The list is static and handed
		/// out by reference, so a change made by any caller affects all instances.
		/// </summary>
		static List<List<int>> PAYLINES = new List<List<int>>
		{
			new List<int> { 1, 1, 1, 1, 1 },
			new List<int> { 0, 0, 0, 0, 0 },
			new List<int> { 2, 2, 2, 2, 2 },
			new List<int> { 0, 1, 2, 1, 0 },
			new List<int> { 2, 1, 0, 1, 2 },
			new List<int> { 0, 0, 1, 2, 2 },
			new List<int> { 2, 2, 1, 0, 0 },
			new List<int> { 1, 0, 1, 2, 1 },
			new List<int> { 1, 2, 1, 0, 1 },
			new List<int> { 0, 1, 1, 1, 2 },
			new List<int> { 2, 1, 1, 1, 0 },
			new List<int> { 1, 0, 0, 1, 2 },
			new List<int> { 1, 2, 2, 1, 0 },
			new List<int> { 1, 1, 0, 1, 2 },
			new List<int> { 1, 1, 2, 1, 0 },
			new List<int> { 0, 0, 1, 2, 1 },
			new List<int> { 2, 2, 1, 0, 1 },
			new List<int> { 0, 1, 0, 1, 2 },
			new List<int> { 2, 1, 2, 1, 0 },
			new List<int> { 0, 0, 2, 0, 0 },
			new List<int> { 2, 2, 0, 2, 2 },
			new List<int> { 0, 2, 0, 2, 0 },
			new List<int> { 2, 0, 2, 0, 2 },
			new List<int> { 0, 2, 2, 2, 0 },
			new List<int> { 2, 0, 0, 0, 2 },
			new List<int> { 1, 0, 2, 0, 1 },
			new List<int> { 1, 2, 0, 2, 1 },
			new List<int> { 0, 2, 1, 2, 0 },
			new List<int> { 2, 0, 1, 0, 2 },
			new List<int> { 1, 0, 0, 0, 1 },
			new List<int> { 1, 2, 2, 2, 1 },
			new List<int> { 0, 1, 0, 1, 0 },
			new List<int> { 2, 1, 2, 1, 2 },
			new List<int> { 2, 1, 0, 0, 1 },
			new List<int> { 0, 1, 2, 2, 1 },
			new List<int> { 1, 0, 1, 0, 1 },
			new List<int> { 1, 2, 1, 2, 1 },
			new List<int> { 0, 2, 0, 1, 2 },
			new List<int> { 2, 0, 2, 1, 0 },
			new List<int> { 0, 2, 1, 0, 1 }
		};

		public override List<List<int>> GetSlotPaylines()
		{
			return PAYLINES;
		}
	}

	static class BonusModelUpdater
	{
		/// <summary>
		/// The empty body means any bonus game found by CheckBonusGame during construction triggers
		/// no action.
		/// </summary>
		public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
		{
		}
	}
}
