/*
 * Customizes the shared bonus-game transition for the song bonus. PrepareToLoad reads the
 * SongBonusState from the game metadata and caches its song id before deferring to the base
 * loading routine. coShowTransition and SetCharacterPose use that cached id to pick their sprites;
 * before PrepareToLoad runs it is 0, which selects the first song's art. The dialog text overrides
 * choose strings by transition direction, and on the way out the message totals the original
 * free-spin counts from the slots state. CoShare waits for readyToExit, hides the transition and
 * returns to idle.
 */
using System.Collections;
using System.Linq;
using EvvaRel.Games.VALRALIN;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.VALRALIN
{
    public class VALRALINBonusGameTransition : BonusGameTransition
    {  

        private int CurrentSong;
        public int NumberOfFreeSpins { get; set; }

        private void Start()
        {
        }

        private SongBonusState SongBonusState;

        protected override IEnumerator PrepareToLoad()
        {

            // The metadata is cast through object to the VALRALIN MetaData type; any other
            // metadata type throws an InvalidCastException here.
            SongBonusState = ((MetaData)(object)GameManager.GetInstance().GetMetaData()).SongBonusState;
            CurrentSong = SongBonusState.SongID;
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    // Play transition sound
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valralin"), SoundList.valralin_transitionToBonus, 1, 0);
                    break;

                // Leaving the bonus plays no sound.
                case Type.BONUSGAME_OUT:
                    break;
            }

            // Call the parent method
            return Base_BonusGameTransition_PrepareToLoad();
        }

        public override IEnumerator coShowTransition()
        {
            for (var i = 0; i < backgroundItems.transform.childCount; i++)
            {
                var child = backgroundItems.transform.GetChild(i);
                var originalScale = child.localScale;

                // Each child shrinks to 2% of the scale saved above and is shown, then tweens back
                // to that scale so it pops in.
                child.localScale = Vector3.one * 0.02f;
                child.gameObject.SetActive(true);
                // Song ids 0 to 2 select a level's disco ball; any other id leaves the child's
                // current sprite.
                if (CurrentSong == 0)
                {
                    child.GetComponent<tk2dSprite>().SetSprite("Level1_discoball");
                }
                else if (CurrentSong == 1)
                {
                    child.GetComponent<tk2dSprite>().SetSprite("Level2_discoball");
                }
                else if (CurrentSong == 2)
                {
                    child.GetComponent<tk2dSprite>().SetSprite("Level3_discoball");
                }
                // Only even-indexed children wait, for a random time between 0 and 2e-09 seconds,
                // before their tween starts; odd children follow straight on.
                if (i % 2 == 0)
                {
                    var randomWaitTime = Random.Range(0f, 2e-09f);
                    yield return new WaitForSeconds(randomWaitTime);
                }

                GoTween tween =
                    child.transform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL,
                        originalScale, true);
                // BackOut easing overshoots slightly past the original scale before settling.
                tween.easeType = GoEaseType.BackOut;
            }

            // Animate the bubble and the character
            character.transform.localPosition = new Vector3(-2000, -800, character.transform.localPosition.z);
            // The character starts at x -2000 and slides linearly to x -600 over 0.4 s, keeping y
            // at -800 and its own z.
            var tweenCharacter = character.transform.localPositionTo(0.4f,
                new Vector3(-600, -800, character.transform.localPosition.z), false);
            tweenCharacter.easeType = GoEaseType.Linear;

            dialogBubble.SetActive(true);

            // This wait lets the character's slide finish before the bubble grows to 0.75 scale;
            // the last wait covers the bubble tween, so the coroutine ends when both are done.
            yield return new WaitForSeconds(0.4f);
            var tweenBubble = dialogBubble.transform.scaleTo(0.4f, new Vector3(0.75f, 0.75f, 1), true);
            tweenBubble.easeType = GoEaseType.BackOut;

            dialogBubble.SetActive(true);

            yield return new WaitForSeconds(0.4f);
        }

		public override IEnumerator CoShare()
		{
			TimeManager.GetInstance().PauseGameTime(false);
			// readyToExit is polled every 0.2 s, so exit can lag by up to that long after it is
			// set.
			while(!readyToExit)
			{
				yield return new WaitForSeconds(0.2f);
			}
			// The hide animation completes before OnEnding runs and the state goes back to IDLE.
			yield return StartCoroutine(coHideTransition());
			OnEnding();
			SetState(State.IDLE);
		}

		protected override void SetDialogBubbleBonusText()
		{
			var textToDisplay = string.Empty;

			switch (TransitionType)
			{
				case Type.BONUSGAME_IN:
					textToDisplay = "MEGASTARS\nBONUS";
					break;

				case Type.BONUSGAME_OUT:
					textToDisplay = "BONUS\nCOMPLETE!";
					// The shift is relative, adding 170 to y on top of the text's current
					// position.
					dialogBubbleBonusText.transform.localPosition += new Vector3(0, 170);
					break;
			}
			tk2dTextMeshUtils.SetText(dialogBubbleBonusText, textToDisplay);

		}

		/// <summary>
		/// Game text is cleared whichever way the transition goes.
		/// </summary>
		protected override void SetDialogBubbleGameText()
		{
			var textToDisplay = string.Empty;

			switch (TransitionType)
			{
				case Type.BONUSGAME_IN:
					textToDisplay = string.Empty;
					break;

				case Type.BONUSGAME_OUT:
					textToDisplay = string.Empty;
					break;
			}
			tk2dTextMeshUtils.SetText(dialogBubbleGameText, textToDisplay);
		}

		protected override void UpdateShareStatus()
		{
			// The share button is never offered for this transition.
			shouldShowShareButton = false;
		}

        /// <summary>
        /// Uses the same song-id mapping as the disco balls; any other id leaves the character's
        /// sprite unchanged.
        /// </summary>
        protected override void SetCharacterPose()
        {
            if (CurrentSong == 0)
            {
                character.GetComponent<tk2dSprite>().SetSprite("level1");
            }
            else if (CurrentSong == 1)
            {
                character.GetComponent<tk2dSprite>().SetSprite("level2");
            }
            else if (CurrentSong == 2)
            {
                character.GetComponent<tk2dSprite>().SetSprite("level3");
            }
            else
            {
            }
        }

        protected override void SetDialogBubbleMessageText()
		{
			var textToDisplay = string.Empty;

			switch (TransitionType)
			{
				case Type.BONUSGAME_IN:
                    textToDisplay = "TAP THE NOTES\nAS THEY COME DOWN!";
					break;

				case Type.BONUSGAME_OUT:
                    // Sums OriginalTotalFreeSpins of the first free-spin state, so counts [5, 3]
                    // give "LET'S GO PLAY 8 FREE SPINS"; an empty FreeSpinState throws here.
                    NumberOfFreeSpins = ((global::EvvaRel.Games.VALRALIN.State)GameManager.GetInstance().GetMetaData().GetState("SlotsState")).FreeSpinState[0].OriginalTotalFreeSpins.Sum();
                    textToDisplay = "LET'S GO PLAY " + NumberOfFreeSpins + " FREE SPINS";
                    break;
			}


			tk2dTextMeshUtils.SetText(dialogBubbleMessageText, textToDisplay);
		}
    }
}
