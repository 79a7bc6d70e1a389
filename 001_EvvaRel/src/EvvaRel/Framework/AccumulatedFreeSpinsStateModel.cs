namespace EvvaRel.Framework
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
	using DorveRo.Network;

	/// <summary>
	/// Supports accumulation of various icons/symbols rolled during gameplay.
	/// </summary>
	public class AccumulatedFreeSpinsStateModel : ISlotsModelComponent, ISlotsStateComponent
	{
		public AccumulatedFreeSpinsStateModel()
		{

		}

		[JsonProperty]
		public int FreeSpinAccumulatorSymbols { get; protected set; }

		public string GetName()
		{
			return "FreeSpinAccumulatorSymbols";
		}

		public object GetData()
		{
			return FreeSpinAccumulatorSymbols;
		}

		/// <summary>
		/// Applies the state.
		/// </summary>
		/// <param name="stateModifier">A SpinResult (for real-time display of game),
		/// or a HistoricalState (for replay of state of a specific past spin).</param>
		/// <param name="slotsState">The current state of the game engine.</param>
		public virtual void ApplyState(ISpinResult stateModifier, State slotsState)
		{
			// Accumulated symbols only count when no award happens on this spin; an award resets
			// the total to zero.
			int amountAccumulated = 0;
			bool isAwarded = false;

			// A spin with no accumulator component leaves the total unchanged, because zero is
			// added below.
			AccumulatedFreeSpinsSpinResult comp = stateModifier.getComponent<AccumulatedFreeSpinsSpinResult>();
			if (comp != null)
			{
				// The result stores -1 when the server sent no single value, so only positive
				// counts are added.
				if (comp.AccumulatedSymbols > 0)
				{
					amountAccumulated += comp.AccumulatedSymbols;
				}

				// The accumulated trigger takes precedence: when both packages are present, only
				// this one is applied.
				if (comp.FreeSpinsTriggerFromAccumulated != null)
				{
					isAwarded = true;
					slotsState.ApplyFreeSpinPackageToState(comp.FreeSpinsTriggerFromAccumulated);
				}
				else if (comp.FreeSpinsTriggerInstant != null)
				{
					isAwarded = true;
					slotsState.ApplyFreeSpinPackageToState(comp.FreeSpinsTriggerInstant);
				}
			}

			// For example, a total of 3 plus 2 new symbols gives 5, but if either package was
			// awarded the total becomes 0 instead.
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

		/// <summary>
		/// A missing key resets the total to zero rather than keeping the previous value.
		/// </summary>
		public virtual void FromDictionary(IDictionary<string, object> dictionary)
		{
			if (dictionary.ContainsKey("FreeSpinAccumulatorSymbols"))
			{
				FreeSpinAccumulatorSymbols = dictionary.GetInt("FreeSpinAccumulatorSymbols");
			}
			else
			{
				FreeSpinAccumulatorSymbols = 0;
			}
		}
	}
}
