/*
 * Shows one strip challenge as a paged dialog with its neighbours, built from three copies of the
 * same "Center" layout. PrepareLinkages clones the layout into a previous page parked at x -5500
 * and a next page parked at x +5500. ShowChallengeDialogHelper then fills the centre, previous and
 * next pages through CreateCurrentChallenge, which loads the section prefabs, sets up the buttons
 * and sizes the background. LeftButtonPressed and RightButtonPressed slide the pages, rotate the
 * three root references, and rebuild the page that was emptied. transitionToGame and the award and
 * skip callbacks leave the dialog through OnOk, OnClose or DismissDialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Analytics;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class StripChallengeDialogController : Dialog
{
	public enum ChallengeCompletionLevelEnum
	{
		NoCompletion = 0,
		Bronze = 1,
		Silver = 2,
		Gold = 3
	}

	private const float GET_APP_STORE_INFO_TIMEOUT = 10f;

	/// <summary>
	/// Vertical gap, in the layout's local units, added between and around the two sections when
	/// CreateCurrentChallenge computes the dialog height.
	/// </summary>
	private float PADDING = 100f;

	private IapProduct skipProduct;

	/// <summary>
	/// Cleared in Awake when the player's promo groups put them in the "no_skip" group of
	/// "SkipTest"; while false, every page removes its skip button.
	/// </summary>
	private bool skipEnable = true;

	private ChallengeStarController starController;

	/// <summary>
	/// Starts at 120 but is replaced by the strip state's ChallengeTotal each time
	/// ShowChallengeDialogHelper runs; it decides whether the right arrow is shown.
	/// </summary>
	private int numberOfChallenges = 120;

	public GameObject completeFX;

	/// <summary>
	/// The page currently on screen at x 0; the three page roots swap roles during navigation, so
	/// this does not always point to the original "Center" object.
	/// </summary>
	private GameObject dialogUiRoot;

	private GameObject sectionsUiRoot;

	/// <summary>
	/// Page parked at x -5500, holding the challenge before the centred one; it becomes the centre
	/// after a left move.
	/// </summary>
	private GameObject prevDialogUiRoot;

	private GameObject sectionsUiLeft;

	/// <summary>
	/// Page parked at x +5500, holding the challenge after the centred one; it becomes the centre
	/// after a right move.
	/// </summary>
	private GameObject nextDialogUiRoot;

	private GameObject sectionsUiRight;

	private GameObject leftButton;

	private GameObject rightButton;

	private GameObject backgroundTop;

	private GameObject backgroundBottom;

	private tk2dSlicedSprite backgroundFrame;

	private ScalingButton closeScalingButton;

	/// <summary>
	/// True while a page slide is running; both arrow handlers refuse input until it is cleared at
	/// the end of the slide.
	/// </summary>
	private bool moving;

	/// <summary>
	/// Points to the centre page's section after any complete show or navigation;
	/// CreateCurrentChallenge overwrites it for every page it builds, so callers restore it
	/// afterwards.
	/// </summary>
	private CurrentChallengeDialogSection currentChallengeSectionController;

	private AwardsDialogSection awardsSectionController;

	private bool loyaltyDooberInProgress;

	private bool chipsDooberInProgress;

	/// <summary>
	/// Slot game set through DisableSlotGame; choosing it in transitionToGame only closes the
	/// dialog and does not start a transition.
	/// </summary>
	private string lockedSlotGame;

	protected override void Awake()
	{
		base.Awake();
		// The dialog starts with its body scaled to zero and the built-in animate-in switched off;
		// coAnimateIn, started at the end of CreateCurrentChallenge, scales it up once content
		// exists.
		shouldAnimateIn = false;
		bodyTransform.localScale = Vector3.zero;
		List<DorveRo.Network.Models.Promo> promoGroups = PlayerProgressManager.GetInstance().GetPromoGroups();
		// Group lookup ignores case for the promo Id but compares the group name exactly.
		if (promoGroups.Any((DorveRo.Network.Models.Promo x) => "SkipTest".Equals(x.Id, StringComparison.OrdinalIgnoreCase) && x.Group == "no_skip"))
		{
			skipEnable = false;
		}
	}

	protected override void Start()
	{
		// base.Start runs with shouldAnimateIn false; the flag is restored afterwards so later
		// base behaviour sees it set.
		shouldAnimateIn = false;
		base.Start();
		shouldAnimateIn = true;
	}

	/// <summary>
	/// Must run before any page is built, because every other method depends on the roots, arrows
	/// and section anchors it resolves here.
	/// </summary>
	private void PrepareLinkages()
	{
		dialogUiRoot = GameObjectUtils.GetChildGameObjectByName(base.gameObject.transform.FindChild("Body").gameObject, "Center");
		// The centre layout is deactivated before cloning, so both clones start inactive and are
		// switched on explicitly; the centre itself stays hidden until ShowChallengeDialogHelper
		// activates it.
		dialogUiRoot.SetActive(false);
		prevDialogUiRoot = UnityEngine.Object.Instantiate(dialogUiRoot);
		prevDialogUiRoot.transform.parent = dialogUiRoot.transform.parent;
		prevDialogUiRoot.transform.localPosition = Vector3.zero;
		prevDialogUiRoot.transform.localScale = Vector3.one;
		// The -5500 and +5500 offsets are the same parking positions that the slide tweens in
		// LeftButtonPressed and RightButtonPressed move pages to and from.
		prevDialogUiRoot.transform.localPosition = new Vector3(-5500f, 0f, 0f);
		prevDialogUiRoot.SetActive(true);
		nextDialogUiRoot = UnityEngine.Object.Instantiate(dialogUiRoot);
		nextDialogUiRoot.transform.parent = dialogUiRoot.transform.parent;
		nextDialogUiRoot.transform.localPosition = Vector3.zero;
		nextDialogUiRoot.transform.localScale = Vector3.one;
		nextDialogUiRoot.transform.localPosition = new Vector3(5500f, 0f, 0f);
		nextDialogUiRoot.SetActive(true);
		leftButton = GameObjectUtils.GetChildGameObjectByName(base.gameObject.transform.FindChild("Body").gameObject, "NP-leftButton");
		rightButton = GameObjectUtils.GetChildGameObjectByName(base.gameObject.transform.FindChild("Body").gameObject, "NP-rightButton");
		// Only the centre page's close button is wired, so it sends "CloseDialog" to this object;
		// updateLinksForDialogs rewires it after each slide.
		closeScalingButton = GameObjectUtils.GetChildGameObjectByName(dialogUiRoot, "NP-closeButton").GetComponent<ScalingButton>();
		closeScalingButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
		closeScalingButton.targetObject = base.gameObject;
		closeScalingButton.messageName = "CloseDialog";
		closeScalingButton.ClearButtonPressedEvent();
		sectionsUiRoot = GameObjectUtils.GetChildGameObjectByName(dialogUiRoot, "SectionsAnchor");
		sectionsUiLeft = GameObjectUtils.GetChildGameObjectByName(prevDialogUiRoot, "SectionsAnchor");
		sectionsUiRight = GameObjectUtils.GetChildGameObjectByName(nextDialogUiRoot, "SectionsAnchor");
	}

	/// <summary>
	/// Does nothing when no progress record exists for the id. Otherwise completed is true only for
	/// exactly 3 stars, although CreateCurrentChallenge later recomputes that flag itself.
	/// </summary>
	public void ShowChallengeDialogWithChallengeId(int challengeId, bool treatForGameView = false, Action<Dialog> callback = null)
	{
		DorveRo.Network.Models.Challenges.ChallengeProgress metaForChallengeId = PlayerProgressManager.GetInstance().GetMetaForChallengeId(challengeId);
		if (metaForChallengeId != null)
		{
			bool completed = metaForChallengeId.CompletedStars == 3;
			ShowChallengeDialogWithChallengeMeta(metaForChallengeId, treatForGameView, completed, callback);
		}
	}

	private void ShowChallengeDialogWithChallengeMeta(DorveRo.Network.Models.Challenges.ChallengeProgress challengeMeta, bool treatForGameView = false, bool completed = false, Action<Dialog> callback = null, bool isNewChallenge = false)
	{
		PrepareLinkages();
		if (challengeMeta != null)
		{
			StartCoroutine(ShowChallengeDialogHelper(challengeMeta, treatForGameView, completed, callback, isNewChallenge));
		}
	}

	/// <summary>
	/// The wait uses TimeManager's DeltaTime, the frame's real time, so a paused game time does
	/// not postpone the close.
	/// </summary>
	private IEnumerator delayOkay(float delayTime)
	{
		float elapsedTime = 0f;
		while (elapsedTime < delayTime)
		{
			yield return null;
			elapsedTime += TimeManager.GetInstance().DeltaTime;
		}
		GuiWidgetManager.GetInstance().EnableInput(true);
		OnOk();
	}

	private void BuyChallengeSkip()
	{
		// Of the two delegates, the first is empty; the second queues a dismissal callback that
		// raises the skipped event and rechecks the suppress queue, then dismisses this dialog.
		IAPPurchaser.BuyChallengeSkip(skipProduct, delegate
		{
		}, delegate
		{
			SetDismissedCallback(delegate
			{
				EventManager.OnChallengeSkipped();
				GlobalEventManager.GetInstance().CheckSupressQueue();
			});
			DialogManager.GetInstance().DismissDialog();
		});
		// Records the store-view source before logging, with v = the player's current challenge
		// id, st1 = active journey, st2 = top view name.
		AnalyticsConfig.LastStoreViewSource = "Challenge_Skip";
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeSkipClicked), new Dictionary<string, string>
		{
			{
				"v",
				PlayerProgressManager.GetInstance().currentChallengeId.ToString()
			},
			{
				"st1",
				MetaControllers.GetInstance().JourneyController.getActiveJourney()
			},
			{
				"st2",
				ViewManager.GetInstance().GetTopViewName()
			}
		});
	}

	/// <summary>
	/// Builds the centre page first and then the neighbours. Each CreateCurrentChallenge call
	/// overwrites the section fields, so the centre's controllers are saved in the temp variables
	/// and put back at the end. callback is passed to all three builds, and each build invokes it
	/// and starts coAnimateIn once.
	/// </summary>
	private IEnumerator ShowChallengeDialogHelper(DorveRo.Network.Models.Challenges.ChallengeProgress challengeMeta, bool treatForGameView, bool completed = false, Action<Dialog> callback = null, bool isNewChallenge = false)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_appear, 0.5f, 0f, false, true, null, null);
		// Refreshes the challenge total before the right-arrow checks below use it.
		numberOfChallenges = PlayerProgressManager.GetInstance().currentStripState.ChallengeTotal;
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeDialogShown), new Dictionary<string, string>
		{
			{
				"st1",
				MetaControllers.GetInstance().JourneyController.getCurrentJourney()
			},
			{
				"st2",
				ViewManager.GetInstance().GetTopViewName()
			},
			{
				"v",
				challengeMeta.ChallengeId.ToString()
			}
		});
		dialogUiRoot.SetActive(true);
		// The completion particles follow the centred challenge only: they play for 3 stars and
		// stop and hide otherwise.
		if (challengeMeta.CompletedStars == 3)
		{
			completeFX.SetActive(true);
			completeFX.GetComponent<ParticleSystem>().Play(true);
		}
		else
		{
			completeFX.GetComponent<ParticleSystem>().Stop();
			completeFX.SetActive(false);
		}
		yield return StartCoroutine(CreateCurrentChallenge(challengeMeta, treatForGameView, completed, callback, isNewChallenge, sectionsUiRoot));
		CurrentChallengeDialogSection tempCurChallenge = currentChallengeSectionController;
		AwardsDialogSection tempAwards = awardsSectionController;
		// Challenge ids start at 1, so a previous page is attempted only above 1; for challenge 1,
		// or a missing record, the left arrow and previous page keep their prior state.
		if (challengeMeta.ChallengeId > 1)
		{
			DorveRo.Network.Models.Challenges.ChallengeProgress prevChallenge = PlayerProgressManager.GetInstance().GetMetaForChallengeId(challengeMeta.ChallengeId - 1);
			if (prevChallenge != null)
			{
				yield return StartCoroutine(CreateCurrentChallenge(prevChallenge, treatForGameView, completed, callback, isNewChallenge, sectionsUiLeft));
				leftButton.SetActive(true);
				prevDialogUiRoot.SetActive(true);
			}
		}
		DorveRo.Network.Models.Challenges.ChallengeProgress nextChallenge = PlayerProgressManager.GetInstance().GetMetaForChallengeId(challengeMeta.ChallengeId + 1);
		ScalingButton button = rightButton.GetComponent<ScalingButton>();
		if (nextChallenge != null)
		{
			yield return StartCoroutine(CreateCurrentChallenge(nextChallenge, treatForGameView, completed, callback, isNewChallenge, sectionsUiRight));
			// Example with a total of 120: centring challenge 119 with 120 present shows the arrow
			// because 120 <= 120.
			rightButton.SetActive(challengeMeta.ChallengeId + 1 <= numberOfChallenges);
			button.SetButtonEnabled(true);
			rightButton.transform.localPosition = new Vector3(rightButton.transform.localPosition.x, rightButton.transform.localPosition.y, 1f);
			nextDialogUiRoot.SetActive(true);
		}
		else
		{
			// With no next record the arrow stays visible only when id + 1 <= total - 1, but it is
			// disabled, pushed back to z 2 and its background moved to the main layer.
			rightButton.SetActive(challengeMeta.ChallengeId + 1 <= numberOfChallenges - 1);
			button.SetButtonEnabled(false);
			rightButton.transform.localPosition = new Vector3(rightButton.transform.localPosition.x, rightButton.transform.localPosition.y, 2f);
			rightButton.transform.FindChild("Base/Background").gameObject.layer = CommonConfig.LAYER_INDEX_MAIN;
		}
		currentChallengeSectionController = tempCurChallenge;
		awardsSectionController = tempAwards;
	}

	/// <summary>
	/// Replaces the centre page's action button with "play now", which starts a transition to
	/// gameToReturnTo, re-enables input and closes. awardsSectionController must already be set by
	/// a finished build.
	/// </summary>
	public void SetUpButtonsForFirstChallengeInNewZone(string gameToReturnTo)
	{
		awardsSectionController.SetActionButtonText(Language.Get("DIALOG_STRIP_PLAY_NOW"));
		awardsSectionController.actionButtonCallback = delegate
		{
			EventManager.OnTransitionToGame(gameToReturnTo, null, ViewTransition.Type.GAME, true);
			GuiWidgetManager.GetInstance().EnableInput(true);
			OnOk();
		};
	}

	/// <summary>
	/// Sets a flag for each award type; a flag is cleared at once when its award is zero or less,
	/// and the loop yields a frame at a time while both flags remain true.
	/// </summary>
	private IEnumerator CollectThenCheckForNextChallenge(DorveRo.Network.Models.Challenges.ChallengeProgress challengeMeta)
	{
		loyaltyDooberInProgress = true;
		chipsDooberInProgress = true;
		if (challengeMeta.LoyaltyAward <= 0)
		{
			loyaltyDooberInProgress = false;
		}
		if (challengeMeta.ChipAward <= 0)
		{
			chipsDooberInProgress = false;
		}
		while (loyaltyDooberInProgress && chipsDooberInProgress)
		{
			yield return null;
		}
	}

	public void DisableSlotGame(string gameName)
	{
		lockedSlotGame = gameName;
	}

	public void BackgroundTapped()
	{
		CloseDialog();
	}

	/// <summary>
	/// Logs the close with the centred challenge id, so currentChallengeSectionController must be
	/// set. A cancel callback, when present, replaces the default dismissal.
	/// </summary>
	public void CloseDialog()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic, 0.5f, 0f, false, true, null, null);
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeDialogClosed), new Dictionary<string, string>
		{
			{
				"st1",
				MetaControllers.GetInstance().JourneyController.getCurrentJourney()
			},
			{
				"st2",
				ViewManager.GetInstance().GetTopViewName()
			},
			{
				"v",
				GetCurrentChallengeMeta().ChallengeId.ToString()
			}
		});
		if (cancelCallback != null)
		{
			cancelCallback(this);
		}
		else
		{
			DialogManager.GetInstance().DismissDialog();
		}
	}

	public DorveRo.Network.Models.Challenges.ChallengeProgress GetCurrentChallengeMeta()
	{
		return currentChallengeSectionController.GetChallengeMeta();
	}

	/// <summary>
	/// Builds one page under parentUI. It loads the top and bottom section prefabs, configures
	/// titles, buttons and callbacks by view mode and progress, then sizes the page around the
	/// sections. It writes the shared section, star and background fields for this page. After each
	/// asynchronous step it stops if the dialog has been destroyed; Unity reports a destroyed
	/// object as equal to null.
	/// </summary>
	private IEnumerator CreateCurrentChallenge(DorveRo.Network.Models.Challenges.ChallengeProgress challengeMeta, bool treatForGameView, bool completed = false, Action<Dialog> callback = null, bool isNewChallenge = false, GameObject parentUI = null)
	{
		int numStars = challengeMeta.CompletedStars;
		// Star banner, title and background pieces are looked up under parentUI's parent, so each
		// of the three page copies uses its own objects.
		starController = (ChallengeStarController)GameObjectUtils.GetChildGameObjectByName(parentUI.transform.parent.gameObject, "StarsBanner").GetComponent("ChallengeStarController");
		JourneyController journeyController = MetaControllers.GetInstance().JourneyController;
		// Overrides the completed argument, so completion always follows CompletedStars == 3.
		completed = challengeMeta.CompletedStars == 3;
		GameObject topSection = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Dialogs/Challenges/ChallengeDialogSections/CurrentChallengeDialogSection", delegate(GameObject go)
		{
			topSection = UnityEngine.Object.Instantiate(go, Vector3.zero, Quaternion.identity);
			topSection.transform.parent = parentUI.transform;
			topSection.transform.localScale = Vector3.one;
		}, false, false, false, true);
		if (this == null)
		{
			yield break;
		}
		GameObject challengeTitleText = GameObjectUtils.GetChildGameObjectByName(parentUI.transform.parent.gameObject, "NP-titleText");
		backgroundTop = GameObjectUtils.GetChildGameObjectByName(parentUI.transform.parent.gameObject, "NP-backgroundTop");
		backgroundBottom = GameObjectUtils.GetChildGameObjectByName(parentUI.transform.parent.gameObject, "NP-backgroundBottom");
		backgroundFrame = GameObjectUtils.GetChildGameObjectByName(parentUI.transform.parent.gameObject, "NP-dialogFrame").GetComponent<tk2dSlicedSprite>();
		GameObject bottomSection = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Dialogs/Challenges/ChallengeDialogSections/AwardsChallengeDialogSection", delegate(GameObject go)
		{
			bottomSection = UnityEngine.Object.Instantiate(go, Vector3.zero, Quaternion.identity);
			bottomSection.transform.parent = parentUI.transform;
			bottomSection.transform.localScale = Vector3.one;
		}, false, false, false, true);
		if (this == null)
		{
			yield break;
		}
		currentChallengeSectionController = topSection.GetComponent<CurrentChallengeDialogSection>();
		// The options must finish building before the transition callback is attached and before
		// GetSectionHeight is read during layout.
		yield return StartCoroutine(currentChallengeSectionController.BuildChallengeOptionsWithInfo(challengeMeta, completed));
		if (this == null)
		{
			yield break;
		}
		currentChallengeSectionController.transitionToGameCallback = delegate(string slotGameName)
		{
			transitionToGame(slotGameName);
		};
		awardsSectionController = bottomSection.GetComponent<AwardsDialogSection>();
		awardsSectionController.SetAwards(challengeMeta.ChipAward, challengeMeta.LoyaltyAward);
		awardsSectionController.SetTitleText(numStars);
		starController.SetStarNumber(challengeMeta);
		awardsSectionController.SetChallengeComplete(numStars == 3);
		// Game-view mode re-centres the root and offers either collecting a finished challenge or
		// going to the strip. The other branch handles browsing from the strip.
		if (treatForGameView)
		{
			dialogUiRoot.transform.localPosition = Vector3.zero;
			if (completed)
			{
				tk2dTextMesh titleMesh = challengeTitleText.GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(titleMesh, "CHALLENGE COMPLETE!");
				titleMesh.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
				awardsSectionController.SetActionButtonText(Language.Get("DIALOG_STRIP_COLLECT"));
				awardsSectionController.RemoveSkipButton();
				awardsSectionController.RemoveCloseButton();
				awardsSectionController.RemoveOkButton();
				awardsSectionController.CenterActionButton();
				awardsSectionController.turnFxOn();
				closeButtonComp.gameObject.SetActive(false);
				// Collect claims the chip award, plus loyalty only when it is non-zero, then
				// disables the button and all input. delayOkay waits 2.5 seconds, restores input
				// and closes through OnOk.
				awardsSectionController.actionButtonCallback = delegate
				{
					EffectsManager.GetInstance().SpawnChipDoobersWithClaim(new Vector3[]
					{
						awardsSectionController.getChipsLocation()
					}, 5L, ViewManager.GetInstance().GetMainView().AddChipClaim(challengeMeta.ChipAward));
					if (challengeMeta.LoyaltyAward != 0L)
					{
						EffectsManager.GetInstance().CreateLoyaltyChipsWithClaim(awardsSectionController.getLoyaltyLocation(), ViewManager.GetInstance().GetMainView().AddLoyaltyClaim(challengeMeta.LoyaltyAward));
					}
					SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_close_chipsrise, 0.5f, 0f, false, true, null, null);
					awardsSectionController.actionButton.SetButtonEnabled(false);
					GuiWidgetManager.GetInstance().EnableInput(false);
					StartCoroutine(delayOkay(2.5f));
				};
			}
			else
			{
				if (isNewChallenge)
				{
					tk2dTextMeshUtils.SetText(challengeTitleText.GetComponent<tk2dTextMesh>(), "NEW CHALLENGE");
				}
				else
				{
					tk2dTextMeshUtils.SetText(challengeTitleText.GetComponent<tk2dTextMesh>(), Language.Get("STRIP_ZONE_" + challengeMeta.ChallengeTitleLocKey).ToUpper() + " #" + challengeMeta.ZoneChallengeIndex);
				}
				awardsSectionController.SetActionButtonText(Language.Get("DIALOG_STRIP_GO_TO_STRIP"));
				awardsSectionController.actionButtonCallback = delegate
				{
					// Goes straight to the strip only when its bundle is cached; otherwise it
					// shows the download dialog and leaves this dialog open.
					if (AssetBundleManager.IsBundleCached("strip"))
					{
						EventManager.OnTransitionToStrip();
					}
					else
					{
						DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/Strip/DownloadStripDialog", null, DialogManager.DialogTagEnum.None, null);
					}
				};
				awardsSectionController.okButtonCallback = delegate
				{
					OnClose(false);
				};
				// The skip button is kept only when the challenge names a skip IAP, skipProduct is
				// set and skipping is enabled. The warning is logged only when an IAP is named and
				// skipping is enabled but the product is missing.
				if (string.IsNullOrEmpty(challengeMeta.SkipIap) || skipProduct == null || !skipEnable)
				{
					if (!string.IsNullOrEmpty(challengeMeta.SkipIap) && skipEnable)
					{
						Trace.TraceWarning("IAP Bundle: " + challengeMeta.SkipIap + " was not found, disabling skip button");
					}
					awardsSectionController.SetUpInProgressReelsView();
					awardsSectionController.RemoveSkipButton();
				}
				else
				{
					awardsSectionController.SetSkipButtonText("Skip: " + skipProduct.FormattedPrice);
					awardsSectionController.SetUpInProgressSkippableReelsView();
					awardsSectionController.skipButtonCallback = delegate
					{
						BuyChallengeSkip();
					};
				}
			}
		}
		else
		{
			// When no journey controller exists both ids become empty strings, but isActive below
			// is still called on it.
			string activeJourney = (journeyController != null) ? journeyController.getActiveJourney() : string.Empty;
			string activeServerJourney = (journeyController != null) ? journeyController.getCurrentJourneyData().ServerId : string.Empty;
			// Browsing counts as the current journey only when a journey is active and its id
			// equals the server id of the current journey data.
			bool isCurrentJourney = journeyController.isActive() && activeJourney == activeServerJourney;
			PlayerProgressManager progressManager = PlayerProgressManager.GetInstance();
			// Falls back to 0 without a progress manager; no challenge id is 0, so no challenge
			// then counts as the player's current one.
			int challengeID = (progressManager != null) ? progressManager.currentChallengeId : 0;
			// A finished challenge keeps only a centred OK button; title, awards, action, skip and
			// close buttons are removed.
			if (numStars == 3)
			{
				tk2dTextMeshUtils.SetText(challengeTitleText.GetComponent<tk2dTextMesh>(), "CHALLENGE COMPLETE!");
				awardsSectionController.okButtonCallback = delegate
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
				tk2dTextMeshUtils.SetText(challengeTitleText.GetComponent<tk2dTextMesh>(), "#" + challengeMeta.ZoneChallengeIndex + " " + Language.Get("STRIP_ZONE_" + challengeMeta.ChallengeTitleLocKey).ToUpper());
				bool challengeIDsMatch = challengeMeta.ChallengeId == challengeID;
				bool shouldSkip = !string.IsNullOrEmpty(challengeMeta.SkipIap);
				// A challenge counts as the player's own when it is the current challenge or has a
				// skip IAP, and only while its journey is the current one. Example: challenge 7
				// while the current id is 5, with no skip IAP, gets "start" and a close button.
				bool isCurrentPlayerChallenge = challengeIDsMatch || shouldSkip;
				if (isCurrentPlayerChallenge && !isCurrentJourney)
				{
					isCurrentPlayerChallenge = false;
				}
				if (isCurrentPlayerChallenge)
				{
					awardsSectionController.SetActionButtonText(Language.Get("ALERT_GENERIC_OK"));
					awardsSectionController.RemoveCloseButton();
					awardsSectionController.RemoveOkButton();
					awardsSectionController.actionButtonCallback = delegate
					{
						GuiWidgetManager.GetInstance().EnableInput(true);
						OnOk();
					};
				}
				else
				{
					awardsSectionController.SetActionButtonText(Language.Get("DIALOG_STRIP_START"));
					awardsSectionController.RemoveSkipButton();
					awardsSectionController.RemoveOkButton();
					awardsSectionController.closeButtonCallback = delegate
					{
						GuiWidgetManager.GetInstance().EnableInput(true);
						OnClose(false);
					};
				}
			}
			// For any challenge that is not the active one in the current journey, and that the
			// player can activate, the action button is rebound to make it active. This replaces
			// callbacks set above.
			if (challengeMeta.ChallengeId != challengeID || !isCurrentJourney)
			{
				if (challengeMeta.PlayerCanActivate)
				{
					awardsSectionController.actionButtonCallback = delegate
					{
						// Every button in the dialog is disabled first, so the switch cannot be
						// triggered twice.
						ScalingButton[] buttons = GetComponentsInChildren<ScalingButton>();
						foreach (ScalingButton scalingButton in buttons)
						{
							scalingButton.SetButtonEnabled(false);
						}
						SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_epic_window_appear);
						// The goal read is always the one at index 1, so CurrentGoals must contain
						// at least two entries.
						int index = Convert.ToInt32(1);
						DorveRo.Network.Models.Challenges.ChallengeProgress metaForChallengeId = progressManager.GetMetaForChallengeId(challengeMeta.ChallengeId);
						string actionId = metaForChallengeId.CurrentGoals[index].ActionId;
						EventManager.OnChangeActiveChallengeMultiChoice(challengeMeta.ChallengeId, actionId);
					};
				}
			}
			if (string.IsNullOrEmpty(challengeMeta.SkipIap) || skipProduct == null || !skipEnable)
			{
				if (!string.IsNullOrEmpty(challengeMeta.SkipIap) && skipEnable)
				{
					Trace.TraceWarning("IAP Bundle: " + challengeMeta.SkipIap + " was not found, disabling skip button");
				}
				awardsSectionController.RemoveSkipButton();
				// With no skip button, the action button is centred only for the player's current
				// challenge in the current journey.
				if (challengeMeta.ChallengeId == progressManager.currentChallengeId && isCurrentJourney)
				{
					awardsSectionController.CenterActionButton();
				}
			}
			else
			{
				awardsSectionController.SetSkipButtonText("Skip: " + skipProduct.FormattedPrice);
				awardsSectionController.skipButtonCallback = delegate
				{
					BuyChallengeSkip();
				};
			}
		}
		// Stacks the sections and scales the backgrounds to fit them. Example with a top height of
		// 300, a bottom height of 200 and PADDING 100: total is 600. The top section goes to y -50
		// and the bottom to y -366.7. Each background half is scaled to 150, the top placed at y
		// 170 and the bottom at 320 - 300 - 150 = -130. The frame becomes 655 high.
		float topSectionHeight = currentChallengeSectionController.GetSectionHeight();
		float bottomSectionHeight = awardsSectionController.GetSectionHeight();
		float totalHeight = topSectionHeight + bottomSectionHeight + PADDING;
		topSection.transform.localPosition = new Vector3(0f, (0f - PADDING) / 2f, -10f);
		bottomSection.transform.localPosition = new Vector3(0f, 0f - topSectionHeight - PADDING / 1.5f, -10f);
		backgroundTop.transform.localScale = new Vector3(backgroundTop.transform.localScale.x, totalHeight / 4f, backgroundTop.transform.localScale.z);
		backgroundTop.transform.localPosition = new Vector3(backgroundTop.transform.localPosition.x, 320f - backgroundTop.transform.localScale.y, backgroundTop.transform.localPosition.z);
		backgroundBottom.transform.localScale = new Vector3(backgroundBottom.transform.localScale.x, totalHeight / 4f, backgroundBottom.transform.localScale.z);
		backgroundBottom.transform.localPosition = new Vector3(backgroundBottom.transform.localPosition.x, 320f - backgroundTop.transform.localScale.y * 2f - totalHeight / 4f, backgroundBottom.transform.localPosition.z);
		backgroundFrame.dimensions = new Vector2(backgroundFrame.dimensions.x, totalHeight + 55f);
		// Runs at the end of every build, including neighbour builds, once the page is fully laid
		// out.
		if (callback != null)
		{
			callback(this);
		}
		StartCoroutine(coAnimateIn());
	}

	/// <summary>
	/// Slides one step back. Refused with an error sound while a slide is running, when no previous
	/// page is active, or when challenge 1 is centred.
	/// </summary>
	public IEnumerator LeftButtonPressed()
	{
		CurrentChallengeDialogSection curChallenge = sectionsUiRoot.GetComponentInChildren<CurrentChallengeDialogSection>();
		if (moving || !prevDialogUiRoot.activeInHierarchy || curChallenge.GetChallengeMeta().ChallengeId == 1)
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_selection_error);
			yield break;
		}
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic);
		// Moving left always leaves a page on the right, so the right arrow is re-enabled and
		// brought forward.
		rightButton.SetActive(true);
		rightButton.transform.FindChild("Base/Background").gameObject.layer = CommonConfig.LAYER_INDEX_TOPUI;
		ScalingButton button = rightButton.GetComponent<ScalingButton>();
		button.SetButtonEnabled(true);
		rightButton.transform.localPosition = new Vector3(rightButton.transform.localPosition.x, rightButton.transform.localPosition.y, 1f);
		curChallenge = GameObjectUtils.GetChildGameObjectByName(prevDialogUiRoot, "SectionsAnchor").GetComponentInChildren<CurrentChallengeDialogSection>();
		// Looks two steps back: the previous page's id minus 1 is the challenge that the new
		// previous page will need.
		DorveRo.Network.Models.Challenges.ChallengeProgress challenge = PlayerProgressManager.GetInstance().GetMetaForChallengeId(curChallenge.GetChallengeMeta().ChallengeId - 1);
		if (challenge != null && challenge.ChallengeId > 0)
		{
			leftButton.SetActive(true);
		}
		else
		{
			leftButton.SetActive(false);
		}
		moving = true;
		// The centre slides off to +5500 and the previous page slides in over 0.3 seconds. The
		// next page is snapped to -5500, where it will be reused as the new previous page.
		dialogUiRoot.transform.localPositionTo(0.3f, new Vector3(5500f, 0f, 0f)).easeType = GoEaseType.QuintInOut;
		prevDialogUiRoot.transform.localPositionTo(0.3f, new Vector3(0f, 0f, 0f)).easeType = GoEaseType.QuintInOut;
		nextDialogUiRoot.transform.localPosition = new Vector3(-5500f, 0f, 0f);
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_cards_in);
		yield return new WaitForSeconds(0.3f);
		if (this == null)
		{
			yield break;
		}
		// Rotates the roles after the slide: the old previous becomes the centre, the old centre
		// becomes next, and the old next becomes previous.
		GameObject temp = nextDialogUiRoot;
		nextDialogUiRoot = dialogUiRoot;
		dialogUiRoot = temp;
		temp = prevDialogUiRoot;
		prevDialogUiRoot = dialogUiRoot;
		dialogUiRoot = temp;
		updateLinksForDialogs();
		// sectionsUiLeft now belongs to the recycled page, so its old sections are destroyed
		// before the new previous challenge is built into it.
		foreach (Transform child in sectionsUiLeft.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		if (challenge != null && challenge.ChallengeId > 0)
		{
			prevDialogUiRoot.SetActive(true);
			yield return StartCoroutine(CreateCurrentChallenge(challenge, false, false, null, false, sectionsUiLeft));
		}
		else
		{
			prevDialogUiRoot.SetActive(false);
		}
		if (this == null)
		{
			yield break;
		}
		// curChallenge was read from the page that is now centred, so the field is reset after
		// CreateCurrentChallenge overwrote it.
		currentChallengeSectionController = curChallenge;
		DorveRo.Network.Models.Challenges.ChallengeProgress currentChallenge = PlayerProgressManager.GetInstance().GetMetaForChallengeId(curChallenge.GetChallengeMeta().ChallengeId);
		if (currentChallenge.CompletedStars == 3)
		{
			completeFX.SetActive(true);
			completeFX.GetComponent<ParticleSystem>().Play(true);
		}
		else
		{
			completeFX.GetComponent<ParticleSystem>().Stop();
			completeFX.SetActive(false);
		}
		moving = false;
	}

	/// <summary>
	/// Slides one step forward, mirroring LeftButtonPressed. It is refused only while moving or
	/// when no next page is active.
	/// </summary>
	public IEnumerator RightButtonPressed()
	{
		if (moving || !nextDialogUiRoot.activeInHierarchy)
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_selection_error);
			yield break;
		}
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic);
		leftButton.SetActive(true);
		CurrentChallengeDialogSection curChallenge = GameObjectUtils.GetChildGameObjectByName(nextDialogUiRoot, "SectionsAnchor").GetComponentInChildren<CurrentChallengeDialogSection>();
		DorveRo.Network.Models.Challenges.ChallengeProgress challenge = PlayerProgressManager.GetInstance().GetMetaForChallengeId(curChallenge.GetChallengeMeta().ChallengeId + 1);
		// The arrow stays visible while the new centre's id + 1 is within the total. It is raised
		// to z 1 on the top UI layer when a following record exists, and dropped to z 2 on the
		// main layer otherwise.
		rightButton.SetActive(curChallenge.GetChallengeMeta().ChallengeId + 1 <= numberOfChallenges);
		if (challenge != null)
		{
			rightButton.transform.FindChild("Base/Background").gameObject.layer = CommonConfig.LAYER_INDEX_TOPUI;
			rightButton.transform.localPosition = new Vector3(rightButton.transform.localPosition.x, rightButton.transform.localPosition.y, 1f);
		}
		else
		{
			rightButton.transform.FindChild("Base/Background").gameObject.layer = CommonConfig.LAYER_INDEX_MAIN;
			rightButton.transform.localPosition = new Vector3(rightButton.transform.localPosition.x, rightButton.transform.localPosition.y, 2f);
		}
		moving = true;
		// The centre slides to -5500 and next slides to 0. The previous page is snapped to +5500
		// so it can be reused as the new next page.
		dialogUiRoot.transform.localPositionTo(0.3f, new Vector3(-5500f, 0f, 0f)).easeType = GoEaseType.QuintInOut;
		nextDialogUiRoot.transform.localPositionTo(0.3f, new Vector3(0f, 0f, 0f)).easeType = GoEaseType.QuintInOut;
		prevDialogUiRoot.transform.localPosition = new Vector3(5500f, 0f, 0f);
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_cards_in);
		yield return new WaitForSeconds(0.3f);
		if (this == null)
		{
			yield break;
		}
		// Rotates the roles after the slide: the old centre becomes previous, the old next becomes
		// the centre, and the old previous becomes next.
		GameObject temp = dialogUiRoot;
		dialogUiRoot = prevDialogUiRoot;
		prevDialogUiRoot = temp;
		temp = dialogUiRoot;
		dialogUiRoot = nextDialogUiRoot;
		nextDialogUiRoot = temp;
		updateLinksForDialogs();
		foreach (Transform child in sectionsUiRight.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		if (challenge != null)
		{
			rightButton.SetActive(true);
			nextDialogUiRoot.SetActive(true);
			yield return StartCoroutine(CreateCurrentChallenge(challenge, false, false, null, false, sectionsUiRight));
		}
		else
		{
			// At the end of the strip the arrow is disabled and the spare page stays hidden.
			ScalingButton button = rightButton.GetComponent<ScalingButton>();
			button.SetButtonEnabled(false);
			nextDialogUiRoot.SetActive(false);
		}
		currentChallengeSectionController = curChallenge;
		if (this == null)
		{
			yield break;
		}
		DorveRo.Network.Models.Challenges.ChallengeProgress currentChallenge = PlayerProgressManager.GetInstance().GetMetaForChallengeId(curChallenge.GetChallengeMeta().ChallengeId);
		if (currentChallenge.CompletedStars == 3)
		{
			completeFX.SetActive(true);
			completeFX.GetComponent<ParticleSystem>().Play(true);
		}
		else
		{
			completeFX.GetComponent<ParticleSystem>().Stop();
			completeFX.SetActive(false);
		}
		moving = false;
	}

	/// <summary>
	/// Re-resolves the three section anchors and rewires the close button after the root fields
	/// rotate. Without it, builds and closes would target the pages' old roles.
	/// </summary>
	private void updateLinksForDialogs()
	{
		sectionsUiRoot = GameObjectUtils.GetChildGameObjectByName(dialogUiRoot, "SectionsAnchor");
		sectionsUiLeft = GameObjectUtils.GetChildGameObjectByName(prevDialogUiRoot, "SectionsAnchor");
		sectionsUiRight = GameObjectUtils.GetChildGameObjectByName(nextDialogUiRoot, "SectionsAnchor");
		closeScalingButton = GameObjectUtils.GetChildGameObjectByName(dialogUiRoot, "NP-closeButton").GetComponent<ScalingButton>();
		closeScalingButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
		closeScalingButton.targetObject = base.gameObject;
		closeScalingButton.messageName = "CloseDialog";
		closeScalingButton.ClearButtonPressedEvent();
	}

	protected override IEnumerator coAnimateIn()
	{
		// Layers are set and game time is paused before the body scales from zero to full size
		// with a BackOut ease. OnAnimateInComplete runs only after the tween finishes, or at once
		// if there is no body.
		SetLayerForDialogItems(base.gameObject);
		EventManager.OnDialogOpened(this);
		TimeManager.GetInstance().PauseGameTime();
		if (shouldShowAlphaMask)
		{
			if (spriteAlphaMask != null)
			{
				StartCoroutine(spriteAlphaMask.AlphaTweenTo(1f, ConfigManager.Config.DIALOG_SCALE_INTERVAL));
			}
			if (tk2dSpriteAlphaMask != null)
			{
				StartCoroutine(tk2dSpriteAlphaMask.AlphaTweenTo(1f, ConfigManager.Config.DIALOG_SCALE_INTERVAL));
			}
		}
		if (bodyTransform != null)
		{
			GoTween tween = bodyTransform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, Vector3.one);
			tween.easeType = GoEaseType.BackOut;
			EffectsManager.GetInstance().ForceTweenPlay(tween);
			yield return StartCoroutine(tween.waitForCompletion());
		}
		OnAnimateInComplete();
	}

	public override void OnDeactivated(bool animateOut)
	{
		// The two side copies are hidden before the base deactivation runs.
		prevDialogUiRoot.SetActive(false);
		nextDialogUiRoot.SetActive(false);
		base.OnDeactivated(animateOut);
	}

	/// <summary>
	/// The chosen game is handled in this order: locked game, then not unlocked, then bundle not
	/// cached, then cached. A locked game only closes the dialog, and a game the player has not
	/// unlocked does nothing. Otherwise the transition is queued as a dismissal callback, so it
	/// starts only after OnOk closes this dialog.
	/// </summary>
	public void transitionToGame(string slotGameName)
	{
		currentChallengeSectionController.isInGame = false;
		if (lockedSlotGame != null && lockedSlotGame == slotGameName)
		{
			GuiWidgetManager.GetInstance().EnableInput(true);
			OnOk();
			return;
		}
		if (!PlayerProgressManager.GetInstance().HasPlayerUnlockedGame(slotGameName))
		{
			return;
		}
		if (!AssetBundleManager.IsBundleCached(slotGameName))
		{
			// An uncached game opens the load dialog after dismissal. Its OK starts the transition
			// with input disabled, and its cancel restores input and dismisses it.
			SetDismissedCallback(delegate
			{
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/LoadGameDialog", delegate(Dialog dialog)
				{
					string gameName = slotGameName;
					LoadGameDialog loadGameDialog = (LoadGameDialog)dialog;
					loadGameDialog.Init(slotGameName);
					loadGameDialog.SetOkCallback(delegate
					{
						SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_playgame_select, 0.5f, 0f, false, true, null, null);
						GuiWidgetManager.GetInstance().EnableInput(false);
						EventManager.OnTransitionToGame(gameName, null, ViewTransition.Type.GAME, false);
					});
					loadGameDialog.SetCancelCallback(delegate
					{
						GuiWidgetManager.GetInstance().EnableInput(true);
						DialogManager.GetInstance().DismissDialog();
					});
				});
			});
		}
		else
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_playgame_select, 0.5f, 0f, false, true, null, null);
			SetDismissedCallback(delegate
			{
				GuiWidgetManager.GetInstance().EnableInput(false);
				EventManager.OnTransitionToGame(slotGameName, null, ViewTransition.Type.GAME, false);
			});
		}
		OnOk();
	}
}
