/*
 * Drives navigation between menu screens, the strip screen and games. Start subscribes to global
 * transition events, and each request becomes a coroutine that hides the HUD, plays the current
 * subview's closing animation and runs a ViewManager loader with two callbacks. One callback
 * destroys the old subview and pushes a stack entry describing the new one; the other shows the
 * HUD and the new subview. The inherited subview stack is the shared state: back navigation pops
 * entries to choose a destination, and game transitions pop game and strip entries so they do not
 * pile up. Transitions disable input and set isTransitioning, which OnSubViewLoaded clears after
 * ending the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class MainController : TieredController
{

	/// <summary>
	/// Reported by IsTransitioning. Menu, strip, game and back transitions set it; OnSubViewLoaded
	/// clears it, and so does MenuTransitionHelper when the requested view is already loaded.
	/// </summary>
	private bool isTransitioning = false;
	/// <summary>
	/// Stamped with realtimeSinceStartup when a game load begins, so gameLoaderCompletionCallback
	/// can report the load time.
	/// </summary>
	private float loadingStartTime = 0.0f;
	/// <summary>
	/// Set when a bonus game starts loading and cleared on GameExit. While it is set,
	/// ShouldLogEvent suppresses load analytics for non-bonus games.
	/// </summary>
	bool bBonusLoaded = false;
	#region Monobehaviours
	/// <summary>
	/// The view is cached here because the handlers below use it. The video ad event is hooked so
	/// bonus HUD icons refresh when ad availability changes.
	/// </summary>
	protected override void Start()
	{
		view = gameObject.GetComponent<MainView>();
		EventManager.TransitionToHome += OnTransitionToHome;
		EventManager.TransitionToMenu += OnTransitionToMenu;
		EventManager.TransitionToStrip += TransitionToStrip;
		EventManager.TransitionToGame += TransitionToGame;
		EventManager.TransitionToBonusGame += TransitionToBonusGame;
		EventManager.TransitionToDailyBonus += this.TransitionToDailyBonus;
		EventManager.TransitionToPrevious += this.TransitionToPrevious;
		EventManager.GameExit += OnGameExit;
		DorveRo.Ads.Singleton<DorveRo.Ads.UniversalAdManager>.Instance.OnVideoAdStatusChanged += OnVideoAdStatusUpdate;
	}
	#endregion

	#region Utility Functions
	void SetIsTransitioning(bool state)
	{
		isTransitioning = state;
	}

	/// <summary>
	/// Only the two reward screens get their own animation type; every other name, including
	/// unknown ones, falls back to MENU.
	/// </summary>
	private ViewTransition.Type GetTransitionTypeFromName(string viewName)
	{
		switch (viewName)
		{
		case "RewardsWallet":
			return ViewTransition.Type.WALLET;
		case "Rewards":
			return ViewTransition.Type.REWARDS;
		default:
			return ViewTransition.Type.MENU;
		}
	}

	/// <summary>
	/// Unknown names are logged and give null, which callers still pass on to MenuTransitionHelper
	/// and SubViewCurrentlyLoaded.
	/// </summary>
	private string GetBundleForView(string viewName)
	{
		switch (viewName)
		{
		case "Home":
		case "DailyBonus":
		case "DailyBonusChest":
		case "Games":
		case "Rewards":
		case "RewardsWallet":
		case "Journey":
		case "MoreGames":
			return "main";
		case "Strip":
			return "strip";
		default:
			PSLog.Log(this, "Cannot get bundleName for unknown viewName[" + viewName + "]");
			return null;
		}
	}

	/// <summary>
	/// Builds the path by convention, e.g. "Journey" gives "prefabs/subviews/JourneyView".
	/// coMenuTransitionHelper strips this prefix again to decide whether to show the banner.
	/// </summary>
	private string GetPrefabPathForView(string viewName)
	{
		return "prefabs/subviews/" + viewName + "View";
	}
	#endregion

	#region Transition Functions
	/// <summary>
	/// The flag is set first, so IsTransitioning reports true even if MenuTransitionHelper then
	/// finds the view already loaded and clears it at once. The view is fetched again in case Start
	/// has not cached it yet.
	/// </summary>
	private void TransitionToMenu(string menuViewName, bool clearSubViewStack = false)
	{
		SetIsTransitioning(true);
		if (view == null)
		{
			view = gameObject.GetComponent<MainView>();
		}
		if (view != null)
		{
			view.UpdateMainViewHUDItems(MainViewBase.eHudItemType.eAll);
		}
		MenuTransitionHelper(GetBundleForView(menuViewName), GetPrefabPathForView(menuViewName), menuViewName, clearSubViewStack);
	}

	/// <summary>
	/// Records the game as both current and previous ID, then routes on the type of the top stack
	/// entry. Moving from a game or the strip replaces those entries instead of stacking them. For
	/// any other entry type no load starts, but the click sound still plays.
	/// </summary>
	private void TransitionToGame(string gameName, object gameState, ViewTransition.Type transitionType, bool popBonusGameSubView)
	{
		SoundManager.GetInstance().StopAllLoopingSoundEffects();
		GameManager.GetInstance().GameID = gameName;
		GameManager.GetInstance().PreviousGameID = gameName;
		SubViewStackData lastSubViewData = (SubViewStackData)subViewStack.Peek();
		if (lastSubViewData != null)
		{
			switch (lastSubViewData.GetDataType())
			{
			case SubViewStackData.Type.GAME:
				// IMPORTANT: Set this so when game closes it goes back to the right place
				IGameModelsMetaData metaData = GameManager.GetInstance().GetMetaData();
				if (metaData != null)
				{
					metaData.GameToLaunch = ConfigManager.Config.GetGameName(gameName);
				}

				// Pop the current game off the stack
				PopSubView(false);

				// Check if our last subview is because of the game (e.g. The strip) if so pop that off too
				lastSubViewData = (SubViewStackData)subViewStack.Peek();
				if (lastSubViewData != null)
				{
					SubViewStackData.Type viewDataType = lastSubViewData.GetDataType();
					if (viewDataType == SubViewStackData.Type.GAME)
					{
						string backGameName = (lastSubViewData as GameViewStackData).GetGameName();
						PopSubView(false);
						// When the entry under the current game is the same configured game, it is
						// reloaded with the supplied state and gameStateRequired false. The break
						// leaves the switch, so the fresh load below is skipped.
						if (backGameName == ConfigManager.Config.GetGameName(gameName))
						{
							GameTransitionHelper(backGameName, gameState, false, transitionType);
							break;
						}
					}
				}
				// Otherwise the requested game loads fresh, with no state and with state required.
				GameTransitionHelper(gameName, null, true, transitionType);
				break;
			// Leaving the strip pops the strip entry and any game entry directly under it, so the
			// new game replaces both.
			case SubViewStackData.Type.STRIP:
				// Pop the current strip off the stack
				PopSubView(false);
				
				// Check if our last subview is because of the game (e.g. The strip) if so pop that off too
				lastSubViewData = (SubViewStackData)subViewStack.Peek();
				if (lastSubViewData != null)
				{
					SubViewStackData.Type viewDataType = lastSubViewData.GetDataType();
					if (viewDataType == SubViewStackData.Type.GAME)
					{
						PopSubView(false);
					}
				}
				// Finally transition to the game
				GameTransitionHelper(gameName, null, true, transitionType);
				break;
			// The menu entry stays on the stack, so back navigation returns to it.
			case SubViewStackData.Type.MENU:
				GameTransitionHelper(gameName, null, true, transitionType);
				break;
			default:
				break;
			}
		}
		SoundManager.GetInstance().PlaySoundEffect(
			"main", 
			SoundList.SFX_game_card_click,
			0.5f, 0f, 
			false, true, null, null);
	}

	/// <summary>
	/// Bonus games skip the stack handling of TransitionToGame and keep their supplied state.
	/// </summary>
	private void TransitionToBonusGame(string bonusGameName, object bonusGameState, ViewTransition.Type transitionType)
	{
		GameTransitionHelper(bonusGameName, bonusGameState, true, transitionType);
	}

	private void TransitionToStrip()
	{
		SoundManager.GetInstance().StopAllLoopingSoundEffects();
		SetIsTransitioning(true);
		StripTransitionHelper();
		SoundManager.GetInstance().PlaySoundEffect(
			"main",
			SoundList.SFX_MyStrip_card_click,
			0.5f, 0f,
			false, true, null, null);
	}

	/// <summary>
	/// The HUD is hidden and the closing animation plays before the loader starts, so the old
	/// subview animates out first. The teardown callback pushes the menu entry and clears the stack
	/// first when clearSubViewStack is true.
	/// </summary>
	IEnumerator coMenuTransitionHelper(string menuViewBundleName, string menuViewPrefabPath, ViewTransition.Type transitionType, bool clearSubViewStack = false)
	{
		bool isTogglePanelEnabled = false;
		
		// This test result decides whether the games list also hides the banner.
		isTogglePanelEnabled = GameManager.GetInstance().isTestActive("GamesViewFilter", "On");
		AlertManager.GetInstance().DismissAlert();
		DialogManager.GetInstance().DismissDialog();

		string viewName = System.Text.RegularExpressions.Regex.Replace(menuViewPrefabPath, "(prefabs/subviews/)", string.Empty).ToLower();
		bool showBanner = false;

		// Example: "prefabs/subviews/GamesView" becomes "gamesview". With the test on it contains
		// "games", so no banner shows; with the test off the banner shows. "rewardswalletview"
		// never gets a banner.
		if (isTogglePanelEnabled)
		{
			showBanner = !viewName.Contains("games")
								&& !viewName.Contains("reward")
								&& !viewName.Contains("wallet") ? true : false;
		}
		else
		{
			showBanner = !viewName.Contains("reward")
								&& !viewName.Contains("wallet") ? true : false;
		}

		OnSubViewWillDisappear();
		if (view != null)
		{
			yield return StartCoroutine(view.HideMainViewHUDItems());
		}
		yield return StartCoroutine(coPlaySubViewClosingAnimation());
		yield return StartCoroutine(ViewManager.GetInstance().
			StartMenuLoader(transitionType,
			delegate
			{
				StartCoroutine(view.ShowMainViewHUDItems());
				ShowSubView();
			},
			delegate
			{
				OnSubViewDidDisappear();
				DestroySubView();
				PushSubView(new MenuViewStackData(menuViewBundleName, menuViewPrefabPath), clearSubViewStack);
			}, showBanner: showBanner));
	}

	private void MenuTransitionHelper(string menuViewBundleName, string menuViewPrefabPath, string viewName, bool clearSubViewStack)
	{
		// If the view is already loaded, the transitioning flag is cleared and input, which a back
		// press disabled before coming here, is enabled again.
		if (!SubViewCurrentlyLoaded(menuViewBundleName, menuViewPrefabPath))
		{
			// Input stays disabled while the transition runs. If the top entry overrides the
			// forward animation, that override replaces the type derived from the view name.
			GuiWidgetManager.GetInstance().EnableInput(false);
			ViewTransition.Type transitionType = GetTransitionTypeFromName(viewName);
			if (subViewStack.Count > 0)
			{
				SubViewStackData currentSubViewStackData = (SubViewStackData)subViewStack.Peek();
				if (currentSubViewStackData.ShouldOverrideForwardViewTransition())
				{
					transitionType = currentSubViewStackData.GetForwardViewTransitionType();
				}
			}
			StartCoroutine(coMenuTransitionHelper(menuViewBundleName, menuViewPrefabPath, transitionType, clearSubViewStack));
		}
		else
		{
			GuiWidgetManager.GetInstance().EnableInput(true);
			SetIsTransitioning(false);
		}
	}

	/// <summary>
	/// Shared setup for both engine paths: it decides logging, sets the flag, stamps the load
	/// start, logs Game_Loading, dismisses alerts and dialogs, and warns the subview that it will
	/// disappear.
	/// </summary>
	private void gameTransitionHelperStart(ref string gameName, out bool bLog)
	{
		// ShouldLogEvent sees the name before it is shortened below.
		bLog = ShouldLogEvent(gameName);
		SetIsTransitioning(true);
		// gameName is passed by ref, so callers continue with the shortened name. For example,
		// "Dragon_Slots" with a separate subview becomes "Dragon".
		if(gameName.Contains("_Slots") && GameDataManager.UsingSeparateSubView(gameName))
		{
			gameName = gameName.Substring(0, gameName.IndexOf('_'));
		}
		
		loadingStartTime = UnityEngine.Time.realtimeSinceStartup;

		if(bLog)
		{
			DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.Game_Loading),
			new Dictionary<string, string>() { { "st2", gameName } });
		}

		AlertManager.GetInstance().DismissAlert();
		DialogManager.GetInstance().DismissDialog();
		OnSubViewWillDisappear();
	}

	private void gameLoaderCompletionCallback(string gameName, bool bLog)
	{
		StartCoroutine(view.ShowMainViewHUDItems());
		ShowSubView();
		if(bLog)
		{
			// Example: a start of 10.2 s and a current time of 11.45 s give 1250 ms.
			int loadedTime = (int)((UnityEngine.Time.realtimeSinceStartup - loadingStartTime) * 1000f);
			DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.Game_Loaded),
				new Dictionary<string, string>() { { "st2", gameName }, { "v", loadedTime.ToString() } });
			
			DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.GameLoadingGameIndex),
				new Dictionary<string, string>() { { "otherLevels", gameName  } });
		}
	}

	/// <summary>
	/// Loader path for GE1_5 games. Its teardown callback picks the bundle and subview prefab from
	/// the game name and pushes a game entry.
	/// </summary>
	private IEnumerator coGameTransitionHelper(string gameName, object gameState, bool gameStateRequired, ViewTransition.Type transitionType)
	{
		System.Diagnostics.Trace.Write("start", "perf/MainController/TransitionToGame");
		bool bLog;
		gameTransitionHelperStart(ref gameName, out bLog);
		if (view != null)
		{
			yield return StartCoroutine(view.HideMainViewHUDItems());
		}
		yield return StartCoroutine(coPlaySubViewClosingAnimation());
		yield return StartCoroutine(ViewManager.GetInstance().
			StartGameLoader(gameName, gameState, gameStateRequired, transitionType,
			delegate
			{
				gameLoaderCompletionCallback(gameName, bLog);
				System.Diagnostics.Trace.Write("end", "perf/MainController/TransitionToGame");
			},
			delegate (string validatedGameName, object validatedGameState)
			{
				OnSubViewDidDisappear();
				DestroySubView();
				string bundleName;
				string subviewPath;
				// Games not using DDE, whose validated name has no leading "_" and that have no
				// separate subview, use the configured paths. Other names without "Bonus" use
				// their own "<name>Slots" prefab or the generic slots prefab. Names with "Bonus"
				// use the configured paths for the full validated name.
				bool kGameControlledUsingDDE = GameDataManager.GetUsingDDE(ConfigManager.Config.GetBaseGameName(gameName));
				// If the game doesn't start with underscore it is not a bonus game...use path from ConfigManager
				if (!kGameControlledUsingDDE && !validatedGameName.StartsWith("_") && !GameDataManager.UsingSeparateSubView(gameName))
				{
					ConfigManager.Config.GetBundleAndSubViewPathForGame(validatedGameName, out bundleName, out subviewPath);
				}
				else if (!validatedGameName.Contains("Bonus"))
				{
					if(GameDataManager.UsingSeparateSubView(gameName))
					{
						bundleName = ConfigManager.Config.GetBundleForGame(gameName);
						subviewPath = "prefabs/subviews/" + gameName + "Slots";
					}
					else
					{
						bundleName = ConfigManager.Config.GetBundleForGame("Generic");
						subviewPath = "prefabs/subviews/GenericSlots";
					}
				}
				else
				{
					// Bonus game and game so neeed the full name of the game
					ConfigManager.Config.GetBundleAndSubViewPathForGame(validatedGameName,out bundleName, out subviewPath);
				}
				// The entry stores gameName, which may have been shortened at the underscore.
				PushSubView(new GameViewStackData(gameName, bundleName, subviewPath, gameStateRequired), false, gameName);
			}));
	}

	/// <summary>
	/// Path for every engine version other than GE1_5. It always uses the main bundle and one fixed
	/// subview prefab, never requires game state, and hands the game to GE2GameManager before the
	/// stack entry is pushed.
	/// </summary>
	private IEnumerator coGameV2TransitionHelper(string gameName, object gameState, ViewTransition.Type transitionType)
	{
		bool bLog;
		gameTransitionHelperStart(ref gameName, out bLog);
		if (view != null)
		{
			yield return StartCoroutine(view.HideMainViewHUDItems());
		}
		yield return StartCoroutine(coPlaySubViewClosingAnimation());
		yield return StartCoroutine(ViewManager.GetInstance().
			StartGameLoader(gameName, gameState, false, transitionType,
			delegate
			{
				gameLoaderCompletionCallback(gameName, bLog);
			},
			delegate (string validatedGameName, object validatedGameState)
			{
				OnSubViewDidDisappear();
				DestroySubView();
				string bundleName = "main";
				string subviewPath = "prefabs/GameEngine2/SubView";

				// init ge2
				IMetaInfo metaInfo = new GameEngine2.GE2MetaData();
				IReflectionHandler reflectionHandler = new GameEngine2.GE2ReflectionHandler();
				Dorvero.IExternalDownloadHandler downloadHander = DorveRo.Network.Singleton<Dorvero.DownloadHandler, Dorvero.DownloadHandler>.Instance;
				GameEngine2.GE2GameManager.GetInstance().TransitionToGame(gameName, gameState, metaInfo, reflectionHandler, downloadHander);

				PushSubView(new GameViewStackData(gameName, bundleName, subviewPath, false), false, gameName);
			}));
	}

	/// <summary>
	/// Example: "_DragonBonus" contains "_" and "bonus", so it returns true and sets the flag.
	/// After that, "Dragon" returns false until OnGameExit runs; before any bonus game, every game
	/// logs.
	/// </summary>
	private bool ShouldLogEvent(string gameName)
	{
		if(gameName.Contains("_") && gameName.ToLower().Contains("bonus"))
		{
			bBonusLoaded = true;
			return true;
		}
		return !bBonusLoaded;
	}

	private void OnGameExit(string gameName)
	{
		bBonusLoaded = false;
	}

	/// <summary>
	/// Video ad callback. Updates the hourly bonus/video ad icon prompt.
	/// </summary>
	private void OnVideoAdStatusUpdate()
	{
		// Unity reports a destroyed controller as null. The check keeps this handler, raised by
		// the ad manager singleton, from starting coroutines on a dead object.
		if (this != null && view != null)
		{
			StartCoroutine(view.EnableMainViewHudItemsOfType(MainViewHUDItem.Type.HOURLYBONUS));
			StartCoroutine(view.EnableMainViewHudItemsOfType(MainViewHUDItem.Type.VIDEOADBONUS));
		}

	}

	private void GameTransitionHelper(string gameName, object gameState, bool gameStateRequired, ViewTransition.Type transitionType)
	{
		// The engine version is looked up under the base game name. Only GE1_5 takes the first
		// loader; any other value takes the second engine path.
		var gameEngineVersion = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>().getVersionByGameName(ConfigManager.Config.GetBaseGameName(gameName));
		if (gameEngineVersion == GameEngine2.GameEngineCommonConfig.GameEngineVersion.GE1_5)
		{
			GuiWidgetManager.GetInstance().EnableInput(false);
			StartCoroutine(coGameTransitionHelper(gameName, gameState, gameStateRequired, transitionType));
		}
		else
		{
			GuiWidgetManager.GetInstance().EnableInput(false);
			StartCoroutine(coGameV2TransitionHelper(gameName, gameState,  transitionType));
		}
	}

	private IEnumerator coStripTransitionHelper()
	{
		// The source view is captured before loading, so the start and end strip events both carry
		// the same origin.
		string sourceView = ViewManager.GetInstance().GetTopViewName();
		DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.VisitMyStrip),
			new Dictionary<string, string>() { { "st1", MetaControllers.GetInstance().JourneyController.getCurrentJourney()}, { "st2", sourceView} });

		AlertManager.GetInstance().DismissAlert();
		DialogManager.GetInstance().DismissDialog();
		OnSubViewWillDisappear();
		if (view != null)
		{
			yield return StartCoroutine(view.HideMainViewHUDItems());
		}
		yield return StartCoroutine(coPlaySubViewClosingAnimation());
		yield return StartCoroutine(ViewManager.GetInstance().
			StartStripLoader(
			new Action(() => {
				StartCoroutine(view.ShowMainViewHUDItems());
				ShowSubView();

				DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.VisitMyStripEnd),
				new Dictionary<string, string>() { { "st1", MetaControllers.GetInstance().JourneyController.getCurrentJourney() }, { "st2", sourceView} });
			}),
			delegate(string validatedGameName, object validatedGameState)
			{
				OnSubViewDidDisappear();
				DestroySubView();
				string bundleName;
				string subviewPath;
				ConfigManager.Config.GetBundleAndSubViewPathForStrip(out bundleName, out subviewPath);
				PushSubView(new StripViewStackData(bundleName, subviewPath));
			}));
	}

	private void StripTransitionHelper()
	{
		GuiWidgetManager.GetInstance().EnableInput(false);
		StartCoroutine(coStripTransitionHelper());
	}

	/// <summary>
	/// Waits one frame, then pops both the current and the previous entries. The helper started
	/// below pushes the previous destination back through its loader callback, so it does not
	/// appear twice.
	/// </summary>
	private IEnumerator coPreviousTransitionHelper()
	{
		yield return null;

		SubViewStackData currentSubViewStackData = PopSubView(false);
		SubViewStackData previousSubViewStackData = PopSubView(false);

		ViewTransition.Type fromType = currentSubViewStackData.GetForwardViewTransitionType();

		if (previousSubViewStackData != null)
		{
			SubViewStackData.Type transitionType = previousSubViewStackData.GetDataType();
			switch (transitionType)
			{
			case SubViewStackData.Type.MENU:
				string menuView = previousSubViewStackData.GetBundleName();
				string menuPrefab = previousSubViewStackData.GetPrefabPath();
				bool shouldOverrideBack = currentSubViewStackData.ShouldOverrideBackViewTransition();
				// The back override only changes the animation when leaving a game or the strip.
				// For example, a game entry that overrides back plays GAME_BACK into the menu;
				// otherwise plain MENU is used.
				bool shouldUseGameTransition = shouldOverrideBack && fromType == ViewTransition.Type.GAME;
				bool shouldUseStripTransition = shouldOverrideBack && fromType == ViewTransition.Type.STRIP;
				
				ViewTransition.Type menuTransitionType = ViewTransition.Type.MENU;
				if(shouldUseGameTransition || shouldUseStripTransition)
				{
					menuTransitionType = shouldUseGameTransition ? ViewTransition.Type.GAME_BACK : ViewTransition.Type.STRIP_BACK;
				}
				
				IEnumerator menuTransitionHelper = coMenuTransitionHelper(menuView, menuPrefab, menuTransitionType);
				StartCoroutine(menuTransitionHelper);
				break;
			case SubViewStackData.Type.STRIP:
				// Input and the flag were already handled by PreviousTransitionHelper, so the
				// strip helper starts directly.
				StartCoroutine(coStripTransitionHelper());
				break;
			case SubViewStackData.Type.GAME:
				// An empty base name falls back to the menu helper, using the game entry's own
				// bundle and prefab path.
				string gameName = ConfigManager.Config.GetBaseGameName(((GameViewStackData)previousSubViewStackData).GetGameName());
				if (!string.IsNullOrEmpty(gameName))
				{
					var gameEngineVersion = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>().getVersionByGameName(gameName);
					if (gameEngineVersion == GameEngine2.GameEngineCommonConfig.GameEngineVersion.GE1_5)
					{
						GuiWidgetManager.GetInstance().EnableInput(false);
						StartCoroutine(coGameTransitionHelper(gameName, null, true, currentSubViewStackData.ShouldOverrideBackViewTransition() ? currentSubViewStackData.GetBackViewTransitionType() : previousSubViewStackData.GetBackViewTransitionType()));
					}
					else
					{
						GuiWidgetManager.GetInstance().EnableInput(false);
						ViewTransition.Type type = currentSubViewStackData.ShouldOverrideBackViewTransition() ? currentSubViewStackData.GetBackViewTransitionType() : previousSubViewStackData.GetBackViewTransitionType();
						StartCoroutine(coGameV2TransitionHelper(gameName, null, type));
					}
				}
				// If we don't have a game prefer actual game prefab path
				else
				{
					StartCoroutine(coMenuTransitionHelper(previousSubViewStackData.GetBundleName(), previousSubViewStackData.GetPrefabPath(), currentSubViewStackData.ShouldOverrideBackViewTransition() ? currentSubViewStackData.GetBackViewTransitionType() : previousSubViewStackData.GetBackViewTransitionType()));
				}
				break;
			}
		}
	}

	private void PreviousTransitionHelper()
	{
		GuiWidgetManager.GetInstance().EnableInput(false);
		SetIsTransitioning(true);
		// With one entry or none there is nothing to go back to, so navigation goes home.
		if (subViewStack.Count > 1)
		{
			StartCoroutine(coPreviousTransitionHelper());
		}
		else
		{
			TransitionToHome();
		}
	}
	#endregion

	#region Event Handlers
	private void OnTransitionToMenu(string menuViewName, bool shouldClearViewStack)
	{
		SoundManager.GetInstance().StopAllLoopingSoundEffects();
		TransitionToMenu(menuViewName, shouldClearViewStack);
	}

	private void OnTransitionToHome()
	{
		SoundManager.GetInstance().StopAllLoopingSoundEffects();
		TransitionToHome();
	}
	#endregion

	#region Actions
	public override bool IsTransitioning()
	{
		return isTransitioning;
	}

	protected override void TransitionToPrevious()
	{
		SoundManager.GetInstance().PlaySoundEffect(
			"main", 
			SoundList.SFX_back_button,
			0.5f, 0f, 
			false, true, null, null);
		// The back sound plays even when the view consumes the press.
		if (view.TryActivateBackButtonOverride())
		{
			return; // back button was taken care of by view; don't change transition
		}
		PreviousTransitionHelper();
	}

	protected void TransitionToRewards()
	{
		SoundManager.GetInstance().PlaySoundEffect(
			"main", 
			SoundList.SFX_rewards_card_click,
			0.5f, 0f, 
			false, true, null, null);
		TransitionToMenu("Rewards", true);
	}

	protected override void TransitionToHome()
	{
		// TryShowDaily receives the home transition as a callback. When it returns false, the home
		// menu opens directly with the stack cleared.
		if(!TimedBonusManager.GetInstance().TryShowDaily(delegate{ TransitionToMenu("Home", true); }))
		{
			TransitionToMenu("Home", true);
		}
	}

	protected override void TransitionToDailyBonus()
	{
		TransitionToMenu("DailyBonus");
	}

	protected override void TransitionToDailyBonusChest()
	{
		TransitionToMenu("DailyBonusChest");
	}

	public override bool IsSubViewCurrentlyLoaded(string menuViewName)
	{
		// Unknown names give a null bundle, which is passed on as is.
		return SubViewCurrentlyLoaded(GetBundleForView(menuViewName), GetPrefabPathForView(menuViewName));
	}

	protected override void OnSubViewLoaded()
	{
		// Runs once the new subview reports loaded: it closes the loader overlay and ends the
		// transition state.
		ViewManager.GetInstance().EndLoader();
		SetIsTransitioning(false);
	}
	#endregion
}
