/*
 * Loads a per-hole course prefab, scrolls its parallax layers and tracks the ball along the hole
 * in whole positions. LoadCourse instantiates the course and derives the distance per position
 * from the hole's x. DoMove starts AnimateScroll, which advances courseCurrPosition, tweens the
 * layers by the distance to the new target and updates the dialog meter. It also animates ball and
 * character and may run a gopher swing that moves further positions. IsScrollingComplete turns
 * true only after swing, gopher swing and scroll have all finished, so callers poll it before the
 * next shot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Diag = System.Diagnostics;

namespace EvvaRel.Games.CaddyShaq {
	public class CaddyShaqGolfBonusCourseController : MonoBehaviour {

		/// <summary>
		/// Added to every normal scroll target, subtracted from the hole's x for courseInHoleDist,
		/// and added to the meter's denominator.
		/// </summary>
		protected const float greenDistance = 1132.0f;
		public float kSwingTimeSecs = 1.44f;
		protected const float kSwingBallTravelResetTime = 1.0f;
		/// <summary>
		/// AnimateScroll indexes this with ballAnim, so every state passed to DoMove needs an
		/// entry.
		/// </summary>
		protected Dictionary<BallAnimState, float> kSwingBallTravelTimeSecs = new Dictionary<BallAnimState, float>() {
			{BallAnimState.WORST, 2.8f},
			{BallAnimState.WORST1000, 2.8f},
			{BallAnimState.MEDIUM, 4.0f},
			{BallAnimState.MEDIUM1000, 4.0f},
			{BallAnimState.BIG, 5.0f},
			{BallAnimState.BIG1000, 5.0f},
			{BallAnimState.PUTT, 2.0f},
			{BallAnimState.GOPHERDUNK, 5.0f}
		};
		public float gopherHitTime = 1.8f;
		/// <summary>
		/// The near layer moves the full distance, mid 0.275 of it, midder 0.125 and far 0.02.
		/// </summary>
		protected const float kParallaxFarFactor = 0.02f;
		protected const float kParallaxMidFactor = 0.275f;

		protected CaddyShaqGolfBonusBallController ballController;
		protected CaddyShaqGolfBonusGameController gameController;
		protected CaddyShaqGolfBonusCourseController courseController;
		protected CaddyShaqGolfBonusCharacterController characterController;
		protected CaddyShaqGolfBonusSwingController swingController;
		protected CaddyShaqGolfBonusSubView bonusSubview;
		protected CaddyShaqGolfBonusDialogController dialogController;

		protected GameObject layerNear = null;
		protected GameObject layerMid;
		protected GameObject layerMidder;
		protected GameObject layerFar;
		protected GameObject sky;
		protected GameObject courselight;
		protected GameObject hole;

		protected Vector3 backgroundStartPos;
		protected float courseInHoleDist;
		protected bool ballInHole = false;
		protected bool swingComplete = false;
		protected bool triggerGopher = false;
		protected bool gopherSwingComplete = false;

		protected int coursePar;
		protected int courseNumPositions;
		protected float courseDistPerPosition;
		protected int courseCurrPosition;
		protected int gopherPositionsToMove = 0;
		protected int courseHoleNumber = 0;

		protected bool scrollCourse = false;

		// Use this for initialization
		void Start () {
			ballController = GetComponent<CaddyShaqGolfBonusBallController>();
			gameController = GetComponent<CaddyShaqGolfBonusGameController>();
			courseController = GetComponent<CaddyShaqGolfBonusCourseController>();
			characterController = GetComponent<CaddyShaqGolfBonusCharacterController>();
			swingController = GetComponent<CaddyShaqGolfBonusSwingController>();
			bonusSubview = GetComponent<CaddyShaqGolfBonusSubView>();
			dialogController = GetComponent<CaddyShaqGolfBonusDialogController>();
		}
		
		// Update is called once per frame
		void Update () {
			if (layerNear != null)
			{
			}
		}

		/// <summary>
		/// The green is the last position; for example, with 5 positions it is index 4.
		/// </summary>
		public bool AtGreen() {
			return (courseCurrPosition == courseNumPositions - 1);
		}

		/// <summary>
		/// First keeps the near layer from going past -courseInHoleDist. Then it clamps at targX
		/// from the side given by the velocity sign. For velocity ≥ 0 it stops once x has dropped
		/// to or below targX; for negative velocity, once x has risen to or above it.
		/// </summary>
		protected void CheckIfBallHasReachedPositionOrInHole(float velocity, float targX) {
			Vector3 newNearPos = layerNear.transform.localPosition;

			if (newNearPos.x <= -courseInHoleDist) {
				newNearPos.x = -courseInHoleDist;
				layerNear.transform.localPosition = newNearPos;
			}

			if (velocity >= 0) {
				if (newNearPos.x <= targX) {
					newNearPos.x = targX;
					layerNear.transform.localPosition = newNearPos;
				}
			}
			else {
				if (newNearPos.x >= targX) {
					newNearPos.x = targX;
					layerNear.transform.localPosition = newNearPos;
				}
			}
		}

		/// <summary>
		/// For example, hole 3 loads "Courses/Hole03".
		/// </summary>
		public void LoadCourse(int holeNumber) {
			courseHoleNumber = holeNumber;
			string courseName = "Hole0" + courseHoleNumber;
			StartCoroutine(CoLoadCourse(courseName));
		}

		public int GetCourseHoleNumber() {
			return courseHoleNumber;
		}

		protected IEnumerator CoLoadCourse(string courseName) {
			// The meter restarts at zero for each hole.
			dialogController.SetCourseMeterCompletion(0.0f);

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CaddyShaq"), "Courses/" + courseName,
				(GameObject prefab) => {
					GameObject courseObject = Instantiate(prefab);
					sky = courseObject.transform.Find("Sky").gameObject;
					courselight = courseObject.transform.Find("Light").gameObject;
					layerNear = courseObject.transform.Find("LayerNear").gameObject;
					layerMid = courseObject.transform.Find("LayerMid").gameObject;
					layerMidder = courseObject.transform.Find("LayerMidder").gameObject;
					layerFar = courseObject.transform.Find("LayerFar").gameObject;

					courseObject.transform.parent = bonusSubview.transform;
					courseObject.transform.localPosition = new Vector3(0,0,0);
					hole = layerNear.transform.Find("hole").gameObject;
					// For example, hole x 5132 gives 5132 - 1132 = 4000.
					courseInHoleDist = hole.transform.localPosition.x - greenDistance;

					backgroundStartPos = layerNear.transform.localPosition;

					// The game controller's tables are zero-based, so hole n reads index n - 1.
					coursePar = gameController.GetHoleParForHole(courseHoleNumber - 1);
					courseNumPositions = gameController.GetHolePositionsForHole(courseHoleNumber - 1);
					dialogController.SetCoursePar(coursePar);
					dialogController.SetCourseHoleId(courseHoleNumber);

					// Needs at least two positions. For example, 4000 over 5 positions gives 1000
					// per position.
					courseDistPerPosition = courseInHoleDist / (courseNumPositions - 1);

					// Appends the par to whatever text the sign already has.
					layerNear.transform.Find("teeSign/ParText").GetComponent<tk2dTextMesh>().text += coursePar;
				}, false, false, false, true);
		}

		protected IEnumerator AnimateScroll(BallAnimState ballAnim, int positionsToMove) {
			scrollCourse = true;
			// Advanced before timeToScroll is computed, so AtGreen reflects the landing spot. A
			// non-putt moving fewer than 3 positions onto the green gets 3 s extra; MEDIUM then
			// takes 4 + 3 = 7 s.
			courseCurrPosition += positionsToMove;
			float timeToScroll = kSwingBallTravelTimeSecs[ballAnim] + ((positionsToMove < 3 && ballAnim != BallAnimState.PUTT && AtGreen()) ? 3.0f : 0.0f);
			// Set at once; scrollCourse alone keeps IsScrollingComplete false until the end.
			swingComplete = true;

			// Non-putts wait the swing time, so the course starts moving at impact. Putts do not
			// scroll the course and just wait 1.25 s.
			if (ballAnim != BallAnimState.PUTT) {
				yield return new WaitForSeconds(kSwingTimeSecs);

				float distToTravel = GetDistToTravelForCurrPosition();
				StartCoroutine(ScrollCourseUpdate(timeToScroll, distToTravel));
			}
			else {
				yield return new WaitForSeconds(1.25f);
			}

			// Meter fraction is position × distance per position over (courseInHoleDist +
			// greenDistance). With 1000 per position, 4000 and 1132, position 2 gives 2000 / 5132
			// ≈ 0.39.
			StartCoroutine(dialogController.UpdateScrollMeter(timeToScroll, (courseCurrPosition * courseDistPerPosition) / (courseInHoleDist + greenDistance)));

			// True only for a shot that started from the tee, position 0.
			if (courseCurrPosition - positionsToMove == 0) {
				ballController.AlignAfterFirstHit(1.0f);
				characterController.AlignAfterFirstHit(0.1f);
			}

			// In the hole means one past the green index.
			if (courseCurrPosition == courseController.GetCourseNumPositions()) {
				ballInHole = true;
			}

			ballController.AnimateBall(ballAnim);

			yield return new WaitForSeconds(timeToScroll);
			// The gopher swing runs after ball travel, so its extra positions are applied before
			// the in-hole checks below.
			if (triggerGopher) {
				yield return StartCoroutine(HandleGopherSwing());
			}

			// A miss with a free throw pending scrolls the course 1000 further and resets the ball
			// before the special animation.
			if (!courseController.GetBallInHole() && gameController.doFreeThrow) {
				//	scroll screen off
				StartCoroutine(courseController.ScrollCourseUpdate(1, 1000));
				ballController.Reset();
				yield return new WaitForSeconds(1);
			}

			if (courseController.GetBallInHole() && !gameController.doFreeThrow && !gameController.doGopherSlam) {
				gameController.DoHoleInOneSFX();
			}

			scrollCourse = false;
		}

		/// <summary>
		/// A nonzero gophPositionsToMove arms the gopher and holds gopherSwingComplete false until
		/// HandleGopherSwing finishes. Negative values move the ball backwards.
		/// </summary>
		public void DoMove(int positionsToMove, int gophPositionsToMove, BallAnimState ballAnim) {
			swingComplete = false;
			triggerGopher = false;
			gopherSwingComplete = true;
			gopherPositionsToMove = gophPositionsToMove;

			if (gopherPositionsToMove != 0) {
				triggerGopher = true;
				gopherSwingComplete = false;
			}

			Diag.Trace.TraceInformation("********DEBUG******* positionsToMove = " + positionsToMove + " gopherPositionsToMove = " + gopherPositionsToMove);
			StartCoroutine(AnimateScroll(ballAnim, positionsToMove));
		}

		/// <summary>
		/// Either flag runs the same free-throw sequence; with neither it ends at once.
		/// </summary>
		public IEnumerator DoSpecialAnimations(bool freeThrow, bool slam) {
			if (!freeThrow && !slam) {
				yield break;
			}

			yield return StartCoroutine(characterController.DoFreeThrow());
		}

		/// <summary>
		/// Adds the gopher's positions and turns the gopher by their sign. After 1.8 s it animates
		/// the ball, then scrolls course, gopher and meter together over the MEDIUM travel time (4
		/// s). It then marks the gopher swing done and resets the gopher.
		/// </summary>
		protected IEnumerator HandleGopherSwing() {

			courseCurrPosition += gopherPositionsToMove;

			if (courseCurrPosition == courseController.GetCourseNumPositions()) {
				ballInHole = true;
			}

			int dir = 1;
			if (gopherPositionsToMove < 0) {
				dir = -1;
			}

			characterController.HandleGopherSwing(dir);
			yield return new WaitForSeconds(1.8f);

			ballController.AnimateBall((dir == -1) ? BallAnimState.GOPHER : BallAnimState.GOPHERRIGHT);

			float distToTravel = GetDistToTravelForCurrPosition();
			StartCoroutine(characterController.ScrollGopherOff(kSwingBallTravelTimeSecs[BallAnimState.MEDIUM], distToTravel));
			StartCoroutine(dialogController.UpdateScrollMeter(kSwingBallTravelTimeSecs[BallAnimState.MEDIUM], (courseCurrPosition * courseDistPerPosition) / (courseInHoleDist + greenDistance)));
			StartCoroutine(ScrollCourseUpdate(kSwingBallTravelTimeSecs[BallAnimState.MEDIUM], distToTravel));

			yield return new WaitForSeconds(kSwingBallTravelTimeSecs[BallAnimState.MEDIUM]);

			gopherSwingComplete = true;
			characterController.GopherReset();
		}


		/// <summary>
		/// Targets are -(pos × perPos) + greenDistance normally. In the hole they are -((pos - 1) ×
		/// perPos) + 132, and when recovering -(pos × perPos) + 132. The result is current x minus
		/// target, and ScrollCourseUpdate moves by its negative. For example, with 1000 per
		/// position, x at 132 and pos 3, the target is -1868 and the result 2000.
		/// </summary>
		protected float GetDistToTravelForCurrPosition(bool recover = false) {
			Vector3 targetPos = new Vector3();

			if (courseCurrPosition == courseController.courseNumPositions) {
				targetPos = Vector3.left * (courseCurrPosition - 1) * courseDistPerPosition  + new Vector3(132.0f, 0);
			}
			else if (recover) {
				targetPos = Vector3.left * (courseCurrPosition * courseDistPerPosition)  + new Vector3(132.0f, 0);
			}
			else {
				targetPos = Vector3.left * (courseCurrPosition) * courseDistPerPosition + new Vector3(greenDistance, 0, 0);
			}
			
			float distToTravel = layerNear.transform.localPosition.x - targetPos.x;
			return distToTravel;
		}

		public bool IsScrollingComplete() {
			if (gopherSwingComplete && swingComplete && !scrollCourse) {
				return true;
			}
			return false;
		}

		public void Reset() {
		}

		public bool GetBallInHole() {
			return ballInHole;
		}

		public int GetCoursePar() {
			return coursePar;
		}

		public int GetCourseNumPositions() {
			return courseNumPositions;
		}

		public int GetCourseCurrPosition() {
			return courseCurrPosition;
		}

		/// <summary>
		/// Jumps straight to pos and scrolls there over 0.5 s using the recover target. Beyond the
		/// tee it aligns ball and character as after a first hit.
		/// </summary>
		public void RecoverToCoursePosition(int pos) {
			courseCurrPosition = pos;

			float distToTravel = GetDistToTravelForCurrPosition(true);
			if (pos > 0) {
				characterController.AlignAfterFirstHit(0.1f);
				ballController.AlignAfterFirstHit(0.1f);
			}

			StartCoroutine(dialogController.UpdateScrollMeter(0.5f, (courseCurrPosition * courseDistPerPosition) / (courseInHoleDist + greenDistance)));
			StartCoroutine(ScrollCourseUpdate(0.5f, distToTravel));
		}

		/// <summary>
		/// All tweens are relative and linear, and the golfer scrolls by the same amount. For
		/// example, dist 2000 moves near -2000, mid -550, midder -250 and far -40, and the
		/// coroutine yields for secsToScroll.
		/// </summary>
		public IEnumerator ScrollCourseUpdate(float secsToScroll, float dist) {
			StartCoroutine(characterController.ScrollCharacterOff(secsToScroll, dist));

			Vector3 endPos = dist * new Vector3(-1,0,0);
			GoTween gt = layerNear.transform.localPositionTo(secsToScroll, endPos, true);
			gt.easeType = GoEaseType.Linear;

			endPos = dist * new Vector3(-1,0,0) * kParallaxMidFactor;
			gt = layerMid.transform.localPositionTo(secsToScroll, endPos, true);
			gt.easeType = GoEaseType.Linear;

			endPos = dist * new Vector3(-1,0,0) * 0.125f;
			gt = layerMidder.transform.localPositionTo(secsToScroll, endPos, true);
			gt.easeType = GoEaseType.Linear;

			endPos = dist * new Vector3(-1,0,0) * kParallaxFarFactor;
			gt = layerFar.transform.localPositionTo(secsToScroll, endPos, true);
			gt.easeType = GoEaseType.Linear;

			yield return new WaitForSeconds(secsToScroll);
		}
	}
}
