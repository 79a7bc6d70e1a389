using UnityEngine;
using System.Collections;

namespace EvvaRel.Games.CaddyShaq {
	/// <summary>
	/// Drives the golf ball of the golf bonus: sets the ball's animator to the shot the game
	/// chose and puts the ball back on the tee after a hole. It finds the ball by path in Start,
	/// as the character controller does.
	/// </summary>
	public class CaddyShaqGolfBonusBallController : MonoBehaviour {

		protected GameObject golfballPrefab;
		protected Vector3 ballStartPos;

		public BallAnimState CurrentAnim { get; private set; }

		void Start () {
			golfballPrefab = transform.Find("golfBall").gameObject;
			ballStartPos = golfballPrefab.transform.localPosition;
		}

		public GameObject GetGolfBallPrefab() {
			return golfballPrefab;
		}

		/// <summary>
		/// Every shot flag is cleared first, so only the requested one is left set.
		/// </summary>
		public void AnimateBall(BallAnimState ballAnim) {
			CurrentAnim = ballAnim;
			Animator ballAnimator = golfballPrefab.GetComponent<Animator>();
			foreach (BallAnimState state in System.Enum.GetValues(typeof(BallAnimState))) {
				if (state != BallAnimState.NONE) {
					ballAnimator.SetBool("do" + state, state == ballAnim);
				}
			}
			golfballPrefab.SetActive(true);
		}

		/// <summary>
		/// Moves the ball the same 54 units down as the character after the first hit.
		/// </summary>
		public void AlignAfterFirstHit(float time) {
			golfballPrefab.transform.localPositionTo(time, new Vector3(0, -54, 0), true);
		}

		/// <summary>
		/// Puts the ball back on the tee, shown and at rest.
		/// </summary>
		public void Reset() {
			AnimateBall(BallAnimState.IDLE);
			golfballPrefab.transform.localPosition = ballStartPos;
		}
	}
}
