/*
 * Runs a two-dice bonus round. PrepareView copies the throw lists and totals out of game metadata
 * and builds the UI. An upward swipe detected in Update starts RollButtonPressed, which takes the
 * next precomputed throw, updates the running win and multiplier, and hands off to RollDice.
 * RollDice animates the dice, shows messages, optionally runs RollWinCelebration, then reports the
 * throw to the server. The server callback either resets for another swipe or runs exit, which
 * logs the payout and returns to the base game. The rolling flag is the shared input gate: it is
 * set for the whole time between a swipe and the end of ResetForNewThrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using System.Linq;
using DorveRo.Network.Models.Games.Tiberius;
using EvvaRel.Games.EvmelorTwo;
using EvvaRel.Audio;

namespace EvvaRel.Games.EvmelorTwo
{
	public class EvmelorTwoDiceBonusSubView : SubViewController
	{
		/// <summary>
		/// Metadata object for the bonus; RollButtonPressed moves entries from futureThrows to
		/// pastThrows, so it is changed in place.
		/// </summary>
		private DiceBonusState state;
		private Camera bonusCamera;
		/// <summary>
		/// Counts down once per throw; when it reaches zero, the Advance call marks the bonus
		/// finished and the callback runs exit.
		/// </summary>
		private int rollsRemaining;
		/// <summary>
		/// One-based number of the current throw once incremented. It drives the roll label and the
		/// thresholds: fire trail above 5, the fire message at 5, "LAST ROLL!" at 9 and the
		/// completion bonus at 10.
		/// </summary>
		private int rollsCount;
		private long totalWin; // Total Win
		/// <summary>
		/// Total before the current throw's pay; it is the start value of the count-up animation.
		/// </summary>
		private long oldTotal;
		/// <summary>
		/// Starts at state.lastMultiplier and grows by one for each throw whose AddMultiplier field
		/// is true.
		/// </summary>
		private int currentMultiplier;
		/// <summary>
		/// Animation variant from 1 to 10, because the int overload of Random.Range excludes its
		/// upper bound; it also picks the matching cached sound.
		/// </summary>
		private int currentAnim;
		/// <summary>
		/// Starts true so swipes are ignored until PlayOpeningAnimation finds throws to play.
		/// </summary>
		private bool rolling = true;
		
		private GameObject dice;
		private GameObject dieOne;
		private GameObject dieTwo;
		private GameObject shadowOne;
		private GameObject shadowTwo;
		
		private GameObject inGameMsgs;
		private GameObject winMessage;
		private GameObject winTitle;
		
		private GameObject background;
		private GameObject rolls;
		private GameObject win;
		private GameObject rollsMsg;
		
		/// <summary>
		/// Local positions for the message panel: centered, bottom, and the off-screen Y used to
		/// hide it.
		/// </summary>
		private float inGameMsgPosYCenter = -601.2f;
		private float inGameMsgPosYBot = -1025f;
		private float inGameMsgPosX = 150f;
		
		private float offScreenPos = -1500f;
		private float rollsMsgY = -1105f;
		/// <summary>
		/// Parsed from the current throw in RollButtonPressed and read later by RollDice and
		/// RollWinCelebration.
		/// </summary>
		private long payHere;
		private long baseNumberFactor;
		
		/// <summary>
		/// Start position and time of the current touch, compared on release to detect a quick
		/// upward swipe.
		/// </summary>
		private Vector2 touchPos;
		private float timePassed;
		
		private GameObject swipeArrow;

		//Debug
		private bool debugOn = false;

		public EvmelorTwoDiceBonusSubView() {
		}
		
		/// <summary>
		/// Adds the shared "main" bundle and this game's bundle to the base dependencies, so both
		/// are loaded before the view builds.
		/// </summary>
		public override List<string> GetBundleDependencies() {
			List<string> bundles = base.GetBundleDependencies();
			bundles.AddRange(new List<string>{"main", ConfigManager.Config.GetBundleForGame("Evmelor2")});
			return bundles;
		}

		protected override void Awake()
		{
			base.Awake();
		}
		
		/// <summary>
		/// State is read before BuildMPF because BuildMPF uses rollsCount and totalWin for the
		/// first labels. swipeArrow and inGameMsgs are assigned inside BuildMPF's load callback, so
		/// the lines after the yields depend on that load finishing first.
		/// </summary>
		public override IEnumerator PrepareView()
		{
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			state = metaData.DiceBonusState;
			rollsRemaining = state.futureThrows.Count;
			rollsCount = state.pastThrows.Count;
			totalWin = state.totalWin;
			currentMultiplier = state.lastMultiplier;

			yield return StartCoroutine(BuildMPF());
			
			yield return StartCoroutine(Base_ViewController_PrepareView());

            swipeArrow.SetActive(true);
			SetText(inGameMsgs.transform.Find("Msgs").gameObject, "SWIPE UP TO ROLL THE DICE!", 0.45f);
			
			currentAnim = UnityEngine.Random.Range(1, 11);
			// Caches the sound for the chosen variant ahead of time so it is ready when the roll
			// animation plays.
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), "Audio/SFX_evmelor2_diceAnim" + currentAnim, null);
		}

		/// <summary>
		/// Toggles a debug mode. The first call loads the dice if needed, adds GUITwoDiceWallPlayer
		/// and hides the message panel. While debugOn is true, RollButtonPressed ignores swipes.
		/// The second call removes the component again.
		/// </summary>
		public IEnumerator DebugAnimations() {
			if (!debugOn) {
				if (dice == null) {
					yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor2"), "prefabs/DiceBonus/2Dice Wall Anims/Dice", delegate(GameObject prefab) {
						dice = (GameObject.Instantiate(prefab));
						dice.transform.parent = transform;
						dieOne = dice.transform.Find("Box001").gameObject;
						shadowOne = dice.transform.Find("shadowOne").gameObject;
						dieTwo = dice.transform.Find("Box002").gameObject;
						shadowTwo = dice.transform.Find("shadowTwo").gameObject;
					});
				}
				
				dice.transform.localPosition = new Vector3(0,-1800,-3300);
				dice.AddComponent<GUITwoDiceWallPlayer>();
				debugOn = true;
				
				MoveTextToPosition(0.1f, new Vector3(inGameMsgPosX, offScreenPos, inGameMsgs.transform.localPosition.z));
			} else {
				debugOn = false;
				Destroy(dice.GetComponent<GUITwoDiceWallPlayer>());
			}
		}
		
		public override IEnumerator PlayOpeningAnimation()
		{
			yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
			yield return new WaitForSeconds(1f);
			// Any(x => true) is true when at least one throw remains. With none left, the round
			// exits at once and the server is asked to clear the bonus with moneyLeft; rolling
			// stays true, so no swipe is accepted.
			if (!state.futureThrows.Any(x => true))
			{
				StartCoroutine(exit());

				// If somehow we have no futureThrows... force clear
				DotNetMobileServer.GetInstance().EvmelorTwo_DiceBonus_Clear(state.moneyLeft, (response) =>
				{
					TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
				}, () =>
				{
				});
			}
			else
			{
				rolling = false;
			}
		}
		
		public override void OnViewWillAppear()
		{
			// The view is locked and popups are suppressed while the bonus runs.
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
		}

		public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
		{
			
			// Only the header bar, chips, loyalty and level items stay visible; every other HUD
			// item is hidden.
			switch (type) {
			case MainViewHUDItem.Type.HEADERBAR:
			case MainViewHUDItem.Type.CHIPS:
			case MainViewHUDItem.Type.LOYALTY:
			case MainViewHUDItem.Type.LEVEL:
				return true;
			default:
				return false;
			}
		}
		
		/// <summary>
		/// Loads and anchors the background prefab and looks up every UI child by path, storing
		/// each in a field used later.
		/// </summary>
		protected IEnumerator BuildMPF() {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor2"), "prefabs/Slots/DiceBonus/EvmelorTwoDBBG", delegate(GameObject prefab) {
				background = InstantiateAndAnchorPrefab(
					prefab,
					NinePointAnchor.Location.MiddleCenter,
					new Vector3(-5, 5, -50.0f));

				bonusCamera = background.transform.FindChild("BonusCamera").GetComponent<Camera>();
				bonusCamera.gameObject.SetActive(true);

				viewObjects.Add(background);
				
				inGameMsgs = background.transform.Find("UI/InGameMsgs").gameObject;
				inGameMsgs.transform.localPosition = new Vector3(inGameMsgPosX, inGameMsgPosYCenter, inGameMsgs.transform.localPosition.z);
				
				rolls = background.transform.Find("UI/RollsMsg/RollNum").gameObject;
				// Shows the number of the next roll; resuming after 3 past throws shows 4.
				SetText(rolls, (rollsCount + 1).ToString(), 0.45f);
				
				rollsMsg = background.transform.Find("UI/RollsMsg").gameObject;
				// The roll counter panel is moved on screen only when earlier throws exist.
				if (rollsCount > 0)
				{
					rollsMsg.transform.localPosition = new Vector3(rollsMsg.transform.localPosition.x, rollsMsgY, 0);
				}
				
				winTitle = background.transform.Find("UI/WinTitle").gameObject;
				win = winTitle.transform.Find("WinNum").gameObject;
				// The win title stays at zero scale until there is a win; RollWinCelebration
				// scales it up on the first paying throw.
				if (totalWin > 0)
				{
					winTitle.transform.localScale = Vector3.one;
				}
				else
				{
					winTitle.transform.localScale = Vector3.zero;
				}
				SetText(win, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT, 2), 0.45f);
				
				swipeArrow = background.transform.Find("UI/RollGestureEffect").gameObject;
				
				winMessage = background.transform.Find("UI/WinMessage").gameObject;
				winMessage.transform.localScale = Vector3.zero;
			});
		}
		
		public IEnumerator RollButtonPressed()
		{
			// Drops the swipe while debug mode is on or a roll is already in progress, so one roll
			// runs at a time.
			if (debugOn || rolling)
			{
				yield break;
			}
			
			rolling = true;

			// The arrow effect coroutine is started by name, so it can be stopped here by name
			// before it re-shows the arrow.
			StopCoroutine("DisplayArrowFXAgain");
			swipeArrow.transform.FindChild("StartingPulse").GetComponent<ParticleSystem>().Stop(true);
			swipeArrow.transform.FindChild("StartingPulse").GetComponent<ParticleSystem>().Clear();
			swipeArrow.SetActive(false);

			MoveTextToPosition(0.1f, new Vector3(inGameMsgPosX, offScreenPos, inGameMsgs.transform.localPosition.z));
			if (rollsCount > 0)
			{
				rollsMsg.transform.localPositionTo(0.1f, new Vector3(rollsMsg.transform.localPosition.x, offScreenPos, 0));
			}

			// Waits for the 0.1 s panel move to finish before swapping the dice.
			yield return new WaitForSeconds(0.1f);

			// The dice prefab is destroyed and instantiated again for every roll, and the four die
			// and shadow fields are looked up again each time.
			if(dice != null) {
				Destroy(dice);
			}
			
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor2"), "prefabs/DiceBonus/2Dice Wall Anims/Dice", delegate(GameObject prefab) {
				dice = (GameObject.Instantiate(prefab));
				dice.transform.parent = transform;
				dice.transform.localPosition = new Vector3(0,-1800,-3300);
				
				dieOne = dice.transform.Find("Box001").gameObject;
				shadowOne = dice.transform.Find("shadowOne").gameObject;
				dieTwo = dice.transform.Find("Box002").gameObject;
				shadowTwo = dice.transform.Find("shadowTwo").gameObject;
			});

			Dictionary<string, object> curThrow = null;
			// Moves the first pending throw into pastThrows so the metadata lists reflect the
			// throws already played.
			if (state.futureThrows.Count > 0)
			{
                // Get thrown data out of metadata
                curThrow = state.futureThrows[0];
                state.futureThrows.RemoveAt(0);
                state.pastThrows.Add(curThrow);
			}

			// Advance metadata counters
			rollsRemaining--;
			rollsCount++;

			// Snapshot for animation
			oldTotal = totalWin;
			// Fields are read through ToString before parsing, so they parse whether the
			// dictionary holds strings or numbers. For example, oldTotal 500 with PayHere 200
			// makes totalWin 700.
			baseNumberFactor = long.Parse(curThrow["BaseNumberFactor"].ToString());
			payHere = long.Parse(curThrow["PayHere"].ToString());
			totalWin += payHere;
			currentMultiplier += bool.Parse(curThrow["AddMultiplier"].ToString()) ? 1 : 0;
			int diceAOutcome = int.Parse(curThrow["DiceA"].ToString());
			int diceBOutcome = int.Parse(curThrow["DiceB"].ToString());

			// Doubles determine if we must celebrate
			TurnOnCorrectEffect(diceAOutcome == diceBOutcome, rollsCount > 5);
			// Started rather than yielded, so this coroutine ends here while the roll plays.
			StartCoroutine(RollDice(diceAOutcome, diceBOutcome));
		}

		public IEnumerator RollDice(int diceA, int diceB)
		{
			// rollsCount is already incremented, so this shows the number of the throw being
			// rolled.
			SetText(rolls, rollsCount.ToString(), 0.45f);
			
			// Animate the roll
			yield return StartCoroutine(dice.GetComponent<EvmelorTwoDiceAnimationController>().Animate(diceA, diceB, rollsCount, currentAnim));
			
			// On doubles, the boost message is shown for 3 s and then hidden before any
			// celebration.
			if (diceA == diceB)
			{
				// Doubles roll; play the sound; hold up the dice
				MoveTextToPosition(0.3f, new Vector3(inGameMsgPosX, inGameMsgPosYCenter));
				SetText(inGameMsgs.transform.Find("Msgs").gameObject, "DOUBLES\nMULTIPLIER BOOST!", 0.45f);
				yield return new WaitForSeconds(3f);
				MoveTextToPosition(0.3f, new Vector3(inGameMsgPosX, offScreenPos));
				yield return new WaitForSeconds(0.3f);
			} 
			else if (diceA + diceB == 7)
			{
				// Handle win or ending of bonus
				if (rollsCount == 1)
				{
					SetText(inGameMsgs.transform.Find("Msgs").gameObject, "YOU ROLLED A ''7''\nBONUS GAME OVER", 0.45f);
					inGameMsgs.transform.Find("Prize").gameObject.SetActive(true);
					SetText(inGameMsgs.transform.Find("Prize").gameObject, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT, 2), 0.45f);
				}
				else
				{
					SetText(inGameMsgs.transform.Find("Msgs").gameObject, "YOU ROLLED A ''7''\nTHE BONUS IS OVER", 0.45f);
				}

				MoveTextToPosition(0.2f, new Vector3(inGameMsgPosX, inGameMsgPosYCenter));
				yield return new WaitForSeconds(3f);
				MoveTextToPosition(0.2f, new Vector3(inGameMsgPosX, offScreenPos));
				yield return new WaitForSeconds(0.2f);
				inGameMsgs.transform.Find("Prize").gameObject.SetActive(false);
			}
			
			// The fifth throw gets an extra message unless it was a seven.
			if (rollsCount == 5 && diceA + diceB != 7)
			{
				// Celebrate fifth dice roll
				SetText(inGameMsgs.transform.Find("Msgs").gameObject, "YOU ARE ON FIRE!", 0.45f);
				MoveTextToPosition(0.2f, new Vector3(inGameMsgPosX, inGameMsgPosYCenter));
				yield return new WaitForSeconds(1.2f);
				MoveTextToPosition(0.2f, new Vector3(inGameMsgPosX, offScreenPos));
				yield return new WaitForSeconds(0.5f);
			}
			
			// The celebration runs only for a paying throw that is not a seven. The dice are moved
			// 750 up and 5000 back so they are out of the way.
			if (payHere > 0 && diceA + diceB != 7)
			{
				// Hoist the dice up and away; we don't need it during the celebration
				dice.transform.localPositionTo(0.5f, new Vector3(dice.transform.localPosition.x, dice.transform.localPosition.y + 750, dice.transform.localPosition.z - 5000));

				// Celebrate
				yield return StartCoroutine(RollWinCelebration(diceA, diceB));
			}
			
			// Move the text so we know we're advancing
			MoveTextToPosition(0.1f, new Vector3(inGameMsgPosX, inGameMsgPosYBot));
			SetText(inGameMsgs.transform.Find("Msgs").gameObject, "WAITING...", 0.45f);
			
			// Advance the slot state and update metadata; if we aren't done rolling, we setup for a new throw
			DotNetMobileServer.GetInstance().EvmelorTwo_DiceBonus_Advance(
				rollsRemaining > 0 ? 1 : 0,
				rollsRemaining == 0,
				rollsRemaining == 0 ? state.moneyLeft : 0,
				(response) =>
				{
					TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
					// The label moves to the number of the next roll before the view either exits
					// or resets.
					SetText(rolls, (rollsCount + 1).ToString(), 0.45f);
					if (rollsRemaining == 0)
					{
						StartCoroutine(exit());
					}
					else
					{
						StartCoroutine(ResetForNewThrow());
					}
				},
				() =>
				{
					Trace.TraceError("Failed to request DiceAdvance!!!");
				}
			);
		}
		
		/// <summary>
		/// Prepares the next swipe. rolling is cleared only after the 0.2 s wait, so a new swipe
		/// can't start while the panel is still moving.
		/// </summary>
		private IEnumerator ResetForNewThrow()
		{
			// rollsCount 9 means the next throw is the tenth, so it is announced as the last roll.
			if (rollsCount == 9)
			{
				SetText(inGameMsgs.transform.Find("Msgs").gameObject, "LAST ROLL!", 0.45f);
			}
			else
			{
				SetText(inGameMsgs.transform.Find("Msgs").gameObject, "SWIPE UP TO ROLL THE DICE!", 0.45f);
			}

			if (rollsCount > 0)
			{
				rollsMsg.transform.localPositionTo(0.2f, new Vector3(rollsMsg.transform.localPosition.x, rollsMsgY));
			}

			currentAnim = UnityEngine.Random.Range(1, 11);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), "Audio/SFX_evmelor2_diceAnim" + currentAnim, null);
			
			MoveTextToPosition(0.2f, new Vector3(inGameMsgPosX, inGameMsgPosYBot));

			yield return new WaitForSeconds(0.2f);
			
			StartCoroutine("DisplayArrowFXAgain");
			
			rolling = false;
		}
		
		/// <summary>
		/// Waits one frame, then replays the pulse and shows the arrow; RollButtonPressed stops it
		/// by name if a swipe comes first.
		/// </summary>
		private IEnumerator DisplayArrowFXAgain()
		{
			yield return null;
			swipeArrow.transform.FindChild("StartingPulse").GetComponent<ParticleSystem>().Play();
			swipeArrow.SetActive(true);
		}
		
		/// <summary>
		/// Ends the round. It clears the message, logs the payout with totalWin to both trackers,
		/// and plays the win transition for a fixed 7.5 s. It then clears the effects, stores the
		/// winnings for the base game and transitions out.
		/// </summary>
		private IEnumerator exit() {
			// Final cleanup and exit
			SetText(inGameMsgs.transform.Find("Msgs").gameObject, string.Empty, 0.45f);

			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Slot_Bonus_Payout), new Dictionary<string, string> {
				{"st1", "Games"},
				{"st2", ConfigManager.Config.GetBundleForGame("Evmelor2")},
				{"st3", "Evmelor2_DiceBonus"},
				{"n", "paid"},
				{"v", totalWin.ToString()}
			}, null);
			
			LeanplumManager.Instance.Track(LeanplumEventId.OPENSLOTSBONUSCOMPLETE, new Dictionary<string, object> {
				{"game", "Evmelor2"},
				{"bonusGame", "Evmelor2_DiceBonus"},
				{"chips", totalWin}
			});
			
			yield return StartCoroutine(Framework.SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(totalWin, 0f, string.Empty, false, long.MinValue));
			yield return new WaitForSeconds(7.5f);
			yield return StartCoroutine(Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
			GameManager.GetInstance().SetLastBonusGameWinnings(totalWin);
			EventManager.OnTransitionToGame("Evmelor2", null, ViewTransition.Type.BONUSGAME_OUT);
		}
		
		/// <summary>
		/// Shows the bet value, the dice and the result, then counts the total up.
		/// </summary>
		private IEnumerator RollWinCelebration(int dieOne, int dieTwo)
		{
			winMessage.transform.localPosition = new Vector3(162, -492, -225);
			
			GameObject pips = winMessage.transform.Find("Dice").gameObject;
			pips.transform.Find("Die1").gameObject.GetComponent<tk2dSprite>().SetSprite("die" + dieOne);
			pips.transform.Find("Die2").gameObject.GetComponent<tk2dSprite>().SetSprite("die" + dieTwo);
			
			GameObject bet = winMessage.transform.Find("Bet").gameObject;
			// The bet value is wagerBasis times baseNumberFactor, e.g. 100 × 2 = 200.
			var midValue = state.wagerBasis * baseNumberFactor;
			
			SetText(bet, NumberFormatter.FormatNumber(midValue, NumberFormatter.FORMATTING.SHORT, 2), 0.45f);
			float betWidth = GetTextWith(bet.GetComponent<tk2dTextMesh>());
			
			GameObject diceImg = winMessage.transform.Find("Dice").gameObject;
			// Items are placed around the bet text's measured width. For a width of 200, the dice
			// go to x = -450, the equals sign to 200 and the result to 275.
			diceImg.transform.localPosition = new Vector3(-(betWidth / 2 + 350), diceImg.transform.localPosition.y, -1);
			
			GameObject equals = winMessage.transform.Find("Equals").gameObject;
			equals.transform.localPosition = new Vector3(betWidth / 2 + 100, equals.transform.localPosition.y, -1);
			
			GameObject result = winMessage.transform.Find("Win").gameObject;
			result.transform.localPosition = new Vector3(equals.transform.localPosition.x + 75, result.transform.localPosition.y, -1);
			
			if (dieOne + dieTwo == 7)
			{
				diceImg.SetActive(false);
				equals.SetActive(false);
				result.SetActive(false);
				winMessage.transform.scaleTo(0.5f, 1);
				SetText(bet, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT, 2), 0.45f);
				yield return new WaitForSeconds(1f);
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, .5f, 0, true);
				yield return StartCoroutine(IncrementWinnings(win, oldTotal, totalWin, 1.5f));
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
				winMessage.transform.scaleTo(0.1f, 0);
				yield break;
			}
			
			winMessage.transform.scaleTo(0.5f, 1);
			yield return new WaitForSeconds(1f);
			
			// Bet value times the dice sum; 200 with dice 3 and 5 gives 1600.
			var outcome = midValue * (dieOne + dieTwo);
			
			SetText(result, NumberFormatter.FormatNumber(outcome, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2), 0.45f);
			
			result.transform.scaleTo(0.2f, 1);
			yield return new WaitForSeconds(0.2f);
			
			// Above 1X, the result counts up from outcome to outcome times the multiplier, e.g.
			// 1600 to 4800 at 3X, before the panel hides.
			if (currentMultiplier > 1)
			{
				yield return new WaitForSeconds(0.5f);
				
				GameObject multiplier = winMessage.transform.Find("Multiplier").gameObject;
				SetText(multiplier, currentMultiplier + "X", 1.4f);
				multiplier.transform.localPosition = new Vector3(multiplier.transform.localPosition.x, multiplier.transform.localPosition.y, -2);
				
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_tutorial_star_flourish);
				multiplier.transform.scaleTo(0.2f, 1);
				yield return new WaitForSeconds(0.4f);
				
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, .5f, 0, true);
				yield return StartCoroutine(IncrementWinnings(result, outcome, outcome * currentMultiplier, 0.75f, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS));
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
				
				multiplier.transform.scaleTo(0.2f, 0);
				yield return new WaitForSeconds(0.75f);
			}
			else
			{
				yield return new WaitForSeconds(1.5f);
			}
			
			winMessage.transform.scaleTo(0.1f, 0);
			
			result.transform.localScale = Vector3.zero;
			
			// The win title appears only on the first paying throw, when there was no earlier
			// total.
			if (oldTotal == 0)
			{
				winTitle.transform.scaleTo(0.2f, 1);
				yield return new WaitForSeconds(0.2f);
			}
			
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, .5f, 0, true);
			yield return StartCoroutine(IncrementWinnings(win, oldTotal, totalWin, 1.5f, NumberFormatter.FORMATTING.SHORT));
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
			
			// On the tenth throw, the completion bonus is added to totalWin and counted up
			// separately. This code runs only when that throw paid and was not a seven, because
			// RollDice starts this method only then.
			if (rollsCount == 10)
			{
				oldTotal = totalWin;
				totalWin += state.possibleCompletionBonus;
				
				GameObject jackpot = background.transform.Find("UI/JackpotMsg").gameObject;
				jackpot.SetActive(true);
				SetText(jackpot.transform.Find("JackpotValue").gameObject, NumberFormatter.FormatNumber(state.possibleCompletionBonus, NumberFormatter.FORMATTING.SHORT, 2), 0.45f);
				
				jackpot.transform.scaleTo(0.2f, 1);
				yield return new WaitForSeconds(0.6f);
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, .5f, 0, true);
				yield return StartCoroutine(IncrementWinnings(win, oldTotal, totalWin, 1.5f, NumberFormatter.FORMATTING.SHORT));
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
				
				jackpot.transform.scaleTo(0.2f, 0);
			}
		}
		
		/// <summary>
		/// Width of the estimated mesh bounds for the text the mesh holds now, so SetText must run
		/// first.
		/// </summary>
		private float GetTextWith(tk2dTextMesh text)
		{
			var bounds = text.GetEstimatedMeshBoundsForString(text.text);
			
			return bounds.max.x - bounds.min.x;
		}

		/// <summary>
		/// Counts the shown value from oldTotal to newValue over time seconds, one step per frame.
		/// Steps go through float Lerp, so they are approximate and shown without decimals. The
		/// final SetText writes the exact newValue with two decimals, and a time of 0 skips
		/// straight to it.
		/// </summary>
		private IEnumerator IncrementWinnings(GameObject obj, long oldTotal, long newValue, float time = 1.5f, NumberFormatter.FORMATTING format = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS)
		{
			long growingTotal = oldTotal;
			float timeElapsed = 0;
			
			while (timeElapsed < time)
			{
				timeElapsed += Time.deltaTime;
				growingTotal = (long)Mathf.Lerp(oldTotal, newValue, timeElapsed / time);
				SetText(obj, NumberFormatter.FormatNumber(growingTotal, format, 0), 0.45f);
				yield return null;
			}
			
			SetText(obj, NumberFormatter.FormatNumber(newValue, format, 2), 0.45f);
		}
		
		private void SetText(GameObject prefab, string msg, float scale = .45f)
		{
			// Every text goes through here, so each label holds at least 20 characters and is
			// widened to fit longer messages.
			prefab.GetComponent<tk2dTextMesh>().maxChars = Mathf.Max(20, msg.Length);
			// Scale is applied evenly on all three axes.
			prefab.GetComponent<tk2dTextMesh>().scale = new Vector3(1, 1, 1) * scale;
			tk2dTextMeshUtils.SetText(prefab.GetComponent<tk2dTextMesh>(), msg);
		}
		
		/// <summary>
		/// All message panel moves are tweened; callers passing a two-argument Vector3 set z to 0.
		/// </summary>
		private void MoveTextToPosition(float duration, Vector3 positionTo) {
			inGameMsgs.transform.localPositionTo(duration, positionTo);
		}

		public override void Update()
		{
			// Each shadow follows its die in x and z but keeps its own height. Its scale is the
			// die's height above it × 3 + 3, clamped to 1500–2250, then × 0.001. A gap of 600
			// gives 1803, so a scale of 1.803.
			if (shadowOne != null && shadowTwo != null) {
				shadowOne.transform.position = new Vector3(dieOne.transform.position.x, shadowOne.transform.position.y, dieOne.transform.position.z);
				shadowTwo.transform.position = new Vector3(dieTwo.transform.position.x, shadowTwo.transform.position.y, dieTwo.transform.position.z);

				var scale = (dieOne.transform.position.y - shadowOne.transform.position.y) * 3 + 3;
				shadowOne.transform.localScale = new Vector3(.001f, .001f, .001f) * Mathf.Clamp(scale, 1500, 2250);
				
				scale = (dieTwo.transform.position.y - shadowTwo.transform.position.y) * 3 + 3;
				shadowTwo.transform.localScale = new Vector3(.001f, .001f, .001f) * Mathf.Clamp(scale, 1500, 2250);
			}
			
			// Only the first touch is read. A swipe counts when it ends more than 100 pixels above
			// its start within 0.6 s; screen Y grows upward.
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				
				if (touch.phase == TouchPhase.Began)
				{
					touchPos = touch.position;
					timePassed = Time.time;
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					var endPos= touch.position;
					
					if (endPos.y - touchPos.y > 100 && Time.time - timePassed < 0.6f)
					{
						StartCoroutine(RollButtonPressed());
					}
				}
			}
		}
		
		/// <summary>
		/// Each pair of effects is exclusive: doubles or resolve, fire trail or wind trail, set the
		/// same way on both dice.
		/// </summary>
		private void TurnOnCorrectEffect(bool doubles, bool onFire)
		{
			dieOne.transform.FindChild("node/mesh/Dice01DoublesEffect").gameObject.SetActive(doubles);
			dieOne.transform.FindChild("node/mesh/Dice01ResolveEffect").gameObject.SetActive(!doubles);
			dieOne.transform.FindChild("node/mesh/FireTrail").gameObject.SetActive(onFire);
			dieOne.transform.FindChild("node/mesh/WindTrail").gameObject.SetActive(!onFire);
			
			dieTwo.transform.FindChild("node/mesh/Dice02DoublesEffect").gameObject.SetActive(doubles);
			dieTwo.transform.FindChild("node/mesh/Dice02ResolveEffect").gameObject.SetActive(!doubles);
			dieTwo.transform.FindChild("node/mesh/FireTrail").gameObject.SetActive(onFire);
			dieTwo.transform.FindChild("node/mesh/WindTrail").gameObject.SetActive(!onFire);
		}
	}
}
