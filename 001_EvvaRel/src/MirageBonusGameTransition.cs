/*
 * Picks the game title and message for the bonus transition's speech bubble. On entry it compares
 * gameName with the wheel and pick bonus names derived from the same base game. On exit it clears
 * the title and shows the last bonus winnings as the message.
 */
using UnityEngine;

public class MirageBonusGameTransition : BonusGameTransition
{
    public MirageBonusGameTransition()

    {
   }

   protected override void SetDialogBubbleGameText()
{
    string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);

    // Stays empty for any other bonus name, so the bubble is cleared rather than left showing old
    // text.
    string textToSet = "";


    switch (TransitionType)
    {
        case ViewTransition.Type.BONUSGAME_IN:
            if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.WheelBonus))
            {
                textToSet = "GARDEN GROTTO";
            }

            else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
            {
                textToSet = "PARADISE POP";
            }

            break;

        case ViewTransition.Type.BONUSGAME_OUT:
            textToSet = "";
            break;
    }

    tk2dTextMeshUtils.SetText(dialogBubbleGameText, textToSet);
}

protected override void SetDialogBubbleMessageText()
{
    string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
    
    // Defaults to empty for any transition type other than entry or exit.
    string textToSet = "";

    switch (TransitionType)
    {
        case ViewTransition.Type.BONUSGAME_IN:
            if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.WheelBonus))
            {
                textToSet = "SPIN TO WIN!";
            } 

            else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
            {
                textToSet = "POP FIVE BEACH BALLS TO WIN BIG!";
            }
            break;

        case ViewTransition.Type.BONUSGAME_OUT:
            // Winnings come from the game manager and are formatted in the SHORT style, shown on
            // the line after the fixed heading.
            textToSet = "YOU WON!\n" + NumberFormatter.FormatNumber(GameManager.GetInstance().GetLastBonusGameWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
            break;
    }

    tk2dTextMeshUtils.SetText(dialogBubbleMessageText, textToSet);
}
}
