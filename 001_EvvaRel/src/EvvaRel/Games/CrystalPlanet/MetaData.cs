/*
 * Builds this slot's client-side game model from the server's GameStateDTO and exposes the fixed
 * 3x5, 30-line layout. The constructor copies the first mid-game and sector bonus entries into
 * DigBonusState and SlotsState and registers itself with GameManagerBase. Only after that does it
 * let SlotsState check for a pending bonus, whose callbacks read the registration back. GetState
 * and SetState give other code access to SlotsState by name.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.CrystalPlanet;
using System;
using System.Linq;
using System.Diagnostics;

namespace EvvaRel.Games.CrystalPlanet
{
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
        public const int ROWS = 3;
        public const int COLUMNS = 5;
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 30;
        /// <summary>
        /// Stays 0 unless the first MidGame entry has a non-empty SymbolCount, in which case its
        /// first value is used.
        /// </summary>
        public int BonusSymbolCount { get; private set; }
		public List<MidGameStateDTO> MidGame { get; private set; }
        public List<SectorBonusDTO> SectorBonus { get; private set; }

        public MetaData(GameStateDTO gameStateDto)
        {
            // Set before the null check, so a missing DTO still leaves the slots game as the one
            // to launch.
            GameToLaunch = ConfigManager.Config.GetGameName("CrystalPlanet", CommonConfig.CommonGameTypes.Slots);

            // On a null DTO the early return leaves Common, DigBonusState and SlotsState unset and
            // skips registration with GameManagerBase.
            if (gameStateDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
                return;
            }

            Common = gameStateDto.Common;
            MidGame = (gameStateDto.MidGame == null) ? null : gameStateDto.MidGame.ToList();
            if (MidGame != null && MidGame.Count != 0)
            {
                if (MidGame[0].SymbolCount != null && MidGame[0].SymbolCount.Length != 0)
                {
                    BonusSymbolCount = MidGame[0].SymbolCount[0];
                }
            }

            // Each link of the chain is checked, so DigBonusState is always created, with null
            // input when there is no in-bonus entry.
            MidGameBonusStateDTO midGameBonusStateDto = null;
            if ( gameStateDto.MidGame != null &&
                gameStateDto.MidGame.Length != 0 &&
                gameStateDto.MidGame[0].InBonus != null &&
                gameStateDto.MidGame[0].InBonus.Length != 0 )
            {
                midGameBonusStateDto = gameStateDto.MidGame[0].InBonus[0];
            }
            DigBonusState = new DigBonusState(midGameBonusStateDto);

            SlotsState = new State(gameStateDto);

            // Only the first sector bonus reaches SlotsState; the full list stays on this object.
            SectorBonus = (gameStateDto.SectorBonus == null) ? null : gameStateDto.SectorBonus.ToList();
            if (SectorBonus != null && SectorBonus.Count > 0)
            {
                SlotsState.SectorBonus = SectorBonus[0];
            }

            // Must come before CheckBonusGame, because BonusModelUpdater fetches this object
            // through GameManagerBase.GetInstance().GetMetaData() and casts it to MetaData.
            GameManagerBase.GetInstance().SetMetaData(this);

            // With no free spins pending, bonus triggers go to ActivateAndInitBonus; with any
            // FreeSpinState entry they go to ActivateAndInitFreeSpins instead.
            if (SlotsState.FreeSpinState == null || SlotsState.FreeSpinState.Length == 0)
            {
                SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
            }
            else
            {
                SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitFreeSpins);
            }
        }

		/// <summary>
		/// Static, so every MetaData instance returns the same display config object.
		/// </summary>
		private static DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.PaylineDisplayConfig paylinesConfig = new DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

        /// <summary>
        /// Thirty entries, matching NUM_PAYLINES, with five values each, matching COLUMNS. Every
        /// value lies within 0 to ROWS - 1.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>()
        {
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
			new List<int>() { 1, 0, 0, 0, 1 }
        };

        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
		{
			return paylinesConfig;
		}

		/// <summary>
		/// Returns the shared static list itself, so a caller that edits it changes the paylines
		/// for every instance.
		/// </summary>
		public override List<List<int>> GetSlotPaylines()
		{
			return PAYLINES;
		}

        public DigBonusState DigBonusState { get; private set; }
        public State SlotsState { get; private set; }

        /// <summary>
        /// Matching is case-insensitive, and only "slotsstate" is recognised; any other name
        /// returns null.
        /// </summary>
        public override IGameModelsState GetState(string stateName)
        {
            switch (stateName.ToLowerInvariant())
            {
                case "slotsstate":
                    return SlotsState;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Anything that is not a slots-model State is ignored, and SlotsState keeps its value.
        /// </summary>
        public override void SetState(IGameModelsState newState)
        {
            if (newState is global::DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
                SlotsState = (State)newState;
        }
    }
}
