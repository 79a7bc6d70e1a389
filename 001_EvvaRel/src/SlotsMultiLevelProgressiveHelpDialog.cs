/*
 * Runs a two-page help dialog for multi-level progressive jackpots. coSetupDialog loads a
 * winner-card prefab, lays out up to 20 of the newest wins side by side inside WinnerSlider, and
 * fills in the bet labels. Page 0 loops an animated tutorial that steps the bet level up until it
 * reaches the progressive minimum bet. NewPageActive starts that loop on page 0, stops it on page
 * 1, and resizes the page collider for each page. OnWinnerSliderEndDrag turns a finished drag into
 * a step count for WinnerIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using DorveRo.MyVegas.Mobile.Meta;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class SlotsMultiLevelProgressiveHelpDialog : SliderDialog
{
	/// <summary>
	/// Pairs each win with the MLPLevel of its jackpot, so wins from every tier can be sorted in
	/// one list.
	/// </summary>
	public class TempWinner
	{
		public ProgressiveWin win;
		public int tierValue;
	}

	/// <summary>
	/// INITIAL_TUTORIAL_HOLD_TIME, BET_BUTTON_TUTORIAL_HOLD_TIME, BET_BUTTON_TUTORIAL_INTERVAL_TIME
	/// and TUTORIAL_END_TIME are the waits, in seconds, used by coHelpSequence.
	/// </summary>
	protected const float INITIAL_TUTORIAL_HOLD_TIME = 0.25f;
	protected const float BET_BUTTON_TUTORIAL_HOLD_TIME = 0.15f;
	protected const float BET_BUTTON_TUTORIAL_INTERVAL_TIME = 0.85f;
	protected const float TUTORIAL_END_TIME = 2.0f;
	protected const float HELP_SECTION_FLY_TIME = 0.5f;
	protected const float STEP3_TUTORIAL_TIME = 4.0f;

	public UnityEngine.GameObject dialogMaskGO;
	/// <summary>
	/// Handle of the running tutorial loop, kept so that moving to page 1 can stop it.
	/// </summary>
	private Coroutine helpSequence;
	
	public Slider WinnerSlider;
	public Transform WinnerSliderSlideObj;
	public Transform WinnerSliderSlideAnchor;
	public Transform WinnerSliderCollider;
	public List<MultiProgressiveWinner> Winners = new List<MultiProgressiveWinner>();
	/// <summary>
	/// Index of the leftmost visible winner card; only OnWinnerSliderEndDrag moves it.
	/// </summary>
	protected int WinnerIndex = 0;
	
	// Help Data
	public tk2dTextMesh step1Text;
	public GameObject helpSection1GO;
	public GameObject step1GO;
	public GameObject step1ButtonEffectActive;
	public GameObject step1ButtonEffectIdle;
	public tk2dBaseSprite step2ButtonFill;
	public tk2dTextMesh step2ButtonText;
	public GameObject step2ButtonEffectActive;
	public SlotsProgressiveSubsymbol step3Symbol;
	public SlotsProgressiveSubsymbol page2SymbolBig;
	public SlotsProgressiveSubsymbol page2SymbolSmall;

	/// <summary>
	/// The tutorial's bet button fill uses the normal color while the bet is below the minimum and
	/// switches to the jackpot color once it is reached.
	/// </summary>
	protected Color NORMAL_BUTTON_COLOR = new Color(0.49411765f, 1f, 0);
	protected Color JACKPOT_BUTTON_COLOR = new Color(0.98039216f, 0.68627451f, 0.09803922f);

	/// <summary>
	/// Spacing between winner cards. It is also the unit for the slider bounds and for turning drag
	/// distance into card steps.
	/// </summary>
	protected float winnerObjectWidth = 420f;

	protected Vector3 PAGE1_COLLIDER_SCALE = new Vector3(1455.0f, 700.0f, 1.0f);
	protected Vector3 PAGE1_COLLIDER_POS = new Vector3(0.0f, 200.0f, 0.0f);

	protected Vector3 PAGE2_COLLIDER_SCALE = new Vector3(1455.0f, 1100.0f, 1.0f);
	protected Vector3 WINNERSLIDER_MASK_OBJECT_POS = new Vector3(0,60,-25);
	
	protected override void Awake ()
	{
		// These flags are set before base.Awake so they are in place while it runs.
		shouldCreateLeftRightButtons = true;
		shouldCreateDialogMask = false;
		base.Awake();		
		WinnerSlider.endDragEvent += OnWinnerSliderEndDrag;
	}

	protected override void Start()
	{
		base.Start();
		WinnerSlider.setTransforms(WinnerSliderSlideAnchor, WinnerSliderSlideObj, WinnerSliderCollider);
	}

	public void SetupDialog(ProgressiveDataElement progressiveData)
	{
		StartCoroutine( coSetupDialog(progressiveData));
	}

	protected IEnumerator coSetupDialog(ProgressiveDataElement progressiveData)
	{
		List<TempWinner> tempWinners = new List<TempWinner>();

		// Cards start at x = -550 and step right by winnerObjectWidth; for example, the third card
		// sits at -550 + 2 * 420 = 290.
		float xPos = -550;
		float yPos = 0;
		Winners.Clear();
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"Prefabs/Meta/Progressives/MultiProgressiveWinnerObj",
						prefab =>
						{
							foreach(JackpotDataWrapper jackpotDataWrapper in progressiveData.GetMultiJackpotDataWrappers())
							{
								foreach(ProgressiveWin win in jackpotDataWrapper.WinEvents)
								{
									// Only wins with a positive amount from tiers whose MLPLevel
									// is below 3 are listed.
									if(win.AmountWon > 0 &&jackpotDataWrapper.MLPLevel < 3)
									{
										TempWinner tempWinner = new TempWinner();
										tempWinner.win = win;
										tempWinner.tierValue = jackpotDataWrapper.MLPLevel;
										tempWinners.Add(tempWinner);
									}
								}
							}
							// Sorts newest first by EpochTimeM. The comparer never returns 0, so
							// equal timestamps come out in no fixed order.
							tempWinners.Sort ((TempWinner p1, TempWinner p2) => 
							{
								if(p1.win.EpochTimeM > p2.win.EpochTimeM)
								{
									return -1;
								}
								else
								{
									return 1;
								} 
							});

							int count = 0;
							foreach(TempWinner tempWinner in tempWinners)
							{
								// At most 20 cards are built; the loop breaks at the 21st winner.
								if (count < 20)
								{
									GameObject winnerGo = GameObject.Instantiate(prefab);
									winnerGo.transform.parent = WinnerSlider.transform;
									MultiProgressiveWinner winner = winnerGo.GetComponent<MultiProgressiveWinner>();
									Winners.Add(winner);		
									
									winner.SetupWinner(tempWinner.win.AppScopeID, tempWinner.win.AmountWon, tempWinner.tierValue);
									winnerGo.transform.localScale = Vector3.one;
									winnerGo.transform.localPosition = new Vector3(xPos, yPos, 0);
									xPos += winnerObjectWidth;
								}
								else
								{
									break;
								}
								count++;
							}
							
						});

		// The right bound leaves three cards in view; for example, 20 winners give (20 - 3) * 420
		// = 7140.
		WinnerSlider.SetUIBounds(0,0,(Winners.Count - 3)*winnerObjectWidth,0);
		// The slider starts shifted left by cardIndex card widths.
		WinnerSlider.transform.localPosition = new Vector3(cardIndex*-winnerObjectWidth, 0, -1);

		// configure tutorial for current game
		int startingBetAmount = MetaControllers.GetInstance().ProgressiveController.GetCurrentBetAmount();
		int startingBetPerLine = MetaControllers.GetInstance().ProgressiveController.GetCurrentBetPerLine();
		int targetBetAmount = MetaControllers.GetInstance().ProgressiveController.getCurrentProgressiveMinBet();
		// If the current bet already meets the minimum, the labels use bet level 5 instead, so the
		// tutorial still has an increase to show.
		if (startingBetAmount >= targetBetAmount )
		{
			startingBetAmount = MetaControllers.GetInstance().ProgressiveController.GetBetAmountForBetLevel(5);
			startingBetPerLine = MetaControllers.GetInstance().ProgressiveController.GetBetPerLineForBetLevel(5);
		}
		tk2dTextMeshUtils.SetText (step1Text, startingBetPerLine.ToString ());
		tk2dTextMeshUtils.SetText (step2ButtonText, startingBetAmount.ToString ());
	}

	protected void OnWinnerSliderEndDrag(Slider slider, Vector2 dragOffset)
	{
		// Drags of 50 units or less are ignored.
		float deadZone = 50;
		if (Mathf.Abs(dragOffset.x) > deadZone)
		{
			// A rightward drag steps back one card, plus one per CARD_OFFSET of distance beyond
			// half a card width, clamped so WinnerIndex stays at 0 or more.
			if (dragOffset.x > 0 && WinnerIndex > 0)
			{
				int numberWindowsDragged = 1;
				int additionalWindows = (int)(dragOffset.x - (winnerObjectWidth / 2));
				numberWindowsDragged += additionalWindows / (int)CARD_OFFSET;

				if ((WinnerIndex - numberWindowsDragged) < 0)
				{
					numberWindowsDragged = WinnerIndex;
				}
				
				WinnerIndex -= numberWindowsDragged;
			}
			else if (dragOffset.x < 0 && WinnerIndex < cards.Count-3)
			{
				int numberWindowsDragged = 1;
				int additionalWindows = (int)(Mathf.Abs(dragOffset.x) - (winnerObjectWidth / 2));
				numberWindowsDragged += additionalWindows / (int)winnerObjectWidth;
				
				if ((WinnerIndex + numberWindowsDragged) > (cards.Count-3))
				{
					numberWindowsDragged = (cards.Count-3) - WinnerIndex;
				}
				
				WinnerIndex += numberWindowsDragged;
			}
		}
	}

	#region help sequencing
	/// <summary>
	/// Loops until stopped from outside. Each pass starts from bet level 5 and presses the bet
	/// button one level at a time until the amount reaches the minimum bet. If level 5 already
	/// meets it, the inner loop is skipped.
	/// </summary>
	protected IEnumerator coHelpSequence()
	{
		int targetBetAmount = MetaControllers.GetInstance().ProgressiveController.getCurrentProgressiveMinBet();
		int startingBetLevel = 5;//meh a little hardcoded
		int startingBetAmount = MetaControllers.GetInstance().ProgressiveController.GetBetAmountForBetLevel(startingBetLevel);
		int startingBetPerLine = MetaControllers.GetInstance().ProgressiveController.GetBetPerLineForBetLevel(startingBetLevel);
		tk2dTextMeshUtils.SetText (step2ButtonText, startingBetAmount.ToString ());
		tk2dTextMeshUtils.SetText (step1Text, startingBetPerLine.ToString ());

		GoTween tween;
		helpSection1GO.SetActive(true);
		helpSection1GO.transform.localPosition = new Vector3(0, helpSection1GO.transform.localPosition.y, helpSection1GO.transform.localPosition.z);

		bool doLoop = true;
		while(doLoop)
		{
			step2ButtonFill.color = NORMAL_BUTTON_COLOR;
			yield return new WaitForSeconds(INITIAL_TUTORIAL_HOLD_TIME);

			int currentBetAmount = startingBetAmount;
			int iterationCounter = startingBetLevel;

			// Each press waits 0.85 s, shrinks the button over 0.85 s, shows a tap effect, holds
			// 0.15 s, then grows it back while the bet sound plays.
			while(currentBetAmount < targetBetAmount)
			{
				yield return new WaitForSeconds(BET_BUTTON_TUTORIAL_INTERVAL_TIME);

				// tween button press
				tween = step1GO.transform.scaleTo(0.1f, BET_BUTTON_TUTORIAL_INTERVAL_TIME);
				yield return StartCoroutine(tween.waitForCompletion());

				// particle effect
				// Update touch effect position
				Vector3 pos = new Vector3(step1GO.transform.position.x, step1GO.transform.position.y, step1GO.transform.position.z - 10);
				EffectsManager.GetInstance().SmallEffectsCtrller.CreateTapEffectAtPosition(pos, 14);

				yield return new WaitForSeconds(BET_BUTTON_TUTORIAL_HOLD_TIME);

				// tween up happens on blast, new value appears here
				tween = step1GO.transform.scaleTo(0.1f, 1.0f);

				// play sound
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_bet_increase);
				yield return StartCoroutine(tween.waitForCompletion());

				// After each press, the next level's amount and per-line bet replace the labels.
				iterationCounter++;
				currentBetAmount = MetaControllers.GetInstance().ProgressiveController.GetBetAmountForBetLevel(iterationCounter);
				tk2dTextMeshUtils.SetText (step1Text, MetaControllers.GetInstance ().ProgressiveController.GetBetPerLineForBetLevel (iterationCounter).ToString ());
				tk2dTextMeshUtils.SetText (step2ButtonText, currentBetAmount.ToString ());
			}

			// step 1 goes idle, step 2 turns active
			step1ButtonEffectActive.SetActive(false);
			step1ButtonEffectIdle.SetActive(true);

			step2ButtonEffectActive.SetActive(true);
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_prog_activateL1);

			// Change color to gold
			step2ButtonFill.color = JACKPOT_BUTTON_COLOR;

			// hold at fully upped bet
			yield return new WaitForSeconds(TUTORIAL_END_TIME);

			// Resets the labels, effects and fill to their starting state for the next pass.
			tk2dTextMeshUtils.SetText (step1Text, startingBetPerLine.ToString ());
			tk2dTextMeshUtils.SetText (step2ButtonText, startingBetAmount.ToString ());
			step1ButtonEffectActive.SetActive(true);
			step1ButtonEffectIdle.SetActive(false);

			step2ButtonEffectActive.SetActive(false);

			step2ButtonFill.color = NORMAL_BUTTON_COLOR;
		}
	}

	/// <summary>
	/// Left empty so the dialog creates no masks, matching shouldCreateDialogMask = false.
	/// </summary>
	protected override IEnumerator coCreateDialogMasks()
	{
		yield break;
	}
	
	public override void OnAnimateInComplete()
	{
		base.OnAnimateInComplete();
		// The tutorial starts only once the dialog has finished animating in.
		helpSequence = StartCoroutine(coHelpSequence());
	}

	protected override void NewPageActive(int pageNumber)
	{
		base.NewPageActive(pageNumber);

		switch(pageNumber)
		{
		case 0:
			// Returning to page 0 starts a new loop and sets the smaller, raised collider.
			helpSequence = StartCoroutine(coHelpSequence());
			
			slider.sliderCollider.transform.localScale = PAGE1_COLLIDER_SCALE;
			slider.sliderCollider.transform.localPosition = PAGE1_COLLIDER_POS;
			break;
			
		case 1:
			// Page 1 stops the loop and makes the collider taller, centred on the winner list.
			if(helpSequence != null)
			{
				StopCoroutine(helpSequence);
			}
			
			slider.sliderCollider.transform.localScale = PAGE2_COLLIDER_SCALE;		
			// slide over the help dialog
			slider.sliderCollider.transform.localPosition = Vector3.zero;
			break;
		}
	}
	#endregion
}
