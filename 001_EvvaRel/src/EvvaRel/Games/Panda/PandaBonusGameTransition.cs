/*
 * Fills the Panda game's transition dialog bubble. Entering a bonus shows a title and a prompt and
 * plays the to-bonus sound. Leaving shows the last bonus winnings and plays the transition-out
 * sound.
 */
using EvvaRel.Audio;
using EvvaRel.Framework;
namespace EvvaRel.Games.Panda
{
	public class PandaBonusGameTransition : BonusGameTransition
    {
		protected override void SetDialogBubbleGameText()
		{
			string upperGameName = gameName;
			string message = string.Empty;
			// Other transition types leave the message empty, which clears the bubble text and
			// plays no sound.
			switch(TransitionType)
			{
				case ViewTransition.Type.BONUSGAME_IN:
					if( upperGameName.ToLower().Contains("Missile"))
					{
						message = "MISSILE";
					}
					else
					{
						message = "MISSILE";
					}
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_transitionToBonus, 0.5f);
					break;
				case ViewTransition.Type.BONUSGAME_OUT:
					message = string.Empty;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandarama_TransitionOut, 0.5f);
					break;
			}			
			tk2dTextMeshUtils.SetText(dialogBubbleGameText, message);				
		}		
		
		protected override void SetDialogBubbleMessageText()
		{
			string upperGameName = gameName;
			string message = string.Empty;
			switch(TransitionType)
			{
				case ViewTransition.Type.BONUSGAME_IN:
					if( upperGameName.ToLower().Contains("missile"))
					{
						message = "SWIPE AND WIN";
					}
					else
					{
						message = "SWIPE AND WIN";
					}
					break;
				case ViewTransition.Type.BONUSGAME_OUT:
					// The winnings come from the game manager and use the short number format.
					message = "YOU WON\n" + NumberFormatter.FormatNumber(GameManager.GetInstance().GetLastBonusGameWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
					break;
			}			
			tk2dTextMeshUtils.SetText(dialogBubbleMessageText, message);
		}

		/// <summary>
		/// Overridden with an empty body, so this transition sets no character pose.
		/// </summary>
		protected override void SetCharacterPose()
		{
				
		}
	}
}
