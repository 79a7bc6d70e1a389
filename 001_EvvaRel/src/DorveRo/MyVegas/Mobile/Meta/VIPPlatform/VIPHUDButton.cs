/*
 * Drives the VIP button on the main HUD. It shows the sprite for the player's current VIP tier,
 * plays the Idle, Ready or Burst animator states, and bounces the button on or off screen when the
 * main view raises its HUD shown and hidden events. Init must run first, because it stores the
 * controller and main view and registers OnStatusInit, which turns the first VIPStatus into a
 * SetActiveTier call. SetActiveTier or ToggleButton then subscribes OnShow and OnHide to the main
 * view. The show and hide handlers share a position flag and an animating flag, so only one move
 * runs at a time, and the on-screen x is recomputed from the level meter on each show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DorveRo.DI.Utils;
using DorveRo.Network.Models;


namespace DorveRo.MyVegas.Mobile.Meta.VIPPlatform
{
    public class VIPHUDButton : MonoBehaviour
    {
        /// <summary>
        /// Only y and z of this are used when the icon exists; x is then computed from the
        /// level meter.
        /// </summary>
        private static Vector3 VIP_BUTTON_VISIBLE = new Vector3(-1650, -70, -225);
        /// <summary>
        /// Off-screen target for OnHide. It shares x and z with VIP_BUTTON_VISIBLE, so when there
        /// is no icon the button only moves in y.
        /// </summary>
        private static Vector3 VIP_BUTTON_HIDDEN = new Vector3(-1650, 150, -225);

        private float _hudButtonWidth = 0;

        public GameObject Icon;
        public GameObject TierZeroIcon;
        public GameObject Number;
        public GameObject TierZeroNumber;
        public GameObject Flag;
        public Animator ButtonAnimator;

        private IVIPController _controller;
        private IMainView _main;
        private IViewManager _views;

        /// <summary>
        /// The GameObject shown for the current tier: a child of Icon for tiers 1 and up, or
        /// TierZeroIcon for tier 0 and below. GetCurrentVisiblePosition measures its sprite to
        /// place the button.
        /// </summary>
        private GameObject _currentActiveIcon;
        /// <summary>
        /// Zero-based child index, one less than the tier passed to SetActiveTier after clamping.
        /// </summary>
        private int _activeTier;
        /// <summary>
        /// Guards the one-time subscription to the HUD events that SetActiveTier makes.
        /// </summary>
        private bool _hasInitialized;
        /// <summary>
        /// True while a show or hide bounce is running; both handlers ignore events until
        /// WaitToExecute clears it.
        /// </summary>
        private bool _isAnimating;

        private VIP_BUTTON_STATE _buttonState;
        /// <summary>
        /// INACTIVE, the default, means off screen. Each handler flips it at the start of its move,
        /// so a repeated show or repeated hide is skipped.
        /// </summary>
        private BUTTON_POSITION _buttonPosition;

        public GameObject ActiveIcon { get { return _currentActiveIcon; } }
        public VIP_BUTTON_STATE ButtonState { get { return _buttonState; } }

        /// <summary>
        /// Must be called before any other method, because the handlers and ToggleButton read the
        /// _main and _controller values set here. OnStatusInit is handed to the controller as its
        /// status-initialisation callback.
        /// </summary>
        public void Init(IVIPController controller)
        {
            _controller = controller;
            _controller.AssignStatusInitCallback(OnStatusInit);
            _main = controller.MainView;
            _views = controller.Views;
        }

        public void ToggleButton(bool value)
        {
            // Removing each handler before adding it keeps a single subscription even if the
            // button is toggled on repeatedly. OnShow is then called directly, so the button
            // appears without waiting for the next HUD event.
            if (value)
            {
                _main.OnHUDShown -= OnShow;
                _main.OnHUDHidden -= OnHide;
                _main.OnHUDShown += OnShow;
                _main.OnHUDHidden += OnHide;
                System.Diagnostics.Trace.TraceInformation("TOGGLE BUTTON CALLED, MANUALLY CALLING OnShow");
                OnShow(this, new EventArgs());
            }
            else
            {
                // Unsubscribing stops later HUD events from bringing the button back; the status
                // callback is then registered on the controller again.
                _main.OnHUDShown -= OnShow;
                _main.OnHUDHidden -= OnHide;
                OnHide(this, new EventArgs());
                _controller.AssignStatusInitCallback(OnStatusInit);
            }
        }

        /// <summary>
        /// Clamps the tier to at most 7 and converts it to a zero-based index. For example, tier 3
        /// becomes index 2, so the third child sprite of Icon and Number is shown and all the
        /// others are hidden. Tier 0 or below shows the tier-zero objects instead. The first call
        /// also subscribes to the HUD events, and playBurst plays the Burst state at the end.
        /// </summary>
        public void SetActiveTier(int activeTier, bool playBurst)
        {
            if (activeTier > 7)
            {
                activeTier = 7;
            }
            _activeTier = activeTier - 1;
            if (_activeTier >= 0)
            {
                if (Icon != null)
                {
                    // The true argument includes inactive children, so hidden tier sprites are
                    // still found; the array order decides which child matches which tier.
                    SpriteRenderer[] renderers = Icon.GetComponentsInChildren<SpriteRenderer>(true);
                    _currentActiveIcon = GetAndSetActiveChildFromArray(renderers, _activeTier);
                }
                if (Number != null)
                {
                    SpriteRenderer[] numberSpriteRenderers = Number.GetComponentsInChildren<SpriteRenderer>(true);
                    GetAndSetActiveChildFromArray(numberSpriteRenderers, _activeTier);
                }
                if (TierZeroIcon != null)
                {
                    TierZeroIcon.SetActive(false);
                }
                if(TierZeroNumber != null)
                {
                    TierZeroNumber.SetActive(false);
                }
                if (!_hasInitialized)
                {
                    _main.OnHUDShown += OnShow;
                    _main.OnHUDHidden += OnHide;
                    _hasInitialized = true;
                }
            }
            else
            {
                // Only the tier-zero objects are switched on here; the children of Icon and Number
                // keep whatever active state they already had.
                if(TierZeroIcon != null)
                {
                    TierZeroIcon.SetActive(true);
                    _currentActiveIcon = TierZeroIcon;
                }
                if(TierZeroNumber != null)
                {
                    TierZeroNumber.SetActive(true);
                }
                if (!_hasInitialized)
                {
                    _main.OnHUDShown += OnShow;
                    _main.OnHUDHidden += OnHide;
                    _hasInitialized = true;
                }
            }
            if(ButtonAnimator != null && playBurst)
            {
                ButtonAnimator.Play("Burst");
            }
        }

        /// <summary>
        /// Plays Ready for READY and Idle for every other state. The state is stored only when an
        /// animator exists, so without one _buttonState keeps its old value.
        /// </summary>
        public void UpdateButtonState(VIP_BUTTON_STATE newState)
        {
            if (ButtonAnimator != null)
            {
                string animationState = newState == VIP_BUTTON_STATE.READY ? "Ready" : "Idle";
                _buttonState = newState;
                ButtonAnimator.Play(animationState);
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("NO HUD ANIMATOR!!!!!");
            }
        }

        private void OnShow(object obj, EventArgs args)
        {
            // Runs only from off screen and when no move is in progress. The position is set to
            // ACTIVE before the tween starts, so a second show event during the bounce is ignored.
            if(_buttonPosition == BUTTON_POSITION.INACTIVE && !_isAnimating)
            {
                _isAnimating = true;
                Action onComplete = delegate
                {
                    // Replays Ready once the bounce ends if the stored state is READY.
                    if(_buttonState == VIP_BUTTON_STATE.READY)
                    {
                        UpdateButtonState(_buttonState);
                    }
                    _isAnimating = false;
                    System.Diagnostics.Trace.TraceInformation("BUTTON ANIMATED IN ====================");
                };
                _buttonPosition = BUTTON_POSITION.ACTIVE;

                Vector3 spin = new Vector3(0, 20, 0);
                // Both timings pass through the config's animation tuner, so the wait below uses
                // the same tuned duration as the tween.
                float duration = ConfigManager.Config.MasterAnimationTuner(0.25f);
                float delay = ConfigManager.Config.MasterAnimationTuner(0.125f);
                Vector3 visibleButton = GetCurrentVisiblePosition();
                // The target x depends on the current icon and on the level meter, so it is
                // computed at each show rather than stored.
                GoTweenEffects.BounceTransformRealTime(gameObject.transform, visibleButton, spin, duration, delay);
                // The coroutine clears _isAnimating after the tuned duration; the tween's delay is
                // not added to this wait.
                StartCoroutine(WaitToExecute(duration, onComplete));
            }
        }

        private void OnHide(object obj, EventArgs args)
        {
            // Mirrors OnShow: it runs only from on screen and when not mid-move, and moves to
            // VIP_BUTTON_HIDDEN with the same tuned timings.
            if (_buttonPosition == BUTTON_POSITION.ACTIVE && !_isAnimating)
            {
                _isAnimating = true;;
                Action onComplete = delegate
                {
                    _isAnimating = false;
                };
                _buttonPosition = BUTTON_POSITION.INACTIVE;
                Vector3 spin = new Vector3(0, 20, 0);
                float duration = ConfigManager.Config.MasterAnimationTuner(0.25f);
                float delay = ConfigManager.Config.MasterAnimationTuner(0.125f);
                GoTweenEffects.BounceTransform(gameObject.transform, VIP_BUTTON_HIDDEN, spin, duration, delay);
                StartCoroutine(WaitToExecute(duration, onComplete));
            }
        }

        /// <summary>
        /// A null status is ignored. With a cached level-up the button shows the tier below and
        /// goes to READY: status Tier 4 gives SetActiveTier(3), which is child index 2. Without
        /// one, Tier 4 gives index 3. No burst is played here.
        /// </summary>
        private void OnStatusInit(VIPStatus status, bool hasCachedLevelUp)
        {
            if(status != null)
            {
                int activeTier = hasCachedLevelUp ? status.Tier-1 : status.Tier;
                SetActiveTier(activeTier, false);
                if (hasCachedLevelUp)
                {
                    UpdateButtonState(VIP_BUTTON_STATE.READY);
                }
            }
        }

        /// <summary>
        /// Activates only the child at activeIndex and deactivates all the others, then returns
        /// that child's GameObject. If the index is outside the array it returns null, and every
        /// child ends up inactive.
        /// </summary>
        private GameObject GetAndSetActiveChildFromArray<T>(T[] children, int activeIndex) where T : Component
        {
            GameObject activeChild = null;
            for(int i = 0; i < children.Length; i++)
            {
                T component = children[i];
                if(i != activeIndex)
                {
                    component.gameObject.SetActive(false);
                }
                else
                {
                    component.gameObject.SetActive(true);
                    activeChild = component.gameObject;
                }
            }
            return activeChild;
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps the main view from calling the handlers of a destroyed
            // component.
            if (_main != null)
            {
                _main.OnHUDShown -= OnShow;
                _main.OnHUDHidden -= OnHide;
                _main = null;
            }
            if (_views != null)
            {
                _views = null;
            }
        }

        /// <summary>
        /// x is the level meter's visible x minus 0.9 times the sum of the icon width and half the
        /// meter width, with the flag overhang added to that sum when a flag exists. Example
        /// without a flag: meter x 0, meter width 400 and icon width 100 give 0 - (100 + 200) * 0.9
        /// = -270. With no current icon the fixed visible position is used. The icon must carry its
        /// own SpriteRenderer.
        /// </summary>
        private Vector3 GetCurrentVisiblePosition()
        {
            bool hasFlag = Flag != null;
            bool hasIcon = _currentActiveIcon != null;
            if (!hasIcon) return VIP_BUTTON_VISIBLE;
            if (!hasFlag)
            {
                SpriteRenderer fullRenderer = _currentActiveIcon.GetComponent<SpriteRenderer>();
                KeyValuePair<float, float> expectedWidthPair = GetSpriteWidthAndHeight(fullRenderer);
                LevelMeter meter = _main.GetLevelMeter();
                MainViewHUDItem hudItem = meter.gameObject.GetComponent<MainViewHUDItem>();
                float xWidth = hudItem.GetWidth();
                Vector3 meterBounds = hudItem.visiblePosition;
                float xValue = meterBounds.x - ((expectedWidthPair.Key + xWidth / 2) * 0.9f);
                return new Vector3(xValue, VIP_BUTTON_VISIBLE.y, VIP_BUTTON_VISIBLE.z);
            }
            // Reached only with both a flag and an icon.
            SpriteRenderer fullIconRenderer = _currentActiveIcon.GetComponent<SpriteRenderer>();
            KeyValuePair<float, float> fullIconWidthPair = GetSpriteWidthAndHeight(fullIconRenderer);
            SpriteRenderer flagRenderer = Flag.GetComponent<SpriteRenderer>();
            KeyValuePair<float, float> flagWidthPair = GetSpriteWidthAndHeight(flagRenderer);
            LevelMeter meterTwo = _main.GetLevelMeter();
            MainViewHUDItem hudItemTwo = meterTwo.gameObject.GetComponent<MainViewHUDItem>();
            float xWidthTwo = hudItemTwo.GetWidth();
            Vector3 meterBoundsTwo = hudItemTwo.visiblePosition;
            // The part of the flag that extends past its local x. A flag 60 wide at local x 20
            // adds 40, so the example above becomes 0 - (100 + 40 + 200) * 0.9 = -306.
            float flagOffset = flagWidthPair.Key - Flag.transform.localPosition.x;

            float xValueTwo = meterBoundsTwo.x - ((fullIconWidthPair.Key + flagOffset + xWidthTwo / 2) * 0.9f);
            return new Vector3(xValueTwo, VIP_BUTTON_VISIBLE.y, VIP_BUTTON_VISIBLE.z);
        }

        /// <summary>
        /// Uses the renderer's world-space bounds, so scale and rotation are included. Key is the
        /// width and Value the height; the callers here read only Key.
        /// </summary>
        private KeyValuePair<float, float> GetSpriteWidthAndHeight(SpriteRenderer spriteRenderer)
        {
            Bounds iconBounds = spriteRenderer.bounds;
            Vector3 botLeft = iconBounds.min;
            Vector3 topRight = iconBounds.max;

            float spriteWidth = topRight.x - botLeft.x;
            float spriteHeight = topRight.y - botLeft.y;
            return new KeyValuePair<float, float>(spriteWidth, spriteHeight);
        }

        /// <summary>
        /// Adds Time.fixedDeltaTime once per rendered frame rather than the frame's own time, so
        /// the wait is a frame count. A duration of 0.25 with a 0.02 step runs 13 frames before
        /// onComplete.
        /// </summary>
        private IEnumerator WaitToExecute(float duration, Action onComplete)
        {
            float elapsedTime = 0;
            while (elapsedTime < duration)
            {
                elapsedTime += Time.fixedDeltaTime;
                yield return null;
            }
            if(onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Where the button is or is moving to; the default INACTIVE lets the first show event
        /// animate it in.
        /// </summary>
        private enum BUTTON_POSITION
        {
            INACTIVE,
            ACTIVE
        }
    }
}
