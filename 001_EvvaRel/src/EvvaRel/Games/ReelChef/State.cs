/*
 * Builds this game's slots state from the initial GameStateDTO. It adds a free-spin state and
 * components that pass any in-progress wheel or pick bonus to BonusModelUpdater when MetaData
 * calls CheckBonusGame.
 */
using System.Linq;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.ReelChef;
using EvvaRel.Framework;

namespace EvvaRel.Games.ReelChef
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(GameStateDTO gameStateDto)
            : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
        }

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            List<ISlotsModelComponent> list = new List<ISlotsModelComponent>
            {
                new ChoiceBasedAccumFreeSpinModel(),
                new WheelBonusInProgressComponent("Reelchef", BonusModelUpdater.ActivateAndInitBonus),
                new PickBonusInProgressComponent("Reelchef", BonusModelUpdater.ActivateAndInitBonus)
            };
            return list;
        }

        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            StateBuilder stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
            // A null FreeSpinState array gives null, and null entries stay null. Each Selection
            // string is wrapped in a one-element list for the FreeSpinState constructor.
            FreeSpinState[] fs = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers, new List<string>{entry.Selection})).ToArray();
            stateBuilder.SetFreeSpinState(fs);
            return stateBuilder;
        }
    }
}
