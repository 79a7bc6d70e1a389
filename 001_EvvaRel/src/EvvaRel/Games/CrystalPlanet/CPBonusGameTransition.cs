/*
 * Adapts the shared bonus transition to this game. By transition direction it picks the sound, the
 * character pose and the three dialog-bubble texts, and it turns sharing off for both directions.
 * Its intro pops the background items in, slides the character onscreen and scales up the bubble.
 * The outgoing message reads the total free spins from the stored slot state. CoShare waits until
 * readyToExit is set, then hides the transition, ends it and returns to idle.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using EvvaRel.Games.CrystalPlanet;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPBonusGameTransition : BonusGameTransition
    {
        /// <summary>
        /// Filled only when SetDialogBubbleMessageText runs for BONUSGAME_OUT.
        /// </summary>
        public int NumberOfFreeSpins { get; set; }
        protected override IEnumerator PrepareToLoad()
        {
            // Only BONUSGAME_IN plays a sound; the base preparation runs for every type.
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_transitionToBonus_02, 1, 0, false);
                    break;

            }
            // The method has no yield, so the sound starts as soon as it is called, before the
            // caller steps through the returned base enumerator.
            return base.Base_BonusGameTransition_PrepareToLoad();
        }
        protected override void SetCharacterPose()
        {
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    break;
                case Type.BONUSGAME_OUT:
                    // Only the outgoing transition swaps the sprite, to "Pose out"; the incoming
                    // one keeps whatever sprite is set.
                    var sprite = character.GetComponent<tk2dSprite>();
                    sprite.SetSprite("Pose out");
                    break;
            }
        }
        public override IEnumerator coShowTransition()
        {
            for (int i = 0; i < backgroundItems.transform.childCount; i++)
            {
                Transform child = backgroundItems.transform.GetChild(i);
                // Each child is shrunk to .02 of its saved scale, shown, then tweened back to that
                // scale with a back-out ease.
                Vector3 originalScale = child.localScale; // save original scale
                child.localScale = Vector3.one * .02f; // scale item down
                child.gameObject.SetActive(true); // show background item

                if (i % 2 == 0) // randomize a bit, show every two items only...
                {
                    // The range is almost zero, and WaitForSeconds still resumes no earlier than
                    // the next frame, so even-indexed items are spread about one frame apart.
                    float randomWaitTime = UnityEngine.Random.Range(0.0f, .000000002f);
                    yield return new WaitForSeconds(randomWaitTime);
                }

                // animate scaling each item up
                GoKitTweenExtensions.scaleTo(child.transform, ConfigManager.Config.DIALOG_SCALE_INTERVAL, originalScale, true).easeType = GoEaseType.BackOut;
            }
            // Character jumps to x -2000 and slides linearly to -550 in .4 s, keeping y at -25 and
            // its own z.
            character.transform.localPosition = new Vector3(-2000, -25, character.transform.localPosition.z);
            GoTween tweenCharacter = character.transform.localPositionTo(.4f, new Vector3(-550, -25, character.transform.localPosition.z));
            tweenCharacter.easeType = GoEaseType.Linear;
            dialogBubble.SetActive(true);
            // Lets the slide finish before the bubble scales up to .75.
            yield return new WaitForSeconds(.4f);
            GoTween tweenBubble = dialogBubble.transform.scaleTo(.4f, new Vector3(.75f, .75f, 1), true);
            tweenBubble.easeType = GoEaseType.BackOut;
            dialogBubble.SetActive(true);
            yield return new WaitForSeconds(.4f);
        }
        public override IEnumerator CoShare()
        {
            TimeManager.GetInstance().PauseGameTime(false);
            while (!readyToExit)
            {
                // readyToExit is polled every .2 s, so exiting can lag the flag by up to that
                // much.
                yield return new WaitForSeconds(.2f);
            }
            yield return StartCoroutine(coHideTransition());
            OnEnding();
            SetState(State.IDLE);
        }
        protected override void SetDialogBubbleBonusText()
        {

            string bonusText = string.Empty;
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    break;

                case Type.BONUSGAME_OUT:
                    bonusText = "BONUS\nCOMPLETE!";
                    // Adds 170 to the text's y; since it is +=, each outgoing call shifts it
                    // again.
                    dialogBubbleBonusText.transform.localPosition += new Vector3(0, 170);
                    break;
            }
            dialogBubbleBonusText.SetText(bonusText);

        }
        protected override void SetDialogBubbleGameText()
        {
            string gameText = string.Empty;
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    gameText = "LET'S GET\nDIGGING!";
                    break;
                case Type.BONUSGAME_OUT:
                    gameText = string.Empty;
                    break;
            }
            dialogBubbleGameText.SetText(gameText);
        }
        protected override void UpdateShareStatus()
        {    // determine whether or not to show sharing in this transition - if not, don't ("share" will generate assets that will not be cleaned up)
            // Sharing is off for both types; the empty cases change nothing.
            shouldShowShareButton = false;
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    break;

                case Type.BONUSGAME_OUT:
                    break;
            }
        }
        protected override void SetDialogBubbleMessageText()
        {
            string messageText = string.Empty;
            switch (TransitionType)
            {
                case Type.BONUSGAME_IN:
                    messageText = "FIND THE CRYSTALS!";
                    break;

                case Type.BONUSGAME_OUT:
                    // Sums OriginalTotalFreeSpins of the first free-spin state, so {5, 3} gives 8
                    // and "LET'S GO PLAY 8 FREE SPINS". The cast throws InvalidCastException if
                    // "SlotsState" holds another type.
                    NumberOfFreeSpins = ((CrystalPlanet.State)GameManager.GetInstance().GetMetaData().GetState("SlotsState")).FreeSpinState[0].OriginalTotalFreeSpins.Sum();
                    messageText = "LET'S GO PLAY " + NumberOfFreeSpins + " FREE SPINS";
                    dialogBubbleMessageText.transform.localPosition += new Vector3(0, 50, 0);
                    break;
            }
            dialogBubbleMessageText.SetText(messageText);
        }

    }
}
