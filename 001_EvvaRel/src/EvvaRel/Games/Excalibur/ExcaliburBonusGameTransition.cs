/*
 * Supplies the Excalibur captions for the shared bonus transition dialog. The base class calls
 * these two overrides. Each one picks its text from the transition direction and from which bonus
 * variant gameName names, then writes it into its text mesh. On entry the text depends on the
 * variant; on exit the title is cleared and the message reports the winnings.
 */
using System;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Excalibur
{
	public class ExcaliburBonusGameTransition : BonusGameTransition
	{

		public ExcaliburBonusGameTransition():base()
		{
		}
		
		protected override void SetDialogBubbleGameText()
		{
			string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
			string newText = string.Empty;

			switch (TransitionType)
			{
			case Type.BONUSGAME_IN:
				// The variant is found by mapping gameName back to its base game and comparing it
				// with the configured wheel and pick bonus names; a name that matches neither
				// leaves the caption empty.
				if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.WheelBonus))
				{
					newText = "SIR FROGGY'S";
				}
				else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
				{
					newText = "ROYAL BANNER";
				}
				break;
			case Type.BONUSGAME_OUT:
				newText = "";
				break;
			}
			tk2dTextMeshUtils.SetText(dialogBubbleGameText, newText);
		}
		
		protected override void SetDialogBubbleMessageText()
		{
			string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
			string newText = string.Empty;

			switch (TransitionType)
			{
			case Type.BONUSGAME_IN:
				if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.WheelBonus))
				{
					newText = "SPIN TO COLLECT!";
				}
				else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
				{
					newText = "PICK THREE TO WIN!";
				}
				break;
			case Type.BONUSGAME_OUT:
				// Reads the last bonus payout from GameManager at the moment the dialog is filled
				// and shows it in SHORT number format after a line break.
				newText = "YOU WON!\n" + NumberFormatter.FormatNumber(GameManager.GetInstance().GetLastBonusGameWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
				break;
			}
			tk2dTextMeshUtils.SetText(dialogBubbleMessageText, newText);
		}
	}
}
