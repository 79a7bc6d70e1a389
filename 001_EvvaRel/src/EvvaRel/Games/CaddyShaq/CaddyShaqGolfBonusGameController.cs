/*
 * Runs the golf bonus round as a coroutine sequence: intro, a swing loop, then an outro scored
 * against par. Each swing waits for numSwings to change, picks one of the server's pre-sent move
 * packages by swing quality, and asks the course to move the ball and gopher. It also posts the
 * chosen quality to the server, whose reply supplies the next move set, chips won and possibly
 * game-over data. Sibling components on the same GameObject are cached in Start, so all of them
 * must be present. SetServerData (and, for a resumed game, ParseGameOverData or SetNextMoveSet)
 * must run before StartGame, because the intro and the first swing read that state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using DorveRo.Network.Models.Games.CaddyShaq;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	public class CaddyShaqGolfBonusGameController : MonoBehaviour
	{
		/// <summary>
		/// Seconds DoIntro waits before recovering position or resetting the character.
		/// </summary>
		private const float introDelay = 2.0f;
		/// <summary>
		/// Each member's integer value indexes previousSFXPlayed, so the nine members here must
		/// stay aligned with that array's nine slots.
		/// </summary>
		private enum SoundFXs
		{
			IDLE,
			PROMPT,
			EXCELLENTHIT,
			GOODHIT,
			BADHIT,
			GOPHERFORWARD,
			GOPHERBACKBIG,
			GOPHERBACKSMALL,
			HOLEINONE
		}
		
		protected CaddyShaqGolfBonusBallController ballController;
		protected CaddyShaqGolfBonusGameController gameController;
		protected CaddyShaqGolfBonusCourseController courseController;
		protected CaddyShaqGolfBonusCharacterController characterController;
		protected CaddyShaqGolfBonusSwingController swingController;
		protected CaddyShaqGolfBonusSubView bonusSubview;
		private CaddyShaqGolfBonusDialogController dialogController;
		public GameObject hintText;
		/// <summary>
		/// Running chip total shown in the dialog meter; AddCredits and RecoverToCoursePosition add
		/// to it.
		/// </summary>
		private long winningsToClaim = 0;
		/// <summary>
		/// Incremented only by DoSwing; PlayGame polls it to detect that a swing happened, and the
		/// outro compares it with par.
		/// </summary>
		private int numSwings = 0;
		private bool okOutroPressed = false;
		private State.HoleHistory[] courseHoleHistory;
		private State.HoleData[] courseHoleData;
		protected bool golfGameOverReceived = false;
		/// <summary>
		/// Move packages indexed by swing quality: entry 0 for factors 0 and 1, entry 1 for factor
		/// 2, entry 2 for factor 3. DoGolfAdvance clears it until the server reply refills it.
		/// </summary>
		protected SingleMovePackageDTO[] nextMoveSet = null;
		protected int startPositionOnLoad;
		protected long[] startChipPayHistoryAlreadyPaid = null;
		protected int gameOverFinishedGolfHole;
		protected int gameOverNumFreeSpinsWon;
		protected int gameOverParThisHole;
		protected int gameOverNextGolfHole;
		protected int[] gameOverChipPayHistoryAlreadyPaid = null;
		public long courseCompleteBonus = 0;
		protected long chipsWonsOnSwing = 0;
		private bool swipeAvailable = true;
		private bool showingHint = false;
		GoTween hintTween = null;
		public bool doFreeThrow = false;
		public bool doGopherSlam = false;
		/// <summary>
		/// Cleared by DoGolfAdvance and set by ProcessGolfAdvanceResponse; PollServerGolfAdvance
		/// spins until it is true.
		/// </summary>
		protected bool golfAdvanceReceived = true;
		private int positionsToMove;
		private int gopherPositionsToMove;

		/// <summary>
		/// Last index picked per SoundFXs category; -1 means nothing played yet, so any clip may be
		/// chosen first.
		/// </summary>
		private int[] previousSFXPlayed = { -1, -1, -1, -1, -1, -1, -1, -1, -1 };

		private SoundList[] idleSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_28,
			SoundList.caddyshaq_VO_30,
			SoundList.caddyshaq_VO_31
		};

		private SoundList[] promptSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_32,
			SoundList.caddyshaq_VO_33,
			SoundList.caddyshaq_VO_22,
			SoundList.caddyshaq_VO_50
		};

		private SoundList[] excellentHitSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_34,
			SoundList.caddyshaq_VO_37,
			SoundList.caddyshaq_VO_38,
			SoundList.caddyshaq_VO_39
		};

		private SoundList[] goodHitSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_04,
			SoundList.caddyshaq_VO_05,
			SoundList.caddyshaq_VO_40,
			SoundList.caddyshaq_VO_41,
			SoundList.caddyshaq_VO_42
		};

		private SoundList[] badHitSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_44b,
			SoundList.caddyshaq_VO_45,
			SoundList.caddyshaq_VO_45b
		};

		private SoundList[] gopherForwardSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_46b,
			SoundList.caddyshaq_VO_47,
			SoundList.caddyshaq_VO_48,
			SoundList.caddyshaq_VO_49
		};

		private SoundList[] gopherBackBigSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_51,
			SoundList.caddyshaq_VO_52,
			SoundList.caddyshaq_VO_54b
		};

		private SoundList[] gopherBackSmallSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_55,
			SoundList.caddyshaq_VO_57,
			SoundList.caddyshaq_VO_59
		};

		private SoundList[] holeInOneSFX = new SoundList[]
		{
			SoundList.caddyshaq_VO_25,
			SoundList.caddyshaq_VO_72
		};

		private void Start()
		{
			ballController = GetComponent<CaddyShaqGolfBonusBallController>();
			gameController = GetComponent<CaddyShaqGolfBonusGameController>();
			courseController = GetComponent<CaddyShaqGolfBonusCourseController>();
			characterController = GetComponent<CaddyShaqGolfBonusCharacterController>();
			swingController = GetComponent<CaddyShaqGolfBonusSwingController>();
			bonusSubview = GetComponent<CaddyShaqGolfBonusSubView>();
			dialogController = GetComponent<CaddyShaqGolfBonusDialogController>();
		}

		public void StartGame()
		{
			StartCoroutine(RunGame());
		}

		/// <summary>
		/// Runs intro, play and outro strictly in order, then notifies the subview that the round
		/// is over.
		/// </summary>
		private IEnumerator RunGame()
		{
			swipeAvailable = false;
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_course_amb, 0.5f, 0, true);
			yield return StartCoroutine(DoIntro());
			yield return StartCoroutine(PlayGame());
			yield return StartCoroutine(DoOutro());
			bonusSubview.GameOver();
		}
		/// <summary>
		/// Putts stay silent; swing factors 1, 2 and 3 pick excellent, good and bad voice lines,
		/// and any other factor plays nothing.
		/// </summary>
		public void DoShaqHitSFX(BallAnimState ballAnim)
		{
			if (ballAnim == BallAnimState.PUTT)
			{
				return;
			}

			switch (swingController.GetSwingFactor())
			{
				case 1:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(excellentHitSFX, SoundFXs.EXCELLENTHIT), 0.5f, 0);
					break;
				case 2:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(goodHitSFX, SoundFXs.GOODHIT), 0.5f, 0);
					break;
				case 3:
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(badHitSFX, SoundFXs.BADHIT), 0.5f, 0);
					break;
			}
		}

		/// <summary>
		/// A positive gopher move plays a forward line, -2 or lower a big setback line, exactly -1
		/// a small one, and zero plays nothing.
		/// </summary>
		public void DoGopherHitSFX()
		{
			if (gopherPositionsToMove > 0)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(gopherForwardSFX, SoundFXs.GOPHERFORWARD), 0.5f, 0);
			}
			else if (gopherPositionsToMove < -1)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(gopherBackBigSFX, SoundFXs.GOPHERBACKBIG), 0.5f, 0);
			}
			else if (gopherPositionsToMove < 0)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(gopherBackSmallSFX, SoundFXs.GOPHERBACKSMALL), 0.5f, 0);
			}
		}

		/// <summary>
		/// The ball-in-hole effect always plays; the hole-in-one voice line is added only when the
		/// hole took a single swing.
		/// </summary>
		public void DoHoleInOneSFX()
		{
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_golfBallInHole, 0.5f, 0);
			if (numSwings == 1)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(holeInOneSFX, SoundFXs.HOLEINONE), 0.5f, 0);
			}
		}

		/// <summary>
		/// Avoids replaying the same clip twice in a row within a category by stepping to the next
		/// index when the random pick repeats. Example with four clips: previous 3, random 3, so
		/// the index becomes 4 % 4 = 0.
		/// </summary>
		private SoundList GetExclusiveSFX(SoundList[] sfxs, SoundFXs type)
		{
			int newSFXIndex = UnityEngine.Random.Range(0, sfxs.Length);
			if (previousSFXPlayed[(int)type] == newSFXIndex)
			{
				newSFXIndex = ++newSFXIndex % sfxs.Length;
			}

			previousSFXPlayed[(int)type] = newSFXIndex;

			return sfxs[newSFXIndex];
		}

		/// <summary>
		/// Waits until the advance reply has arrived, showing a waiting hint once the elapsed
		/// counter exceeds three seconds, then logs whether a move set, game over, or neither came
		/// back.
		/// </summary>
		private IEnumerator PollServerGolfAdvance()
		{
			float elapsedTime = 0.0f;
			float duration = 3.0f;
			System.Diagnostics.Trace.TraceInformation("***** ENTER PollServerGolfAdvance *****");

			while (!golfAdvanceReceived)
			{
				if (elapsedTime > duration)
				{
					ShowHintText("WAITING...");
				}
				yield return new WaitForSeconds(0.5f);
				elapsedTime += Time.deltaTime;
			}
			if (nextMoveSet != null)
			{
				System.Diagnostics.Trace.TraceInformation("GOLF SERVER RESPONSE: NextMoveSet Received = " + nextMoveSet);
			}
			if (golfGameOverReceived)
			{
				System.Diagnostics.Trace.TraceInformation("GOLF SERVER RESPONSE: GAME OVER!");
			}
			if ((nextMoveSet == null) && (golfGameOverReceived == false))
			{
				System.Diagnostics.Trace.TraceError("GOLF SERVER RESPONSE: ****** ERROR NO MOVE SET OR GAME OVER IN RESPONSE ****");
			}

			System.Diagnostics.Trace.TraceInformation("***** EXIT PollServerGolfAdvance *****");
		}

		/// <summary>
		/// Sets the text and tweens the hint up by 350 units relative to its current local
		/// position; HideHintText undoes this offset.
		/// </summary>
		public void ShowHintText(string text)
		{
			showingHint = true;
			hintText.GetComponent<tk2dTextMesh>().text = text;
			hintTween = hintText.transform.localPositionTo(0.2f, new Vector3(0, 350, 0), true);
		}

		/// <summary>
		/// If the show tween is still running it is reversed, otherwise a shown hint is moved back
		/// down by the same 350 units; calling it with no tween yet does nothing.
		/// </summary>
		public void HideHintText()
		{
			if (hintTween == null)
			{
				return;
			}

			if (hintTween.state == GoTweenState.Running)
			{
				hintTween.reverse();
			}
			else if (showingHint == true)
			{
				hintTween = hintText.transform.localPositionTo(0.2f, new Vector3(0, -350, 0), true);
			}
			showingHint = false;
		}

		/// <summary>
		/// Loops one swing per iteration until game-over data arrives from the server.
		/// </summary>
		private IEnumerator PlayGame()
		{
			int lastNumSwings = numSwings;

			while (!golfGameOverReceived)
			{
				float timeForHint = 5.0f;
				float timeForIddle = 20.0f;

				float elapsedTime = 0.0f;
				bool showHint = true;
				// Idle wait for the next swing: the prompt and hint fire once after about five
				// seconds. Idle voice lines play whenever elapsedTime overtakes timeForIddle,
				// which itself grows each tick; elapsedTime then restarts from zero.
				while (lastNumSwings == numSwings)
				{
					elapsedTime += Time.deltaTime;
					timeForIddle += Time.deltaTime;

					if (showHint && (timeForHint < elapsedTime))
					{
						showHint = false;
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(promptSFX, SoundFXs.PROMPT), 0.5f);
						ShowHintText("PRESS SWING\nTO PLAY");
					}

					if (timeForIddle < elapsedTime)
					{
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), GetExclusiveSFX(idleSFX, SoundFXs.IDLE), 0.5f);
						elapsedTime = 0;
					}
					
					yield return new WaitForSeconds(0.1f);
					elapsedTime += 0.1f;
				}
				// Remembering the new count arms the wait for the following swing.
				HideHintText();
				
				lastNumSwings = numSwings;
				
				positionsToMove = 0;
				gopherPositionsToMove = 0;
				
				BallAnimState ballAnim = BallAnimState.NONE;
				string moveQuality = "Worst";

				switch (swingController.GetSwingFactor())
				{
					// Factor 0 is a putt and factor 1 a best hit; both use the best package and
					// report "Best" to the server.
					case 0:
						positionsToMove = nextMoveSet[0].Swing;
						gopherPositionsToMove = nextMoveSet[0].Gopher;
						ballAnim = BallAnimState.PUTT;
						moveQuality = "Best";

						break;
					case 1:
						positionsToMove = nextMoveSet[0].Swing;
						gopherPositionsToMove = nextMoveSet[0].Gopher;
						moveQuality = "Best";
						// A best hit two positions before the end uses the WORST animation instead
						// of BIG.
						if (courseController.GetCourseCurrPosition() == courseController.GetCourseNumPositions() - 2)
						{
							ballAnim = BallAnimState.WORST;
						}
						else
						{
							ballAnim = BallAnimState.BIG;
						}
						break;
					case 2:
						positionsToMove = nextMoveSet[1].Swing;
						gopherPositionsToMove = nextMoveSet[1].Gopher;
						moveQuality = "Medium";
						ballAnim = BallAnimState.MEDIUM;
						break;
					case 3:
						positionsToMove = nextMoveSet[2].Swing;
						gopherPositionsToMove = nextMoveSet[2].Gopher;
						moveQuality = "Worst";
						ballAnim = BallAnimState.WORST;
						break;
					default:
						break;
				}

				// Keeps the ball from passing the hole. Example: at position 8 of 10 with swing 3
				// and gopher 1, 12 exceeds 10, so the gopher move drops to 0 and the swing becomes
				// 2.
				if ((courseController.GetCourseCurrPosition() + positionsToMove + gopherPositionsToMove) > courseController.GetCourseNumPositions())
				{
					gopherPositionsToMove = 0;
					positionsToMove = courseController.GetCourseNumPositions() - courseController.GetCourseCurrPosition();
				}

				// A non-putt landing exactly on the last position has a 15% chance of a free
				// throw. The ball then stops one short, taking that position from the gopher move
				// first when it is positive.
				if ((ballAnim != BallAnimState.PUTT) && ((courseController.GetCourseCurrPosition() + (positionsToMove + gopherPositionsToMove)) == courseController.GetCourseNumPositions()))
				{
					float special = UnityEngine.Random.Range(0.0f, 1.0f);
					
					if (special < 0.15f)
					{
						doFreeThrow = true;
						if (gopherPositionsToMove > 0)
						{
							gopherPositionsToMove--;
						}
						else
						{
							positionsToMove--;
						}
					}
				}

				// The request goes out before the animations so the reply can arrive while they
				// play; PollServerGolfAdvance below waits for it.
				DoGolfAdvance(moveQuality);

				courseController.DoMove(positionsToMove, gopherPositionsToMove, ballAnim);
				characterController.DoCharacterSwing(ballAnim);
				
				yield return new WaitForSeconds(1.0f);

				swingController.HideMeter();
				swingController.HideButton();

				// Special animations and the reply poll must wait until the course has finished
				// scrolling to the new position.
				while (!courseController.IsScrollingComplete())
				{					
					yield return new WaitForSeconds(0.1f);
				}

				yield return StartCoroutine(courseController.DoSpecialAnimations(doFreeThrow, doGopherSlam));
				yield return StartCoroutine(PollServerGolfAdvance());
				// chipsWonsOnSwing comes from the reply just polled for, so this must follow
				// PollServerGolfAdvance.
				AddCredits(chipsWonsOnSwing, new Vector3(-99999, -99999, -99999));
				
				HideHintText();

				if (golfGameOverReceived)
				{
					// Celebrations are skipped after a free throw or gopher slam; otherwise a putt
					// gets the putt celebration and a finish at or under par gets the dance.
					if ((!doFreeThrow) && (!doGopherSlam))
					{
						if (ballAnim == BallAnimState.PUTT)
						{
							characterController.DoCharacterPuttCelebration();
							yield return new WaitForSeconds(2.5f);
						}
						else if (numSwings <= courseController.GetCoursePar())
						{
							characterController.DoCharacterDance();
							yield return new WaitForSeconds(2.5f);
						}
					}
				}
				else // Next hole transition
				{
					yield return new WaitForSeconds(1.0f);
						
					// When the ball is not in the hole the course is scrolled and the ball reset
					// before the character, swing meter and course are reset for the next shot.
					if (courseController.GetBallInHole() == false)
					{
						StartCoroutine(courseController.ScrollCourseUpdate(1.0f, 1000));
						{
							ballController.Reset();
						}
						yield return new WaitForSeconds(1.0f);
					}
					
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_good_crowd, 0.5f, 0);
					yield return (StartCoroutine(characterController.CharacterReset()));
					swingController.Reset();
					courseController.Reset();
				}
				
				// Shows the number of the upcoming swing, one past the swings already taken.
				swingController.SetCourseNumSwings(numSwings + 1);
				System.Diagnostics.Trace.TraceInformation("Course Position = " + courseController.GetCourseCurrPosition() + " of " + courseController.GetCourseNumPositions() + " positions.");
			}
		}

		/// <summary>
		/// The only place numSwings grows, so each call ends PlayGame's idle wait for the current
		/// swing.
		/// </summary>
		public void DoSwing()
		{
			++numSwings;
		}

		public int GetNumSwings()
		{
			return numSwings;
		}

		/// <summary>
		/// A resume mid-hole or an already finished game restores the saved position first; the
		/// character and swing meter are reset only when play will continue.
		/// </summary>
		private IEnumerator DoIntro()
		{
			yield return new WaitForSeconds(introDelay);
			if ((startPositionOnLoad != 0) || (golfGameOverReceived))
			{
				RecoverToCoursePosition();
			}
			if (golfGameOverReceived == false)
			{
				yield return StartCoroutine(characterController.CharacterReset());
				swingController.Reset();
			}
		}

		/// <summary>
		/// delta is swings minus par. The hole-in-one check comes first, so a single swing on a par
		/// 4 (delta -3) still shows hole in one. Par 4 in 2 swings gives -2, an eagle. Three or
		/// more over par only plays the poor crowd with no hint.
		/// </summary>
		private IEnumerator DoOutro()
		{
			swingController.HideMeter();
			swingController.HideButton();
			
			int delta = numSwings - courseController.GetCoursePar();

			if (numSwings == 1)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_great_crowd, 0.5f, 0);
				ShowHintText("HOLE IN ONE!");
				yield return new WaitForSeconds(2.0f);
			}
			else if (delta == -3)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_good_crowd, 0.5f, 0);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_eagle, 0.5f, 0);
				ShowHintText("DOUBLE EAGLE!");
				yield return new WaitForSeconds(2.0f);
			}
			else if (delta == -2)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_good_crowd, 0.5f, 0);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_eagle, 0.5f, 0);
				ShowHintText("WOW! EAGLE!");
				yield return new WaitForSeconds(2.0f);
			}
			else if (delta == -1)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_good_crowd, 0.5f, 0);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_birdie, 0.5f, 0);
				ShowHintText("GREAT! BIRDIE!");
				yield return new WaitForSeconds(2.0f);
			}
			else if (delta == 0)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_good_crowd, 0.5f, 0);
				ShowHintText("NICE PAR!");
				yield return new WaitForSeconds(2.0f);
			}
			else if (delta == 1)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_poor_crowd, 0.5f, 0);
				ShowHintText("BOGEY!");
				yield return new WaitForSeconds(2.0f);
			}
			else if (delta == 2)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_poor_crowd, 0.5f, 0);
				ShowHintText("DOUBLE BOGEY!");
				yield return new WaitForSeconds(2.0f);
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.SFX_caddyshaq_poor_crowd, 0.5f, 0);
			}

			HideHintText();
		}
		
		public bool IsSwipeAvailable()
		{
			return swipeAvailable;
		}

		/// <summary>
		/// Adds to both the local total and the dialog meter so the two stay in step.
		/// </summary>
		public void AddCredits(long val, Vector3 startPos)
		{
			winningsToClaim += val;
			dialogController.AddToTotal(val, startPos);
		}

		public long GetWinnings()
		{
			return winningsToClaim;
		}

		/// <summary>
		/// Stores the per-hole history, hole data, starting position and chips already paid. Both
		/// RecoverToCoursePosition and the hole getters below index these arrays, so this must run
		/// before StartGame.
		/// </summary>
		public void SetServerData(State.HoleHistory[] h, State.HoleData[] d, int startPos, long[] startChipHist)
		{
			courseHoleHistory = h;
			courseHoleData = d;
			startPositionOnLoad = startPos;
			startChipPayHistoryAlreadyPaid = startChipHist;
		}

		/// <summary>
		/// holeIndex indexes courseHoleData directly, so it must be within that array.
		/// </summary>
		public int GetHoleParForHole(int holeIndex)
		{
			State.HoleData holeData = courseHoleData[holeIndex];
			return holeData.Par;
		}

		public int GetHolePositionsForHole(int holeIndex)
		{
			State.HoleData holeData = courseHoleData[holeIndex];
			return holeData.Positions;
		}

		public State.HoleHistory GetHoleHistoryForHole(int holeIndex)
		{
			return courseHoleHistory[holeIndex];
		}

		public int GetHoleHistoryCount()
		{
			return courseHoleHistory.Length;
		}

		public void LoadCourse(int holeNumber)
		{
			courseController.LoadCourse(holeNumber);
		}

		public void SetOKOutroPressed()
		{
			okOutroPressed = true;
		}

		public bool GetOKOutroPressed()
		{
			return okOutroPressed;
		}
		
		/// <summary>
		/// Stores the chips for this swing and the next move set, parses game-over data when
		/// present, and only then raises golfAdvanceReceived so the poll sees complete state.
		/// </summary>
		protected void ProcessGolfAdvanceResponse(GolfBonusAdvanceResponse response)
		{
			chipsWonsOnSwing = response.ChipsWon;
			SetNextMoveSet(response.NextMoveSet);
			if (response.PossibleGolfGameOver != null)
			{
				ParseGameOverData(response.PossibleGolfGameOver);
			}
            golfAdvanceReceived = true;
		}
		
		/// <summary>
		/// Clearing the flag and the move set before the call lets PollServerGolfAdvance tell a
		/// fresh reply from the previous one. The failure callback only logs and leaves
		/// golfAdvanceReceived false.
		/// </summary>
		protected void DoGolfAdvance(string moveQuality)
		{
			golfAdvanceReceived = false;
			nextMoveSet = null;
			DotNetMobileServer.GetInstance().CaddyShaq_GolfBonus_Advance(moveQuality, (GolfBonusAdvanceResponse x) =>
				{
                    TriggerCommonDtoEvents.TriggerAllEvents(x.Common);
                    ProcessGolfAdvanceResponse(x);
				}, () =>
				{
					Trace.TraceError("SERVER CALL FAILED");
				});
		}
		
		public void SetNextMoveSet(SingleMovePackageDTO[] nextMove)
		{
			nextMoveSet = nextMove;
		}
		
		/// <summary>
		/// For a finished game the ball is placed on the last position and swings, chips and free
		/// spins come from the history entry at holeNumber - 1, so hole numbers are treated as
		/// starting at 1. Otherwise one swing is counted per chip payment already made, and those
		/// payments are summed into the total.
		/// </summary>
		public void RecoverToCoursePosition()
		{
			if (golfGameOverReceived)
			{
				startPositionOnLoad = courseController.GetCourseNumPositions();
				int holeNumber = courseController.GetCourseHoleNumber();
				numSwings = courseHoleHistory[holeNumber - 1].Swings;
				characterController.HideCharacter();
				ballController.GetGolfBallPrefab().SetActive(false);
				winningsToClaim += courseHoleHistory[holeNumber - 1].Chips;
				dialogController.SetTotalMeterValue(courseHoleHistory[holeNumber - 1].Chips);
				gameOverNumFreeSpinsWon = courseHoleHistory[holeNumber - 1].FreeSpins;
			}
			else
			{
				numSwings = startChipPayHistoryAlreadyPaid.Length;
				swingController.SetCourseNumSwings(numSwings + 1);
				for (int index = 0; index < startChipPayHistoryAlreadyPaid.Length; index++)
				{
					winningsToClaim += startChipPayHistoryAlreadyPaid[index];
				}
				dialogController.SetTotalMeterValue(winningsToClaim);
			}
			courseController.RecoverToCoursePosition(startPositionOnLoad);
		}
		
		/// <summary>
		/// Marks the game over, copies the finish details, and flags a hole in one when exactly one
		/// chip payment was recorded. The course-complete bonus is taken from the first full-course
		/// bonus entry when one exists.
		/// </summary>
		public void ParseGameOverData(GolfGameOverDTO golfGameOverDto)
		{
			golfGameOverReceived = true;
			gameOverFinishedGolfHole = golfGameOverDto.FinishedGolfHole;
			gameOverNumFreeSpinsWon = golfGameOverDto.NumFreeSpinsWon;
			gameOverParThisHole = golfGameOverDto.ParThisHole;
			gameOverNextGolfHole = golfGameOverDto.NextGolfHole;
			if (golfGameOverDto.ChipPayHistoryAlreadyPaid != null)
			{
				gameOverChipPayHistoryAlreadyPaid = new int[golfGameOverDto.ChipPayHistoryAlreadyPaid.Length];
				for (int index = 0; index < golfGameOverDto.ChipPayHistoryAlreadyPaid.Length; index++)
				{
					gameOverChipPayHistoryAlreadyPaid[index] = golfGameOverDto.ChipPayHistoryAlreadyPaid[index];
				}
				GolfBonusState golfBonusState = ((MetaData) GameManager.GetInstance().GetMetaData()).GolfBonusState;
				golfBonusState.holeInOne = (gameOverChipPayHistoryAlreadyPaid.Length == 1);
			}
			FullCourseBonusDTO firstCourseBonus = golfGameOverDto.PossibleFullCourseBonus.FirstOrDefault();
			if (firstCourseBonus != null)
			{
				courseCompleteBonus = golfGameOverDto.PossibleFullCourseBonus.First().ChipsWon;
			}
			Trace.TraceInformation("ParseGameOverData ChipPayHistoryAlreadyPaid Length = " + (gameOverChipPayHistoryAlreadyPaid != null ? gameOverChipPayHistoryAlreadyPaid.Length : 0));
		}
		
		public int GetGameOverFinishedGolfHole()
		{
			return gameOverFinishedGolfHole;
		}

		public int GetGameOverFreeSpinsWon()
		{
			return gameOverNumFreeSpinsWon;
		}

	}
}
