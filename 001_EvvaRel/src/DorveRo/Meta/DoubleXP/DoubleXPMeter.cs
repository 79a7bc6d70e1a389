/*
 * Shows a double-XP indicator beside a level meter, switching between a waiting-for-purchase body
 * and a running body with a countdown. Init hands over the level meter transform, and Start waits
 * for it before it finds the meter's XPText and ProgressBarFill, records their original placement,
 * attaches the timer and subscribes to events. Every status change from DoubleXPController goes
 * through SetActiveState, which picks the visible body and decides whether to play the scale-in or
 * scale-out animation. A running hide animation is kept in hideRoutine so that a later show can
 * stop it before it deactivates the bodies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Diagnostics;
using UnityEngine;
using DorveRo.Network;

namespace DorveRo.Meta.DoubleXP
{
    public class DoubleXPMeter : MonoBehaviour
    {
        #region References And Public Data

        /* GameObject for the waiting for purchase display */
        [SerializeField]
        private GameObject WaitingBodyObject;
        /* GameObject for the running display */
        [SerializeField]
        private GameObject RunningBodyObject;
        /* Timer GameObject for the running display */
        [SerializeField]
        private GameObject TimerTextObject;
        /* VipText GameObject for the running display */
        [SerializeField]
        private GameObject VIPTextObject;
        /* VipFill GameObject for the running display */
        [SerializeField]
        private GameObject VIPFillObject;

        /* Type of Scale-In For Animation */
        [SerializeField]
        private GoEaseType AnimEaseType;
        /* Speed over which the Animation is played */
        [SerializeField]
        private float AnimSpeed = .50f;
        /* Offset for the start position of the active progress bar */
        [SerializeField]
        private float ProgressFillOffset2XP = 194;
        /* Scale for the start size of the active progress bar */
        [SerializeField]
        private float ProgressFillScale2XP = .4f;
        /* Offset for the Text Object */
        [SerializeField]
        private float XPTextPosOffset2XP = 100f;
        /* ScalingButton for touch event reactivity */
        [SerializeField]
        private ScalingButton Button;

        /// <summary>
        /// True only until the first SetActiveState call, so the first state is always animated.
        /// </summary>
        bool StartingUp = true;
        /// <summary>
        /// The pending hide coroutine; its completion callback clears it, as does
        /// CancelPendingHide.
        /// </summary>
        Coroutine hideRoutine;
        /// <summary>
        /// Captured once in Start; PlayAnimation restores these values or offsets from them.
        /// </summary>
        Vector3 progressFillPosOrig;
        Vector3 progressFillScaleOrig;
        Vector3 xPTextPosOrig;

        /// <summary>
        /// Only added in Start when TimerTextObject is assigned.
        /// </summary>
        TimerText TimerField;
        Transform LevelMeterTrans;

        #endregion

        #region Initialization

        /// <summary>
        /// Must be called for Start to get past its wait, since Start blocks until this transform
        /// is set.
        /// </summary>
        public void Init(Transform root)
        {
            LevelMeterTrans = root;        
        }
        /* Called Prior To First Update */
        IEnumerator Start()
        {
            // Checked every frame; nothing below runs until Init has been called.
            yield return new WaitWhile(() => LevelMeterTrans == null);

            // Replaces any inspector values with children of the level meter, so it must have
            // children named XPText and ProgressBarFill.
            VIPTextObject = LevelMeterTrans.Find("XPText").gameObject;
            VIPFillObject = LevelMeterTrans.Find("ProgressBarFill").gameObject;

            progressFillPosOrig = VIPFillObject.transform.localPosition;
            progressFillScaleOrig = VIPFillObject.transform.localScale;
            xPTextPosOrig = VIPTextObject.transform.localPosition;

            if (ValidateGameObject(TimerTextObject))
            {
                TimerField = TimerTextObject.AddComponent<TimerText>();
                // Starts the countdown from the controller's remaining time; on expiry
                // TimerExpired asks the controller to re-check its state.
                TimerField.Initialize(DoubleXPController.Instance.GetTimeRemaining(), TimerExpired);
            }

            ValidateGameObject(WaitingBodyObject);
            ValidateGameObject(RunningBodyObject);

            if (Button != null)
            {
                Button.ButtonPressedEvent += EventManager.OnDoubleXPButtonPressed;
            }

            // Set Active State Before Event Subscription Occurs ( To Ensure No Mid-Animation Failsafe Kicks In When Checking For State Change )
            SetActiveState(DoubleXPController.Instance.State);

            // Event Subscription
            EventManager.LockView += OnLockView;
            EventManager.UnlockView += OnUnlockView;
            DoubleXPController.Instance.StatusChange += OnUpdateDisplay;

            // Runs after subscribing, so any StatusChange this raises reaches OnUpdateDisplay.
            DoubleXPController.Instance.CheckState();
        }

        /// <summary>
        /// If the object is destroyed while Start is still waiting, these removals target handlers
        /// that were never added, which has no effect on C# events.
        /// </summary>
        protected void OnDestroy()
        {
            EventManager.LockView -= OnLockView;
            EventManager.UnlockView -= OnUnlockView;
            DoubleXPController.Instance.StatusChange -= OnUpdateDisplay;
        }

        #endregion

        #region Update And State Logic

        protected void TimerExpired()
        {
            DoubleXPController.Instance.CheckState();
        }

        /// <summary>
        /// Chooses the body for the state and animates only when visibility actually changes, on
        /// first use, or when a pending hide had to be cancelled.
        /// </summary>
        protected void SetActiveState(ActiveStates state)
        {
            bool shouldPlayAnim = StartingUp;

            switch (state)
            {
                case ActiveStates.Disabled:

                    // Hides only if it is the first call or a body is visible, so a repeated
                    // Disabled does not replay the hide.
                    shouldPlayAnim = shouldPlayAnim || WaitingBodyObject.activeInHierarchy || RunningBodyObject.activeInHierarchy;

                    if (shouldPlayAnim)
                    {
                        CancelPendingHide();
                        // Bodies are deactivated only when the hide finishes, so they stay visible
                        // while the meter scales down.
                        hideRoutine = StartCoroutine(PlayAnimation(true, () =>
                        {
                            WaitingBodyObject.SetActive(false);
                            RunningBodyObject.SetActive(false);
                            hideRoutine = null;
                        }));
                    }
                    break;

                case ActiveStates.WaitingForPurchase:
                    // CancelPendingHide comes first in the OR, so it always runs and stops any
                    // hide in progress; a cancelled hide returns true and forces the show
                    // animation.
                    shouldPlayAnim = CancelPendingHide() || shouldPlayAnim || !WaitingBodyObject.activeInHierarchy && !RunningBodyObject.activeInHierarchy;

                    gameObject.SetActive(true);
                    WaitingBodyObject.SetActive(true);
                    RunningBodyObject.SetActive(false);

                    if (shouldPlayAnim)
                    {
                        StartCoroutine(PlayAnimation(false, null));
                    }

                    break;

                case ActiveStates.Running:
                case ActiveStates.Ended2XPActive:

                    shouldPlayAnim = CancelPendingHide() || shouldPlayAnim || !WaitingBodyObject.activeInHierarchy && !RunningBodyObject.activeInHierarchy;

                    gameObject.SetActive(true);
                    WaitingBodyObject.SetActive(false);
                    RunningBodyObject.SetActive(true);

                    // Resynchronises the countdown on every entry to these states.
                    TimerField.SetTimer(DoubleXPController.Instance.GetTimeRemaining());

                    if (shouldPlayAnim)
                    {
                        StartCoroutine(PlayAnimation(false, null));
                    }
                    break;

                default:
                    break;
            }
            // Later calls animate only for the visibility reasons above.
            StartingUp = false;
        }

        protected void OnUnlockView()
        {
            Button.SetButtonEnabled(true);
        }

        protected void OnLockView(bool shouldLockBackButton)
        {
            Button.SetButtonEnabled(false);
        }

        public void OnUpdateDisplay()
        {
            SetActiveState(DoubleXPController.Instance.State);
        }

        /// <summary>
        /// Returns true when a hide was in progress and has now been stopped, before its callback
        /// could deactivate the bodies.
        /// </summary>
        private bool CancelPendingHide()
        {
            if (hideRoutine == null)
            {
                return false;
            }
            StopCoroutine(hideRoutine);
            hideRoutine = null;
            return true;
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Logs a warning for an unassigned object and returns whether it is assigned.
        /// </summary>
        protected bool ValidateGameObject(GameObject go)
        {
            if (go == null)
            {
                Trace.TraceWarning("GameObject Is Not Assigned!  Invalid Script Initialization");
            }
            return null != go;
        }

        #endregion

        #region Animation

        /// <summary>
        /// Hiding collapses the meter to x scale 0 and restores the fill and text to their original
        /// placement. Showing grows it back and shifts the text right, and after AnimSpeed seconds
        /// it snaps the fill to its double-XP scale and offset. With the defaults, the fill moves
        /// 194 units at 0.5 s while the 100-unit text slide runs for 0.8 s. FinishCallback runs
        /// after the AnimSpeed wait.
        /// </summary>
        protected IEnumerator PlayAnimation(bool Hiding, Action FinishCallback) 
        {
            if (Hiding)
            {
                TweenLocalScale(gameObject, AnimSpeed, Vector3.one, new Vector3(0, .5f, 1), AnimEaseType);
                VIPFillObject.transform.localScale = progressFillScaleOrig;
                VIPFillObject.transform.localPosition = progressFillPosOrig;
                // The text returns over 1.5 times AnimSpeed, so it can still be moving when the
                // callback runs.
                TweenLocalPosition(VIPTextObject, AnimSpeed * 1.5f, VIPTextObject.transform.localPosition, xPTextPosOrig, AnimEaseType); 
            }
            else
            {
                TweenLocalScale(gameObject, AnimSpeed, new Vector3(0, .5f, 1), Vector3.one, AnimEaseType);
                TweenLocalPosition(VIPTextObject, AnimSpeed * 1.6f, xPTextPosOrig, xPTextPosOrig + new Vector3(XPTextPosOffset2XP, 0f, 0f), AnimEaseType);
            }
            yield return new WaitForSeconds(AnimSpeed);
            if (!Hiding)
            {
                // Keeps the fill's y and z scale and replaces only x with ProgressFillScale2XP.
                VIPFillObject.transform.localScale = new Vector3(ProgressFillScale2XP, progressFillScaleOrig.y, progressFillScaleOrig.z);
                VIPFillObject.transform.localPosition = progressFillPosOrig + new Vector3(ProgressFillOffset2XP, 0f, 0f);
            }
            if (FinishCallback != null)
            {
                FinishCallback();
            }
        }

        /// <summary>
        /// Snaps to the start value first, so each tween begins from a known scale; the parameter
        /// hides the component's own gameObject property.
        /// </summary>
        public void TweenLocalScale(GameObject gameObject, float duration, Vector3 startingScale, Vector3 endingScale, GoEaseType easeType)
        {
            gameObject.transform.localScale = startingScale;
            GoTween tween = gameObject.transform.scaleTo(duration, endingScale);
            tween.easeType = easeType;
            tween.play();
        }

        /// <summary>
        /// Same pattern for local position: snap to the start, then tween to the end.
        /// </summary>
        public void TweenLocalPosition(GameObject gameObject, float duration, Vector3 startingPosition, Vector3 endingPosition, GoEaseType easeType)
        {
            gameObject.transform.localPosition = startingPosition;
            GoTween tween = gameObject.transform.localPositionTo(duration, endingPosition);
            tween.easeType = easeType;
            tween.play();
        }

        #endregion
    }
}
