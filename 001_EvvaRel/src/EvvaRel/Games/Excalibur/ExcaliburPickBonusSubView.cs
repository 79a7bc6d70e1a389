/*
 * Runs a two-stage pick bonus: the player picks three cards whose rewards come from queues filled
 * from the bonus state, then picks one of three swords whose multiplier scales the total.
 * PrepareView reads that state from the game metadata, fills the queues and builds the playfield.
 * It then either replays earlier picks from history or shows a tutorial, and only then enables the
 * cards. Each card pick dequeues the next reward, animates the running total and reports the pick
 * to the server; the third pick reveals the unpicked cards and starts the sword stage. The sword
 * pick is reported as well, and the exit waits for that request before the celebration, analytics
 * and transition out.
 */
namespace EvvaRel.Games.Excalibur {

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using EvvaRel.Framework;
using DorveRo;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Segmentation;
using UnityEngine;
using EvvaRel.Audio;

public class ExcaliburPickBonusSubView : PickBonusSubView {
	#region Prefabs
	//SlotsResources/Games/Excalibur/Prefabs/
	public GameObject ScrimPrefab;
	public GameObject multiPrefabPink;
	public GameObject multiPrefabGreen;
	public GameObject multiPrefabBlue;
	public GameObject pickBonusTextPrefab;
	public GameObject WinBigPrefab;
	#endregion

	#region Instances
	private GameObject scrimInstance;
	private GameObject tutorialTextInstance;
	/// <summary>
	/// While true, AddToWinningsCoroutine holds its count-up, so the total does not change under
	/// the tutorial text.
	/// </summary>
	private bool tutorialTextShowing;
	private GameObject pink;
	private GameObject green;
	private GameObject blue;
	#endregion

	#region Private vars
	/// <summary>
	/// Counts picked cards, including those replayed by HandleRecovery; reaching three ends the
	/// card stage.
	/// </summary>
	int cardsSelected;
	private PickBonusState state;
	private GameObject winningsDescInstance;
	private GameObject winningsNumberInstance;
	/// <summary>
	/// Running total shown under TOTAL; ShowReward multiplies it by the won multiplier, and it is
	/// the amount passed to the win celebration.
	/// </summary>
	private long totalWinnings;
	private long oldTotal;
	private GameObject pickSwordsDescInstance;
	/// <summary>
	/// Rewards for upcoming card picks in pick order; in each entry [0] is the amount and [1] the
	/// value that getResultSymbol maps to a symbol.
	/// </summary>
	private Queue<decimal[]> chipResults;
	/// <summary>
	/// Values shown on cards left unrevealed at cleanup, one dequeued per such card in the order of
	/// the cards array; same layout as chipResults.
	/// </summary>
	private Queue<decimal[]> chipsUnpicked;
	/// <summary>
	/// Holds all three swords until a sword is chosen, then only the losing ones.
	/// </summary>
	private List<MultiplierPick> pickSwords;
	private MultiplierPick winningPick;
	/// <summary>
	/// Set by either the success or the failure callback of the multiplier pick request;
	/// WaitAndLoadNextView polls it before the exit.
	/// </summary>
	private bool allRequestsComplete;
	#endregion
	
	/// <summary>
	/// Adds the shared "main" bundle and this game's own bundle to the base list of bundles the
	/// view needs.
	/// </summary>
	public override List<string> GetBundleDependencies() {
		var bundleIds = base.GetBundleDependencies();
		bundleIds.AddRange(new List<string>() {
			"main",
			ConfigManager.Config.GetBundleForGame("Excalibur")});
		return bundleIds;
	}

	public override string GameName() {
		return "Excalibur";
	}

