/*
 * Plays named animation groups on the overlay reels of a reel column lock model for the show,
 * resolve and hide phases. Run remembers the model so that Hide, which takes none, replays over
 * the same reels; Init simply performs Run. Every phase goes through PlayAnimation, which runs one
 * group per overlay reel and waits for each before starting the next.
 */
using System.Collections.Generic;
using System.Collections;

using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    public class ReelOverlayAssetAnimationSubStrategy : AReelOverlaySubStrategy
    {
        // Animator script interface
        protected string showAnimationName = string.Empty;
        protected string resolveAnimationName = string.Empty;
        protected string hideAnimationName = string.Empty;

        public ReelOverlayAssetAnimationSubStrategy()
        {

        }

        public override IEnumerator Init(ReelColumnLockModelStrategy model)
        {
            yield return StartCoroutine(Run(model));
        }

        protected IEnumerator PlayAnimation(string AnimationName, ReelColumnLockModelStrategy model)
        {
            // Without a controller or a model, no animation plays and the phase completes at once.
            if (AnimationControllerStrategy == null || model == null)
            {
                yield break;
            }

            List<int> lockedReels = model.GetOverlayReels();
            // The same array is reused for every reel; slots 1 and 2 both receive the reel index,
            // so reel 3 plays the group with the arguments name, "3", "3".
            string[] param = new string[] { AnimationName, "", "" };
            foreach (int index in lockedReels)
            {
                param[1] = param[2] = index.ToString(); 
                yield return StartCoroutine(AnimationControllerStrategy.PlayGroup(param));
            }
        }

        public AnimationControllerStrategy AnimationControllerStrategy { get; set; }
        public string ShowAnimationName { get { return showAnimationName; } set { showAnimationName = value; } }
        public string ResolveAnimationName { get { return resolveAnimationName; } set { resolveAnimationName = value; } }
        public string HideAnimationName { get { return hideAnimationName; } set { hideAnimationName = value; } }

        public override IEnumerator Run(ReelColumnLockModelStrategy model)
        {
            // The model is stored before anything plays, so Hide can target these reels even if
            // this coroutine is stopped part way.
            PreviousReelLockModel = model;
            yield return StartCoroutine(PlayAnimation(ShowAnimationName, model));
        }

        public override IEnumerator Resolve(ReelColumnLockModelStrategy model)
        {
            yield return StartCoroutine(PlayAnimation(ResolveAnimationName, model));
        }

        public override IEnumerator Hide()
        {
            // Uses the model stored by Run; a null stored model ends the call immediately through
            // PlayAnimation's check.
            yield return StartCoroutine(PlayAnimation(HideAnimationName, PreviousReelLockModel));
        }
    }
}
