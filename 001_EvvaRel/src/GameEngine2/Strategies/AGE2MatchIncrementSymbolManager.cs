using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Base of the manager of one match category's counter symbols.
	/// </summary>
	public abstract class AGE2MatchIncrementSymbolManager : AViewStrategy
	{
		public abstract string MatchCategory { get; set; }

		public abstract List<AGE2MatchDisplaySymbol> MatchIncrementSymbols { get; set; }
	}
}
