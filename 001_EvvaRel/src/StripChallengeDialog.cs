/*
 * Shows one challenge's details and awards as a dialog built at runtime from two section prefabs
 * loaded from the "main" bundle, then sized around them. A caller passes a challenge id or a
 * progress record. The store's purchasable products are searched for the one matching its SkipIap.
 * A coroutine then builds the sections, wires the buttons for one of three cases (completed in
 * game, in progress in game, outside a game), lays out the background and animates in. The section
 * controllers and UI roots are set by PrepareLinkages and that coroutine, and are read later by
 * the button handlers, AutoDismissDialog and CloseDialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Analytics;
using DorveRo.LiteConfig;
using DorveRo.Network.Models.Challenges;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class StripChallengeDialog : Dialog {
	public enum ChallengeCompletionLevelEnum {
		NoCompletion,
		Bronze,
		Silver,
		Gold
	}

	private const float GET_APP_STORE_INFO_TIMEOUT = 10f;

	/// <summary>
	/// Vertical spacing shared by the layout step at the end of ShowChallengeDialogHelper: half of
	/// it sits above the top section, and the whole amount is added once to the total background
	/// height.
	/// </summary>
	private float PADDING = 100f;
	public ChallengeStarController starController;

	public bool isInGame;

	/// <summary>
	/// Passed to the new-challenge-seen event when the dialog dismisses itself automatically.
	/// </summary>
	public ChallengeProgress nextChallenge;
	public GameObject completeFX;
	private GameObject dialogUiRoot;
	private GameObject sectionsUiRoot;
	private GameObject backgroundTop;
	private GameObject backgroundBottom;
	private tk2dSlicedSprite backgroundFrame;

	private ScalingButton closeScalingButton;

	private CurrentChallengeDialogSection currentChallengeSectionController;
	private AwardsDialogSection awardsSectionController;

	private bool loyaltyDooberInProgress = false;
	private bool chipsDooberInProgress = false;

	/// <summary>
	/// Set by DisableGame; choosing this game from the top section only closes the dialog instead
	/// of transitioning to it.
	/// </summary>
	private string lockedGame = null;

	/// <summary>
	/// Cleared in Awake for players in the no_skip promo group; while false the skip button is
	/// removed in every layout.
	/// </summary>
	private bool skipEnable = true;

	/// <summary>
	/// The body starts at zero scale and with animate-in off, so nothing shows until the build
	/// coroutine finishes and starts coAnimateIn itself.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		shouldAnimateIn = false;
		bodyTransform.localScale = Vector3.zero;

		//Check promo group to disable the skip button
		List<DorveRo.Network.Models.Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();
		// The promo id is compared case-insensitively, but the group must equal "no_skip" exactly.
		if (promos.Any(x => "SkipTest".Equals(x.Id, StringComparison.OrdinalIgnoreCase) && x.Group == "no_skip")) {
			skipEnable = false;
		}
	}

	/// <summary>
	/// base.Start runs with shouldAnimateIn false, so any animation it gates is not started there;
	/// the flag is set back to true afterwards for later use.
	/// </summary>
	protected override void Start()
	{
		completeFX.SetActive(false);
		shouldAnimateIn = false;
        base.Start();
		shouldAnimateIn = true;
	}

    /// <summary>
    /// Must run before ShowChallengeDialogHelper, which reads dialogUiRoot, sectionsUiRoot and the
    /// background objects found here by child name. The body is hidden until the helper turns it
    /// back on.
    /// </summary>
    private void PrepareLinkages()
    {
		dialogUiRoot = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body");

		dialogUiRoot.SetActive( false );

		// The close button sends the "CloseDialog" message to this object; clearing its pressed
		// event drops handlers added by any earlier setup.
		closeScalingButton = GameObjectUtils.GetChildGameObjectByName( dialogUiRoot, "NP-closeButton" ).GetComponent<ScalingButton>();
		closeScalingButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
		closeScalingButton.targetObject = gameObject;
		closeScalingButton.messageName = "CloseDialog";
		closeScalingButton.ClearButtonPressedEvent();

		sectionsUiRoot = GameObjectUtils.GetChildGameObjectByName( dialogUiRoot, "SectionsAnchor" );
		backgroundTop = GameObjectUtils.GetChildGameObjectByName( dialogUiRoot, "NP-backgroundTop" );
		backgroundBottom = GameObjectUtils.GetChildGameObjectByName( dialogUiRoot, "NP-backgroundBottom" );
		backgroundFrame = GameObjectUtils.GetChildGameObjectByName( dialogUiRoot, "NP-dialogFrame" ).GetComponent<tk2dSlicedSprite>();
    }

	/// <summary>
	/// Does nothing when no progress record exists for the id, so no dialog is built.
	/// </summary>
	public void ShowChallengeDialogWithChallengeId (int challengeId, bool treatForGameView = false, bool completed = false, Action<Dialog> callback = null)
	{
		ChallengeProgress challengeMeta = PlayerProgressManager.GetInstance().GetMetaForChallengeId(challengeId);
		if (challengeMeta != null)
		{
			ShowChallengeDialogWithChallengeMeta (challengeMeta, treatForGameView, completed, callback);
		}
	}

	/// <summary>
	/// PrepareLinkages runs even when challengeMeta is null, but the build coroutine starts only
	/// for a non-null record. It starts exactly once: either with the first product whose id equals
	/// SkipIap, or with a null product so the dialog still shows without a skip option.
	/// </summary>
	public void ShowChallengeDialogWithChallengeMeta(ChallengeProgress challengeMeta, bool treatForGameView = false, bool completed = false, Action<Dialog> callback = null, bool isNewChallenge = false)
	{
		//find the iap product that we are going to set to the skip button
		PrepareLinkages();

		if(challengeMeta != null)
		{
			bool productObjFound = false;
			List<IapProduct> productList = UniversalIAPManager.GetInstance().GetStorePurchasableProducts();

			foreach(IapProduct product in productList)
			{
				// NOTE : need this check as we are getting few null entries in the product list
				if(product == null || challengeMeta == null)
				{
					Trace.TraceError("StripChallengeDialog tried to iterate over a NULL product; skipping.");
					continue;
				}

				if(product.ProductId == challengeMeta.SkipIap)
				{
					productObjFound = true;

					StartCoroutine(ShowChallengeDialogHelper(product, challengeMeta, treatForGameView, completed, callback, isNewChallenge));
				
					break;
				}
			}

			if(!productObjFound)
			{
				StartCoroutine(ShowChallengeDialogHelper(null, challengeMeta, treatForGameView, completed, callback, isNewChallenge));
			}
		}
	}

	/// <summary>
	/// Advances by TimeManager's DeltaTime rather than Unity's, and waits at least one frame even
	/// for a zero delay. It turns input back on, since the collect handler turned it off, and then
	/// closes through OnOk.
	/// </summary>
	private IEnumerator delayOkay(float delayTime)
	{
		float elapsedTime = 0;

		while(elapsedTime < delayTime)
		{
			yield return null;
			
			elapsedTime += TimeManager.GetInstance().DeltaTime;
		}

		GuiWidgetManager.GetInstance().EnableInput(true);
		OnOk();		
	}

	private void BuyChallengeSkip(IapProduct product)
	{
		// The first callback is empty. The second registers a dismissal action that raises the
		// challenge-skipped event and rechecks the suppressed event queue, then dismisses the
		// dialog.
		IAPPurchaser.BuyChallengeSkip(product, () =>
		{

		},
		()=>
		{
			SetDismissedCallback(() => {
				EventManager.OnChallengeSkipped();

				GlobalEventManager.GetInstance().CheckSupressQueue();
			});

			DialogManager.GetInstance().DismissDialog();
		});

		// This analytics event is logged as soon as the purchase starts, whatever its outcome, and
		// "v" is the player's current challenge id rather than the id shown.
		AnalyticsConfig.LastStoreViewSource = "Challenge_Skip";
		var buildParams = new Dictionary<string, string>
		{
			{"v", PlayerProgressManager.GetInstance().currentChallengeId.ToString() },
			{ "st1", MetaControllers.GetInstance().JourneyController.getActiveJourney()},
			{ "st2", ViewManager.GetInstance().GetTopViewName()}
		};
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Event_Challenge_SKIP), buildParams);
	}

	/// <summary>
	/// Behaves like a press of the action button, so it needs the awards section to be built;
	/// whichever actionButtonCallback the chosen layout assigned is the one invoked.
	/// </summary>
	protected override void AutoDismissDialog()
	{
		GlobalEventManager.GetInstance().DequePriority(600);
		EventManager.OnNewChallengeSeen(nextChallenge);
		awardsSectionController.actionButtonCallback();
	}

	private IEnumerator ShowChallengeDialogHelper(IapProduct skipProduct, ChallengeProgress challengeMeta, bool treatForGameView, bool completed = false, Action<Dialog> callback = null, bool isNewChallenge = false)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_appear);

		isInGame = treatForGameView;

		dialogUiRoot.SetActive( true );

		var buildParams = new Dictionary<string, string>
		{
			{"v", challengeMeta.ChallengeId.ToString() },
			{ "st1", MetaControllers.GetInstance().JourneyController.getActiveJourney()},
			{ "st2", ViewManager.GetInstance().GetTopViewName()}
		};
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Event_Challenge_AWARD_INFO), buildParams);

		GameObject topSection = null;
		// The two sections are loaded one after the other, and each is parented under the sections
		// anchor at unit scale. topSection and bottomSection are only set inside the load
		// callbacks, so GetComponent below depends on those callbacks having run.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Dialogs/Challenges/ChallengeDialogSections/CurrentChallengeDialogSection"
		, (go) => {
		 topSection = UnityEngine.Object.Instantiate( go, Vector3.zero, Quaternion.identity);
		 topSection.transform.parent = sectionsUiRoot.transform;
		 topSection.transform.localScale = Vector3.one;
		}, 
		false, false, false);

		GameObject bottomSection = null;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Dialogs/Challenges/ChallengeDialogSections/AwardsChallengeDialogSection"
		, (go) => {
		bottomSection = UnityEngine.Object.Instantiate( go, Vector3.zero, Quaternion.identity);
		bottomSection.transform.parent = sectionsUiRoot.transform;
		bottomSection.transform.localScale = Vector3.one;
		}, 
		false, false, false);

		currentChallengeSectionController = topSection.GetComponent<CurrentChallengeDialogSection>();
		// Waits for the top section to finish building before its callbacks are assigned.
		yield return StartCoroutine(currentChallengeSectionController.BuildChallengeOptionsWithInfo(challengeMeta, completed));

		// Checks run in this order: config availability, the game locked by DisableGame, the
		// player's unlock state, then the bundle cache. The first two just close the dialog. A
		// game the player has not unlocked returns with the dialog left open. In the other cases
		// the transition is registered as a dismissal action, so it runs only after the dialog
		// closes.
		currentChallengeSectionController.transitionToGameCallback = (gameName) =>
		{
			bool canPlay = CanPlay(gameName);

			if(!canPlay)
			{
				Trace.TraceInformation("{0} is not set to Available via config", gameName);
				OnOk();
				return;

			}

			if(lockedGame != null && lockedGame == gameName)
			{
				OnOk();
				return;
			}

			
			
			if(!PlayerProgressManager.GetInstance().HasPlayerUnlockedGame(gameName))
			{
				Trace.TraceWarning("GAME [{0}] is locked",gameName);
				return;
			}

			if(!AssetBundleManager.IsBundleCached(gameName))
			{
				// we don't have the assets, show the load bar dialog and THEN transition to the game (need to show proper progress)
				// NOTE : cancelling this dialog will now result in the challenge strip not closing (previously the challenge strip would close already because previously transition msg was fired BEFORE dialog confirmation)
				SetDismissedCallback(() => {
				// The load dialog's OK plays the select sound, disables input and transitions; its
				// cancel re-enables input and dismisses only the load dialog.
				DialogManager.GetInstance().ShowDialogInAssetBundle( "main", "prefabs/Dialogs/LoadGameDialog",  (dialog) => {
					LoadGameDialog loadGameDialog = (LoadGameDialog) dialog;
					loadGameDialog.Init(gameName);

					loadGameDialog.SetOkCallback((d)=>{
						SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_playgame_select);
						GuiWidgetManager.GetInstance().EnableInput(false);
						EventManager.OnTransitionToGame(gameName, null, ViewTransition.Type.GAME);
					});

					loadGameDialog.SetCancelCallback((d) => {
						GuiWidgetManager.GetInstance().EnableInput(true);
						DialogManager.GetInstance().DismissDialog();
					});
				});
			});
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_playgame_select);
				// we already have the bundle, just select the game
				SetDismissedCallback(() => {
					GuiWidgetManager.GetInstance().EnableInput(false);
					EventManager.OnTransitionToGame(gameName, null, ViewTransition.Type.GAME);
				});
			}

			//NOTE when play now button is clicked, dialog is getting dismissed (due to call to SetUpButtonsForFirstChallengeInNewZone)
			OnOk();
		};

		currentChallengeSectionController.OnOkCallback = (gameName) =>
		{
			OnOk();
		};

		awardsSectionController = bottomSection.GetComponent<AwardsDialogSection>();
		awardsSectionController.SetAwards(challengeMeta.ChipAward, challengeMeta.LoyaltyAward);
		// When just completed, the title gets one less than CompletedStars, so a record at 3 stars
		// passes 2.
		awardsSectionController.SetTitleText( completed ? challengeMeta.CompletedStars - 1: challengeMeta.CompletedStars );

		starController.SetStarNumber(challengeMeta, completed);
		// Marked complete only when all three stars were already earned before this showing, not
		// when this showing is the completion.
		awardsSectionController.SetChallengeComplete(!completed && challengeMeta.CompletedStars == 3);
		if( completed )
		{
			completeFX.SetActive(true);
			completeFX.GetComponent<ParticleSystem>().Play(true);
		}

		if (treatForGameView)
		{
			// In game the body is centred at the local origin.
			dialogUiRoot.transform.localPosition = Vector3.zero;

			if(completed)
			{
				var titleMesh = titleText.GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText( titleMesh, "CHALLENGE COMPLETE!");
				titleMesh.transform.localScale = new Vector3(0.8f, 0.8f, 1);

				currentChallengeSectionController.isInGame = isInGame;

				awardsSectionController.SetActionButtonText( Language.Get("DIALOG_STRIP_COLLECT") );
				awardsSectionController.RemoveSkipButton();
				awardsSectionController.RemoveCloseButton();
				awardsSectionController.RemoveOkButton();
				awardsSectionController.CenterActionButton();
				awardsSectionController.turnFxOn();

				closeButtonComp.gameObject.SetActive(false);
				awardsSectionController.actionButtonCallback = () =>
				{
					// add an icon at a position
					EffectsManager.GetInstance().SpawnChipDoobersWithClaim(new Vector3[]{awardsSectionController.getChipsLocation()}, 5, ViewManager.GetInstance().GetMainView().AddChipClaim(challengeMeta.ChipAward));
					if(challengeMeta.LoyaltyAward != 0)
					{
						EffectsManager.GetInstance().CreateLoyaltyChipsWithClaim(awardsSectionController.getLoyaltyLocation(), ViewManager.GetInstance().GetMainView().AddLoyaltyClaim(challengeMeta.LoyaltyAward), null);
					}
					SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_close_chipsrise);

					// The button and global input stay disabled for 2.5 seconds, until delayOkay
					// restores input and closes the dialog.
					awardsSectionController.actionButton.SetButtonEnabled(false);
					
					GuiWidgetManager.GetInstance().EnableInput(false);
                    
					StartCoroutine(delayOkay(2.5f));
				};
			}
			else
			{
				if (isNewChallenge)
				{
					tk2dTextMeshUtils.SetText( titleText.GetComponent<tk2dTextMesh>(), "NEW CHALLENGE");
					EventManager.OnNewChallengeSeen( challengeMeta );
				}
				else
				{
					tk2dTextMeshUtils.SetText( titleText.GetComponent<tk2dTextMesh>(), "#"+challengeMeta.ZoneChallengeIndex+" "+Language.Get("STRIP_ZONE_"+challengeMeta.ChallengeTitleLocKey).ToUpper());
				}
            
				currentChallengeSectionController.isInGame = isInGame;

				awardsSectionController.actionButtonCallback = () =>
				{
					// In both branches the active journey is set as the current one before
					// leaving. Without a cached strip bundle, the download dialog starts the
					// download instead of the transition. The active journey is named by its
					// server id, which names its bundle but for the strip's own journey
					// (_journeys/mystrip, DynamicChallenge): the journey whose data carries
					// that id stays current.
					JourneyController journeyController = MetaControllers.GetInstance().JourneyController;
					bool toActiveJourney = journeyController.isActive() && (journeyController.getCurrentJourneyData() == null || journeyController.getActiveJourney() != journeyController.getCurrentJourneyData().ServerId);
					if(AssetBundleManager.IsBundleCached("strip"))
					{
						if(toActiveJourney)
							MetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/" + MetaControllers.GetInstance().JourneyController.getActiveJourney().ToLower());

						EventManager.OnTransitionToStrip();
					}
					else
					{
						// assets aren't cached so flip to download strip warning dialog which will kick off the download
						if(toActiveJourney)
							MetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/" + MetaControllers.GetInstance().JourneyController.getActiveJourney().ToLower());

						DialogManager.GetInstance().ShowDialogInAssetBundle( "main", "Prefabs/Dialogs/Strip/DownloadStripDialog");
					}
				};

				awardsSectionController.okButtonCallback = () =>
				{
					OnClose(false);
				};

				// The skip button is hidden if any of three holds: SkipIap is empty, no store
				// product matched it, or the player is in no_skip. A log line is written only when
				// SkipIap is set.
				if(challengeMeta.SkipIap == string.Empty || skipProduct == null || !skipEnable)
				{
					if(challengeMeta.SkipIap != string.Empty)
					{
						if(skipEnable){
							Trace.TraceWarning("IAP Bundle: " + challengeMeta.SkipIap + " was not found, disabling skip button");
						}else{
							Trace.TraceInformation("Player is in no_skip group, skip button will not be shown.");
						}
					    
					}


					awardsSectionController.SetUpInProgressReelsView();
					awardsSectionController.RemoveSkipButton();
				}
				else
				{
					// The button label shows the store's formatted price next to "Skip: ".
					awardsSectionController.SetSkipButtonText("Skip: "+skipProduct.FormattedPrice);
					awardsSectionController.SetUpInProgressSkippableReelsView();
					// show skip button, associate with product type
					awardsSectionController.skipButtonCallback = () =>
					{
						BuyChallengeSkip(skipProduct);
					};
				}

				if (MetaControllers.GetInstance().JourneyController.isActive())
				{
					awardsSectionController.SetActionButtonText(Language.Get("DIALOG_JOURNEY_GO_TO_JOURNEY"));
					// With a journey active, the OK button is hidden and the action button centred
					// only when the action button has a child named "Base".
					GameObject button = GameObjectUtils.GetChildGameObjectByName(awardsSectionController.actionButton.gameObject, "Base");
					if(button != null)
					{
						awardsSectionController.okButton.gameObject.SetActive(false);
						awardsSectionController.CenterActionButton();
					}
				}
				else
					awardsSectionController.SetActionButtonText(Language.Get("DIALOG_STRIP_GO_TO_STRIP"));
			}
			
		}
		else
		{
			// Outside a game, a challenge with all three stars keeps only a centred OK button,
			// which closes the dialog.
			if(challengeMeta.CompletedStars == 3)
			{
				tk2dTextMeshUtils.SetText( titleText.GetComponent<tk2dTextMesh>(), "CHALLENGE COMPLETE!");
				awardsSectionController.okButtonCallback = () =>
				{
					OnClose(false);
				};
				awardsSectionController.RemoveCloseButton();
				awardsSectionController.RemoveSkipButton();
				awardsSectionController.RemoveActionButton();
				awardsSectionController.RemoveTitle();
				awardsSectionController.RemoveAwards();
				awardsSectionController.CenterOkButton();
			}
			else
			{
				tk2dTextMeshUtils.SetText( titleText.GetComponent<tk2dTextMesh>(), "#"+challengeMeta.ZoneChallengeIndex+" "+Language.Get("STRIP_ZONE_"+challengeMeta.ChallengeTitleLocKey).ToUpper());
				bool currentPlayerChallenge = (challengeMeta.ChallengeId == PlayerProgressManager.GetInstance().currentChallengeId);

				//For Journey verify if this tile chalenge is the one of the current journey
				if(currentPlayerChallenge && MetaControllers.GetInstance().JourneyController.isActive()){
					if(MetaControllers.GetInstance().JourneyController.getActiveJourney() != MetaControllers.GetInstance().JourneyController.getCurrentJourneyData().ServerId){
						currentPlayerChallenge = false;
					}
				}

				if (currentPlayerChallenge){
					awardsSectionController.SetActionButtonText(Language.Get("ALERT_GENERIC_OK"));
					awardsSectionController.RemoveCloseButton();
					awardsSectionController.RemoveOkButton();
					awardsSectionController.actionButtonCallback = () =>
					{
						OnOk();
					};
				}else{
					awardsSectionController.SetActionButtonText(Language.Get("DIALOG_STRIP_START"));
					awardsSectionController.RemoveSkipButton();
					awardsSectionController.RemoveOkButton();
					awardsSectionController.closeButtonCallback = () =>
					{
						OnClose(false);
					};
				}
			}

			// Replaces any action set above: for a challenge other than the player's current one,
			// and only if the player can activate it, the action button switches the active
			// challenge.
			if(challengeMeta.ChallengeId != PlayerProgressManager.GetInstance().currentChallengeId && challengeMeta.PlayerCanActivate)
			{
				awardsSectionController.actionButtonCallback = () =>
				{
					EventManager.OnChangeActiveChallenge(challengeMeta.ChallengeId);
				};
			}

			if(challengeMeta.SkipIap == string.Empty || skipProduct == null || !skipEnable)
			{
				if(challengeMeta.SkipIap != string.Empty)
				{
					Trace.TraceWarning("IAP Bundle: " + challengeMeta.SkipIap + " was not found, disabling skip button", true);
				}
				
				awardsSectionController.RemoveSkipButton();
	
				// With the skip button gone, the action button is centred only for the player's
				// current challenge.
				if(challengeMeta.ChallengeId == PlayerProgressManager.GetInstance().currentChallengeId)
				{
					awardsSectionController.CenterActionButton();
				}
			}
			else
			{
				awardsSectionController.SetSkipButtonText("Skip: "+skipProduct.FormattedPrice);

				// show skip button, associate with product type
				awardsSectionController.skipButtonCallback = () =>
				{
					BuyChallengeSkip(skipProduct);
				};
			}
		}
        
		float topSectionHeight = currentChallengeSectionController.GetSectionHeight();
		float bottomSectionHeight = awardsSectionController.GetSectionHeight();
		
		// Worked layout with a top height of 300, a bottom height of 200 and PADDING 100. Total =
		// 600, top section y = -50, bottom section y = -300 - 66.7 = -366.7. Both background
		// pieces get y scale 150; the top sits at 320 - 150 = 170 and the bottom at 320 - 300 -
		// 150 = -130. The frame height is 655.
		float totalHeight = topSectionHeight + bottomSectionHeight + PADDING;

		topSection.transform.localPosition = new Vector3(0, -PADDING / 2, -10);
		bottomSection.transform.localPosition = new Vector3(0, - topSectionHeight - PADDING / 1.5f, -10);

		backgroundTop.transform.localScale = new Vector3(backgroundTop.transform.localScale.x, totalHeight / 4, backgroundTop.transform.localScale.z);
		backgroundTop.transform.localPosition = new Vector3(backgroundTop.transform.localPosition.x, 320 - backgroundTop.transform.localScale.y, backgroundTop.transform.localPosition.z);

		backgroundBottom.transform.localScale = new Vector3(backgroundBottom.transform.localScale.x, totalHeight / 4, backgroundBottom.transform.localScale.z);
		backgroundBottom.transform.localPosition = new Vector3(backgroundBottom.transform.localPosition.x, 320 - backgroundTop.transform.localScale.y * 2 - totalHeight / 4, backgroundBottom.transform.localPosition.z);
		
		backgroundFrame.dimensions = new Vector2(backgroundFrame.dimensions.x, totalHeight + 55);

		// The caller's callback receives the fully built dialog before the animate-in coroutine
		// starts.
		if (callback != null)
		{
			callback(this);
		}

		StartCoroutine(coAnimateIn());
	}

	/// <summary>
	/// Overrides whatever action the layout assigned: the button now transitions straight to the
	/// given game, passing an extra true flag, and closes the dialog.
	/// </summary>
	public void SetUpButtonsForFirstChallengeInNewZone(string gameToReturnTo)
	{
		awardsSectionController.SetActionButtonText( Language.Get("DIALOG_STRIP_PLAY_NOW") );
		awardsSectionController.actionButtonCallback = () =>
		{
			EventManager.OnTransitionToGame(gameToReturnTo, null, ViewTransition.Type.GAME, true);
			OnOk();
		};
	}

	/// <summary>
	/// Both flags start true, and each is cleared at once when its award is zero or negative. The
	/// loop exits as soon as either flag is false, so a non-positive award on either side ends it
	/// immediately.
	/// </summary>
	private IEnumerator CollectThenCheckForNextChallenge(ChallengeProgress challengeMeta)
	{
		loyaltyDooberInProgress = true;
		chipsDooberInProgress = true;

		if(challengeMeta.LoyaltyAward <= 0)
		{
			loyaltyDooberInProgress = false;
		}
		if(challengeMeta.ChipAward <= 0)
		{
			chipsDooberInProgress = false;
		}

		while(loyaltyDooberInProgress && chipsDooberInProgress)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Matches game ids case-insensitively and returns false only when a matching card is not
	/// Available. A game with no card returns true, and if duplicate cards exist, any unavailable
	/// one returns false.
	/// </summary>
	private bool CanPlay(string gameName)
	{
		SlotsDataModel model = LiteConfigAdapter.Instance.DataModel;
		string normalizedGameName = gameName.ToLower();
		int cardLen = model.GameCardsLength;
		for(int i = 0; i < cardLen; i++)
		{
			GameCardConfig gameCard = model.GetGameCards(i);
			string normalizedGC=gameCard.GameId.ToLower();

			if(normalizedGC == normalizedGameName && gameCard.Availability != Availability.Available)
			{
				return false;
			}
		}

		return true;
	}
    
	public void DisableGame(string gameName)
	{
		lockedGame = gameName;
	}
    
	public void BackgroundTapped()
	{
		CloseDialog();
	}
    
	/// <summary>
	/// Reads the shown challenge from the top section, so it needs the build coroutine to have
	/// finished. Unlike the other analytics events here, "st1" uses the current journey rather than
	/// the active one. A cancel callback, when set, replaces the default dismissal.
	/// </summary>
	public void CloseDialog()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic);
		
		var buildParams = new Dictionary<string, string>
		{
			{"v", GetCurrentChallengeMeta().ChallengeId.ToString() },
			{ "st1", MetaControllers.GetInstance().JourneyController.getCurrentJourney()},
			{ "st2", ViewManager.GetInstance().GetTopViewName()}
		};
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Event_CloseInfo_Challenge), buildParams);

		if (cancelCallback != null)
		{
			cancelCallback(this);
		}
		else
		{
			DialogManager.GetInstance().DismissDialog();
		}
	}

	public ChallengeProgress GetCurrentChallengeMeta()
	{
		return currentChallengeSectionController.GetChallengeMeta();
	}
}
