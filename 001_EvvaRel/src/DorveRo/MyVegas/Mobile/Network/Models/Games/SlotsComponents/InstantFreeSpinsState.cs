/*
 * State component that adds an instant free-spin package from a spin result to the slots free-spin
 * state, and reads nothing itself from a dictionary.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using System.Collections.Generic;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents
{
    public class InstantFreeSpinsState : ISlotsModelComponent, ISlotsStateComponent
    {
        public InstantFreeSpinsState()
        {
        }

        public string GetName()
        {
            return "InstantFreeSpins";
        }

        public object GetData()
        {
            return this;
        }


        /// <summary>
        /// Does nothing when the spin result has no InstantFreeSpinsSpinResult component, or when
        /// that component kept no package. Otherwise slotsState.ApplyFreeSpinPackageToState
        /// receives the package.
        /// </summary>
        public virtual void ApplyState(ISpinResult stateModifier, State slotsState)
        {
            var instantFreeSpins = stateModifier.getComponent<InstantFreeSpinsSpinResult>();
            if (instantFreeSpins != null && instantFreeSpins.FreeSpinsTriggerInstant != null)
            {
                slotsState.ApplyFreeSpinPackageToState(instantFreeSpins.FreeSpinsTriggerInstant);
            }
        }

        /// <summary>
        /// Empty because this component has no fields of its own to parse.
        /// </summary>
        public virtual void FromDictionary(IDictionary<string, object> dictionary)
        {
        }
    }
}
