/*
 * Holds this game's slot state, built from the server's GameStateDTO. Static helpers run before
 * the base constructor to turn the DTO into a StateBuilder and a component list. The constructor
 * body then keeps the DTO's known selections and facing-choice data. ApplySpinResult stores each
 * result, counts active free spins down, and drops the free spin state once it runs out.
 */
namespace EvvaRel.Games.MirageWildlife
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using EvvaRel.Framework;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using DorveRo.Network.Models.Games.MirageWildlife;

    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {    
        public State(GameStateDTO gameStateDto)
            : base(State.GetStateBuilder(gameStateDto), State.GetModelComponents())
        {
            if (gameStateDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), this.GetType()));
                return;
            }
            this.KnownSelections = gameStateDto.KnownSelections;
            this.FacingChoiceState = gameStateDto.FacingChoiceState;
        }

        public Dictionary<string, FacingChoiceSelection> KnownSelections
        {
            get;
            protected set;
        }

        public FacingChoiceDTO[] FacingChoiceState
        {
            get;
            protected set;
        }

        public override void ApplySpinResult(ISpinResult result)
        {
            this.LastSpinResult = result;
            if (this.HasFreeSpinActive())
            {
                // Only the first entry is decremented, and when it reaches zero the whole array is
                // cleared. With 1 spin remaining, a spin takes it to 0 and FreeSpinState becomes
                // null.
                this.FreeSpinState[0].applyFreeSpinDelta(-1);
                if (this.FreeSpinState[0].NumRemainingFreeSpins == 0)
                {
                    this.FreeSpinState = null;
                }
            }
        }

       /// <summary>
       /// Builds a new list on each call, holding only the instant free spins component.
       /// </summary>
       private static List<ISlotsModelComponent> GetModelComponents()
        {
            return new List<ISlotsModelComponent>
            {
                new InstantFreeSpinsState()
            };
        }

        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            StateBuilder builder = new StateBuilder(
                gameStateDto.Common,
                gameStateDto.SymbolsAtIndexPosition,
                gameStateDto.ValidPaylineWagers,
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto
            );
            // A null array stays null, and null entries stay null. Each other entry's single
            // Selection string is wrapped in a one-element list.
            FreeSpinState[] freeSpins = gameStateDto.FreeSpinState == null ? null :
                gameStateDto.FreeSpinState.Select(
                    entry => entry == null ? null : 
                    new FreeSpinState(
                        entry.AmountWonInBatchSoFar,
                        entry.NumRemainingFreeSpins,
                        entry.OriginalTotalFreeSpins,
                        entry.RequiredWager,
                        entry.SampleCompliantFreeSpinWagers,
                        new List<string>
                        {
                            entry.Selection
                        })).ToArray();
            builder.SetFreeSpinState(freeSpins);
            // The padding values from the DTO pass through unchanged.
            builder.SetSpinResultPaddingBefore(gameStateDto.SpinResultPaddingBefore);
            builder.SetSpinResultPaddingAfter(gameStateDto.SpinResultPaddingAfter);

            return builder;
        }
    }
}
