/*
 * Red/black/suit version of the gamble button. It plays its trigger sound from the game's bundle
 * before the shared pop-in animation.
 */
using System.Collections;
using EvvaRel.Audio;

namespace DorveRo.Meta.Gamble.RedBlackSuit
{
    public class RedBlackSuit_GambleButton : GambleButton
    {

        public const string SFX_REDBLACKSUIT_TRIGGER = "Audio/RedBlackSuit_Trigger";

        protected override IEnumerator coAnimateIn(float interval = SCALE_IN_INTERVAL)
        {
            SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, SFX_REDBLACKSUIT_TRIGGER);

            yield return StartCoroutine(Base_GambleButton_coAnimateIn(interval));
        }

    }
}
