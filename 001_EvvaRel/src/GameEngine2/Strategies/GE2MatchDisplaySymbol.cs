using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// A match counter symbol: hidden from Init until revealed, hidden again by Reset.
	/// </summary>
	public class GE2MatchDisplaySymbol : AGE2MatchDisplaySymbol
	{
		public override int MatchCount { get; set; }

		public override GameObject MatchDisplaySymbolObject { get; set; }

		public void Init()
		{
			DoInit();
		}

		protected virtual void DoInit()
		{
			MatchDisplaySymbolObject.SetActive(false);
		}

		public override IEnumerator Reveal()
		{
			MatchDisplaySymbolObject.SetActive(true);
			yield return null;
		}

		public override IEnumerator Reset()
		{
			MatchDisplaySymbolObject.SetActive(false);
			yield return null;
		}
	}
}
