/*
 * Extends the maintain dialog with a level-up sequence. After the inherited text setup, it shows
 * the benefits line for the new tier and plays the animator state for the previous tier. When that
 * animation ends, a shield sprite for the new tier appears and plays its own animation. When that
 * one ends, the shield flies along a curved tween to the HUD button, waits, hides itself and sets
 * the HUD button to the new tier with a burst. Each stage is started by an AnimatorEventTrigger
 * completion callback, so the order depends on those animations finishing.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using TMPro;
using DorveRo.Network.Models;
using System.Collections.Generic;
using System.Collections;

namespace DorveRo.MyVegas.Mobile.Meta.VIPPlatform
{
    public class VIPLevelUpDialog : VIPMaintainDialog
    {
        public GameObject BenefitsList;
        public GameObject ShieldIcon;

        public Animator LevelUpAnimator;
        public AnimatorEventTrigger AnimationTrigger;

        /// <summary>
        /// Each Override flag makes the matching public value below replace the built-in default:
        /// 1.5 s duration, ExpoIn easing, 1 s delay, and a 1.5 s hold before hiding.
        /// </summary>
        public bool OverrideDuration;
        public bool OverrideEasetype;
        public bool OverrideDelay;
        public bool OverrideHide;
        public float TWEEN_DURATION;
        public float TWEEN_DELAY;
        public float SHIELD_HIDE_DELAY;
        public GoEaseType EASE_TYPE;

        /// <summary>
        /// World position of the shield at Start, used only by the editor reset key in Update.
        /// </summary>
        private Vector3 _shieldStart;

        /// <summary>
        /// base.Start fills the inherited texts first, and this class's own field check adds
        /// LevelUpAnimator to the base checks. Example: status Tier 4 shows benefits child 4 and
        /// plays the state "Tier03". Tier 0 plays "Tier00" because the previous tier is clamped at
        /// 0.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            bool areValid = AreSubFieldsValid();
            if(Controller.Status != null && areValid)
            {
                int tier = GetDisplayTierForTier(Controller.Status.Tier);
                if(ShieldIcon != null)
                {
                    _shieldStart = ShieldIcon.transform.position;
                    AnimatorEventTrigger animationTrigger = ShieldIcon.GetComponent<AnimatorEventTrigger>();
                    // This handler is added with +=, while the dialog-wide trigger below is
                    // assigned with =, which replaces any handler it already had.
                    animationTrigger.OnAnimationComplete += TweenShieldToIcon;
                }
                TextMeshPro[] meshes = BenefitsList.transform.GetComponentsInChildren<TextMeshPro>(true);
                SetActiveChildFromArray(meshes, tier);
                int previousTier = GetDisplayTierForTier(tier - 1);
                string animationValue = string.Format("Tier{0:D2}", previousTier);
                if(AnimationTrigger != null)
                {
                    AnimationTrigger.OnAnimationComplete = ActivateShieldIconForTween;
                }
                LevelUpAnimator.Play(animationValue);
            }
        }

        /// <summary>
        /// Picks shield child tier - 1, matching the HUD button's zero-based index. At tier 0 the
        /// index is -1, so every child is hidden.
        /// </summary>
        private void ActivateShieldIconForTween()
        {
            if (ShieldIcon != null)
            {
                int tier = GetDisplayTierForTier(Controller.Status.Tier);
                SpriteRenderer[] renderers = ShieldIcon.GetComponentsInChildren<SpriteRenderer>(true);
                SetActiveChildFromArray(renderers, tier - 1);
                Animator shieldAnimator = ShieldIcon.GetComponent<Animator>();
                if (shieldAnimator != null)
                {
                    shieldAnimator.Play("ShieldDoober");
                }
            }
        }

        private void TweenShieldToIcon()
        {
            if (ShieldIcon != null)
            {
                if (!ShieldIcon.activeSelf || !ShieldIcon.activeInHierarchy)
                {
                    ShieldIcon.SetActive(true);
                }
                Vector3 start = ShieldIcon.transform.position;
                // The end point is read when the tween starts, so the shield targets wherever the
                // HUD button is at that moment.
                Vector3 end = Controller.HUDButton.transform.position;
                StartCoroutine(ExecuteShieldTweenEffect(ShieldIcon, start, end));
            }
        }

        private bool AreSubFieldsValid()
        {
            // This method hides the base method rather than overriding it, so the base Start still
            // runs only its own check.
            return LevelUpAnimator != null && base.AreSubFieldsValid();
        }

        private IEnumerator ExecuteShieldTweenEffect(GameObject shieldObject, Vector3 startPosition, Vector3 endPosition)
        {
            Action onComplete = delegate
            {
                if (ShieldIcon != null)
                {
                    ShieldIcon.SetActive(false);
                    // Hiding the shield and bursting the HUD button happen together, once the hold
                    // time in AnimateToTarget has passed.
                    Controller.HUDObject.SetActiveTier(GetDisplayTierForTier(Controller.Status.Tier), true);
                }
            };
            float duration = OverrideDuration ? TWEEN_DURATION : 1.5f;
            IEnumerator animationCoroutine = AnimateToTarget(startPosition, endPosition, shieldObject.transform, duration, onComplete);
            yield return StartCoroutine(animationCoroutine);
        }

        /// <summary>
        /// Builds a three-node spline from start through a midpoint to end and plays it once,
        /// unaffected by time scale. It waits for the tween to complete, then holds for the hide
        /// delay, counted as Time.fixedDeltaTime per frame, before calling onComplete.
        /// </summary>
        private IEnumerator AnimateToTarget(Vector3 startPosition, Vector3 endPosition, Transform animator, float duration, Action onComplete)
        {
            animator.position = startPosition;
            List<Vector3> nodes = new List<Vector3>();
            nodes.Add(startPosition);
            Vector3 midWayPoint = GetMidpointForCurve(startPosition, endPosition);
            nodes.Add(midWayPoint);
            nodes.Add(endPosition);
            GoSpline spline = new GoSpline(nodes);
            GoTweenConfig config = new GoTweenConfig();
            config = config.positionPath(spline, false);
            float delay = OverrideDelay ? TWEEN_DELAY : 1f;
            config.setDelay(delay);
            config.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
            GoEaseType easing = OverrideEasetype ? EASE_TYPE : GoEaseType.ExpoIn;
            config.setEaseType(easing);
            config.setIterations(1);
            GoTween tween = new GoTween(animator, duration, config);
            EffectsManager.GetInstance().ForceTweenPlay(tween);
            Trace.TraceInformation("Trying to wait for completion");
            yield return StartCoroutine(tween.waitForCompletion());
            float playTime = OverrideHide ? SHIELD_HIDE_DELAY : 1.5f;
            while (playTime > 0)
            {
                playTime -= Time.fixedDeltaTime;
                yield return null;
            }
            if (onComplete != null)
            {
                Trace.TraceInformation("Triggering completion");
                onComplete();
            }
            yield return null;
        }

        /// <summary>
        /// Halves the sum of the two points and sets z to 0, so (0,0,-10) and (100,50,-10) give
        /// (50,25,0).
        /// </summary>
        private Vector3 GetMidpointForCurve(Vector3 startPoint, Vector3 endPoint)
        {
            Vector3 arcPoint = (startPoint + endPoint) / 2;
            arcPoint.z = 0;
            return arcPoint;
        }

        protected override void Update()
        {
            // Editor-only keys: T replays the fly-to-HUD tween, and R moves the shield back to its
            // Start position.
            if (Application.isEditor)
            {
                if (Input.GetKeyUp(KeyCode.T))
                {
                    TweenShieldToIcon();
                }
                if (Input.GetKeyUp(KeyCode.R))
                {
                    ShieldIcon.transform.position = _shieldStart;
                }
            }
        }
    }
}
