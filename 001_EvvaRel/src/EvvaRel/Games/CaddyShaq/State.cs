using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.CaddyShaq;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	/// <summary>
	/// Slots state of the golf game: besides the reels and free spins it keeps the running Shaq
	/// spins, the course (par and length of each hole) and the holes played so far.
	/// </summary>
	public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
		/// <summary>
		/// One hole of the course: its par and how many positions long it is.
		/// </summary>
		public sealed class HoleData
		{
			public int Par;
			public int Positions;
		}

		/// <summary>
		/// One hole played: swings taken, chips and free spins won.
		/// </summary>
		public sealed class HoleHistory
		{
			public int Swings;
			public long Chips;
			public int FreeSpins;
		}

		public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
		{
			ShaqSpinState = gameStateDto.ShaqSpinState;
			// Holes are numbered from 1; a hole missing from the map leaves its slot empty.
			CourseHoleData = gameStateDto.HoleToParAndLength == null
				? new HoleData[0]
				: gameStateDto.HoleToParAndLength.OrderBy(entry => entry.Key).Select(entry => new HoleData { Par = entry.Value[0], Positions = entry.Value[1] }).ToArray();
			UpdateHoleHistory(gameStateDto.PlayToCourseCompletion == null ? null : gameStateDto.PlayToCourseCompletion.HoleToSwingCountChipsFS);
		}

		public ShaqSpinStateDTO[] ShaqSpinState { get; private set; }
		public HoleData[] CourseHoleData { get; private set; }
		public HoleHistory[] CourseHoleHistory { get; private set; }

		/// <summary>
		/// Replaces the holes played with the server's map of hole number to swings, chips and
		/// free spins, in hole order; no map means no hole played yet.
		/// </summary>
		public void UpdateHoleHistory(IDictionary<int, int[]> holeToSwingCountChipsFS)
		{
			CourseHoleHistory = holeToSwingCountChipsFS == null
				? new HoleHistory[0]
				: holeToSwingCountChipsFS.OrderBy(entry => entry.Key).Select(entry => new HoleHistory { Swings = entry.Value[0], Chips = entry.Value[1], FreeSpins = entry.Value[2] }).ToArray();
		}

		private static List<ISlotsModelComponent> GetModelComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new GolfBonusInProgressComponent("CaddyShaq", BonusModelUpdater.ActivateAndInitBonus)
			};
		}

		private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
		{
			var stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
			stateBuilder.SetFreeSpinState(gameStateDto.FreeSpinState == null
				? null
				: gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers)).ToArray());
			return stateBuilder;
		}
	}
}
