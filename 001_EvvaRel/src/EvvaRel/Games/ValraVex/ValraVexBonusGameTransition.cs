/*
 * Plays the animated transition into and out of a bonus game, along with its audio and its dialog
 * bubble texts. Each method reads the level from the first MidGame entry's
 * CurrentOrTargetSurferNumber and falls back to 1. Level 1 and level 2 each get their own board
 * sprite and name, and every other value gets the third. After the show routine, CoShare waits for
 * readyToExit, hides the view, calls OnEnding and returns to IDLE.
 */
using DorveRo.Network.Models.Games.ValraVex;
using System;
using System.Linq;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.ValraVex
{
    public class ValraVexBonusGameTransition : BonusGameTransition
    {
        #region Constructors
        public ValraVexBonusGameTransition() : base() { }
        #endregion

        #region override methods
        /// <summary>
        /// There is no yield here, so the sound calls run as soon as the method is called, before
        /// the caller starts iterating the base enumerator it returns.
        /// </summary>
        protected override System.Collections.IEnumerator PrepareToLoad()
        {
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    SoundManager.GetInstance().StopMusic();
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_TransitionOut, .5f, 0.0f, false, true, null, null);
                    break;
            }
            return Base_BonusGameTransition_PrepareToLoad();
        }

        public override System.Collections.IEnumerator coShowTransition()
        {
            ViewTransition.Type transitionType = TransitionType;
            if (transitionType == ViewTransition.Type.BONUSGAME_IN)
            {
                // Only the IN direction switches music here; the OUT direction's audio is handled
                // in PrepareToLoad.
                SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_transitionToBonusMusic, .5f, 0, 0, true);
            }

            int Level = 1;
            // This casts without a null check, so null metadata or metadata of another type
            // throws here. A null or empty MidGame array keeps level 1.
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            if  (metaData.MidGame != null && metaData.MidGame.Length > 0)
            {
                // For example, a value of 3 gives Level 3 and the cat board; 0 or any negative
                // value also falls to the cat board.
                Level = metaData.MidGame.First().CurrentOrTargetSurferNumber;
            }

            for (int i = 0; i < backgroundItems.transform.childCount; i++)
            {
                Transform child = backgroundItems.transform.GetChild(i);
                // The authored scale is read before the shrink on the next line so the tween grows
                // the child back to it; read afterward, the target would be 0.02.
                Vector3 originalScale = child.localScale;
                child.localScale = Vector3.one * 0.02f;
                child.gameObject.SetActive(true);
                if (Level == 1)
                {
                    child.GetComponent<tk2dSprite>().SetSprite("dax_surfboard");
                }
                else if (Level == 2)
                {
                    child.GetComponent<tk2dSprite>().SetSprite("finn_surfboard");
                }
                else
                {
                    child.GetComponent<tk2dSprite>().SetSprite("cat_surfboard");
                }
                // Any yield suspends the coroutine until at least the next frame, so despite the
                // near-zero range each even-indexed child waits about a frame; tweens therefore
                // start in pairs (0 and 1, then 2 and 3), one frame apart.
                if (i % 2 == 0)
                {
                    float randomWaitTime = UnityEngine.Random.Range(0f, 0.000000002f);
                    yield return new WaitForSeconds(randomWaitTime);
                }
                child.transform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, originalScale, true).easeType = GoEaseType.BackOut;
            }
            // The character starts far off to the left at x = -2000 and slides linearly over 0.4
            // seconds to x = -550, keeping y at -25 and its current z.
            character.transform.localPosition = new Vector3(-2000f, -25, character.transform.localPosition.z);
            var tweenCharacter = character.transform.localPositionTo(.4f, new Vector3(-550f, -25, character.transform.localPosition.z), false);

            tweenCharacter.easeType = GoEaseType.Linear;

            dialogBubble.SetActive(true);
            // This wait matches the 0.4 second slide, so the bubble scales to 0.75 only after the
            // character arrives; the final wait lets that tween finish before the routine ends.
            yield return new WaitForSeconds(0.4f);
            var tweenBubble = dialogBubble.transform.scaleTo(.4f, new Vector3(0.75f, 0.75f, 1), true);
            tweenBubble.easeType = GoEaseType.BackOut;
            dialogBubble.SetActive(true);
            yield return new WaitForSeconds(0.4f);
        }

        public override System.Collections.IEnumerator coHideTransition()
        {
            return base.coHideTransition();
        }

        /// <summary>
        /// Overridden to do nothing, which leaves the character's pose as it already is.
        /// </summary>
        protected override void SetCharacterPose()
        {
            return;
        }

        public override System.Collections.IEnumerator CoShare()
        {
            // Calls PauseGameTime with false, then polls every 0.2 seconds; the routine stays in
            // this loop until something else sets readyToExit.
            TimeManager.GetInstance().PauseGameTime(false);

            while (!readyToExit)
            {
                yield return new WaitForSeconds(0.2f);
            }

            // When this where done we need to hide the view so it is not present
            yield return StartCoroutine(coHideTransition());

            // and then set the interface to done. 
            OnEnding();

            SetState(ViewTransition.State.IDLE);

        }

        protected override void SetDialogBubbleBonusText()
        {
            // The bonus text is an empty string in both directions, so the switch below has no
            // effect on it.
            string bbs = string.Empty;
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    break;
            }
            dialogBubbleBonusText.SetText(bbs);
        }

        protected override void SetDialogBubbleGameText()
        {
            int Level = 1;
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            if (metaData.MidGame != null && metaData.MidGame.Length > 0)
            {
                Level = metaData.MidGame.First().CurrentOrTargetSurferNumber;
            }
            string gbs = string.Empty;
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    // Both directions show the same text; for example, level 2 gives "LEVEL 2".
                    gbs = "LEVEL " + Level.ToString();
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    gbs = "LEVEL " + Level.ToString();
                    break;
            }
            dialogBubbleGameText.SetText(gbs);
        }

        protected override void UpdateShareStatus()
        {
            // The share button is hidden for both transition directions.
            shouldShowShareButton = false;
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    break;
            }
        }

        protected override void SetDialogBubbleMessageText()
        {
            int Level = 1;
            IGameModelsMetaData meta = GameManager.GetInstance().GetMetaData();

            MetaData metaData = null;
            // Unlike the other methods, this one uses an as-cast and checks each step, so missing
            // metadata, metadata of another type or a null first entry all keep Level at 1 and may
            // leave metaData null.
            if (meta != null)
            {
                metaData = meta as MetaData;
                if (metaData != null && metaData.MidGame != null && metaData.MidGame.Length > 0)
                {
                    MidGameStateDTO mgs = metaData.MidGame.First();
                    if (mgs != null)
                    {
                        Level = mgs.CurrentOrTargetSurferNumber;
                    }
                }
            }
            string mbs = string.Empty;
            switch (TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    if (Level == 1)
                    {
                        mbs = "SURF'S UP\nDAX!";
                    }
                    else if (Level == 2)
                    {
                        mbs = "SURF'S UP\nFINN!";
                    }
                    else
                    {
                        mbs = "SURF'S UP\nCAT!";
                    }
                    // For example, IN at level 2 gives "SURF'S UP\nFINN!\nSPIN TO WIN!".
                    mbs += "\nSPIN TO WIN!";
                    break;
                case ViewTransition.Type.BONUSGAME_OUT:
                    // The wipeout text appears only when every link in this chain exists and the
                    // first halting entry's BigWin array is empty; any missing link or a non-empty
                    // BigWin gives "GREAT JOB!".
                    if (metaData != null
                        && metaData.WheelBonusState != null
                        && metaData.WheelBonusState.SpinData != null
                        && metaData.WheelBonusState.SpinData.PossibleGameHalting != null
                        && metaData.WheelBonusState.SpinData.PossibleGameHalting.Length > 0
                        && metaData.WheelBonusState.SpinData.PossibleGameHalting[0] != null
                        && metaData.WheelBonusState.SpinData.PossibleGameHalting[0].BigWin != null
                        && metaData.WheelBonusState.SpinData.PossibleGameHalting[0].BigWin.Length == 0)
                    {
                        mbs = "GNARLY\nWIPEOUT!";
                    }
                    else
                    {
                        mbs = "GREAT JOB!";
                    }
                    // Only levels 1 and 2 append a next-surfer line; for example, level 1 with an
                    // empty BigWin gives "GNARLY\nWIPEOUT!\nYOU'RE\nNEXT, FINN!", while level 3
                    // leaves the first line alone.
                    if (Level == 1)
                    {
                        mbs += "\nYOU'RE\nNEXT, FINN!";
                    }
                    else if (Level == 2)
                    {
                        mbs += "\nYOU'RE\nNEXT, CAT!";
                    }
                    break;
            }
            dialogBubbleMessageText.SetText(mbs);
        }
        #endregion
    }
}
