/*
 * Slot model components expose a name and data and load from a dictionary; state components also
 * apply a spin result to a state.
 */
using System.Collections.Generic;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents
{
	public interface ISlotsModelComponent
	{
		string GetName();
		object GetData();
		void FromDictionary(IDictionary<string, object> dictionary);
	}

	public interface ISlotsStateComponent : ISlotsModelComponent
	{
		void ApplyState(SlotsModels.ISpinResult stateModifier, SlotsModels.State state);
	}
}
