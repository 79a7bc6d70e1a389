/*
 * Runs the on-screen flow of the Glee swipe bonus: intro and outro dialogs, credit doobers that
 * fly to a total meter, a tomato meter that drains, and a three-way critics prize pick. The
 * controller reads the act, musketeer count and credits from sibling components it caches in
 * Start, and it reports user actions back through gameController (SetOKIntroPressed,
 * SetOKOutroPressed, SetCriticPickComplete). The dialog methods are coroutines that wait one
 * second, dismiss all open dialogs, then load a prefab from the "Glee" bundle and set it up in the
 * load callback. The critics flow needs ShowCriticsChoiceDialog to run first, because it fills the
 * prize records and criticPickDialog that the pick handlers and RevealAllPicks read.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Glee
{
	public class GleeSwipeBonusDialogController : MonoBehaviour
	{
		/// <summary>
		/// Hidden template for credit doobers; AddToTotal clones it for each award.
		/// </summary>
		protected GameObject creditDoober;
		protected GameObject totalMeter;
		protected GameObject tomatoMeter;
		protected RollUpTextField totalRollup;
		protected GleeSwipeBonusGameController gameController;
		protected GleeSwipeBonusMusketeerController muskController;
		protected GleeSwipeBonusSubView subView;
		/// <summary>
		/// Extra downward stagger for doober spawn points, cycling 0, 100, ..., 500 and then back
		/// to 0.
		/// </summary>
		protected int currentYOffset = 0;
		/// <summary>
		/// World-space point in front of the perspective camera that every doober is animated
		/// toward; set by SetTotalMeter.
		/// </summary>
		protected Vector3 meterPos;
		protected Dialog criticPickDialog;
		protected Dialog outDialog;
		/// <summary>
		/// Kept as floats so that RemoveTomato's count/total division gives a fraction rather than
		/// an integer result.
		/// </summary>
		protected float tomatoCount;
		protected float tomatoTotal;
		protected CriticsPrizeRecord cpPick;
		protected CriticsPrizeRecord cpAlternate0;
		protected CriticsPrizeRecord cpAlternate1;
		/// <summary>
		/// Positive star count per act, with index 0 to 2 holding acts 1 to 3.
		/// </summary>
		protected int[] cpStarsForActs;
		/// <summary>
		/// Set by the first critic pick so that later taps are ignored; nothing in this class sets
		/// it back to false.
		/// </summary>
		private bool AlreadyPicked = false;

		// Use this for initialization
		void Start ()
		{
			// Caches sibling components; SetTotalMeter reads subView, so it must not be called
			// before this runs.
			muskController = GetComponent<GleeSwipeBonusMusketeerController>();
			gameController = GetComponent<GleeSwipeBonusGameController>();
			subView = GetComponent<GleeSwipeBonusSubView>();
		}

		/// <summary>
		/// Clones the meter template, hides the template, and computes meterPos as the doober
		/// target.
		/// </summary>
		public void SetTotalMeter(GameObject go)
		{
			Vector3 temp = subView.viewAnchors.upperLeft.gameObject.transform.localPosition;

			totalMeter = Instantiate(go);
			go.SetActive(false);
			totalMeter.transform.parent = transform;

			// All three coordinates are overwritten, so the anchor position only supplies the
			// starting copy.
			Vector3 pos = temp;
			pos.x = -700f;
			pos.y = 334;
			pos.z = -10;

			totalMeter.SetActive (true);
			totalMeter.transform.localPosition = pos;

			totalRollup = totalMeter.GetComponent<RollUpTextField>();

			// Viewport point (0.3, 0.7): 30% across from the left and 70% up from the bottom of
			// the camera view.
			Vector3 middleOfMeter = new Vector3(.3f, .7f, 0) ;
			Ray r = subView.perspectiveCam.ViewportPointToRay(middleOfMeter);
			// x in the z direction
			float magnitudeInZ = 0.9f * subView.perspectiveCam.transform.localPosition.magnitude;
			float dotProd = Vector3.Dot(r.direction, subView.perspectiveCam.transform.forward);
			// Scales the ray so that its projection onto the camera's forward axis equals 90% of
			// the camera's local distance. Example: local position magnitude 10 gives magnitudeInZ
			// 9; with a dot product of 0.9 the distance is 10.
			float distance = magnitudeInZ / dotProd;

			UnityEngine.Debug.DrawRay(r.origin, r.direction * distance, Color.blue, 10.0f);

			meterPos = r.origin + r.direction * distance;

			System.Diagnostics.Trace.TraceInformation("Meter Positiion = " + meterPos.ToString());
		}

		public void SetCreditDoober(GameObject go)
		{
			creditDoober = go;
			go.SetActive(false);
		}


		/// <summary>
		/// Spawns a doober worth val and animates it into totalRollup at meterPos. A startPos with
		/// z at or below -9999 means "no start", and the doober then begins below the meter.
		/// </summary>
		public void AddToTotal(int val, Vector3 startPos)
		{
		GameObject  go = Instantiate(creditDoober);
		go.SetActive(true);
		go.transform.parent = transform;

			Vector3 meter = meterPos;
			GleeCreditDooberObject go_crdt_dooberObj = go.GetComponent<GleeCreditDooberObject> ();

			// Staggers default spawns. The first call starts 400 below meterPos, the next 500, up
			// to 900 on the sixth; the seventh wraps back to 400.
			meter.y -= 400 + currentYOffset;
			// The offset advances even when startPos overrides the position.
			currentYOffset += 100;
			currentYOffset %= 600;

			if (startPos.z > -9999)
				meter = startPos;
			go.transform.localPosition = meter;

			go_crdt_dooberObj.StartAnimation(totalRollup, val, meterPos);
		}

		/// <summary>
		/// After a one-second delay, replaces any open dialog with the intro dialog for the current
		/// act; its OK button tells gameController that the intro was acknowledged.
		/// </summary>
		public IEnumerator ShowIntroDialog()
		{
			yield return new WaitForSeconds(1.0f);

			DialogManager.GetInstance().DismissAllDialogs();

			DialogManager.GetInstance().ShowDialogInAssetBundle( ConfigManager.Config.GetBundleForGame("Glee"), "Prefabs/SwipeBonus/BonusDialog", delegate(Dialog dialog)
			{
				if (dialog != null)
				{
					TimeManager.GetInstance().PauseGameTime(false);

					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_generic_message_appear, 0.5f);

					dialog.SetOkCallback(delegate(Dialog d) 
					{						
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_generic_message_clk_close, 0.5f);

						gameController.SetOKIntroPressed();

					});

					// All act panels are hidden before one is shown, so only one is ever visible.
					dialog.transform.Find("Body/Act1").gameObject.SetActive(false);
					dialog.transform.Find("Body/Act2").gameObject.SetActive(false);
					dialog.transform.Find("Body/Act3").gameObject.SetActive(false);

					// Act 0 shows Act1 and act 1 shows Act2; any other value, including
					// out-of-range acts, shows Act3.
					switch(gameController.GetAct())
					{
					case 0:
						dialog.transform.Find("Body/Act1").gameObject.SetActive(true);
						break;
					case 1:
						dialog.transform.Find("Body/Act2").gameObject.SetActive(true);
						break;
					default:
						dialog.transform.Find("Body/Act3").gameObject.SetActive(true);
						break;
					}
				}
			});
		}

		/// <summary>
		/// Shows the outro dialog with stars for the remaining musketeers and the act number. OK is
		/// wired through the button event to OnOutroOK instead of the dialog's OK callback.
		/// </summary>
		public IEnumerator ShowOutroDialog()
		{

			yield return new WaitForSeconds(1.0f);

			DialogManager.GetInstance().DismissAllDialogs();

			DialogManager.GetInstance().ShowDialogInAssetBundle( ConfigManager.Config.GetBundleForGame("Glee"), "Prefabs/SwipeBonus/OutroBonusDialog", delegate(Dialog dialog)
			{
				if (dialog != null)
				{
					TimeManager.GetInstance().PauseGameTime(false);
					muskController.HideMusketeers(true);

					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_generic_message_appear, 0.5f);


					// Star hiding trims from the top: 2 remaining hides Star3, and 1 hides Star3
					// and Star2. Both 3 and 0 leave every star as the prefab has them.
					switch (muskController.GetMusketeersRemaining())
					{
					case 0:
					case 3:
						break;
					case 2:
						dialog.transform.Find("Body/Outro/Star3").gameObject.SetActive(false);
						break;
					case 1:
						dialog.transform.Find("Body/Outro/Star3").gameObject.SetActive(false);
						dialog.transform.Find("Body/Outro/Star2").gameObject.SetActive(false);
						break;
					}

					// The label shows the act as 1-based text; an act outside 0 to 2 leaves the
					// prefab's text unchanged.
					switch(gameController.GetAct())
					{
					case 0:
						dialog.transform.Find("Body/Outro/GleeFontTest").GetComponent<tk2dTextMesh>().text  = "1";
						dialog.transform.Find("Body/Outro/GleeFontTest").GetComponent<tk2dTextMesh>().Commit ();
						break;
					case 1:
						dialog.transform.Find("Body/Outro/GleeFontTest").GetComponent<tk2dTextMesh>().text  = "2";
						dialog.transform.Find("Body/Outro/GleeFontTest").GetComponent<tk2dTextMesh>().Commit ();
						break;
					case 2:
						dialog.transform.Find("Body/Outro/GleeFontTest").GetComponent<tk2dTextMesh>().text  = "3";
						dialog.transform.Find("Body/Outro/GleeFontTest").GetComponent<tk2dTextMesh>().Commit ();
						break;
					}

					// Stored so that OnOutroOK can find the button it must unsubscribe from.
					outDialog = dialog;
					dialog.transform.Find("Body/okButton").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent += OnOutroOK;

				}
			});
		}

		/// <summary>
		/// Handles the outro OK press. It does nothing until ShowOutroDialog has stored outDialog.
		/// </summary>
		protected void OnOutroOK(BaseButton b)
		{
			if (outDialog != null)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_uiClick, 0.5f);

				// Detaches itself first so that a repeated press cannot report the outro twice.
				outDialog.transform.Find("Body/okButton").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnOutroOK;

				TimeManager.GetInstance().PauseGameTime(false);
				gameController.SetOKOutroPressed();
				DialogManager.GetInstance().DismissDialog();
			}
		}

		/// <summary>
		/// Swaps the outro's act ticket for the next one, then closes the dialog after about three
		/// seconds. Act 0 goes from Ticket1 to Ticket2, act 1 from Ticket2 to Ticket3, and any
		/// other act from Ticket3 back to Ticket1; the third ticket is hidden.
		/// </summary>
		public IEnumerator AnimateTickets(Dialog d)
		{
			TimeManager.GetInstance ().PauseGameTime (false);

			GameObject outTicket, inTicket;

			switch(gameController.GetAct())
			{
			case 0:
				outTicket = d.transform.Find ("Body/Outro/Ticket1").gameObject;
				inTicket = d.transform.Find ("Body/Outro/Ticket2").gameObject;
				d.transform.Find ("Body/Outro/Ticket1").gameObject.SetActive (true);
				d.transform.Find ("Body/Outro/Ticket2").gameObject.SetActive (true);
				d.transform.Find ("Body/Outro/Ticket3").gameObject.SetActive (false);
				break;
			case 1:
				outTicket = d.transform.Find ("Body/Outro/Ticket2").gameObject;
				inTicket = d.transform.Find ("Body/Outro/Ticket3").gameObject;
				d.transform.Find ("Body/Outro/Ticket1").gameObject.SetActive (false);
				d.transform.Find ("Body/Outro/Ticket2").gameObject.SetActive (true);
				d.transform.Find ("Body/Outro/Ticket3").gameObject.SetActive (true);
				break;
			default:
				outTicket = d.transform.Find ("Body/Outro/Ticket3").gameObject;
				inTicket = d.transform.Find ("Body/Outro/Ticket1").gameObject;
				d.transform.Find ("Body/Outro/Ticket1").gameObject.SetActive (true);
				d.transform.Find ("Body/Outro/Ticket2").gameObject.SetActive (false);
				d.transform.Find ("Body/Outro/Ticket3").gameObject.SetActive (true);
				break;
			}

			Vector3 inLeft = inTicket.transform.localPosition;
			Vector3 pos = inTicket.transform.localPosition;
			// The exit target copies the incoming ticket's y and z, so the outgoing ticket also
			// moves to that row as it leaves.
			Vector3 outRight = inTicket.transform.localPosition;

			inLeft.x = -4000;
			outRight.x = 4000;

			// Parks the incoming ticket far off-screen left before it tweens back to its own
			// position.
			inTicket.transform.localPosition = inLeft;

			GoTween tweenOut = GoKitTweenExtensions.localPositionTo(outTicket.transform, .5f, outRight, false);
			tweenOut.easeType = GoEaseType.CircIn;

			// Waits out the 0.5-second exit tween so that the two tickets don't overlap on screen.
			yield return new WaitForSeconds (.5f);

			GoTween tweenIn = GoKitTweenExtensions.localPositionTo(inTicket.transform, .5f, pos, false);
			tweenIn.easeType = GoEaseType.BounceInOut;

			// Leaves 2.5 seconds after the entry tween starts for it to finish and be seen before
			// the outro is reported done.
			yield return new WaitForSeconds (2.5f);
			gameController.SetOKOutroPressed ();
			DialogManager.GetInstance().DismissDialog();
		}

		/// <summary>
		/// Turns the server's critics prize state into the three prize records and the per-act star
		/// counts. For each of the player pick and the two alternates, a non-empty FreeSpins array
		/// means free spins; a two-element ChipsAndPossibleMultiplier means a multiplier of chips
		/// [0] times [1]; anything else means plain chips from [0].
		/// </summary>
		protected void ParseCriticsPrize(DorveRo.Network.Models.Games.Glee.CriticsPrizeStateDTO cp)
		{
			if (cp.PlayerPick.FreeSpins.Length > 0)
			{
				// A null first entry still counts as a free-spin prize, with 12 spins.
				if (cp.PlayerPick.FreeSpins[0] != null)
				{
					cpPick = new CriticsPrizeRecord(CriticsPrizeType.FREESPIN, cp.PlayerPick.FreeSpins[0].NumFreeSpins, -1);
				}
				else
				{
					cpPick = new CriticsPrizeRecord(CriticsPrizeType.FREESPIN, 12, -1);
				}
			}
			else if (cp.PlayerPick.ChipsAndPossibleMultiplier.Length == 2)
			{
				cpPick = new CriticsPrizeRecord(CriticsPrizeType.MULTIPLIER, (int)cp.PlayerPick.ChipsAndPossibleMultiplier[0], (int)cp.PlayerPick.ChipsAndPossibleMultiplier[1]);
			}
			else
			{
				cpPick = new CriticsPrizeRecord(CriticsPrizeType.CHIPS, (int)cp.PlayerPick.ChipsAndPossibleMultiplier[0], -1);
			}
			if (cp.Alternate0.FreeSpins.Length > 0)
			{
				// The alternates pass the first FreeSpins entry itself as the value, where the
				// player pick reads NumFreeSpins from it.
				cpAlternate0 = new CriticsPrizeRecord(CriticsPrizeType.FREESPIN, cp.Alternate0.FreeSpins[0], -1);
			}
			else if (cp.Alternate0.ChipsAndPossibleMultiplier.Length == 2)
			{
				cpAlternate0 = new CriticsPrizeRecord(CriticsPrizeType.MULTIPLIER, (int)cp.Alternate0.ChipsAndPossibleMultiplier[0], (int)cp.Alternate0.ChipsAndPossibleMultiplier[1]);
			}
			else
			{
				cpAlternate0 = new CriticsPrizeRecord(CriticsPrizeType.CHIPS, (int)cp.Alternate0.ChipsAndPossibleMultiplier[0], -1);
			}
			if (cp.Alternate1.FreeSpins.Length > 0)
			{
				cpAlternate1 = new CriticsPrizeRecord(CriticsPrizeType.FREESPIN, cp.Alternate1.FreeSpins[0], -1);
			}
			else if (cp.Alternate1.ChipsAndPossibleMultiplier.Length == 2)
			{
				cpAlternate1 = new CriticsPrizeRecord(CriticsPrizeType.MULTIPLIER, (int)cp.Alternate1.ChipsAndPossibleMultiplier[0],	(int)cp.Alternate1.ChipsAndPossibleMultiplier[1]);
			}
			else
			{
				cpAlternate1 = new CriticsPrizeRecord(CriticsPrizeType.CHIPS, (int)cp.Alternate1.ChipsAndPossibleMultiplier[0], -1);
			}
			// The server map is keyed by act numbers 1 to 3; they are stored at indexes 0 to 2.
			cpStarsForActs = new int[3];
			cpStarsForActs[0] = cp.ActNumberToPositiveStarCount[1];
			cpStarsForActs[1] = cp.ActNumberToPositiveStarCount[2];
			cpStarsForActs[2] = cp.ActNumberToPositiveStarCount[3];
		}

		/// <summary>
		/// Parses the prize state before the delay so that the records and star counts are ready
		/// when the dialog's load callback runs.
		/// </summary>
		public IEnumerator ShowCriticsChoiceDialog(DorveRo.Network.Models.Games.Glee.CriticsPrizeStateDTO cp)
		{
			ParseCriticsPrize(cp);
			yield return new WaitForSeconds(1.0f);

			DialogManager.GetInstance().DismissAllDialogs();

			DialogManager.GetInstance().ShowDialogInAssetBundle( ConfigManager.Config.GetBundleForGame("Glee"), "Prefabs/SwipeBonus/CriticsChoiceDialog", 
				delegate(Dialog dialog)
				{

					if (dialog != null)
					{ 
						criticPickDialog = dialog;
						
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_critics_prize_appear, 0.5f);
						dialog.SetOkCallback(delegate(Dialog d) 
							{						
								gameController.SetOKOutroPressed();
							});

						dialog.transform.Find("Body/Pick1").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent += OnCriticPick1;
						dialog.transform.Find("Body/Pick2").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent += OnCriticPick2;
						dialog.transform.Find("Body/Pick3").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent += OnCriticPick3;

						// Star objects are named by zero-based act and star index. For example, 2
						// stars in the first act turns on Act0/Star0 and Act0/Star1.
						for (int i = 0; i < 3; i++)
						{
							for(int j = 0; j < cpStarsForActs[i]; j++)
							{
								GameObject starToShow = dialog.transform.Find("Body/StarScroll/Act" + i + "/Star" + j).gameObject;
								if (starToShow != null)
									starToShow.SetActive(true);
							}
						}
					}
				});
		}

		/// <summary>
		/// The three pick handlers differ only in the index passed to RevealAllPicks. Each one
		/// detaches all three handlers and sets AlreadyPicked, so only the first tap starts a
		/// reveal.
		/// </summary>
		protected void OnCriticPick1(BaseButton b)
		{
			if (!AlreadyPicked)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_critics_prize_select, 0.5f);
				criticPickDialog.transform.Find("Body/Pick1").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick1;
				criticPickDialog.transform.Find("Body/Pick2").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick2;
				criticPickDialog.transform.Find("Body/Pick3").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick3;
				StartCoroutine(RevealAllPicks(1));
				AlreadyPicked = true;
			}
		}
		protected void OnCriticPick2(BaseButton b)
		{
			if (!AlreadyPicked)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_critics_prize_select, 0.5f);
				criticPickDialog.transform.Find("Body/Pick1").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick1;
				criticPickDialog.transform.Find("Body/Pick2").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick2;
				criticPickDialog.transform.Find("Body/Pick3").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick3;
				StartCoroutine(RevealAllPicks(2));
				AlreadyPicked = true;
			}
		}
		protected void OnCriticPick3(BaseButton b)
		{
			if (!AlreadyPicked)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_critics_prize_select, 0.5f);
				criticPickDialog.transform.Find("Body/Pick1").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick1;
				criticPickDialog.transform.Find("Body/Pick2").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick2;
				criticPickDialog.transform.Find("Body/Pick3").gameObject.GetComponent<ScalingButton>().ButtonPressedEvent -= OnCriticPick3;
				StartCoroutine(RevealAllPicks(3));
				AlreadyPicked = true;
			}
		}

		/// <summary>
		/// Reveals the chosen box with the player's prize, waits for RevealPick to finish, then
		/// reveals the other two boxes as losing prizes before closing the dialog. The two unchosen
		/// indexes are the ones other than pick: pick 2 gives 1 and 3.
		/// </summary>
		public IEnumerator RevealAllPicks(int pick)
		{
			// Waits one frame so that the reveal begins after the button event that started it.
			yield return null;

			int unpick1 = 1;
			int unpick2 = 1;

			TimeManager.GetInstance().PauseGameTime(false);
			if (pick == 1)
			{
				unpick1 = 2;
				unpick2 = 3;
			}
			else if (pick == 2)
			{
				unpick1 = 1;
				unpick2 = 3;
			}
			else if (pick == 3)
			{
				unpick1 = 1;
				unpick2 = 2;
			}

			criticPickDialog.transform.Find("Body/Pick" + pick + "/Base/Cover/QuestionMark").gameObject.SetActive(false);

			if (cpPick.type == CriticsPrizeType.FREESPIN)
			{
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/FreeSpin").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/FreeSpin/Win").gameObject.SetActive(true);
			}
			else if (cpPick.type == CriticsPrizeType.CHIPS)
			{
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/Chip").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/Chip/Win").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/Chip/Win/Count").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(cpPick.value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/Chip/Win/Count").GetComponent<tk2dTextMesh>().Commit ();

			}
			else //MULTIPLIER
			{
				// Multiplier art is found by name, so a multiplier of 3 needs a child called "3x".
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/" + cpPick.multiplier+ "x").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + pick  + "/Base/" + cpPick.multiplier+ "x/Win").gameObject.SetActive(true);
			}

			yield return new WaitForSeconds(1.5f);

			// Chips and free spins get 2.5 seconds in total before the centre reveal; multipliers
			// get 1.5.
			if (cpPick.type != CriticsPrizeType.MULTIPLIER)
				yield return new WaitForSeconds(1.0f);

			yield return StartCoroutine(RevealPick());
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_critics_prize_nonpick_reveal, 0.5f);



			// The higher unchosen index always shows Alternate1 and the lower one Alternate0.
			criticPickDialog.transform.Find("Body/Pick" + unpick2 + "/Base/Cover/QuestionMark").gameObject.SetActive(false);

			if (cpAlternate1.type == CriticsPrizeType.FREESPIN)
			{
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/FreeSpin").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/FreeSpin/Lose").gameObject.SetActive(true);
			}
			else if (cpAlternate1.type == CriticsPrizeType.CHIPS)
			{
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/Chip").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/Chip/Lose").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/Chip/Lose/Count").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(cpAlternate1.value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/Chip/Lose/Count").GetComponent<tk2dTextMesh>().Commit ();

			}
			else //MULTIPLIER
			{
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/" + cpAlternate1.multiplier+ "x").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick2  + "/Base/" + cpAlternate1.multiplier+ "x/Lose").gameObject.SetActive(true);
			}


			criticPickDialog.transform.Find("Body/Pick" + unpick1 + "/Base/Cover/QuestionMark").gameObject.SetActive(false);

			if (cpAlternate0.type == CriticsPrizeType.FREESPIN)
			{
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/FreeSpin").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/FreeSpin/Lose").gameObject.SetActive(true);
			}
			else if (cpAlternate0.type == CriticsPrizeType.CHIPS)
			{
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/Chip").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/Chip/Lose").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/Chip/Lose/Count").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(cpAlternate0.value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/Chip/Lose/Count").GetComponent<tk2dTextMesh>().Commit ();
			}
			else //MULTIPLIER
			{
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/" + cpAlternate0.multiplier+ "x").gameObject.SetActive(true);
				criticPickDialog.transform.Find("Body/Pick" + unpick1  + "/Base/" + cpAlternate0.multiplier+ "x/Lose").gameObject.SetActive(true);
			}


			// Leaves all three prizes on screen for 3.5 seconds before closing and reporting the
			// pick complete.
			yield return new WaitForSeconds(3.5f);

			DialogManager.GetInstance().DismissDialog();
			gameController.SetCriticPickComplete ();

			yield return null;
		}

		/// <summary>
		/// Shows the won prize in the dialog's central text. Chips are credited at once. A
		/// multiplier first shows its base value, and after 1.5 seconds the product is credited and
		/// rolled up. Free spins only turn on their coloured variant and add no credits here.
		/// </summary>
		public IEnumerator RevealPick()
		{
			GameObject font = criticPickDialog.transform.Find("Body/GleeFontTest").gameObject;
			criticPickDialog.transform.Find("Body/?").gameObject.SetActive(false);

			font.SetActive(true);

			if (cpPick.type == CriticsPrizeType.FREESPIN)
			{
				font.transform.Find("FreeSpinColor").gameObject.SetActive(true);
			}
			else if (cpPick.type == CriticsPrizeType.CHIPS)
			{
				// The -99999 z is below AddToTotal's -9999 cutoff, which there means no start
				// position.
				gameController.AddCredits(cpPick.value, new Vector3(-99999f, -99999f, -99999f));
				font.GetComponent<tk2dTextMesh>().text  = NumberFormatter.FormatNumber(cpPick.value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
				font.GetComponent<tk2dTextMesh>().Commit ();
			}
			else //MULTIPLIER
			{
				font.GetComponent<tk2dTextMesh>().text  = cpPick.value.ToString();
				font.GetComponent<tk2dTextMesh>().Commit ();
			}

			yield return new WaitForSeconds(1.5f);

			if (cpPick.type == CriticsPrizeType.MULTIPLIER)
			{
				// Example: a value of 50000 with multiplier 3 credits 150000 and rolls the text up
				// by 150000.
				gameController.AddCredits(cpPick.value * cpPick.multiplier, new Vector3(-99999f, -99999f, -99999f));

				RollUpTextField rut = font.GetComponent<RollUpTextField>();

				rut.FormattingOptions = NumberFormatter.FORMATTING.SHORT;
				rut.RedeemRollup(rut.AddClaim(cpPick.value * cpPick.multiplier));
				font.GetComponent<tk2dTextMesh>().Commit ();
			}

		}

		public void SetTomatoMeter(GameObject tm)
		{
			tomatoMeter = tm;
		}

		/// <summary>
		/// Sets both the remaining count and the full count, so the meter starts full at a ratio of
		/// 1.
		/// </summary>
		public void SetTomatoCount(int tc)
		{
			tomatoCount = tc;
			tomatoTotal = tc;
		}

		/// <summary>
		/// Removes one tomato and redraws the meter at remaining/total. The bubble mask's y runs
		/// linearly from 357.7 when empty to 1099.32 when full.
		/// </summary>
		public void RemoveTomato()
		{
			const float min = 357.7f;
			const float max = 1099.32f;
			const float range = max - min; 

			tomatoCount--;
			float value = tomatoCount / tomatoTotal;

			tk2dClippedSprite clipper = tomatoMeter.transform.Find ("Value").gameObject.GetComponent<tk2dClippedSprite> ();
			GameObject depthBubbles = tomatoMeter.transform.Find("fx_tomatoMeterBubbles/quad_depthMaskMoving").gameObject;

			Vector3 depthPos = depthBubbles.transform.localPosition;
			// Example: total 10 and 9 remaining gives a value of 0.9, so y = 357.7 + 741.62 × 0.9
			// = 1025.158.
			depthPos.y = min + range * value;
			depthBubbles.transform.localPosition = depthPos;

			// Keeps the fill from the bottom up to the fraction value, in normalized sprite
			// coordinates.
			Rect r = new Rect (0.0f, 0.0f, 1.0f, value);
			clipper.ClipRect = r;
		}
	}
}
