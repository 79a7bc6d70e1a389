/*
 * Builds the Evmelor2 slots state by giving the base class a StateBuilder filled from a
 * GameStateDTO and a fixed list of components: the instant free-spins state and the in-progress
 * dice bonus component, which is wired to BonusModelUpdater.
 */
namespace EvvaRel.Games.EvmelorTwo
{
  using System.Collections.Generic;
  using System.Linq;

  using DorveRo.Network.Models.Games.Evmelor2;
  using StateBuilder = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.StateBuilder;

  public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
  {
    public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
    {}

    static List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent> GetModelComponents()
    {
      // A new list is built for each State, so no two states share component instances or their
      // loaded bonus data.
      return new List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent>
      {
        new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsState(),
        new DiceBonusInProgressComponent("Evmelor2", BonusModelUpdater.ActivateAndInitBonus)
      };
    }

    static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
    {
      // gameStateDto is used without a null check; MetaData builds a State only after its own null
      // check.
      var stateBuilder = new StateBuilder(
              gameStateDto.Common,
              gameStateDto.SymbolsAtIndexPosition,
              gameStateDto.ValidPaylineWagers,
              gameStateDto.ReelsBySymbolIndex,
              gameStateDto.WinCelebrationThresholds,
              gameStateDto);

      // A null FreeSpinState array stays null, and each null entry stays null in its place, so
      // positions are kept.
      stateBuilder.SetFreeSpinState(
              gameStateDto.FreeSpinState == null
                ? null
                : gameStateDto.FreeSpinState.Select(
                    entry => entry == null
                      ? null
                      : new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinState(entry))
                .ToArray());
      return stateBuilder;
    }
  }
}
