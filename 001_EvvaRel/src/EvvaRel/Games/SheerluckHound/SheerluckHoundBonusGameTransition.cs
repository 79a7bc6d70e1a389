/*
 * Customizes the bonus-game transition dialog for this slot game. Before the bonus loads it plays
 * a transition sound. It then fills the dialog bubbles with entry or exit text chosen by
 * TransitionType, and on exit it can dismiss the share prompt on a timer. numberOfFreeSpins and
 * freeSpinWinTotal must be set before the text methods run, because they are read straight into
 * the messages.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.SheerluckHound
{
  public class SheerluckHoundBonusGameTransition : BonusGameTransition
  {
    public int numberOfFreeSpins { get; set; }

    public long freeSpinWinTotal { get; set; }

    protected override IEnumerator PrepareToLoad()
    {
      // The sound call does not wait for the clip to finish; the base enumerator is returned
      // directly, so whoever drives this coroutine runs the base preparation while the sound
      // plays.
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.evmelor_mpf_to_freespin_transition, 1f, 0.0f, false, true, null, null);
      return this.Base_BonusGameTransition_PrepareToLoad();
    }

    protected override void SetDialogBubbleBonusText()
    {
      switch (this.TransitionType)
      {
        case ViewTransition.Type.BONUSGAME_IN:
          tk2dTextMeshUtils.SetText(this.dialogBubbleGameText, "DINO FREE SPIN");
          break;
        case ViewTransition.Type.BONUSGAME_OUT:
          tk2dTextMeshUtils.SetText(this.dialogBubbleGameText, "BONUS\nCOMPLETE!");
          // The offset is added, not assigned, so each BONUSGAME_OUT call moves the text down
          // another 140 units; the layout expects one call per transition.
          this.dialogBubbleGameText.transform.localPosition += Vector3.down * 140f;
          this.transform.FindChild("DialogBubble/bonusText").gameObject.SetActive(false);
          break;
      }
      this.dialogBubbleGameText.Commit();
    }

    protected override void SetDialogBubbleGameText()
    {
      string bubbleText = string.Empty;
      switch (this.TransitionType)
      {
        case ViewTransition.Type.BONUSGAME_IN:
          bubbleText = this.numberOfFreeSpins + " FREE SPINS!";
          break;
        case ViewTransition.Type.BONUSGAME_OUT:
          bubbleText = "BONUS\nCOMPLETE!";
          break;
      }
      tk2dTextMeshUtils.SetText(this.dialogBubbleMessageText, bubbleText);
      this.dialogBubbleMessageText.Commit();
    }

    protected override void SetDialogBubbleMessageText()
    {
      string bubbleText = string.Empty;
      switch (this.TransitionType)
      {
        case ViewTransition.Type.BONUSGAME_IN:
          bubbleText = this.numberOfFreeSpins + " FREE SPINS!";
          break;
        case ViewTransition.Type.BONUSGAME_OUT:
          // The total is shortened by NumberFormatter's SHORT mode with 2 as the precision
          // argument, placed under a "YOU WIN" line.
          bubbleText = "YOU WIN\n" + NumberFormatter.FormatNumber(this.freeSpinWinTotal, NumberFormatter.FORMATTING.SHORT, 2);
          break;
      }
      tk2dTextMeshUtils.SetText(this.dialogBubbleMessageText, bubbleText);
    }

    protected override void SetCharacterPose()
    {
    }

    protected override IEnumerator PrepareToExit()
    {
      // The timer coroutine is started but not awaited, so the base exit sequence proceeds at once
      // and the share prompt is cancelled independently two seconds later.
      if (this.shouldShowShareButton && SheerluckHoundSlotsSpinController.WillResumeAutoSpin())
        this.StartCoroutine(this.AutoDismissDialog());
      return base.PrepareToExit();
    }

    private IEnumerator AutoDismissDialog()
    {
      float elapsedTime = 0.0f;
      float duration = 2f;
      while (elapsedTime < duration)
      {
        // Time is accumulated from TimeManager's delta rather than a fixed wait, so the two-second
        // countdown follows that clock.
        elapsedTime += TimeManager.GetInstance().DeltaTime;
        yield return null;
      }
      this.CancelShare();
    }
  }
}
