/*
 * Declares the five coroutine steps of a Golden Goose symbol effect, each driven by a string
 * parameter array and implemented by subclasses.
 */
using System.Collections;
using System.Collections.Generic;

using GameEngine2;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public abstract class AGooseSymbolEffectStrategy : AViewStrategy
	{
		public abstract IEnumerator ConfigureSymbols (string[] stringParams);
		public abstract IEnumerator PlayAnimation (string[] stringParams);
		public abstract IEnumerator SetSymbolLayer (string[] stringParams);
		public abstract IEnumerator ShowActiveWinText (string[] stringParams);
		public abstract IEnumerator ShowAllWinText (string[] stringParams);
	}
}
