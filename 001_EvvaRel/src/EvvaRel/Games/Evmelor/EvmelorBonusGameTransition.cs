using EvvaRel.Framework;

namespace EvvaRel.Games.Evmelor
{
	/// <summary>
	/// Transition into and out of the game's free spins: going in it tells the spins awarded,
	/// coming out the batch's total win.
	/// </summary>
	public class EvmelorBonusGameTransition : BonusGameTransition
	{
		public int numberOfFreeSpins { get; set; }

		public long freeSpinWinTotal { get; set; }

		protected override void SetDialogBubbleMessageText()
		{
			string messageText = TransitionType == Type.BONUSGAME_IN
				? numberOfFreeSpins + " FREE SPINS"
				: "TOTAL WIN" + "\n" + NumberFormatter.FormatNumber(freeSpinWinTotal, NumberFormatter.FORMATTING.SHORT, 2);
			tk2dTextMeshUtils.SetText(dialogBubbleMessageText, messageText);
		}
	}
}
