/*
 * Adapts the bonus-game transition for this game: entering shows the free-spin count, and leaving
 * shows a completion banner and the win total. The text setters read numberOfFreeSpins and
 * freeSpinWinTotal, so set them before the transition shows. On exit, when a share button is shown
 * and auto spin will resume, a two-second timer closes the share prompt without input.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.MirageWildlife
{
    public class MirageWildlifeBonusGameTransition : BonusGameTransition
    {
        public int numberOfFreeSpins { get; set; }
        public long freeSpinWinTotal { get; set; }

        protected override IEnumerator PrepareToLoad()
        {
            // Plays the transition sound, then returns the base class's load routine unchanged.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"), SoundList.evmelor_mpf_to_freespin_transition, 1.0f, 0.0f, false, true, null, null);
            return Base_BonusGameTransition_PrepareToLoad();
        }
        protected override void SetDialogBubbleBonusText()
        {
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    tk2dTextMeshUtils.SetText(dialogBubbleGameText, "DINO FREE SPIN");
                    break;
                case Type.BONUSGAME_OUT:
                    tk2dTextMeshUtils.SetText(dialogBubbleGameText, "BONUS\nCOMPLETE!");
                    // For the completion banner, shifts the text down 140 units and hides the
                    // bonusText child.
                    dialogBubbleGameText.transform.localPosition += Vector3.down*140f;
                    transform.FindChild("DialogBubble/bonusText").gameObject.SetActive(false);
                    break;
            }

            dialogBubbleGameText.Commit();
        }

        protected override void SetDialogBubbleGameText()
        {
            string bonusCount = string.Empty;
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    bonusCount = numberOfFreeSpins + " FREE SPINS!";
                    break;
                case Type.BONUSGAME_OUT:
                    bonusCount = "BONUS\nCOMPLETE!";
                    break;
            }
            // Writes into dialogBubbleMessageText, the same mesh SetDialogBubbleMessageText fills,
            // so whichever of the two runs later sets the shown text.
            tk2dTextMeshUtils.SetText(dialogBubbleMessageText, bonusCount);
            dialogBubbleMessageText.Commit();
        }

        protected override void SetDialogBubbleMessageText()
        {
            string messageText = string.Empty;
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    messageText = numberOfFreeSpins + " FREE SPINS!";
                    break;
                case Type.BONUSGAME_OUT:
                    // The total is formatted with NumberFormatter's SHORT style.
                    messageText = "YOU WIN\n" + NumberFormatter.FormatNumber(freeSpinWinTotal, NumberFormatter.FORMATTING.SHORT, 2);
                    break;
            }
            tk2dTextMeshUtils.SetText(dialogBubbleMessageText, messageText);
        }

        protected override void SetCharacterPose()
        {
            // No pose changes make for this game
        }

        protected override IEnumerator PrepareToExit()
        {
            // The timer runs alongside the base exit routine, which is returned at once.
            if (shouldShowShareButton && MirageWildlifeSlotsSpinController.WillResumeAutoSpin())
            {
                StartCoroutine(AutoDismissDialog());
            }
            return base.PrepareToExit();
        }

        private IEnumerator AutoDismissDialog()
        {
            float elapsedTime = 0;
            float duration = 2f;

            // Counts TimeManager's delta time rather than Unity's, so the two seconds follow the
            // game clock.
            while (elapsedTime < duration)
            {
                elapsedTime += TimeManager.GetInstance().DeltaTime;
                yield return null;
            }

            // CancelShare closes the share prompt once the timer runs out.
            CancelShare();
        }
    }
}
