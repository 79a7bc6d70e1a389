using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Holds the counter symbols of one match category and resets them together.
	/// </summary>
	public class GE2MatchIncrementSymbolManager : AGE2MatchIncrementSymbolManager
	{
		public bool DebugOutput { get; set; }

		public override string MatchCategory { get; set; }

		public override List<AGE2MatchDisplaySymbol> MatchIncrementSymbols { get; set; }

		public virtual IEnumerator Reset()
		{
			if (MatchIncrementSymbols != null)
			{
				foreach (AGE2MatchDisplaySymbol symbol in MatchIncrementSymbols)
				{
					yield return StartCoroutine(symbol.Reset());
				}
			}
		}
	}
}
