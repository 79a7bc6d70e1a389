/*
 * Declares a spin model for independent reels that adds nothing to SpinModelStrategy.
 */
using GameEngine2;
using GameEngine2.ModelStrategies;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;


namespace GameEngine2.ModelStrategies
{
    public class NorviroSpinModelForIndependentReels : SpinModelStrategy
    {

    }
}
