/*
 * Customizes the shared bonus-game transition for the Velnonex free-spin feature. The text methods
 * build the entry and exit messages from numberOfFreeSpins and freeSpinWinTotal, so both should be
 * set before those methods run. Loading starts a transition sound first. Exit may start a
 * two-second timer that cancels sharing when auto-spin will resume.
 */
using System;
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Velnonex
{
	public class VelnonexBonusGameTransition : BonusGameTransition
	{
		public int numberOfFreeSpins { get; set; }
		public long freeSpinWinTotal { get; set; }

		protected override IEnumerator PrepareToLoad ()
		{
			// The sound starts at once, before the caller runs the returned base preparation
			// coroutine.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Velnonex"), SoundList.evmelor_mpf_to_freespin_transition);

			return Base_BonusGameTransition_PrepareToLoad();
		}

		protected override void SetDialogBubbleBonusText()
		{
			switch (TransitionType)
			{
				case ViewTransition.Type.BONUSGAME_IN:
					tk2dTextMeshUtils.SetText(dialogBubbleGameText, "DINO FREE SPIN");
					break;

				case ViewTransition.Type.BONUSGAME_OUT:
					tk2dTextMeshUtils.SetText(dialogBubbleGameText, "BONUS\nCOMPLETE!");
					// On exit, the title moves 140 units down and the separate bonus label is
					// hidden.
					dialogBubbleGameText.transform.localPosition += Vector3.down * 140;
					transform.FindChild("DialogBubble/bonusText").gameObject.SetActive(false);
					break;
			}

			dialogBubbleGameText.Commit();
		}

		protected override void SetDialogBubbleGameText()
		{
			string messageText = string.Empty;

			switch (TransitionType)
			{
				case ViewTransition.Type.BONUSGAME_IN:
					// For example, 8 spins gives "8 FREE SPINS!". Any type other than in or out
					// leaves the text empty.
					messageText = numberOfFreeSpins + " FREE SPINS!";
					break;

				case ViewTransition.Type.BONUSGAME_OUT:
					messageText = "BONUS\nCOMPLETE!";
					break;
			}

			tk2dTextMeshUtils.SetText(dialogBubbleMessageText, messageText);
			dialogBubbleMessageText.Commit();
		}

		protected override void SetDialogBubbleMessageText()
		{
			string messageText = string.Empty;

			switch (TransitionType)
			{
				case ViewTransition.Type.BONUSGAME_IN:
					messageText = numberOfFreeSpins + " FREE SPINS!";
					break;

				case ViewTransition.Type.BONUSGAME_OUT:
					messageText = "YOU WIN\n" + Util.formatNumber(freeSpinWinTotal);
					break;
			}

			tk2dTextMeshUtils.SetText(dialogBubbleMessageText, messageText);
		}

		/// <summary>
		/// Left empty, so this game sets no character pose.
		/// </summary>
		protected override void SetCharacterPose()
		{
		}

		protected override IEnumerator PrepareToExit()
		{
			// Auto-dismiss runs only when the share button is shown and auto-spin will resume. The
			// base exit is returned either way.
			if (shouldShowShareButton && VelnonexSlotsSpinController.WillResumeAutoSpin())
			{
				StartCoroutine(AutoDismissDialog());
			}

			return base.PrepareToExit();
		}

		private IEnumerator AutoDismissDialog()
		{
			float elapsedTime = 0;
			float duration = 2;

			// Time is summed from TimeManager deltas once per frame, so the two seconds follow
			// that manager's clock.
			while (elapsedTime < duration)
			{
				elapsedTime += TimeManager.GetInstance().DeltaTime;
				yield return null;
			}

			CancelShare();
		}
	}
}
