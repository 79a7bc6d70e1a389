/*
 * The Beanstalk bonus transition plays a transition sound before loading. It fills the dialog
 * bubble's texts according to whether the transition enters or leaves the bonus game. Callers set
 * numberOfFreeSpins and freeSpinWinTotal before the text setters run: entering shows the spin
 * count, and leaving shows the formatted win total. When a share button is shown and auto spin
 * will resume, a coroutine started beside the base exit waits two seconds of TimeManager time and
 * then calls CancelShare.
 */
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Beanstalk
{
    public class BeanstalkBonusGameTransition : BonusGameTransition
    {
    	
        public int numberOfFreeSpins { get; set; }
        public long freeSpinWinTotal { get; set; }

        /// <summary>
        /// This is not an iterator, so the sound starts as soon as this method is called, and the
        /// enumerator returned is the base class's own load preparation.
        /// </summary>
        protected override IEnumerator  PrepareToLoad()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Beanstalk"), SoundList.evmelor_mpf_to_freespin_transition, 1f, 0f, false, true);
            return Base_BonusGameTransition_PrepareToLoad();
        }
        protected override void SetDialogBubbleBonusText()
        {
            switch(TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    tk2dTextMeshUtils.SetText(dialogBubbleGameText, "DINO FREE SPIN");
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    tk2dTextMeshUtils.SetText(dialogBubbleGameText, "BONUS\nCOMPLETE!");
                        // The outro lowers the game text by 140 units and hides the
                        // DialogBubble/bonusText child. The shift is relative, so it adds up if
                        // this method runs more than once.
                        dialogBubbleGameText.transform.localPosition += Vector3.down * 140f;
                        transform.FindChild("DialogBubble/bonusText").gameObject.SetActive(false); 
                    break;
            }
            dialogBubbleGameText.Commit();
        }

        protected override void SetDialogBubbleGameText()
        {
            string formattedString = string.Empty;

            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    // With numberOfFreeSpins set to 10, this gives "10 FREE SPINS!".
                    formattedString = numberOfFreeSpins + " FREE SPINS!";
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    formattedString = "BONUS\nCOMPLETE!";
                    break;
            }

            tk2dTextMeshUtils.SetText(dialogBubbleMessageText, formattedString);
            dialogBubbleMessageText.Commit();
        }

        protected override void SetDialogBubbleMessageText()
        {
            string formattedString = string.Empty;

            switch(TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    formattedString = numberOfFreeSpins + " FREE SPINS!";
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    // The win total goes through NumberFormatter's SHORT formatting after a line
                    // break.
                    formattedString = "YOU WIN\n" + NumberFormatter.FormatNumber(freeSpinWinTotal, NumberFormatter.FORMATTING.SHORT);
                    break;
            }

            tk2dTextMeshUtils.SetText(dialogBubbleMessageText, formattedString);
        }

        /// <summary>
        /// The body is empty, so this game sets no character pose during the transition.
        /// </summary>
        protected override void SetCharacterPose()
        {

        }
        protected override IEnumerator PrepareToExit()
        {
            // Both conditions must hold; otherwise the dialog is left for the base exit logic
            // alone.
            if (shouldShowShareButton && BeanstalkSlotsSpinController.WillResumeAutoSpin())
            {
                StartCoroutine(AutoDismissDialog());
            }
            return base.PrepareToExit();
        }

        /// <summary>
        /// Adds TimeManager's DeltaTime once per frame until 2 seconds have passed, then cancels
        /// the share. At a steady delta of about 0.0167 this takes roughly 120 frames.
        /// </summary>
        private IEnumerator AutoDismissDialog()
        {
            var elapsedTime = 0.0f;
            var duration = 2.0f;
            while (elapsedTime < duration)
            {
                elapsedTime += TimeManager.GetInstance().DeltaTime;
                yield return null;
            }
            CancelShare();
        }
    }
}
