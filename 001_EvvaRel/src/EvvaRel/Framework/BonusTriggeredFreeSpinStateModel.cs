namespace EvvaRel.Framework
{
	using System.Collections.Generic;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
	using DorveRo.Network;

	/// <summary>
	/// Used for super games, to store the state of a free spin bonus
	/// </summary>
	public class BonusTriggeredFreeSpinStateModel : SlotsBonusComponent
	{

		/// <summary>
		/// FreeSpinState is never assigned in this class, so HasTriggered returns false and GetData
		/// returns null unless a subclass sets the state.
		/// </summary>
		public BonusTriggeredFreeSpinStateModel()
		{

		}

		public FreeSpinPackage FreeSpinState { get; private set; }

		public override bool HasTriggered()
		{
			return FreeSpinState != null;
		}

		public override string GetName()
		{
			return "FreeSpinState";
		}

		public override object GetData()
		{
			return FreeSpinState;
		}

		/// <summary>
		/// Intentionally empty: this model takes its data in ApplyState from
		/// BonusFreeSpinsSpinResult, not from the server dictionary.
		/// </summary>
		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			//Purely turns server state into helper state
		}

		/// <summary>
		/// Applies the state.
		/// </summary>
		/// <param name="stateModifier">A SpinResult (for real-time display of game),
		/// or a HistoricalState (for replay of state of a specific past spin).</param>
		/// <param name="slotsState">The current state of the game engine.</param>
		public virtual void ApplyState(SpinResult stateModifier, State slotsState)
		{
			//This is added to state, in case the player quits mid game (after bonus comes in)
			BonusFreeSpinsSpinResult comp = stateModifier.getComponent<BonusFreeSpinsSpinResult>();
			// Only the instant package is applied; a spin without that component or without the
			// package leaves the state untouched.
			if (comp != null && comp.FreeSpinsTriggerInstant != null)
			{
				slotsState.ApplyFreeSpinPackageToState(comp.FreeSpinsTriggerInstant);
			}
		}

    }
}
