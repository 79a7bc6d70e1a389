/*
 * Sets up the golf bonus's transition in and out of the bonus: it fills the dialog bubble's title
 * and message for the transition direction and plays an entry sound. coShowTransition and
 * coEndTransition set the metadata's transitionOutOfBonus flag before handing off to the base
 * transition. CoShare polls readyToExit before it hides the transition and returns the view to
 * IDLE. PrepareToLoad, coShowTransition and coEndTransition otherwise run the base
 * BonusGameTransition behaviour.
 */
using System.Collections;
using EvvaRel.Framework;
using DorveRo.Social;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.CaddyShaq
{
    public class CaddyShaqBonusGameTransition : BonusGameTransition
    {
        public int numberOfFreeSpins { get; set; }
        public long freeSpinWinTotal { get; set; }

        public CaddyShaqBonusGameTransition ()
        {

        }

        protected override IEnumerator PrepareToLoad()
        {
            return this.Base_BonusGameTransition_PrepareToLoad();
        }

        protected override void SetDialogBubbleGameText ()
        {
            // The base game name is looked up so the golf bonus name configured for it can be
            // compared with gameName. The title stays empty unless those two names match.
            string baseGameName = ConfigManager.Config.GetBaseGameName (this.gameName);
            string text = string.Empty;

            switch (this.TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    if (this.gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.GolfBonus))
                    {
                        text = "SHAQUSTA";
                    }

                    // This sound plays on every BONUSGAME_IN, even when gameName isn't the golf
                    // bonus and the title stays empty.
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame( "CaddyShaq"), SoundList.SFX_caddyshaq_TransitionIn, 0.5f, 0f, false, true, null, null);
                    break;

                case ViewTransition.Type.BONUSGAME_OUT:
                    this.dialogBubbleGameText.text = string.Empty;
                    break;
            }

            // SetText runs for every transition type, so BONUSGAME_OUT and any other type end with
            // an empty title. Commit follows so the text mesh picks up the new string.
            tk2dTextMeshUtils.SetText (this.dialogBubbleGameText, text);
            this.dialogBubbleGameText.Commit();
        }

        protected override void SetDialogBubbleMessageText ()
        {
            string baseGameName = ConfigManager.Config.GetBaseGameName (this.gameName);
            string text = string.Empty;

            switch (this.TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    // This is the same golf bonus name check as the title, so the tee-off message
                    // appears only when entering that bonus.
                    if (this.gameName == ConfigManager.Config.GetGameName(baseGameName, CommonConfig.CommonGameTypes.GolfBonus))
                    {
                        text = "TIME TO TEE OFF!!";
                    }
                    break;

                case ViewTransition.Type.BONUSGAME_OUT:
                    // The newline splits the free-spins message over two lines in the bubble.
                    text = "TIME TO PLAY\nFREE SPINS!";
                    break;
            }

            tk2dTextMeshUtils.SetText (this.dialogBubbleMessageText, text);
        }

        protected override void UpdateShareStatus ()
        {
            // The flag is reset first and no branch sets it to true, so shouldShowShareButton ends
            // false for both entry and exit.
            this.shouldShowShareButton = false;

            switch (this.TransitionType)
            {
                case ViewTransition.Type.BONUSGAME_IN:
                    break;

                case ViewTransition.Type.BONUSGAME_OUT:
                    if (Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn)
                    {
                        this.shouldShowShareButton = false;
                    }
                    break;
            }
        }

        public override IEnumerator CoShare()
        {
            // PauseGameTime(false) is issued before the wait loop, so it takes effect even while
            // readyToExit is still false.
            TimeManager.GetInstance().PauseGameTime(false);
            // wait for initial game setup to be finished before allowowing exit
            while (!this.readyToExit)
            {
                yield return new WaitForSeconds(0.2f);
            }

            // The transition is fully hidden before OnEnding runs, and the state drops to IDLE
            // only after OnEnding.
            yield return StartCoroutine( this.coHideTransition() );

            this.OnEnding ();
            this.SetState(ViewTransition.State.IDLE);
        }

        public override IEnumerator coShowTransition()
        {
            MetaData metaData = (MetaData)GameManager.GetInstance ().GetMetaData ();
            // The flag is cleared before the base show runs, so code that reads the metadata
            // during the show sees an entry into the bonus. coEndTransition sets it back to true
            // for the way out.
            metaData.transitionOutOfBonus = false;
            return this.Base_BonusGameTransition_coShowTransition ();
        }

        public override IEnumerator coEndTransition()
        {
            MetaData metaData = (MetaData)GameManager.GetInstance ().GetMetaData ();
            metaData.transitionOutOfBonus = true;
            return this.Base_BonusGameTransition_coEndTransition ();
        }

        protected override void SetCharacterPose()
        {
        }

    }
}
