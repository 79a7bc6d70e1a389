/*
 * Fills the dialog bubble's title and message for Melribex bonus transitions. On entry, each
 * method compares gameName with the configured wheel and pick names for the base game to choose
 * its text; on exit the title is blank and the message shows the last bonus winnings. Other
 * transition types and unmatched names leave both texts empty.
 */
using UnityEngine;

public class MelribexBonusGameTransition : BonusGameTransition
{
	protected override void SetDialogBubbleGameText()
	{
		string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
		string strGameName = string.Empty;

		// Transition types other than the two cases keep the empty string.
		switch (TransitionType)
		{
			case ViewTransition.Type.BONUSGAME_IN :
				if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.WheelBonus))
				{
					strGameName = "BREAK THE BANK";
				}
				else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
				{
					strGameName = "MOST WANTED";
				}
				break;
			case ViewTransition.Type.BONUSGAME_OUT :
				strGameName = string.Empty;
				break;
		}

		tk2dTextMeshUtils.SetText(dialogBubbleGameText, strGameName);
	}
	
	protected override void SetDialogBubbleMessageText()
	{
		string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
		string strGameMessage = string.Empty;
		
		switch (TransitionType)
		{
			case ViewTransition.Type.BONUSGAME_IN :
				if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.WheelBonus))
				{
					strGameMessage = "SPIN TO COLLECT!";
				}
				else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
				{
					strGameMessage = "PICK TILL BUSTED THREE TIMES!";
				}
				break;
			case ViewTransition.Type.BONUSGAME_OUT :
				// The amount is shown in the short format with 2 decimals on the line below "YOU
				// WON!".
				strGameMessage = "YOU WON!\n" + NumberFormatter.FormatNumber(GameManager.GetInstance().GetLastBonusGameWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
                break;
		}
		
		tk2dTextMeshUtils.SetText(dialogBubbleMessageText, strGameMessage);
	}
}
