/*
 * Runs the enter and exit screen of the Glee swipe bonus. On the way in, it shows an encore title
 * and slash instructions only when gameName is the swipe-bonus variant of its base game, and it
 * plays the transition-in sound. On the way out, it shows a closing message. Before handing off to
 * the base show and end coroutines, it sets transitionOutOfBonus on the shared metadata: false on
 * show, true on end. CoShare resumes game time, waits for readyToExit, hides the transition, then
 * ends and goes idle.
 */
using System;
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Glee
{
    public class GleeBonusGameTransition : BonusGameTransition
    {
        public GleeBonusGameTransition()
        {
        }

        public int numberOfFreeSpins { get; set; }

        public long freeSpinWinTotal { get; set; }

        protected override IEnumerator PrepareToLoad()
        {
            return Base_BonusGameTransition_PrepareToLoad();
        }

        protected override void SetDialogBubbleGameText()
        {
            // The swipe-bonus name is rebuilt from the base game name, so the title below appears
            // only when this transition belongs to that variant; for any other gameName, or any
            // other TransitionType, text stays empty.
            var baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
            var text = string.Empty;
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.SwipeBonus))
                    {
                        text = "ENCORE";
                    }

                    // This sits outside the name check, so the sound plays on every BONUSGAME_IN,
                    // whether or not a title was set.
                    SoundManager.GetInstance().PlaySoundEffect(
                      ConfigManager.Config.GetBundleForGame("Glee"),
                      SoundList.SFX_glee_TransitionIn);

                    break;

                case ViewTransition.Type.BONUSGAME_OUT:
                    // Clearing the mesh here is repeated by the SetText call below, since text is
                    // still empty on this path.
                    dialogBubbleGameText.text = string.Empty;
                    break;
            }

            tk2dTextMeshUtils.SetText(dialogBubbleGameText, text);
            dialogBubbleGameText.Commit();
        }

        /// <summary>
        /// Follows the same rule as the title: the instruction appears only for the swipe-bonus
        /// variant on the way in. The exit message uses a newline to split into two lines in the
        /// bubble.
        /// </summary>
        protected override void SetDialogBubbleMessageText()
        {
            var baseGameName = ConfigManager.Config.GetBaseGameName(gameName);
            string text = string.Empty;
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    if (gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.SwipeBonus))
                    {
                        text = "SLASH FLYING OBJECTS TO WIN!";
                    }
                    break;

                case ViewTransition.Type.BONUSGAME_OUT:
                    text = "GREAT\nSHOW!";
                    break;
            }

            tk2dTextMeshUtils.SetText(dialogBubbleMessageText, text);
        }

        /// <summary>
        /// Polls readyToExit every 0.2 seconds, so it waits for as long as nothing sets the flag.
        /// OnEnding and the IDLE state come only after coHideTransition has run to completion.
        /// </summary>
        public override IEnumerator CoShare()
        {
            TimeManager.GetInstance().PauseGameTime(false);
            while (!readyToExit)
            {
                yield return new WaitForSeconds(0.2f);
            }
            yield return StartCoroutine(coHideTransition());
            OnEnding();
            SetState(State.IDLE);
        }

        /// <summary>
        /// Clears transitionOutOfBonus before the base show runs. The cast throws
        /// InvalidCastException if the metadata object is not a MetaData.
        /// </summary>
        public override IEnumerator coShowTransition()
        {
            ((MetaData)GameManager.GetInstance().GetMetaData()).transitionOutOfBonus = false;
            return Base_BonusGameTransition_coShowTransition();
        }

        /// <summary>
        /// Marks the transition as leaving the bonus before the base end coroutine is returned, so
        /// the flag is set as soon as this method is called.
        /// </summary>
        public override IEnumerator coEndTransition()
        {
            ((MetaData)GameManager.GetInstance().GetMetaData()).transitionOutOfBonus = true;
            return Base_BonusGameTransition_coEndTransition();
        }

        /// <summary>
        /// Overridden with an empty body, so this transition sets no character pose.
        /// </summary>
        protected override void SetCharacterPose()
        {
            return;
        }

    }
}
