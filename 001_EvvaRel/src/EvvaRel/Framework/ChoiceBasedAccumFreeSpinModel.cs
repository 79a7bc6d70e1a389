/*
 * Keeps the running accumulator count between spins for a game where free spins come from a player
 * choice. FromDictionary restores the count and the offered choices from saved state. ApplyState
 * then runs with each spin's ChoiceBasedAccumFreeSpinResult and either resets the count when an
 * award is present or adds the spin's positive symbol count to it. clearChoices relies on
 * FromDictionary having created the list.
 */
namespace EvvaRel.Framework
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using DorveRo.Network;

    public class ChoiceBasedAccumFreeSpinModel : AccumulatedFreeSpinsStateModel
    {
        public ChoiceBasedAccumFreeSpinModel()
        {
        }

		[JsonProperty]
        public List<FreeSpinChoice> freeSpinChoices { get; private set; }

		public override void ApplyState(ISpinResult stateModifier, State slotsState)
		{
			int amountAccumulated = 0;
			bool isAwarded = false;

			ChoiceBasedAccumFreeSpinResult comp = stateModifier.getComponent<ChoiceBasedAccumFreeSpinResult>();
			if (comp != null)
			{
				if (comp.AccumulatedSymbols > 0)
				{
					amountAccumulated += comp.AccumulatedSymbols;
				}

				// Unlike the base class, the instant package and the choice are tested separately,
				// so both set the award flag and both can occur on one spin. Only the instant
				// package is applied to the engine state.
				if (comp.FreeSpinsTriggerInstant != null)
				{
					isAwarded = true;
					slotsState.ApplyFreeSpinPackageToState(comp.FreeSpinsTriggerInstant);
				}

				if (comp.freeSpinChoiceActivated)
				{
					isAwarded = true;
					
					if (amountAccumulated <= 0)
					{
						amountAccumulated = 5 - FreeSpinAccumulatorSymbols;
					}
				}
			}

			if (isAwarded)
			{
				//Were awarded free spins - clear the accumulator
				FreeSpinAccumulatorSymbols = 0;
			}
			else
			{
				//Else we'll update the accumulator for next spin
				FreeSpinAccumulatorSymbols += amountAccumulated;
			}
		}

		public void clearChoices()
		{
			freeSpinChoices.Clear();
		}
		
		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			// The list is created up front so it is empty, not null, when no choices are saved.
			freeSpinChoices = new List<FreeSpinChoice>();
			
			if (dictionary.ContainsKey("FreeSpinAccumulatorSymbols"))
			{
				FreeSpinAccumulatorSymbols = dictionary.GetInt("FreeSpinAccumulatorSymbols");
			}
			else
			{
				FreeSpinAccumulatorSymbols = 0;
			}

			if (dictionary.ContainsKey("FreeSpinChoiceAvailable"))
			{
				object[] freeSpinChoice = dictionary.GetEnumerable("FreeSpinChoiceAvailable").ToArray();

				if (freeSpinChoice.Length > 0)
				{
					freeSpinChoices = new List<FreeSpinChoice>();

					object[] choices =
						freeSpinChoice[0].AsObjectDictionary()
										 .GetEnumerable("Choices").ToArray();
					for (int i = 0; i < choices.Length; ++i)
					{
						freeSpinChoices.Add(
							new FreeSpinChoice(
								choices[i].AsObjectDictionary()
							)
						);
					}
				}
			}
		}
	}
}
