/*
 * Drives the golfer, cart, clubs and gopher of the golf bonus. Start finds child objects by fixed
 * hierarchy paths and records the golfer offset and gopher resting positions. The public methods
 * then set animator flags, start Go tweens and play timed voice and sound effects.
 * AnimateCharacter clears every character and cart flag before raising one, so callers only name
 * the state they want. CharacterReset drives the cart in from the left and equips a club based on
 * the course controller's position. The swing coroutines call back into the game controller for
 * hit sounds after fixed delays.
 */
using UnityEngine;
using System.Collections;
using System;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq {
	public class CaddyShaqGolfBonusCharacterController : MonoBehaviour {
		public GameObject golfClubs;
		public GameObject golfClub_1;
		public GameObject golfClub_2;
		public GameObject golfClub_3;
		/// <summary>
		/// Set as rotationSpeedX on both wheel Rotation components when entering the cart; either
		/// stop state sets it back to 0.
		/// </summary>
		protected float cartWheelSpeed = 360.0f;
		public GameObject cartWheel_1;
		public GameObject cartWheel_3;

		protected CaddyShaqGolfBonusGameController gameController;
		protected CaddyShaqGolfBonusCourseController courseController;
		protected CaddyShaqGolfBonusCharacterController characterController;
		protected CaddyShaqGolfBonusSwingController swingController;
		protected CaddyShaqGolfBonusSubView bonusSubview;

		protected GameObject characterGolferPrefab;
		protected GameObject goferPrefab;
		protected GameObject cartPrefab;
		protected GameObject cartWheels;
		protected GameObject golferContainer;
		protected GameObject golfballPrefab;

		protected GameObject golferCartOffsetPrefab;
		/// <summary>
		/// Resting local position of the golfer offset. CharacterReset and the dance tween from
		/// here, and RepositionCharacter lowers it by 54 once.
		/// </summary>
		protected Vector3 golferCartStartPos;
		protected bool scrollGolferOffScreen;
		protected bool scrollGoferOffScreen;
		/// <summary>
		/// Resting local position of the gopher. CharacterReset slides it in from 1000 units left
		/// of here, and GopherReset snaps back to it.
		/// </summary>
		protected Vector3 gopherStartPos;
		protected int gopherDir;
		/// <summary>
		/// One-shot flag raised by AlignAfterFirstHit and consumed by RepositionCharacter, so the
		/// 54-unit shift of both resting positions happens only once.
		/// </summary>
		private bool alignCharacter = false;
		private float alignTime = 0;

		// Use this for initialization
		void Start () {
			gameController = GetComponent<CaddyShaqGolfBonusGameController>();
			courseController = GetComponent<CaddyShaqGolfBonusCourseController>();
			characterController = GetComponent<CaddyShaqGolfBonusCharacterController>();
			swingController = GetComponent<CaddyShaqGolfBonusSwingController>();
			bonusSubview = GetComponent<CaddyShaqGolfBonusSubView>();

			// Transform.Find returns null for a missing child, and reading .gameObject on that
			// throws, so every path here must exist in the prefab.
			golferContainer = transform.Find("Golfer").gameObject;
			golferCartOffsetPrefab = golferContainer.transform.Find("_golferOffset").gameObject;
			// Read before any tween moves the offset, so it holds the true resting position.
			golferCartStartPos = golferCartOffsetPrefab.transform.localPosition;
			characterGolferPrefab = golferContainer.transform.Find("_golferOffset/_offsetGolfer/SHAQ@tpose").gameObject;
			cartPrefab = golferContainer.transform.Find("_golferOffset/_offset_cart/cart@shaq").gameObject;
			golfballPrefab = transform.Find("golfBall").gameObject;
			goferPrefab = golferContainer.transform.Find("gopher@rest").gameObject;
			gopherStartPos = goferPrefab.transform.localPosition;
			cartWheels = cartPrefab.transform.Find("golf_cart:Golf_Cart/golf_cart:Rig_GRP/golf_cart:joint5").gameObject;
		}

	    // Update is called once per frame
	    void Update () {
		}

		/// <summary>
		/// The true argument makes the tween relative, so the golfer offset moves dist units left
		/// of wherever it is, at linear speed. For example, dist 500 over 2 s shifts x by -500. The
		/// coroutine ends after the same duration, so callers can yield on it.
		/// </summary>
		public IEnumerator ScrollCharacterOff(float secsToScroll, float dist) {
			Vector3 endPos = dist * new Vector3(-1,0,0);
			GoTween gt = golferCartOffsetPrefab.transform.localPositionTo(secsToScroll, endPos, true);
			gt.easeType = GoEaseType.Linear;
			yield return new WaitForSeconds(secsToScroll);
		}

		/// <summary>
		/// Same relative leftward move as ScrollCharacterOff, applied to the gopher. The course
		/// controller's gopher swing starts it with the same distance as the course scroll.
		/// </summary>
		public IEnumerator ScrollGopherOff(float secsToScroll, float dist) {
			Vector3 endPos = dist * new Vector3(-1,0,0);
			GoTween gt = goferPrefab.transform.localPositionTo(secsToScroll, endPos, true);
			gt.easeType = GoEaseType.Linear;
			yield return new WaitForSeconds(secsToScroll);
		}

		/// <summary>
		/// Tweens the gopher 54 units down from its current spot over time seconds. It also arms
		/// the one-shot shift, so the next reset or dance uses resting positions lowered by the
		/// same 54.
		/// </summary>
		public void AlignAfterFirstHit(float time)
		{
			alignCharacter = true;
			alignTime = time;

			GoTween targetAlign;
			targetAlign = goferPrefab.transform.localPositionTo(alignTime, new Vector3(0, -54, 0), true);
		}

		/// <summary>
		/// Clears all twelve character flags and both cart flags, then raises the flag for the
		/// requested state. Some states also call Play to force their clip to start at once. A
		/// state with no branch here leaves every flag cleared.
		/// </summary>
		public void AnimateCharacter(CharacterAnimState animState) {
			Animator characterAnimator = characterGolferPrefab.GetComponent<Animator>();
			Animator cartAnimator = cartPrefab.GetComponent<Animator>();

			characterAnimator.SetBool("doEnterCart", false);
			characterAnimator.SetBool("doSwing", false);
			characterAnimator.SetBool("doFreethrow", false);
			characterAnimator.SetBool("doCartStop", false);
			characterAnimator.SetBool("doPutt", false);
			characterAnimator.SetBool("doRunning", false);
			characterAnimator.SetBool("doFreethrowCelebrate", false);
			characterAnimator.SetBool("doCartRide", false);
			characterAnimator.SetBool("doButtWiggle", false);
			characterAnimator.SetBool("doCelebrate", false);
			characterAnimator.SetBool("doPuttIdle", false);
			characterAnimator.SetBool("doExitCart", false);

			cartAnimator.SetBool("canDrive", false);
			cartAnimator.SetBool("doStop", false);

			// Entering the cart also lets the cart animator drive and spins both wheels.
			if (animState == CharacterAnimState.ENTERCART) {
				characterAnimator.Play("cart_enter");
				characterAnimator.SetBool("doEnterCart", true);
				cartAnimator.SetBool("canDrive", true);

				cartWheel_1.GetComponent<Rotation>().rotationSpeedX = cartWheelSpeed;
				cartWheel_3.GetComponent<Rotation>().rotationSpeedX = cartWheelSpeed;
			}
			else if (animState == CharacterAnimState.SWING) {
				characterAnimator.Play("caddyshaq_shaq_golfswing_windup");
				characterAnimator.SetBool("doSwing", true);
			}
			else if (animState == CharacterAnimState.FREETHROW) {
				// The ball is hidden for the free throw.
				golfballPrefab.SetActive(false);
				characterAnimator.SetBool("doFreethrow", true);
			}
			else if (animState == CharacterAnimState.EXITCART) {
				characterAnimator.SetBool("doExitCart", true);
			}
			else if (animState == CharacterAnimState.CARTSTOP) {
				// Both stop states halt the wheels. CARTSTOPPUTT raises the putt-idle pose instead
				// of the normal stop pose.
				characterAnimator.SetBool("doCartStop", true);
				cartAnimator.SetBool("doStop", true);
				cartWheel_1.GetComponent<Rotation>().rotationSpeedX = 0;
				cartWheel_3.GetComponent<Rotation>().rotationSpeedX = 0;
			}
			else if (animState == CharacterAnimState.CARTSTOPPUTT) {
				characterAnimator.SetBool("doPuttIdle", true);
				cartAnimator.SetBool("doStop", true);
				cartWheel_1.GetComponent<Rotation>().rotationSpeedX = 0;
				cartWheel_3.GetComponent<Rotation>().rotationSpeedX = 0;
			}
			else if (animState == CharacterAnimState.PUTT) {
				characterAnimator.Play("caddyshaq_shaq_putt");
				characterAnimator.SetBool("doPutt", true);
			}
			else if (animState == CharacterAnimState.RUNNING) {
				characterAnimator.Play("caddyshaq_shaq_runningman");
				characterAnimator.SetBool("doRunning", true);
			}
			else if (animState == CharacterAnimState.FREETHROWCELEBRATE) {
				characterAnimator.SetBool("doFreethrowCelebrate", true);
			}
			else if (animState == CharacterAnimState.CARTRIDE) {
				characterAnimator.SetBool("doCartRide", true);
			}
			else if (animState == CharacterAnimState.BUTTWIGGLE) {
				characterAnimator.SetBool("doButtWiggle", true);
			}
			else if (animState == CharacterAnimState.CELEBRATE) {
				characterAnimator.SetBool("doCelebrate", true);
			}
		}

		/// <summary>
		/// A putt plays the putt clip plus one of two voice lines; Range(0, 2) on ints yields 0 or
		/// 1. Any other shot plays the swing. After kSwingTimeSecs the game controller plays the
		/// hit effect, and 0.1 s later scrollGolferOffScreen is raised.
		/// </summary>
		protected IEnumerator AnimateCharacterSwing(BallAnimState ballAnim) {
			if (ballAnim == BallAnimState.PUTT) {
				AnimateCharacter(CharacterAnimState.PUTT);

				int toPutt = UnityEngine.Random.Range(0, 2);
				if (toPutt == 0) {
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_65, 0.5f, 2.8f);
				}
				else {
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_67, 0.5f, 2f);
				}
			}
			else {
				AnimateCharacter(CharacterAnimState.SWING);
			}

			// Checked in order: golfClub_1 gets the club sound and golfClub_2 the putter sound.
			// Anything else, including no active club, gets the driver sound. The last argument is
			// kSwingTimeSecs less 0.3 or 0.15; at the default 1.44 that gives 1.14 or 1.29.
			if (golfClub_1.activeSelf) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_club, 0.5f, courseController.kSwingTimeSecs - 0.3f);
			}
			else if (golfClub_2.activeSelf) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_putter, 0.5f, courseController.kSwingTimeSecs - 0.15f);
			}
			else {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_driver, 0.5f, courseController.kSwingTimeSecs - 0.3f);
			}

			yield return new WaitForSeconds(courseController.kSwingTimeSecs);
			gameController.DoShaqHitSFX(ballAnim);

			yield return new WaitForSeconds(0.1f);
			scrollGolferOffScreen = true;
		}

		/// <summary>
		/// Fire and forget; callers that must wait should poll other state rather than this call.
		/// </summary>
		public void DoCharacterSwing(BallAnimState ballAnim) {
			StartCoroutine(AnimateCharacterSwing(ballAnim));
		}

		/// <summary>
		/// Hides the cart and clubs and snaps the golfer 1000 units left of rest. It then runs it
		/// over 1 s to 500 right of rest (absolute tween) and celebrates. For example, rest x 0
		/// jumps to -1000 and runs to 500.
		/// </summary>
		protected IEnumerator AnimateCharacterDance() {
			cartPrefab.SetActive(false);
			golfClub_1.SetActive(false);
			golfClub_2.SetActive(false);
			golfClub_3.SetActive(false);
			scrollGolferOffScreen = false;
			AnimateCharacter(CharacterAnimState.RUNNING);

			Vector3 pos = golferCartStartPos;
			pos.x -= 1000.0f;
			golferCartOffsetPrefab.transform.localPosition = pos;

			pos.x += 1500.0f;
			GoTween moveFoward = golferCartOffsetPrefab.transform.localPositionTo(1, pos, false);

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_64, 0.5f, 0.0f);
			yield return new WaitForSeconds(1);

			AnimateCharacter(CharacterAnimState.CELEBRATE);
		}

		public void DoCharacterPuttCelebration() {
			AnimateCharacter(CharacterAnimState.CELEBRATE);
		}

		/// <summary>
		/// The voice choice is made before the reset. CharacterReset's waits add up to 5.35 s plus
		/// a frame, then 4 s for the throw and 3 s for the celebration. A caller yielding on this
		/// waits about 12.35 s.
		/// </summary>
		public IEnumerator DoFreeThrow() {
			int sfxToPlay = UnityEngine.Random.Range(0, 2);
			yield return StartCoroutine(CharacterReset());

			AnimateCharacter(CharacterAnimState.FREETHROW);
			if (sfxToPlay == 0) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_23b, 0.5f, 5.16f);
			}
			else {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_66, 0.5f, 5.16f);
			}

			yield return new WaitForSeconds(4.0f);

			AnimateCharacter(CharacterAnimState.FREETHROWCELEBRATE);

			yield return new WaitForSeconds(3.0f);
		}

		/// <summary>
		/// Applies any pending 54-unit shift first, so the dance uses the lowered resting position.
		/// </summary>
		public void DoCharacterDance() {
			RepositionCharacter();
			StartCoroutine(AnimateCharacterDance());
		}

		/// <summary>
		/// Clubs and gopher stay visible.
		/// </summary>
		public void HideCharacter() {
			characterGolferPrefab.SetActive(false);
			cartPrefab.SetActive(false);
		}

		/// <summary>
		/// Consumes the flag set by AlignAfterFirstHit. Later calls do nothing until it is raised
		/// again.
		/// </summary>
		private void RepositionCharacter()
		{
			if (alignCharacter)
			{
				alignCharacter = false;
				golferCartStartPos = new Vector3(golferCartStartPos.x, golferCartStartPos.y - 54, golferCartStartPos.z);
				gopherStartPos = new Vector3(gopherStartPos.x, gopherStartPos.y - 54, gopherStartPos.z);
			}
		}

		/// <summary>
		/// Clears the clubs and waits one frame before entering the cart. After 1.3 s it snaps
		/// golfer and gopher 1000 units left of rest and tweens both back to rest over 1.5 s. It
		/// then stops the cart, using the putt-idle stop on the green. Finally it equips one club
		/// unless a free throw is pending.
		/// </summary>
		public IEnumerator CharacterReset() {
			RepositionCharacter();

			golfClub_1.SetActive(false);
			golfClub_2.SetActive(false);
			golfClub_3.SetActive(false);
			scrollGolferOffScreen = false;

			yield return null;

			AnimateCharacter(CharacterAnimState.ENTERCART);

			yield return new WaitForSeconds(1.3f);

			Vector3 pos = golferCartStartPos;
			Vector3 posGop = gopherStartPos;
			pos.x -= 1000.0f;
			posGop.x -= 1000.0f;
			golferCartOffsetPrefab.transform.localPosition = pos;
			goferPrefab.transform.localPosition = posGop;

			pos.x += 1000.0f;
			posGop.x += 1000.0f;
			GoTween moveFoward = golferCartOffsetPrefab.transform.localPositionTo(1.5f, pos, false);
			GoTween moveGophFowd = goferPrefab.transform.localPositionTo(1.5f, posGop, false);
				
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_golfcart_driveUp, 0.5f, 0.0f);

			AnimateCharacter(CharacterAnimState.CARTRIDE);

			yield return new WaitForSeconds(1.5f);
	         
	        AnimateCharacter(courseController.AtGreen() ? CharacterAnimState.CARTSTOPPUTT : CharacterAnimState.CARTSTOP);
			// With a free throw pending, doFreethrow is raised together with the stop state, and
			// no club is equipped below.
			if (gameController.doFreeThrow) {
				characterGolferPrefab.GetComponent<Animator>().SetBool("doFreethrow", true);
			}

			yield return new WaitForSeconds(1.25f);

			yield return new WaitForSeconds(0.05f);
			if (!gameController.doFreeThrow) {
				// Position 0 gets golfClub_3, and the last position (the same test as AtGreen)
				// gets golfClub_2. Any position between gets golfClub_1. With 4 positions: 0 →
				// club 3, 3 → club 2, 1 and 2 → club 1.
				if (courseController.GetCourseCurrPosition() == 0) {
					golfClub_3.SetActive(true);
				}
				else if (courseController.GetCourseCurrPosition() == courseController.GetCourseNumPositions() - 1) {
					golfClub_2.SetActive(true);
				}
				else {
					golfClub_1.SetActive(true);
				}
			}

			yield return new WaitForSeconds(1.25f);
		}

		public void HandleGopherSwing(int dir)
		{
			StartCoroutine(CoHandleGopherSwing(dir));
		}

		/// <summary>
		/// A negative dir mirrors the gopher with a negative x scale. Zero or positive keeps the
		/// normal 0.7 scale.
		/// </summary>
		public IEnumerator CoHandleGopherSwing(int dir) {
			gopherDir = dir;
			if (dir < 0) {
				goferPrefab.transform.localScale = new Vector3(-0.7f,0.7f,0.7f);
			} else {
				goferPrefab.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
			}

			yield return StartCoroutine(AnimateGopherSwing());
		}

		/// <summary>
		/// Plays a clip by name. Any state other than SWING or IDLE plays the dunk and hides the
		/// ball. Always returns 0.
		/// </summary>
		public float AnimateGopher(GoferAnimState animState) {
			Animator characterAnimator = goferPrefab.GetComponent<Animator>();

			if (animState == GoferAnimState.SWING) {
				characterAnimator.Play("CaddyShaq_gopher_swing");
			}
			else if (animState == GoferAnimState.IDLE) {
				characterAnimator.Play("CaddyShaq_gopher_idle");
			}
			else {
				characterAnimator.Play("CaddyShaq_gopher_dunk");
				golfballPrefab.SetActive(false);
			}

			return 0.0f;
		}

		/// <summary>
		/// Yieldable; the caller waits a fixed 4 s whichever voice line plays.
		/// </summary>
		public IEnumerator DoGopherSlam() {
			AnimateGopher(GoferAnimState.SLAM);
			
			int sfx= UnityEngine.Random.Range(0, 2);
			if (sfx == 0) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_61b, 0.5f, 2.0f);
			}
			else {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_VO_62, 0.5f, 2.5f);
			}
			yield return new WaitForSeconds(4.0f);
		}

		/// <summary>
		/// The hit effect waits gopherHitTime (1.8 by default). The course controller waits a fixed
		/// 1.8 s before animating the ball, so the two line up only while gopherHitTime stays 1.8.
		/// </summary>
		protected IEnumerator AnimateGopherSwing() {
			AnimateGopher(GoferAnimState.SWING);

			yield return new WaitForSeconds(courseController.gopherHitTime);
			gameController.DoGopherHitSFX();

			yield return new WaitForSeconds(0.1f);
			scrollGoferOffScreen = true;
		}

		public void DoGopherSwing() {
			StartCoroutine(AnimateGopherSwing());
		}

		/// <summary>
		/// Restores facing, idle clip and resting position; the position is lowered if the 54-unit
		/// shift has been applied.
		/// </summary>
		public void GopherReset() {
			scrollGoferOffScreen = false;
			goferPrefab.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
			AnimateGopher(GoferAnimState.IDLE);
			goferPrefab.transform.localPosition = gopherStartPos;
		}
	}
}
