/*
 * Drives the golf swing meter and swing button. While swingMeterRunning is true, Update sweeps the
 * arrow angle back and forth between 0 and 145 degrees. A press of the button freezes that angle,
 * picks a hit effect from its distance to the 55-degree mark, and calls gameController.DoSwing.
 * GetSwingFactor turns the same frozen angle into a factor of 1 to 3, or 0 on the green. Reset
 * shows the button, and the meter when not on the green, restarts the sweep and re-arms the
 * button. SetSwingButton and SetSwingMeter place the UI from the subview's anchors and store the
 * show and hide positions used by Reset, HideMeter and HideButton.
 */
using System;
using System.Collections;
using System.Diagnostics;
using EvvaRel.Framework;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.CaddyShaq
{
    public class CaddyShaqGolfBonusSwingController : MonoBehaviour
    {
        /// <summary>
        /// Angles are in degrees. The arrow sweeps over kArrowDegs, kArrowZeroDegs is the centre
        /// mark, and kWedgeDegrees is one band's width on each side of it.
        /// </summary>
        protected const float kMeterDegs = 122f;
        protected const float kArrowDegs = 145f;
        protected const float kArrowZeroDegs = 55f;
        protected const float kWedgeDegrees = 11.565f;
        public GameObject rotationGroup;
        public GameObject meterGroup;
        public GameObject BigHitMeterEffect;
        public GameObject MediumHitUpperMeterEffect;
        public GameObject SmallHitLowerMeterEffect;
        public GameObject MediumHitLowerMeterEffect;
        public GameObject SmallHitUpperMeterEffect;
        protected GameObject courseNumSwings;
        protected GameObject swingMeter;
        protected GameObject swingButton;
        protected float arrowPingPongSpeed;
        protected float swingMeterBestDegrees;
        protected float swingMeterSwingDegrees;
        protected Vector3 swingMeterShowPos;
        protected Vector3 swingMeterHidePos;
        protected Vector3 swingButtonShowPos;
        protected Vector3 swingButtonHidePos;
        /// <summary>
        /// When false, the arrow angle stays fixed, so reads after a press see the angle at the
        /// moment of the press.
        /// </summary>
        protected bool swingMeterRunning = true;
        protected int lastSwingFactor = 1;
        protected CaddyShaqGolfBonusGameController gameController;
        protected CaddyShaqGolfBonusCourseController courseController;
        protected CaddyShaqGolfBonusCharacterController characterController;
        protected CaddyShaqGolfBonusSwingController swingController;
        protected CaddyShaqGolfBonusSubView bonusSubview;
        private bool down;
        /// <summary>
        /// elapsedTime runs from 0 to duration for one sweep, and down picks the direction of the
        /// next sweep.
        /// </summary>
        private float elapsedTime;
        private float duration = 5.0f;
        private void Start()
        {
            // All the controllers and the subview are taken from this same GameObject, so they
            // must sit beside this component.
            this.gameController          = base.GetComponent<CaddyShaqGolfBonusGameController>();
            this.courseController        = base.GetComponent<CaddyShaqGolfBonusCourseController>();
            this.characterController     = base.GetComponent<CaddyShaqGolfBonusCharacterController>();
            this.swingController         = base.GetComponent<CaddyShaqGolfBonusSwingController>();
            this.bonusSubview            = base.GetComponent<CaddyShaqGolfBonusSubView>();
            this.swingMeter              = this.transform.Find("MeterGroup").gameObject;
            // Here it is only written into trace output.
            this.swingMeterBestDegrees   = kArrowZeroDegs;
            
            this.meterGroup.transform.eulerAngles = new Vector3(0f, 0f, 0f);

            this.swingMeter.SetActive(false);
        }
        private void Update()
        {

            if (this.swingMeterRunning)
            {
                this.GetSwingMeterAngle();
            }
        }
        protected void GetSwingMeterAngle()
        {
            if (down) {
                // SmoothStep eases the arrow at both ends. Halfway through a sweep
                // (elapsedTime/duration = 0.5) the angle is 72.5 in either direction.
                swingMeterSwingDegrees = Mathf.SmoothStep(kArrowDegs, 0f, elapsedTime/duration);
            } else {
                swingMeterSwingDegrees = Mathf.SmoothStep(0f, kArrowDegs, elapsedTime/duration);
            }
            // Time is scaled by 5.18 against a duration of 5, so one sweep takes about 0.97
            // seconds.
            elapsedTime += Time.deltaTime * 5.18f;
            if (elapsedTime > duration) {
                // On overshoot, the time resets to zero instead of carrying the remainder, and the
                // direction flips for the next sweep.
                elapsedTime = 0f;
                down = !down;
            }
            rotationGroup.transform.eulerAngles = new Vector3(0f, 0f, swingMeterSwingDegrees);
        }

        public void SetSwingButton(GameObject go)
        {
            // bonusSubview must already be set by Start, because its anchors give the button's
            // position below.
            this.swingButton = UnityEngine.Object.Instantiate<GameObject>(go);
            this.swingButton.transform.parent = base.transform;
            this.courseNumSwings = this.swingButton.transform.Find("SwingNumber").gameObject;
            this.swingButton.GetComponent<ScalingButton>().ButtonPressedEvent += new BaseButton.ButtonHandlerDelegate(this.OnSwingPressed);
            this.swingButtonShowPos = bonusSubview.viewAnchors.lowerRight.gameObject.transform.localPosition;
            // The button sits 157 left of and 112 above the lower-right anchor at z -650. Its
            // hidden position is 500 further right.
            this.swingButtonShowPos.x -= 157f;
            this.swingButtonShowPos.y += 112f;
            this.swingButtonShowPos.z = -650f;
            this.swingButton.transform.localPosition = this.swingButtonShowPos;
            this.swingButtonHidePos = this.swingButtonShowPos;
            this.swingButtonHidePos.x += 500f;
            this.swingButton.SetActive(false);
        }

        public void SetSwingMeter()
        {
            this.swingMeter.transform.parent = base.transform;
            this.swingMeterShowPos = bonusSubview.viewAnchors.lowerLeft.gameObject.transform.localPosition;
            // The meter sits 214 right of and 74 above the lower-left anchor at z -650. Its hidden
            // position is 500 further left.
            this.swingMeterShowPos.x += 214f;
            this.swingMeterShowPos.y += 74f;
            this.swingMeterShowPos.z = -650f;
            this.swingMeter.transform.localPosition = this.swingMeterShowPos;
            this.swingMeterHidePos = this.swingMeterShowPos;
            this.swingMeterHidePos.x -= 500f;
        }

        protected void OnSwingPressed(BaseButton b)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_uiClick, 0.5f, 0.0f, false, true, null, null);
            // The handler is removed and the button disabled, so only one press counts until Reset
            // re-arms it.
            this.swingButton.GetComponent<ScalingButton>().ButtonPressedEvent -= new BaseButton.ButtonHandlerDelegate(this.OnSwingPressed);
            this.swingButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
            // The offset from the centre is measured in wedges. For example, 60 degrees gives
            // 0.43, a big hit. 80 gives 2.16, a medium hit on the lower side. 20 gives -3.03, a
            // small hit on the upper side.
            float swingDelta = (this.swingMeterSwingDegrees - kArrowZeroDegs) / kWedgeDegrees;
            GameObject hitEffect = null;
            if (Mathf.Abs(swingDelta) < 1.0f)
            {
                hitEffect = this.BigHitMeterEffect;
            }
            else if (Mathf.Abs(swingDelta) < 3.0f)
            {
                if (swingDelta > 0.0f)
                {
                    hitEffect = this.MediumHitLowerMeterEffect;
                }
                else
                {
                    hitEffect = this.MediumHitUpperMeterEffect;
                }
            }
            else if (swingDelta > 0.0f)
            {
                hitEffect = this.SmallHitLowerMeterEffect;
            }
            else
            {
                hitEffect = this.SmallHitUpperMeterEffect;
            }
            base.StartCoroutine(this.PlayMeterEffect(hitEffect));
            // The angle is frozen before DoSwing, so any later read during the swing sees the
            // pressed value.
            this.swingMeterRunning = false;
            this.gameController.DoSwing();
        }

        public void SetCourseNumSwings(int swings)
        {
            // This needs SetSwingButton to have run, since courseNumSwings is found inside the
            // button.
            this.courseNumSwings.GetComponent<tk2dTextMesh>().text = swings.ToString();
        }

        public void Reset()
        {
            // The meter is shown only away from the green, while the button is always shown.
            swingMeter.SetActive(!courseController.AtGreen());
            swingButton.SetActive(true);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_swingButton_appear, 0.5f, 0.0f, false, true, null, null);
            base.StartCoroutine(this.MoveUI(this.swingButton, this.swingButtonShowPos));
            base.StartCoroutine(this.MoveUI(this.swingMeter, this.swingMeterShowPos));
            this.swingMeterRunning = true;
            // The handler is removed before it is added, so repeated Reset calls leave exactly one
            // subscription.
            this.swingButton.GetComponent<ScalingButton>().ButtonPressedEvent -= new BaseButton.ButtonHandlerDelegate(this.OnSwingPressed);
            this.swingButton.GetComponent<ScalingButton>().ButtonPressedEvent += new BaseButton.ButtonHandlerDelegate(this.OnSwingPressed);
            this.swingButton.GetComponent<ScalingButton>().SetButtonEnabled(true);
        }

        public void HideMeter()
        {
            base.StartCoroutine(this.MoveUI(this.swingMeter, this.swingMeterHidePos));
        }

        public void HideButton()
        {
            base.StartCoroutine(this.MoveUI(this.swingButton, this.swingButtonHidePos));
        }

        public IEnumerator MoveUI(GameObject obj, Vector3 newPos)
        {
            // The move is handed to localPositionTo with 0.25, and the coroutine ends after one
            // frame, so callers don't wait for the move.
            obj.transform.localPositionTo(0.25f, newPos, false);
            yield return null;
        }

        public IEnumerator PlayMeterEffect(GameObject effect)
        {
            GameObject newObject = UnityEngine.Object.Instantiate<GameObject>(effect);
            // The effect copy is parented to the meter at its origin, so it moves and hides with
            // the meter.
            newObject.transform.parent = this.swingMeter.transform;
            newObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            newObject.SetActive(true);
            yield return null;
        }

        public float GetSwingDistance_DEPRECATED()
        {
            // The result is one minus the fraction of the sweep away from the centre, floored at
            // 0.61. For example, 55 degrees gives 1.0, 0 gives about 0.62, and 145 gives 0.38,
            // which is raised to 0.61.
            float swingDistance = 1f - Mathf.Abs(this.swingMeterSwingDegrees - kArrowZeroDegs) / kArrowDegs;
            Trace.TraceInformation(string.Concat(new object[]
            {
                "Swing Distance Best Degs = ",
                this.swingMeterBestDegrees,
                " Swing Degs = ",
                this.swingMeterSwingDegrees,
                " Delta Degs = ",
                swingDistance
            }));
            return Mathf.Max(0.61f, swingDistance);
        }

        public int GetSwingFactor()
        {
            if (courseController.AtGreen())
            {
                // This returns early without touching lastSwingFactor, so GetLastSwingFactor still
                // reports the previous swing.
                return 0;
            }
            int swingFactor = 3;
            float delta = (this.swingMeterSwingDegrees - kArrowZeroDegs) / kWedgeDegrees;
            Trace.TraceInformation(string.Concat(new object[]
            {
                "Swing Factor Best Degs = ",
                this.swingMeterBestDegrees,
                " Swing Degs = ",
                this.swingMeterSwingDegrees,
                " Delta Degs = ",
                delta
            }));

            // Within one wedge of the centre (about 43.4 to 66.6 degrees) the factor is 1. Within
            // three wedges (about 20.3 to 89.7) it is 2. Anything else keeps 3.
            if ( Mathf.Abs(delta) < 1.0f)
            {
                swingFactor = 1;
            }
            else if (Mathf.Abs(delta) < 3.0f)
            {
                swingFactor = 2;
            }

            // When only one position remains on the course, the factor is forced to 3 whatever the
            // angle.
            if (courseController.GetCourseNumPositions() - courseController.GetCourseCurrPosition() == 1)
            {
                swingFactor = 3;
            }

            this.lastSwingFactor = swingFactor;
            return swingFactor;
        }

        public int GetLastSwingFactor()
        {
            return this.lastSwingFactor;
        }

    }
}
