/*
 * Extends the shared slots state with this game's sector bonus and dig bonus completion.
 * Construction converts the DTO's free-spin entries and attaches a free-spin model plus the
 * dig-bonus in-progress component. Spin results update SectorBonus before the base state applies
 * them.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.CrystalPlanet;
using System.Linq;

namespace EvvaRel.Games.CrystalPlanet
{
	public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
		public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
		{
		}

		public SectorBonusDTO SectorBonus { get; set; }

        /// <summary>
        /// SectorBonus changes only when the spin triggered one, taking the first entry; otherwise
        /// the previous value stays. This update happens before base.ApplySpinResult runs.
        /// </summary>
        public override void ApplySpinResult(ISpinResult result)
		{
            if ((result as SpinResult).RSE != null)
            {
                if ((result as SpinResult).RSE.SectorBonusTriggered != null && (result as SpinResult).RSE.SectorBonusTriggered.Any())
                {
                    SectorBonus = (result as SpinResult).RSE.SectorBonusTriggered[0];
                }
            }

            base.ApplySpinResult(result);
        }

		/// <summary>
		/// Only the first possible free-spin package is applied; with none, null is passed to
		/// ApplyFreeSpinPackageToState.
		/// </summary>
		public void ApplyDigBonusCompletion(DigBonusAdvanceResponseDTO completionData)
		{
			ApplyFreeSpinPackageToState((completionData.PossibleFreeSpinsTriggered == null || completionData.PossibleFreeSpinsTriggered.Length == 0) ? null : new FreeSpinPackage(completionData.PossibleFreeSpinsTriggered[0]));
		}

		private static List<ISlotsModelComponent> GetModelComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new BonusTriggeredFreeSpinStateModel(),
				new DigBonusInProgressComponent("CrystalPlanet", BonusModelUpdater.ActivateAndInitBonus)
			};
		}

		private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
		{
			var builder = new StateBuilder(
				gameStateDto.Common,
				gameStateDto.SymbolsAtIndexPosition,
				gameStateDto.ValidPaylineWagers,
				gameStateDto.ReelsBySymbolIndex,
				gameStateDto.WinCelebrationThresholds,
				gameStateDto);
			// Null entries stay null so indexes match the DTO, and a null FreeSpinState array
			// passes null to the builder.
			var freespins = (gameStateDto.FreeSpinState == null) ? null : gameStateDto.FreeSpinState.Select((entry) => (entry == null) ? null : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers)).ToArray();
			builder.SetFreeSpinState(freespins);
			return builder;
		}
	}
}
