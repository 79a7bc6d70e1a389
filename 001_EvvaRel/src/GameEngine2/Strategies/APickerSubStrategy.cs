/*
 * Base for pluggable pick-game logic; its default Init registers the "PickNetworkStrategy" network
 * strategy, and subclasses supply values, displays, remaining-pick counts, claim requests and
 * plaque text.
 */
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public abstract class APickerSubStrategy : AViewStrategy
	{		
		public virtual IEnumerator Init()
		{
			NetworkController.GetInstance().addNetworkStrategy("PickNetworkStrategy");
			
			yield return null;
		}
		
		/// <summary>
		/// Receives the value built by earlier sub-strategies in the chain and returns the value to
		/// pass on.
		/// </summary>
		public abstract string GetNextPickValue(string value);
		public abstract List<string> GetUnpickedValues(List<string> values);
		public abstract void DisplayPickValue(ASlotSymbolStrategy slotSymbol, string pickValue);
		public abstract int GetPicksRemaining();
		public abstract IEnumerator SendPickClaimRequest();
		public abstract IEnumerator SetAwardPlaqueMessages();
	}
}
