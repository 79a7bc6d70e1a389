/*
 * Sets up the Dragons Wealth pick network flow so that pick requests go to the
 * "FreeSpinChoiceAdvance" endpoint with a body built by DragonsWealthPickGameNetworkModelHelper.
 */
using UnityEngine;

using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using GameEngine2.NetworkStrategies;

namespace GameEngine2.NetworkStrategies
{
    class DragonsWealthPickGameNetworkStrategy : GE2PickGameNetworkStrategy
    {
        protected override void DoStart()
        {
            PickRequestEndpoint = "FreeSpinChoiceAdvance";
            NetworkModelHelper = new GameEngine2.ModelStrategies.DragonsWealthPickGameNetworkModelHelper();
            // Init is called only after the helper is assigned, on the new instance.
            NetworkModelHelper.Init();
        }
    }
}