	/// <summary>
	/// Order matters: the queues must exist before BuildResults fills them, and the playfield and
	/// cards must exist before HandleRecovery looks cards up by index.
	/// </summary>
	public override IEnumerator PrepareView() {
		MetaData metaData = (MetaData) GameManager.GetInstance().GetMetaData();
		state = metaData.PickBonusState;
		chipResults = new Queue<decimal[]>();
		chipsUnpicked = new Queue<decimal[]>();
		pickSwords = new List<MultiplierPick>();
		BuildResults();
		BuildPlayfield();
		SetCardsInteractive(false);
		InitializationHasCompleted();
		// HandleRecovery returns true when any earlier pick was replayed; the tutorial is then
		// skipped and the scrim hidden at once.
		if (HandleRecovery()) {
			tk2dSpriteUtils.AlphaTo(scrimInstance.GetComponent<tk2dBaseSprite>(), 0f);
			yield return new WaitForSeconds(1.5f);
		} else {
			yield return StartCoroutine(ShowTutorialMessage());
		}
		// When recovery already found three picks the sword stage has started and the cards are
		// destroyed, so they stay non-interactive.
		if (!areAllCardsPicked()) {
			SetCardsInteractive(true);
		}

	}

	/// <summary>
	/// Moves the TOTAL label 400 units down out of the way; coEndTutorialMessage moves it back up
	/// by the same amount.
	/// </summary>
	public IEnumerator ShowTutorialMessage() {
		winningsDescInstance.transform.Translate(new Vector3(0, -400, 0));
		var scrimSprite = scrimInstance.GetComponent<tk2dSprite>();
		tutorialTextInstance = GameObjectUtils.AddAndPosition(pickBonusTextPrefab, playField);
		tutorialTextInstance.transform.Translate(new Vector3(0, 0, -20));
		var scrimTextMesh = tutorialTextInstance.GetComponent<tk2dTextMesh>();
		scrimTextMesh.scale = new Vector3(0.5f, 0.5f, 1f);
		TextColorConfig.SetTextMeshColor(scrimTextMesh, TextColorConfig.TitleText);
		tk2dTextMeshUtils.SetText(scrimTextMesh, "PICK THREE CARDS");
		yield return new WaitForSeconds(2.5f);
		tutorialTextInstance.transform.localPositionTo(0.3f, new Vector3(tutorialTextInstance.transform.localPosition.x, -630, tutorialTextInstance.transform.localPosition.z));
		// Set only after the 2.5 s delay, so a count-up started earlier does not wait for the
		// tutorial.
		tutorialTextShowing = true;
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(scrimSprite, 0f, 0.4f));
	}

	/// <summary>
	/// Runs on the first card pick while the tutorial shows; the flag is cleared first so a pending
	/// count-up can start while the text slides away.
	/// </summary>
	IEnumerator coEndTutorialMessage() {
		tutorialTextShowing = false;
		tutorialTextInstance.transform.positionTo(0.3f, new Vector3(tutorialTextInstance.transform.position.x, tutorialTextInstance.transform.position.y - 400, tutorialTextInstance.transform.position.z));
		yield return new WaitForSeconds(0.4f);
		winningsDescInstance.transform.localPositionTo(0.3f, new Vector3(winningsDescInstance.transform.localPosition.x, winningsDescInstance.transform.localPosition.y + 400, winningsDescInstance.transform.localPosition.z));
		UnityEngine.Object.Destroy(tutorialTextInstance);
	}

	/// <summary>
	/// Copies the state arrays into queues in their given order, so the Nth card picked receives
	/// the Nth entry of ChipsPFuture.
	/// </summary>
	private void BuildResults() {
		decimal[] c;
		for (int i = 0; i < state.ChipsPFuture.Length; i++) {
			c = state.ChipsPFuture[i];
			chipResults.Enqueue(c);
		}
		for (int i = 0; i < state.ChipsUnpicked.Length; i++) {
			c = state.ChipsUnpicked[i];
			chipsUnpicked.Enqueue(c);
		}
	}

