/*
 * Frontier's bonus transition plays an intro sound before the shared load step. It then fills the
 * dialog bubble with a title and message chosen by transition direction and by which bonus game
 * gameName names, comparing gameName with the pick and hi-lo bonus names the config derives from
 * the base game.
 */
using System.Collections;
using EvvaRel.Framework;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Frontier
{
    public class FrontierBonusGameTransition : BonusGameTransition
    {
        protected override IEnumerator PrepareToLoad()
        {
            // The sound is started before the base loading coroutine is handed back, so it plays
            // while that coroutine runs.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Frontier"), SoundList.SFX_frontier_bonus_transition_in, 1f);
            return Base_BonusGameTransition_PrepareToLoad();
        }

        protected override void SetDialogBubbleGameText()
        {
            string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
            string text = string.Empty;
            // For a game name matching neither bonus type, and for any other transition type, the
            // title stays empty.
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
                    {
                        text = "MATCH A PAIR";
                    }
                    else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.HiLoBonus))
                    {
                        text = "HI LO SHOOTOUT";
                    }
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    text = string.Empty;
                    break;
            }
            tk2dTextMeshUtils.SetText(dialogBubbleGameText, text);
        }

        protected override void SetDialogBubbleMessageText()
        {
            string baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
            string text = string.Empty;
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.PickBonus))
                    {
                        text = "FETCH YERSELF A PAIR";
                    }
                    else if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.HiLoBonus))
                    {
                        text = "TAKE YER SHOT. ACE IS HIGH";
                    }
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    // On exit the message puts the last bonus win, in the short number format, on
                    // the line after the heading.
                    text = "YOU WIN!\n" + NumberFormatter.FormatNumber(GameManager.GetInstance().GetLastBonusGameWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
                    break;
            }
            tk2dTextMeshUtils.SetText(dialogBubbleMessageText, text);
        }
    }
}
