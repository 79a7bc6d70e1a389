using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Base of a pick game's pick symbol: the object the player picks at a display position, with
	/// its button and win text, and its reveal steps.
	/// </summary>
	public abstract class AGE2PickSymbol : AViewStrategy
	{
		public abstract int DisplayPosition { get; set; }

		public abstract GameObject PickSymbolObject { get; set; }

		public abstract GameObject PickSymbolButtonObject { get; set; }

		public abstract GameObject WinTextObject { get; set; }

		public abstract IEnumerator RevealSelected();

		public abstract IEnumerator RevealNotSelected();

		public abstract IEnumerator RecoveryRevealSelected();

		public abstract IEnumerator RecoveryRevealNotSelected();

		public abstract void RevealSymbolAnticipation();
	}
}
