/*
 * Pops a scaling button in and out of view to start a gamble game, and passes presses to a
 * delegate the caller supplies. ShowGambleButton stores the bundle and the prefab scale, attaches
 * the button to an anchor, sets its scale to zero and grows it back with coAnimateIn. If the
 * object is inactive, where a coroutine cannot start, it sets shouldDisplay so that OnEnable runs
 * the animation later. HideGambleButton shrinks the button to zero and then destroys the object.
 * Subclasses override coAnimateIn and coAnimateOut and call the Base_ routines to keep the shared
 * flags and tweens.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace DorveRo.Meta.Gamble
{
	public class GambleButton : ScalingButton
	{
		public delegate void GambleButtonPressedDelegate();

		public const float SCALE_IN_INTERVAL = 0.1f;
		public const float SCALE_OUT_INTERVAL = 0.2f;

		protected string gambleGameBundle;
		protected bool isDisplayed;
		protected bool shouldDisplay;
		protected GambleButtonPressedDelegate buttonPressedDelegate;
		protected Vector3 originalScale;

		/// <summary>
		/// Starts a show that was put off while the object was inactive. The flag is cleared first
		/// so that a later enable does not replay it.
		/// </summary>
		protected void OnEnable()
		{
			gameObject.name = "GambleButton";
			if (shouldDisplay) {
				shouldDisplay = false;
				SetButtonEnabled(true);
				StartCoroutine(coAnimateIn(SCALE_IN_INTERVAL));
			}
		}

		protected IEnumerator Base_GambleButton_coAnimateIn(float interval = SCALE_IN_INTERVAL)
		{
			shouldDisplay = false;
			// isDisplayed is set at the start of the pop-in, not after the tween, so a Show or
			// Hide called during the pop-in already treats the button as shown.
			isDisplayed = true;
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_coin_rollover, 0.5f);

			GoTween tween = transform.scaleTo(interval, originalScale, false);
			tween.easeType = GoEaseType.BackOut;
			yield return StartCoroutine(tween.waitForCompletion());
		}

		protected virtual IEnumerator coAnimateIn(float interval = SCALE_IN_INTERVAL)
		{
			yield return StartCoroutine(Base_GambleButton_coAnimateIn(interval));
		}

		protected IEnumerator Base_GambleButton_coAnimateOut(float interval = SCALE_OUT_INTERVAL)
		{
			shouldDisplay = false;
			isDisplayed = false;

			// Shrinks to zero from whatever scale the button has. The object is destroyed only
			// after the tween completes.
			GoTween tween = transform.scaleTo(interval, Vector3.zero, false);
			tween.easeType = GoEaseType.BackIn;
			yield return StartCoroutine(tween.waitForCompletion());

			Destroy(gameObject);
		}

		protected virtual IEnumerator coAnimateOut()
		{
			yield return StartCoroutine(Base_GambleButton_coAnimateOut(SCALE_OUT_INTERVAL));
		}

		protected override void ButtonPressed(bool isPlayingSound = true, bool isFiringEvent = true)
		{
			base.ButtonPressed(isPlayingSound, isFiringEvent);
			if (buttonPressedDelegate != null) {
				buttonPressedDelegate();
			}
		}

		public virtual void ShowGambleButton(string gambleGameBundle, GambleButtonPressedDelegate buttonPressedDelegate, GambleButtonAnchor anchor)
		{
			this.gambleGameBundle = gambleGameBundle;
			// The prefab scale is captured before zeroing, only while no show is displayed or
			// pending, so calling this again keeps the captured scale.
			if (!isDisplayed && !shouldDisplay) {
				originalScale = transform.localScale;
			}
			transform.parent = anchor.parent;
			transform.localPosition = anchor.offset;
			if (!isDisplayed) {
				transform.localScale = Vector3.zero;
			}
			this.buttonPressedDelegate = buttonPressedDelegate;

			// When already displayed, only the parent, position and delegate change. The scale is
			// kept, and no animation runs.
			if (!isDisplayed) {
				if (gameObject.activeInHierarchy) {
					SetButtonEnabled(true);
					StartCoroutine(coAnimateIn(SCALE_IN_INTERVAL));
				} else {
					shouldDisplay = true;
				}
			}
		}

		public virtual void HideGambleButton()
		{
			// Only a displayed button animates out. Hiding before the show starts cancels the pending show.
			shouldDisplay = false;
			if (isDisplayed) {
				SetButtonEnabled(false);
				StartCoroutine(coAnimateOut());
			}
		}
	}
}
