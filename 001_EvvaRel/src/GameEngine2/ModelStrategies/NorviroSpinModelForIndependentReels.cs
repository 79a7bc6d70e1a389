using GameEngine2;
using GameEngine2.DataStrategies.network;
using GameEngine2.ModelStrategies;
using DorveRo.ZalvaRia.Mobile.Network.Models.Games.SlotsModels;
using ZalvaRiaMobileUnity.SlotsModels;


namespace GameEngine2.ModelStrategies
{
    /// <summary>
    /// Spin model for independent reels; adds nothing to SpinModelStrategy.
    /// </summary>
    public class NorviroSpinModelForIndependentReels : SpinModelStrategy
    {

    }
}