	/// <summary>
	/// Builds the background, the playfield root under the middle-center anchor, the cards, the
	/// TOTAL label and its number, and the scrim 15 units toward the camera.
	/// </summary>
	override protected void BuildPlayfield() {
		background = InstantiateAndAnchorPrefab(GameBackgroundPrefab, NinePointAnchor.Location.MiddleCenter);
		background.transform.Translate(new Vector3(0, -90, 10));
		playField = new GameObject("ExcaliburPickBonusMPF");
		playField.transform.parent = viewAnchors.middleCenter.transform;
		playField.transform.localPosition = Vector3.zero;
		LayoutCards();
		winningsDescInstance = GameObjectUtils.AddAndPosition(pickBonusTextPrefab, viewAnchors.lowerCenter.gameObject);
		winningsDescInstance.transform.Translate(new Vector3(-585, 55, -225));
		var winningsText = winningsDescInstance.GetComponent<tk2dTextMesh>();
		winningsText.anchor = TextAnchor.MiddleLeft;
		winningsText.scale = new Vector3(0.5f,0.5f,1f);
		winningsText.spacing = 20;
		winningsText.text = "TOTAL:";
		TextColorConfig.SetTextMeshColor(winningsText, TextColorConfig.TitleText);
		tk2dTextMeshUtils.SetText(winningsText, "TOTAL:");
		winningsNumberInstance = GameObjectUtils.AddAndPosition(pickBonusTextPrefab, viewAnchors.lowerCenter.gameObject);
		winningsNumberInstance.transform.Translate(new Vector3(5, 55, -225));
		var winningsNumberText = winningsNumberInstance.GetComponent<tk2dTextMesh>();
		winningsNumberText.scale = new Vector3(0.5f,0.5f,1f);
		winningsNumberText.spacing = 30;
		winningsNumberText.anchor = TextAnchor.MiddleLeft;
		tk2dTextMeshUtils.SetText(winningsNumberText, string.Empty);

		scrimInstance = GameObjectUtils.AddAndPosition(ScrimPrefab, playField);
		scrimInstance.transform.Translate(new Vector3(0, 0, -15));
	}

	/// <summary>
	/// Replays saved picks, where each history entry holds the card index in [0], the amount in [1]
	/// and the symbol value in [2], a different layout from chipResults.
	/// </summary>
	bool HandleRecovery() {
		decimal[] pickResult;
		foreach (var result in state.ChoiceChipsPHistory) {
			pickResult = result;
			// First throws if no card has a matching index.
			var card = cards.First(c => c.GetComponent<ExcaliburPickBonusCard>().CardIndex == pickResult[0]);
			card.GetComponent<ExcaliburPickBonusCard>().SetResult(getResultSymbol((int)pickResult[2]), (int)pickResult[1]);
			card.GetComponent<ExcaliburPickBonusCard>().SetCardRevealed();
			AddToWinningsText((int) pickResult[1]);
			cardsSelected++;
			showHint();
		}
		// With three or more saved picks the card stage is over, so the cards are removed and the
		// sword stage starts straight away.
		if (areAllCardsPicked()) {
			//disable cards
			tk2dSpriteUtils.AlphaTo(scrimInstance.GetComponent<tk2dBaseSprite>(), 0.5f);
			foreach (var c in cards) {
				UnityEngine.Object.Destroy(c);
			}

			StartCoroutine(TransitionToMultiplierPickBonus());
		}
		// True for any non-empty history, even when fewer than three cards were picked.
		return state.ChoiceChipsPHistory.Length > 0;
	}

	/// <summary>
	/// Reveals the picked card from the next queued reward, adds it to the total and sends the pick
	/// to the server.
	/// </summary>
	protected override void OnCardSelected(GameObject cardObject) {
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_picker_regpick, 0.5f, 0, false, true);

		if (tutorialTextShowing) 
		{
			StartCoroutine(coEndTutorialMessage());
		}
		cardsSelected++;
		// Dequeue throws if more cards are picked than there are queued rewards.
		decimal[] reward = chipResults.Dequeue();
		// Moves the picked card 15 units toward the camera, the same offset given to the scrim.
		cardObject.transform.Translate(new Vector3(0, 0, -15));
		ExcaliburPickBonusCard card = cardObject.GetComponent<ExcaliburPickBonusCard>();
		card.SetResult(getResultSymbol((int)reward[1]), (int)reward[0]);
		AddToWinningsText((int) reward[0]);
		
