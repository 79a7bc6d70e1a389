using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Base of a match counter symbol of a pick match game: the symbol shown once MatchCount picks
	/// of its match category have been made.
	/// </summary>
	public abstract class AGE2MatchDisplaySymbol : AViewStrategy
	{
		public abstract int MatchCount { get; set; }

		public abstract GameObject MatchDisplaySymbolObject { get; set; }

		public abstract IEnumerator Reveal();

		public abstract IEnumerator Reset();
	}
}
