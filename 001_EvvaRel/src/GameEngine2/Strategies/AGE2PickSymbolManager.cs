using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Base of a pick game's symbol manager: the steps the sequences run over all pick symbols
	/// (enable, show, reveal, and their recovery forms when the game is resumed).
	/// </summary>
	public abstract class AGE2PickSymbolManager : AViewStrategy
	{
		/// <summary>
		/// Called with the picked symbol's name, tag and display position.
		/// </summary>
		public delegate void PickSymbolSelected(string name, string tag, int displayPosition);

		public abstract List<AGE2PickSymbol> PickSymbols { get; set; }

		public abstract IEnumerator Enable(string[] stringParams);

		public abstract IEnumerator EnableByState(PickIndexPair[] pickHistory);

		public abstract IEnumerator ShowSymbol(string[] stringParams);

		public abstract IEnumerator ShowValue(string[] stringParams);

		public abstract IEnumerator ShowValueByState(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory);

		public abstract IEnumerator Reset();

		public abstract IEnumerator RevealSelected(PickValue[] pickValues, int pickIndex, int displayPosition, float waitBeforeReveal, float waitAfterReveal);

		public abstract IEnumerator RevealAllSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal);

		public abstract IEnumerator RecoverRevealAllSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal);

		public abstract IEnumerator RevealAllNotSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal);

		public abstract IEnumerator RecoverRevealAllNotSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal);
	}
}