		// The server call does not block play; its failure callback does nothing, and the result
		// only fires the common events.
		DotNetMobileServer.GetInstance().Excalibur_PickBonus_Pick(new int[] {card.CardIndex}, new int[] {}, false, 0, (pickResult) => {
			TriggerCommonDtoEvents.TriggerAllEvents(pickResult.Common);
		}, () => { 
		});

		// Checked after the counter update, so cleanup starts on the third pick itself.
		if (areAllCardsPicked()) {
			StartCoroutine(cleanupCardGame());
		}
		base.OnCardSelected(cardObject);
	}

	override protected bool isGameOver() {
		return areAllCardsPicked();
	}

	private void AddToWinningsText(long addition) {
		//Note: you cannot call this function twice, in the event totalWinnings is updated before the first coroutine is done executing
		StopCoroutine("AddToWinningsCoroutine");
		StartCoroutine(AddToWinningsCoroutine(addition));
	}
	/// <summary>
	/// The addition is applied to totalWinnings only once the tutorial flag clears, so a pick made
	/// during the tutorial counts up afterwards.
	/// </summary>
	private IEnumerator AddToWinningsCoroutine(long addition) {
		while (tutorialTextShowing) {
			yield return null;
		}
		oldTotal = totalWinnings;
		totalWinnings += addition;
		long newTotal = totalWinnings;
		long growingTotal = oldTotal;
		var timeElapsed = 0.0f;
		var totalWinningsText = winningsNumberInstance.GetComponent<tk2dTextMesh>();
		while (growingTotal < newTotal) {
			// t is clamped to 1, so any count-up takes about one second. Example: 1000 to 3000
			// shows 2000 after 0.5 s. If the addition is zero, the loop is skipped.
			growingTotal = timeElapsed >= 1f ? newTotal : oldTotal + (long)((newTotal - oldTotal) * (double)timeElapsed);
			tk2dTextMeshUtils.SetText(totalWinningsText, NumberFormatter.FormatNumber(growingTotal, NumberFormatter.FORMATTING.SHORT, 0));
			timeElapsed += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// The count-up shows no decimal places; the final value is formatted with two.
		tk2dTextMeshUtils.SetText(totalWinningsText, NumberFormatter.FormatNumber(newTotal, NumberFormatter.FORMATTING.SHORT, 2));
	}

	/// <summary>
	/// Ends the card stage: cards lock, the scrim fades to half over 0.5 s, unpicked cards reveal
	/// their values and deactivate, then all cards slide off and the sword stage begins.
	/// </summary>
	IEnumerator cleanupCardGame() {
		foreach(var card in cards) {
			card.GetComponent<ExcaliburPickBonusCard>().SetInteractive(false);
		}
		yield return new WaitForSeconds(1);

		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(scrimInstance.GetComponent<tk2dSprite>(), 0.5f, 0.5f));
		yield return new WaitForSeconds(0.5f);
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_all_plaques_flip, 0.5f, 0, false, true);
		foreach (var card in cards) {
			ExcaliburPickBonusCard exCard = card.GetComponent<ExcaliburPickBonusCard>();
			if (!exCard.revealed) {
				decimal[] unpickedValues = chipsUnpicked.Dequeue();
				exCard.SetResult(getResultSymbol((int)unpickedValues[1]), (int)unpickedValues[0]);
				exCard.Deactivate();
			}
		}

		yield return new WaitForSeconds(1.3f);
		//play generic animation for all cards
		var rowCount = 0;
		var rowSlideoutTime = 0.35f;
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_plaques_slideoff, 0.5f, 0, false, true);
		// Cards slide off 2000 units left in batches of five, with a 0.35 s pause after each full
		// batch; for example, 15 cards leave in three waves.
		for (int i = 0; i < cards.Length; i++) {
			cards[i].transform.positionTo(rowSlideoutTime, new Vector3(cards[i].transform.position.x - 2000, cards[i].transform.position.y, cards[i].transform.position.z));
			rowCount++;
			if (rowCount == 5) {
				rowCount = 0;
				yield return new WaitForSeconds(rowSlideoutTime);
			}
		}
		yield return new WaitForSeconds(0.4f);
		//destroy objects
		foreach(var card in cards) {
			UnityEngine.Object.Destroy(card);
		}
		StartCoroutine(TransitionToMultiplierPickBonus());
	}

	/// <summary>
	/// Creates the swords at x = -400, 0 and 400 with indices 0, 1 and 2, starts them 2000 units to
	/// the right and slides them in 0.15 s apart.
	/// </summary>
	IEnumerator TransitionToMultiplierPickBonus() {
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(scrimInstance.GetComponent<tk2dSprite>(), 0f, 0.25f));
		pink = CreatePickSword(multiPrefabPink, "pink", -400, 0);
		blue = CreatePickSword(multiPrefabBlue, "blue", 0, 1);
		green = CreatePickSword(multiPrefabGreen, "green", 400, 2);
		pickSwords.ForEach(x => {
			x.icon.transform.localPosition = new Vector3(x.icon.transform.localPosition.x + 2000, x.icon.transform.localPosition.y, x.icon.transform.localPosition.z);
		});
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_swords_slideon, 0.5f, 0, false, true);
		foreach(var pick in pickSwords) {
			pick.icon.transform.localPositionTo(0.3f, new Vector3(pick.icon.transform.localPosition.x - 2000, pick.icon.transform.localPosition.y, pick.icon.transform.localPosition.z));
			yield return new WaitForSeconds(0.15f);
		}
		pickSwordsDescInstance = GameObjectUtils.AddAndPosition(pickBonusTextPrefab, playField);
		pickSwordsDescInstance.transform.Translate(new Vector3(2000, 370, -20));
		var pickSwordsDescText = pickSwordsDescInstance.GetComponent<tk2dTextMesh>();
		pickSwordsDescText.scale = new Vector3(0.5f,0.5f,1f);
		TextColorConfig.SetTextMeshColor(pickSwordsDescText, TextColorConfig.TitleText);
		tk2dTextMeshUtils.SetText(pickSwordsDescText, "PICK YOUR MULTIPLIER");
		pickSwordsDescInstance.transform.localPositionTo(0.2f, new Vector3(pickSwordsDescInstance.transform.localPosition.x - 2000, pickSwordsDescInstance.transform.localPosition.y, pickSwordsDescInstance.transform.localPosition.z));
		yield return new WaitForSeconds(0.2f);
		// Handlers are attached only after the heading has arrived, so presses during the slide-in
		// are ignored.
		foreach(var pick in pickSwords) {
			pick.icon.GetComponent<BaseButton>().ButtonPressedEvent += MultiSelected;
		}

	}

	/// <summary>
	/// The button name set here is how MultiSelected recognizes the chosen sword, and the index is
	/// what the server receives.
	/// </summary>
	GameObject CreatePickSword(GameObject swordPrefab, string name, float xOffset = 0, int index = 0) {
		var sword = GameObjectUtils.AddAndPosition(swordPrefab, playField);
		sword.transform.localPosition = new Vector3(xOffset, 0, -17);
		sword.transform.localScale.Scale(new Vector3(2, 2, 1));
		sword.GetComponent<ScalingButton>().name = name;
		var text = GameObjectUtils.AddAndPosition(pickBonusTextPrefab, playField);
		text.transform.position = new Vector3(text.transform.position.x + xOffset, text.transform.position.y, text.transform.position.z - 20);
		// The label starts at zero scale and stays hidden until ShowReward scales it up; its color
		// is taken from the sword's SwordFill sprite.
		text.transform.localScale = new Vector3(0, 0, 1);
		var tMesh = text.GetComponent<tk2dTextMesh>();
		tMesh.useGradient = false;
		tMesh.color = sword.transform.Find("SwordFill").gameObject.GetComponent<tk2dSprite>().color;
		tMesh.Commit();
		var pickInfo = new MultiplierPick();
		pickInfo.icon = sword;
		pickInfo.text = text;
		pickInfo.index = index;
		
		pickSwords.Add(pickInfo);
		return sword;
	}

	/// <summary>
	/// The first entry of MultipliersFuture is the one won; the remaining entries go in order to
	/// the losing swords, in pickSwords order.
	/// </summary>
	void MultiSelected(BaseButton btn) {
		SendBIPickEvent();
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_picker_swordpic, 0.5f, 0, false, true);
		var multipliers = new List<decimal>(state.MultipliersFuture);
		var multiplierWon = (int) multipliers[0];
		multipliers.RemoveAt(0);

		// The predicate runs for every sword: it unsubscribes and disables each one so no second
		// pick is possible, and keeps only the losers. For example, with multipliers [5, 2, 3] and
		// blue chosen, blue shows 5X, pink 2X and green 3X.
		pickSwords = pickSwords.FindAll(x => {		
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_swords_multiplier_select, 0.5f, 0, false, true);
			var name = x.icon.GetComponent<BaseButton>().name;
			x.icon.GetComponent<BaseButton>().ButtonPressedEvent -= MultiSelected;
			x.icon.GetComponent<BaseButton>().ChangeState(BaseButton.ButtonStateEnum.Disabled);
			if (name == btn.name) {
				var text = x.text.GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(text, multiplierWon + "X");
				x.Winner = true;
				winningPick = x;
				// Reports the chosen sword's index together with MoneyLeft; either callback
				// releases WaitAndLoadNextView.
				DotNetMobileServer.GetInstance().Excalibur_PickBonus_Pick(new int[] {}, new int[] {x.index}, true, state.MoneyLeft, (pickResult) => {
					TriggerCommonDtoEvents.TriggerAllEvents(pickResult.Common);
					allRequestsComplete = true;
				}, () => { 
					allRequestsComplete = true;
				});
				
				return false;
			} else {
				var text = x.text.GetComponent<tk2dTextMesh>();
				text.color = new Color(text.color.r, text.color.g, text.color.b, 0.5f);
				// Losing labels get half alpha and move 10 units back in depth, behind the
				// winner's label.
				tk2dTextMeshUtils.SetText(text, ((int)multipliers[0]) + "X");
				text.gameObject.transform.Translate(new Vector3(0, 0, 10));
				multipliers.RemoveAt(0);
				return true;
			}
		});

		StartCoroutine(ShowReward());
	}

	/// <summary>
	/// Shrinks the swords, pops the winner's label to 3.4 and settles it at 2.8, pops the losers to
	/// 2.1 and settles them at 1.6, then hides the losers and flies the winner to the total.
	/// </summary>
	IEnumerator ShowReward() {
		pink.transform.scaleTo(0.3f, new Vector3(0, 0, 1));
		blue.transform.scaleTo(0.3f, new Vector3(0, 0, 1));
		green.transform.scaleTo(0.3f, new Vector3(0, 0, 1));

		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(scrimInstance.GetComponent<tk2dSprite>(), 0.5f, 0.3f));
		pickSwordsDescInstance.transform.localPositionTo(0.2f, new Vector3(pickSwordsDescInstance.transform.localPosition.x - 2300, pickSwordsDescInstance.transform.localPosition.y, pickSwordsDescInstance.transform.localPosition.z));
		yield return new WaitForSeconds(0.3f);
		winningPick.text.transform.scaleTo(0.4f, new Vector3(3.4f, 3.4f, 1));
		pickSwords.ForEach(x => {
			x.text.transform.scaleTo(0.4f, new Vector3(2.1f, 2.1f, 1));
		});
		yield return new WaitForSeconds(0.4f);
		winningPick.text.transform.scaleTo(0.15f, new Vector3(2.8f, 2.8f, 1));
		pickSwords.ForEach(x => {
			x.text.transform.scaleTo(0.15f, new Vector3(1.6f, 1.6f, 1));
		});
		yield return new WaitForSeconds(1.45f);
		pickSwords.ForEach(x => {
			x.text.transform.scaleTo(0.35f, new Vector3(0, 0, 1));
		});
		yield return new WaitForSeconds(0.35f);
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Excalibur"), SoundList.SFX_xcal_multiplier_dropsdown, 0.5f, 0, false, true);
		winningPick.text.gameObject.transform.positionTo(0.5f, new Vector3(winningsNumberInstance.transform.position.x + 200, winningsNumberInstance.transform.position.y, -20));
		yield return new WaitForSeconds(0.4f);
		winningPick.text.gameObject.transform.scaleTo(0.2f, new Vector3(0, 0, 1));
		// Adds total × (multiplier − 1), so the total becomes total × multiplier: 3000 with 5X
		// adds 12000 and shows 15000.
		AddToWinningsText(totalWinnings * (long)state.MultipliersFuture[0] - totalWinnings);
		yield return new WaitForSeconds(0.6f);
		StartCoroutine(WaitAndLoadNextView());
	}

	/// <summary>
	/// Checks the request flag once per frame, so the exit waits however long the server takes.
	/// </summary>
	protected override IEnumerator WaitAndLoadNextView() {
		while(!allRequestsComplete) {
			yield return null;
		}
		StartCoroutine(exitGameAnimations());
		yield break;
	}

	/// <summary>
	/// Slides both total labels down 500 units, plays the win celebration for totalWinnings, waits
	/// 8 s, clears the effects, records the winnings, then starts the transition and logs the end
	/// of the bonus.
	/// </summary>
	IEnumerator exitGameAnimations() {
		yield return new WaitForSeconds(0.6f);
		winningsDescInstance.transform.localPositionTo(0.3f, new Vector3(winningsDescInstance.transform.localPosition.x, winningsDescInstance.transform.localPosition.y - 500, winningsDescInstance.transform.localPosition.z));
		winningsNumberInstance.transform.localPositionTo(0.3f, new Vector3(winningsNumberInstance.transform.localPosition.x, winningsNumberInstance.transform.localPosition.y - 500, winningsNumberInstance.transform.localPosition.z));
		yield return new WaitForSeconds(0.30f);
		yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(totalWinnings));
		yield return new WaitForSeconds(8.0f);
		yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		GameManager.GetInstance().SetLastBonusGameWinnings(totalWinnings);

		EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT);
		// Both analytics events report state.MoneyLeft rather than totalWinnings.
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.BonusGameEnd), new Dictionary<string, string>() {
			{"st2", GameName()},
			{"st3", ConfigManager.Config.GetGameName( GameName(), CommonConfig.CommonGameTypes.PickBonus )},
			{ "v", state.MoneyLeft.ToString() }
		}, null);
		LeanplumManager.Instance.Track(LeanplumEventId.BonusGameEnd,
		new Dictionary<string, object>() {
			{"game", GameName()},
			{"bonusGame", ConfigManager.Config.GetGameName( GameName(), CommonConfig.CommonGameTypes.PickBonus)},
			{"chips", state.MoneyLeft}
		});
	}

	/// <summary>
	/// Maps a value to a symbol by range: below 10 Princess (including negatives), 10–19 Frog,
	/// 20–29 Cloth, 30–39 Shield, 40–99 Sword, 100 and above Goblet; for example, 45 gives Sword.
	/// </summary>
	private int getResultSymbol(int resultValue) {
		if (resultValue < 10) {
			return ExcaliburPickBonusValues.Princess;
		} else if (resultValue < 20) {
			return ExcaliburPickBonusValues.Frog;
		} else if (resultValue < 30) {
			return ExcaliburPickBonusValues.Cloth;
		} else if (resultValue < 40) {
			return ExcaliburPickBonusValues.Shield;
		} else if (resultValue < 100) {
			return ExcaliburPickBonusValues.Sword;
		} else {
			return ExcaliburPickBonusValues.Goblet;
		}
	}

	/// <summary>
	/// Uses &gt;= rather than ==, so any pick past the third still counts as done.
	/// </summary>
	protected bool areAllCardsPicked() {
		return cardsSelected >= 3;
	}

	override protected bool OnBackButtonPressed() {
		return true;
	}
}

/// <summary>
/// Symbol ids returned by getResultSymbol and passed to ExcaliburPickBonusCard.SetResult.
/// </summary>
public class ExcaliburPickBonusValues {
	public const int Princess = 0;
	public const int Frog = 1;
	public const int Cloth = 2;
	public const int Shield = 3;
	public const int Sword = 4;
	public const int Goblet = 5;
}
}
