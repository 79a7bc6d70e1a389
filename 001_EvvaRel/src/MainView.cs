/*
 * Builds and drives the main screen's heads-up display. During PrepareView it loads a fixed set of
 * widget prefabs from the "main" bundle, one after another: a header bar, chip, loyalty and level
 * meters, a back button, a main menu, an hourly bonus and a video ad button. Each is wrapped in a
 * MainViewHUDItem that stores hiding, showing and visible positions. Show and hide requests then
 * lay out the meters, cascade items in or out in reverse list order, and ask the current
 * SubViewController which item types belong on screen. EventManager and GambleManager events keep
 * the meter roll-ups and the main menu in step with player balances and gamble games. Back input
 * is routed through alerts, dialogs, the subview and then an optional override delegate. Almost
 * every HUD field stays null until BuildMainViewHUDItems has run, so callers should use the show,
 * layout and claim methods only after PrepareView completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;
using DorveRo.Analytics;
using DorveRo.DI.Utils;
using DorveRo.Meta.Gamble;
using DorveRo.Promo.Controllers;
using DorveRo.Segmentation;
using UnityEngine;
using Trace = System.Diagnostics.Trace;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Implements IMainView explicitly for its two HUD events, so subscribers reach the private events
/// below only through an IMainView reference.
/// </summary>
public class MainView : MainViewBase, IMainView
{
    #region Constants

    // HeaderBar has a base resolution of 1496x200.
    private const float HEADER_BAR_HIDING_X = 0;
    /// <summary>
    /// Hiding and showing positions for the header bar are the same, 200 units above its
    /// upper-center anchor. Only the visible Y of 24 differs.
    /// </summary>
    private const float HEADER_BAR_HIDING_Y = 200.0f;
    private const float HEADER_BAR_HIDING_Z = -200;

    private const float HEADER_BAR_SHOWING_X = 0;
    private const float HEADER_BAR_SHOWING_Y = 200.0f;
    private const float HEADER_BAR_SHOWING_Z = -200;

    private const float HEADER_BAR_VISIBLE_X = 0;
    private const float HEADER_BAR_VISIBLE_Y = 24.0f;
    private const float HEADER_BAR_VISIBLE_Z = -200;

    // BackButton has a base resolution of 296x130.
    private const float BACK_BUTTON_HIDING_X = 148.0f; // slide the button completely off of the screen

    /// <summary>
    /// The prefab is instantiated at x 0 with this Y and Z. BACK_BUTTON_HIDING_X is applied only
    /// when hidingPosition is assigned.
    /// </summary>
    private const float BACK_BUTTON_HIDING_Y = 100;
    private const float BACK_BUTTON_HIDING_Z = -225;

    /// <summary>
    /// There is no showing X constant; PlaceMainViewHUDItemsForShowing sets the showing X to minus
    /// the button width, including its label text.
    /// </summary>
    private const float BACK_BUTTON_SHOWING_Y = -66.0f;
    private const float BACK_BUTTON_SHOWING_Z = -225;

    /// <summary>
    /// visiblePosition is built with BACK_BUTTON_HIDING_Z, which has the same value (-225) as this
    /// Z.
    /// </summary>
    private const float BACK_BUTTON_VISIBLE_X = 128.0f;
    private const float BACK_BUTTON_VISIBLE_Y = -66.0f;
    private const float BACK_BUTTON_VISIBLE_Z = -225;

    //VIP
    private const float VIP_BUTTON_HIDING_X = 148.0f;
    private const float VIP_BUTTON_HIDING_Y = 100;
    private const float VIP_BUTTON_HIDING_Z = -225;

    private const float VIP_BUTTON_VISIBLE_X = 126.0f;
    private const float VIP_BUTTON_VISIBLE_Y = -166.0f;
    private const float VIP_BUTTON_VISIBLE_Z = -225;

    // MainMenu has a base resolution of 475x92.
    private const float MAIN_MENU_HIDING_X = 154.0f;
    /// <summary>
    /// Hiding and showing match; at build time both X values get mainMenu.xOffset added, and the
    /// visible position comes from the menu itself rather than from constants.
    /// </summary>
    private const float MAIN_MENU_HIDING_Y = -133.0f;
    private const float MAIN_MENU_HIDING_Z = -300;

    private const float MAIN_MENU_SHOWING_X = 154.0f;
    private const float MAIN_MENU_SHOWING_Y = -133.0f;
    private const float MAIN_MENU_SHOWING_Z = -300;

    // PromotionalButtons have base resolution of 720x132.
    private const float PROMO_BANNER_HIDING_X = 0f;
    /// <summary>
    /// The banner sits 230 units below its lower-center anchor when hiding or showing and rises to
    /// y 44 when visible.
    /// </summary>
    private const float PROMO_BANNER_HIDING_Y = -230.0f;
    private const float PROMO_BANNER_HIDING_Z = -100;

    private const float PROMO_BANNER_SHOWING_X = 0f;
    private const float PROMO_BANNER_SHOWING_Y = -230.0f;
    private const float PROMO_BANNER_SHOWING_Z = -100;

    private const float PROMO_BANNER_VISIBLE_X = 0f;
    private const float PROMO_BANNER_VISIBLE_Y = 44.0f;
    private const float PROMO_BANNER_VISIBLE_Z = -100;

    // HourlyBonus has base resolution of 153x118.
    private const float HOURLY_BONUS_HIDING_X = -200.0f;
    /// <summary>
    /// Only the Y changes between states, from -200 to 44, relative to the bottom-left anchor.
    /// </summary>
    private const float HOURLY_BONUS_HIDING_Y = -200.0f;
    private const float HOURLY_BONUS_HIDING_Z = -100;

    private const float HOURLY_BONUS_SHOWING_X = -200.0f;
    private const float HOURLY_BONUS_SHOWING_Y = -200.0f;
    private const float HOURLY_BONUS_SHOWING_Z = -100;

    private const float HOURLY_BONUS_VISIBLE_X = -200.0f;
    private const float HOURLY_BONUS_VISIBLE_Y = 44.0f;
    private const float HOURLY_BONUS_VISIBLE_Z = -100;

    // VideoAdBonus has base resolution of 270x140
    private const float VIDEOAD_BONUS_HIDING_X = -200.0f;
    /// <summary>
    /// The visible state also changes Z from -100 to -140, unlike the other items whose Z is the
    /// same in every state.
    /// </summary>
    private const float VIDEOAD_BONUS_HIDING_Y = -200.0f;
    private const float VIDEOAD_BONUS_HIDING_Z = -100;

    private const float VIDEOAD_BONUS_SHOWING_X = -200.0f;
    private const float VIDEOAD_BONUS_SHOWING_Y = -200.0f;
    private const float VIDEOAD_BONUS_SHOWING_Z = -100;

    private const float VIDEOAD_BONUS_VISIBLE_X = -200.0f;
    private const float VIDEOAD_BONUS_VISIBLE_Y = 0.0f;
    private const float VIDEOAD_BONUS_VISIBLE_Z = -140;

    // Accumulators
    private const int NUM_ACCUMULATORS = 3;
    /// <summary>
    /// NUM_ACCUMULATORS drives the build loop, whose switch covers only indices 0 to 2. Accumulator
    /// X values are not constants; they are computed from widths and this 25-unit spacer at show
    /// time.
    /// </summary>
    private const float ACCUMULATOR_SPACER_WIDTH = 25.0f;
    private const float ACCUMULATOR_HIDING_Y = 150.0f;
    private const float ACCUMULATOR_HIDING_Z = -250.0f;
    private const float ACCUMULATOR_SHOWING_Y = -70.0f;
    private const float ACCUMULATOR_SHOWING_Z = -250.0f;
    private const float ACCUMULATOR_VISIBLE_Y = -70.0f;
    private const float ACCUMULATOR_VISIBLE_Z = -250.0f;

    #endregion

    /// <summary>
    /// Captured at the start of BuildMainViewHUDItems and later used to limit how much back-button
    /// label text fits beside the meters.
    /// </summary>
    private Vector2 scaledResolution;

    /// <summary>
    /// Each HUD item is set inside an asset-load callback and stays null until that load has
    /// completed. The header bar is kept here but is never added to mainViewHUDItems.
    /// </summary>
    private MainViewHUDItem headerBarHI;
    private MainViewHUDItem backButtonHI;
    private MainViewHUDItem VIPButtonHI;
    private MainViewHUDItem hourlyBonusHI;
    private MainViewHUDItem videoAdButtonHI;
    private MainViewHUDItem mainMenuHI;
    /// <summary>
    /// Filled in load order: chips, loyalty, level, back button, main menu, hourly bonus, video ad,
    /// then any promo banner added later. Show and hide loops walk it from the end, so the cascade
    /// runs in reverse of that order.
    /// </summary>
    private List<MainViewHUDItem> mainViewHUDItems = new List<MainViewHUDItem>();
    private MainViewHUDItem promoBannerHI;

    private MainMenu mainMenu;
    private ScalingButton backButton;
    private ScalingButton _vipButton;
    /// <summary>
    /// Invoked once, at the end of BuildMainViewHUDItems; it is not replayed for a registration
    /// made after the build finishes.
    /// </summary>
    private Action _onMainViewAssetsLoaded;
    private RollUpTextField loyaltyRollUp;
    private RollUpTextField chipsRollUp;
    private PromoTimer PromoTimerMeter;
    private LevelMeter levelMeter;
    /// <summary>
    /// A value of 0 means no XP baseline yet, which makes OnUpdateXPDisplay jump the level meter
    /// instead of animating it.
    /// </summary>
    private decimal lastXP = 0;
    private GameObject loyaltyBezierTarget;
    private GameObject chipsBezierTarget;
	/// <summary>
	/// Passed as the sole argument when TryActivateBackButtonOverride invokes the override
	/// delegate.
	/// </summary>
	private object backButtonOverrideEventData = null;

    public Action<object> BackButtonOverrideDelegate = null;

    /// <summary>
    /// Serializes add and remove on the two HUD events; raising them in Show/HideMainViewHUDItems
    /// happens outside this lock.
    /// </summary>
    private object objectLock = new object();
    /// <summary>
    /// While true, UpdateMainViewHUDItems returns at once and no meter is refreshed through it.
    /// </summary>
    private bool isWaitingForSupressLevelUp = false;

    #region Meta Game

    /// <summary>
    /// Holds at most one handler, because SetBackButtonOverride clears it before adding the new
    /// delegate.
    /// </summary>
    private event Action<object> backButtonOverrideEvent;

    #endregion

    // Events implemented from IMainView interface.
    private event EventHandler OnHUDShown;

    /// <summary>
    /// Explicit IMainView event that forwards to the private OnHUDShown; ShowMainViewHUDItems
    /// raises it before the item cascade starts.
    /// </summary>
    event EventHandler IMainView.OnHUDShown
    {
        add
        {
            lock (objectLock)
            {
                OnHUDShown += value;
            }
        }
        remove
        {
            lock (objectLock)
            {
                OnHUDShown -= value;
            }
        }
    }

    private event EventHandler OnHUDHidden;

    /// <summary>
    /// Explicit IMainView event that forwards to the private OnHUDHidden; HideMainViewHUDItems
    /// raises it before the items slide out.
    /// </summary>
    event EventHandler IMainView.OnHUDHidden
    {
        add
        {
            lock (objectLock)
            {
                OnHUDHidden += value;
            }
        }
        remove
        {
            lock (objectLock)
            {
                OnHUDHidden -= value;
            }
        }
    }

    /// <summary>
    /// Non-null while a promo banner load is running; AddPromoBanner uses it to refuse a second
    /// concurrent load.
    /// </summary>
    private IEnumerator _creatingBanner;

    #region Buy and Back Button Event Handling

    // VIPButton
    public ScalingButton VIPButton
    {
        // Null until AddVIPButton has instantiated a VIP prefab.
        get { return _vipButton; }
    }


    /// <summary>
    /// Stores the callback only while none is held, so the first non-null registration wins and
    /// later ones are ignored. A null argument leaves the slot empty for a later caller.
    /// </summary>
    public void RegisterMainViewAssetsLoadedCallback([CanBeNull] Action onComplete)
    {
        if (_onMainViewAssetsLoaded == null)
        {
            _onMainViewAssetsLoaded = onComplete;
        }
    }

    /// <summary>
    /// Looked up on each call through the main controller, so it reflects whichever subview is
    /// current. Several callers check it for null; others dereference it directly.
    /// </summary>
    private SubViewController GetSubview()
    {
        return ViewManager.GetInstance().GetMainController().GetSubview();
    }

    /// <summary>
    /// Each yield return waits for one bundle fetch before the next starts, which keeps the add
    /// order of mainViewHUDItems fixed. The registered assets-loaded callback fires only after the
    /// last widget.
    /// </summary>
    private IEnumerator BuildMainViewHUDItems()
    {
        scaledResolution = CameraUtils.GetScaledResolution();

        // Create headerBar item.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
            "Prefabs/Widgets/HeaderBar",
            prefab =>
            {
                // headerBarHI
                GameObject headerBarPrefab = InstantiateAndAnchorPrefab(prefab,
                    NinePointAnchor.Location.UpperCenter,
                    new Vector3(HEADER_BAR_HIDING_X, HEADER_BAR_HIDING_Y, HEADER_BAR_HIDING_Z));

                // Add MainViewHUD component and set properties.
                headerBarHI = headerBarPrefab.AddComponent<MainViewHUDItem>();
                headerBarHI.type = MainViewHUDItem.Type.HEADERBAR;
                headerBarHI.hidingPosition = new Vector3(HEADER_BAR_HIDING_X, HEADER_BAR_HIDING_Y,
                    HEADER_BAR_HIDING_Z);
                headerBarHI.showingPosition = new Vector3(HEADER_BAR_SHOWING_X, HEADER_BAR_SHOWING_Y,
                    HEADER_BAR_SHOWING_Z);
                headerBarHI.visiblePosition = new Vector3(HEADER_BAR_VISIBLE_X, HEADER_BAR_VISIBLE_Y,
                    HEADER_BAR_VISIBLE_Z);
            },
            false);

        // A single variable shared by all three iterations; each load callback overwrites it
        // before adding it to the list.
        MainViewHUDItem accumulator = null;

        for (int i = 0; i < NUM_ACCUMULATORS; ++i)
        {
            string bundlePath = null;

            // Maps the loop index to a prefab path; an index outside 0 to 2 would leave bundlePath
            // null.
            switch (i)
            {
                case 0:
                    bundlePath = "Prefabs/Widgets/ChipMeter";
                    break;
                case 1:
                    bundlePath = "Prefabs/Widgets/LoyaltyMeter";
                    break;
                case 2:
                    bundlePath = "Prefabs/Widgets/LevelMeter";
                    break;
            }

            // The callback's switch reads the loop variable i, so it must run before this yield
            // return resumes and the loop increments i.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", bundlePath,
                prefab =>
                {
                    // accumulator
                    GameObject accumulatorPrefab = InstantiateAndAnchorPrefab(prefab,
                        NinePointAnchor.Location.UpperRight,
                        new Vector3(0, ACCUMULATOR_HIDING_Y, ACCUMULATOR_HIDING_Z));

                    // Add MainViewHUD component and set properties.
                    accumulator = accumulatorPrefab.AddComponent<MainViewHUDItem>();
                    // The anchored position becomes the hiding position, and the object is then
                    // pushed 1000 units up (for example, local y 150 becomes 1150) so it starts
                    // off screen. PlaceMainViewHUDItemsForShowing later overwrites hidingPosition
                    // for every meter the subview shows.
                    accumulator.hidingPosition = accumulatorPrefab.transform.localPosition;
                    accumulatorPrefab.transform.localPosition = new Vector3(accumulatorPrefab.transform.localPosition.x,
                        accumulatorPrefab.transform.localPosition.y + 1000, accumulatorPrefab.transform.localPosition.z);
                    switch (i)
                    {
                        case 0:
                            accumulator.type = MainViewHUDItem.Type.CHIPS;

                            ScalingButton chipButton = accumulatorPrefab.GetComponent<ScalingButton>();
                            // Points the chip meter's button at this view's GameObject so its
                            // presses are delivered here.
                            chipButton.targetObject = gameObject;

                            // chips meter and roll up effects
                            chipsRollUp = accumulatorPrefab.transform.Find("Text").gameObject
                                .GetComponent<RollUpTextField>();
                            chipsBezierTarget = accumulatorPrefab.transform.Find("ChipIcon").gameObject;

                            // promoTimer
                            GameObject promoTimerObject = accumulatorPrefab.transform.Find("PromoTimer").gameObject;

                            // PromoTimerMeter is set only here; it stays null for the loyalty and
                            // level meters and whenever this branch is skipped.
                            if (promoTimerObject != null)
                            {
                                PromoTimerMeter = promoTimerObject.GetComponent<PromoTimer>();
                            }

                            break;
                        case 1:
                            accumulator.type = MainViewHUDItem.Type.LOYALTY;

                            ScalingButton lpButton = accumulatorPrefab.GetComponent<ScalingButton>();
                            lpButton.targetObject = gameObject;

                            // loyalty meter and roll up effects
                            loyaltyRollUp = accumulatorPrefab.transform.Find("Text").gameObject
                                .GetComponent<RollUpTextField>();
                            loyaltyBezierTarget = accumulatorPrefab.transform.Find("LoyaltyIcon").gameObject;

                            break;
                        case 2:
                            accumulator.type = MainViewHUDItem.Type.LEVEL;

                            ScalingButton levelButton = accumulatorPrefab.GetComponent<ScalingButton>();
                            levelButton.targetObject = gameObject;

                            // level meter
                            levelMeter = accumulatorPrefab.GetComponent<LevelMeter>();

                            break;
                    }

                    mainViewHUDItems.Add(accumulator);
                },
                false);
        }

        // Create backButton item.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
            "Prefabs/Widgets/BackButton",
            prefab =>
            {
                // backButton
                GameObject backButtonPrefab = InstantiateAndAnchorPrefab(prefab,
                    NinePointAnchor.Location.UpperLeft,
                    new Vector3(0, BACK_BUTTON_HIDING_Y, BACK_BUTTON_HIDING_Z));

                // backButton holds the ScalingButton used for label changes and the
                // IsAcceptingInput check, while backButtonHI moves the whole prefab.
                backButton = backButtonPrefab.GetComponentInChildren<ScalingButton>();

                // Add MainViewHUD component and set properties.
                backButtonHI = backButtonPrefab.AddComponent<MainViewHUDItem>();
                backButtonHI.type = MainViewHUDItem.Type.BACKBUTTON;
                backButtonHI.hidingPosition = new Vector3(BACK_BUTTON_HIDING_X, BACK_BUTTON_HIDING_Y,
                    BACK_BUTTON_HIDING_Z);
                backButtonHI.visiblePosition = new Vector3(BACK_BUTTON_VISIBLE_X, BACK_BUTTON_VISIBLE_Y,
                    BACK_BUTTON_HIDING_Z);

                mainViewHUDItems.Add(backButtonHI);
                // The inner Button child sends the message named BackButtonTransition to this
                // view, which matches the public method below.
                ScalingButton innerButton = backButtonPrefab.transform.Find("Button").GetComponent<ScalingButton>();

                if (innerButton != null)
                {
                    innerButton.targetObject = gameObject;
                    innerButton.messageName = "BackButtonTransition";
                }
            },
            false);

        // Create mainMenu item.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
            "Prefabs/Widgets/MainMenu",
            prefab =>
            {
                // mainMenu 
                GameObject mainMenuPrefab = InstantiateAndAnchorPrefab(prefab,
                    NinePointAnchor.Location.BottomRight,
                    new Vector3(MAIN_MENU_HIDING_X, MAIN_MENU_HIDING_Y, MAIN_MENU_HIDING_Z));

                // The MainMenu component lives on the MenuUI child; its xOffset and
                // GetVisiblePosition supply the menu's positions instead of constants.
                mainMenu = GameObjectUtils.GetChildGameObjectByName(mainMenuPrefab, "MenuUI").GetComponent<MainMenu>();

                // Add MainViewHUD component and set properties.
                mainMenuHI = mainMenuPrefab.AddComponent<MainViewHUDItem>();
                mainMenuHI.type = MainViewHUDItem.Type.MAINMENU;
                // The hiding position uses MAIN_MENU_SHOWING_Y, which has the same value (-133) as
                // MAIN_MENU_HIDING_Y.
                mainMenuHI.hidingPosition = new Vector3(MAIN_MENU_HIDING_X + mainMenu.xOffset, MAIN_MENU_SHOWING_Y,
                    MAIN_MENU_HIDING_Z);
                mainMenuHI.showingPosition = new Vector3(MAIN_MENU_SHOWING_X + mainMenu.xOffset, MAIN_MENU_SHOWING_Y,
                    MAIN_MENU_SHOWING_Z);
                mainMenuHI.visiblePosition = mainMenu.GetVisiblePosition();

                mainViewHUDItems.Add(mainMenuHI);
            },
            false);

        // Create hourlyBonus item.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
            "Prefabs/Widgets/HourlyBonus",
            prefab =>
            {
                // hourlyBonusHI
                GameObject hourlyBonusPrefab = InstantiateAndAnchorPrefab(prefab,
                    NinePointAnchor.Location.BottomLeft,
                    new Vector3(HOURLY_BONUS_HIDING_X, HOURLY_BONUS_HIDING_Y, HOURLY_BONUS_HIDING_Z));

                // Add MainViewHUD component and set properties.
                hourlyBonusHI = hourlyBonusPrefab.AddComponent<MainViewHUDItem>();
                hourlyBonusHI.type = MainViewHUDItem.Type.HOURLYBONUS;
                hourlyBonusHI.hidingPosition = new Vector3(HOURLY_BONUS_HIDING_X, HOURLY_BONUS_HIDING_Y,
                    HOURLY_BONUS_HIDING_Z);
                hourlyBonusHI.showingPosition = new Vector3(HOURLY_BONUS_SHOWING_X, HOURLY_BONUS_SHOWING_Y,
                    HOURLY_BONUS_SHOWING_Z);
                hourlyBonusHI.visiblePosition = new Vector3(HOURLY_BONUS_VISIBLE_X, HOURLY_BONUS_VISIBLE_Y,
                    HOURLY_BONUS_VISIBLE_Z);

                mainViewHUDItems.Add(hourlyBonusHI);
            },
            false);

        // Create video ad bonus button item.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
            "Prefabs/Widgets/VideoAdBonusButton",
            (prefab) =>
            {
                // Anchored bottom-left like the hourly bonus, with its own visible Y of 0 and Z of
                // -140.
                GameObject videoAdButtonPrefab = InstantiateAndAnchorPrefab(
                    prefab,
                    NinePointAnchor.Location.BottomLeft,
                    new Vector3(VIDEOAD_BONUS_HIDING_X, VIDEOAD_BONUS_HIDING_Y, VIDEOAD_BONUS_HIDING_Z));

                videoAdButtonHI = videoAdButtonPrefab.AddComponent<MainViewHUDItem>();
                videoAdButtonHI.type = MainViewHUDItem.Type.VIDEOADBONUS;
                videoAdButtonHI.hidingPosition = new Vector3(VIDEOAD_BONUS_HIDING_X, VIDEOAD_BONUS_HIDING_Y,
                    VIDEOAD_BONUS_HIDING_Z);
                videoAdButtonHI.showingPosition = new Vector3(VIDEOAD_BONUS_SHOWING_X, VIDEOAD_BONUS_SHOWING_Y,
                    VIDEOAD_BONUS_SHOWING_Z);
                videoAdButtonHI.visiblePosition = new Vector3(VIDEOAD_BONUS_VISIBLE_X, VIDEOAD_BONUS_VISIBLE_Y,
                    VIDEOAD_BONUS_VISIBLE_Z);
                // The video ad button is created inactive but is still added to the list, so the
                // show and hide cascades call Show and Hide on it.
                videoAdButtonPrefab.SetActive(false);
                mainViewHUDItems.Add(videoAdButtonHI);
            },
            false);

        // Runs after every widget has been requested. With no callback registered, the build ends
        // silently.
        if (_onMainViewAssetsLoaded != null)
        {
            _onMainViewAssetsLoaded();
        }
    }

    /// <summary>
    /// The first pass lays visible meters out leftward from the upper-right anchor, skipping hidden
    /// ones so no gap is left. For widths 200, 150 and 180, the visible X values are -125, -325 and
    /// -515, and xOffset ends at 630. The second pass adds the final xOffset plus half of each
    /// meter's width to its showing X, so chips show at 605, off to the right. That total row width
    /// also limits the back-button label.
    /// </summary>
    private void PlaceMainViewHUDItemsForShowing()
    {
        float width;
        float xOffset = ACCUMULATOR_SPACER_WIDTH;

        foreach (MainViewHUDItem mainViewHUDItem in mainViewHUDItems)
        {
            switch (mainViewHUDItem.type)
            {
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    // Hidden meter types keep their build-time positions and do not advance
                    // xOffset.
                    if (GetSubview().IsMainViewHUDItemVisible(mainViewHUDItem.type))
                    {
                        width = mainViewHUDItem.GetWidth();

                        mainViewHUDItem.visiblePosition = new Vector3(-(xOffset + width / 2), ACCUMULATOR_VISIBLE_Y,
                            ACCUMULATOR_VISIBLE_Z);
                        mainViewHUDItem.showingPosition = mainViewHUDItem.visiblePosition;
                        // The hiding position keeps the visible X and moves the meter up to y 150,
                        // so it slides vertically between hidden and visible.
                        mainViewHUDItem.hidingPosition = new Vector3(mainViewHUDItem.visiblePosition.x,
                            ACCUMULATOR_HIDING_Y, ACCUMULATOR_HIDING_Z);

                        xOffset += width + ACCUMULATOR_SPACER_WIDTH;
                    }
                    break;
            }
        }

        // This pass must run after the first, because it uses the final row width, not the running
        // offset.
        foreach (MainViewHUDItem mainViewHUDItem in mainViewHUDItems)
        {
            switch (mainViewHUDItem.type)
            {
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    if (GetSubview().IsMainViewHUDItemVisible(mainViewHUDItem.type))
                    {
                        mainViewHUDItem.showingPosition += new Vector3(xOffset + mainViewHUDItem.GetWidth() / 2, 0, 0);
                    }
                    break;
            }
        }

        // The back button's width grows by the subview's display name shown beside it, and its
        // showing X becomes minus that total width from the upper-left anchor.
        if (GetSubview().IsMainViewHUDItemVisible(backButtonHI.type))
        {
            width = backButtonHI.GetWidth();

            Transform backText = backButtonHI.transform.Find("NP-backText");

            if (backText != null)
            {
                tk2dTextMesh backTextMesh = backText.GetComponent<tk2dTextMesh>();

                if (backTextMesh != null)
                {
                    string visibleText = string.Empty;
                    // Pop the button back out.
                    string bcText = GetSubview().GetDisplayName();

                    if (!string.IsNullOrEmpty(bcText))
                    {
                        // The space left for the label is the screen width minus the meter row,
                        // the button width and the label's offset past the button's centre.
                        float maxTextWidth = scaledResolution.x - xOffset - width -
                                             (backText.localPosition.x - width / 2);
                        float textWidth = tk2dTextMeshUtils.GetTextWidth((TextMesh)null, backTextMesh, bcText);

                        if (maxTextWidth >= textWidth)
                        {
                            visibleText = bcText;

                            // When the name fits, the width grows by the label offset beyond half
                            // the button plus the measured text width.
                            width += backText.localPosition.x - width / 2 + textWidth;
                        }
                        else
                        {
                            visibleText = bcText;

                            // When it does not fit, the label is scaled by the ratio times 0.5.
                            // For example, 300 units of space for 400-unit text gives a scale of
                            // 0.375. The width still grows by the measured textWidth.
                            backTextMesh.scale = new Vector3(maxTextWidth / textWidth * 0.5f,
                                maxTextWidth / textWidth * 0.5f, 1.0f);
                            backTextMesh.Commit();

                            width += backText.localPosition.x - width / 2 + textWidth;
                        }
                    }

                    // Runs even when the display name is empty, in which case the label is set to
                    // an empty string and width stays the bare button width.
                    tk2dTextMeshUtils.SetText(backTextMesh, visibleText);
                }
            }

            backButtonHI.showingPosition = new Vector3(-width, BACK_BUTTON_SHOWING_Y, BACK_BUTTON_SHOWING_Z);
        }
    }

    /// <summary>
    /// Ignores the key while the main controller is transitioning and acts only on key-up. Alerts,
    /// then dialogs, then this view get the press in that order; the first to return true consumes
    /// it, and its result is returned.
    /// </summary>
    private bool OnProcessAndroidBackButton(KeyCode keyCode)
    {
        if (ViewManager.GetInstance().GetMainController().IsTransitioning() == false &&
            Input.GetKeyUp(keyCode))
        {
            if (AlertManager.GetInstance().OnAndroidBackButtonPressed() ||
                DialogManager.GetInstance().OnAndroidBackButtonPressed() ||
                OnAndroidBackButtonPressed())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Acts only when this view is alive, a subview exists, that subview shows the main menu and
    /// the menu has been built. Passing false resets the slide item without deactivating the menu.
    /// </summary>
    private void ResetMainMenu(bool setActive)
    {
        var subView = GetSubview();

        if (!IsDestroyed() && subView != null && subView.IsMainViewHUDItemVisible(MainViewHUDItem.Type.MAINMENU) &&
            mainMenuHI != null)
        {
            if (setActive)
            {
                mainMenuHI.gameObject.SetActive(true);
            }

            PopSlideItem popSlideItem = mainMenuHI.GetComponentInChildren<PopSlideItem>();

            if (popSlideItem != null)
            {
                popSlideItem.Reset();
            }
        }
    }

    /// <summary>
    /// Counts frames using TimeManager's DeltaTime until more than 3 seconds have passed, then
    /// stops the chip count loop. Each rolling chip update starts its own copy, and a later one
    /// does not cancel an earlier timer.
    /// </summary>
    private IEnumerator coStopSound()
    {
        float elapsedTime = 0.0f;

        while (elapsedTime <= 3.0f)
        {
            yield return null;
            elapsedTime += TimeManager.GetInstance().DeltaTime;
        }

        SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
    }

    /// <summary>
    /// WaitForSeconds follows Unity's scaled time; the optional callback is forwarded only when it
    /// is non-null.
    /// </summary>
    IEnumerator coShowDialogWithDelay(string bundlename, string prefabPath, float delay, Action<Dialog> loadedCallback = null)
    {
        yield return new WaitForSeconds(delay);
        DialogManager.GetInstance().ShowDialogInAssetBundle(bundlename, prefabPath, (Dialog d) =>
        {
            if (loadedCallback != null)
                loadedCallback(d);
        });
    }

    /// <summary>
    /// Sets the loyalty target with no bounce or sound, unlike OnRollUpLoyalty.
    /// </summary>
    private void UpdateLoyaltyDisplay()
    {
        if (loyaltyRollUp != null)
        {
            loyaltyRollUp.SetRollUpTarget(PlayerProgressManager.GetInstance().loyaltyBalance);
        }
    }

    /// <summary>
    /// Also refreshes the promo timer that was found inside the chip meter prefab.
    /// </summary>
    private void OnUpdateChipDisplay()
    {
        if (chipsRollUp != null)
        {
            chipsRollUp.SetRollUpTarget(PlayerProgressManager.GetInstance().creditsBalance);
        }

        if(PromoTimerMeter != null)
        {
            PromoTimerMeter.OnUpdateDisplay();
        }
    }

    /// <summary>
    /// Handles EventManager.UpdateChipDisplay. Nothing happens when the displayed value already
    /// equals the credits balance, so repeated events neither bounce the icon nor restart the
    /// sound. With rollup false the meter jumps straight to the balance.
    /// </summary>
    private void OnRollUpChip(bool rollup = true, bool playSound = true)
    {
        if (chipsRollUp != null && chipsRollUp.displayedValue != PlayerProgressManager.GetInstance().creditsBalance)
        {
            if (rollup)
            {
                chipsRollUp.SetRollUpTarget(PlayerProgressManager.GetInstance().creditsBalance);
            }
            else
            {
                chipsRollUp.ForceJumpToValue(PlayerProgressManager.GetInstance().creditsBalance);
            }

            if (chipsBezierTarget != null && chipsBezierTarget.activeSelf)
            {
                EffectsManager.GetInstance().BounceTargetObject(chipsBezierTarget);
            }

            if (playSound)
            {
                SoundManager.GetInstance()
                    .PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, 0.5f, 0.1f, true, true);
                // The looping sound started above is stopped by coStopSound about three seconds
                // later.
                StartCoroutine(coStopSound());
            }
        }
    }

    /// <summary>
    /// False while the chip meter does not exist.
    /// </summary>
    public bool IsClaimingChips { get { return chipsRollUp != null ? chipsRollUp.IsRollingChips : false; } }

    /// <summary>
    /// Hands the claim id to the chip roll-up, which redeems the claim recorded earlier through
    /// AddChipClaim.
    /// </summary>
    private void OnClaimChips(long claimId, bool playSound = false)
    {
		Trace.TraceInformation("Trying to claim {0}", claimId);
        if (chipsRollUp != null)
        {
			chipsRollUp.RedeemRollup(claimId);
        }
    }

    /// <summary>
    /// Subtracts from the meter's current target, not from the balance, so several spends stack.
    /// For example, a target of 1000 and a spend of 250 give 750.
    /// </summary>
    private void OnSpendChips(long amount)
    {
        if (chipsRollUp != null)
        {
            chipsRollUp.SetRollUpTarget(chipsRollUp.GetRollupTarget() - amount);
        }
    }

    /// <summary>
    /// Compares currentValue here, while the chip path compares displayedValue. The coin loop sound
    /// is not paired with a stop coroutine.
    /// </summary>
    private void OnRollUpLoyalty()
    {
        if (loyaltyRollUp != null && loyaltyRollUp.currentValue != PlayerProgressManager.GetInstance().loyaltyBalance)
        {
            loyaltyRollUp.SetRollUpTarget(PlayerProgressManager.GetInstance().loyaltyBalance);

            if (loyaltyBezierTarget != null && loyaltyBezierTarget.activeSelf)
            {
                EffectsManager.GetInstance().BounceTargetObject(loyaltyBezierTarget);
            }

            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_coin_count_loop_V2, 0.5f, 0.0f, false, true);
        }
    }

    /// <summary>
    /// Mirrors OnClaimChips for the loyalty roll-up.
    /// </summary>
    private void OnClaimLoyalty(long claimId)
    {
        if (loyaltyRollUp != null)
        {
            loyaltyRollUp.RedeemRollup(claimId);
        }
    }

    private void OnVIPIconEffectForLevelUp(int newLevel)
    {
        if (levelMeter != null)
        {
            levelMeter.LevelUpEventTriggered(newLevel);
        }
    }

    /// <summary>
    /// Animates only when there is a baseline and XP has grown. For example, lastXP 500 and a
    /// balance of 650 roll the meter, bounce the VIP icon and attach an effect at x -140 that is
    /// destroyed after 1 second. A zero baseline, or XP equal to or below the baseline, jumps the
    /// meter instead.
    /// </summary>
    private void OnUpdateXPDisplay()
    {
        if (levelMeter)
        {
            PlayerProgressManager user = PlayerProgressManager.GetInstance();

            try
            {
                if (lastXP != 0 && lastXP < user.experienceBalance)
                {
                    levelMeter.RollUpExperience(user.experienceBalance);
                    levelMeter.SetLevel(user.currentLevel);
                    EffectsManager.GetInstance().BounceTargetObject(levelMeter.vipIcon.gameObject);
                    EffectsManager.GetInstance().SmallEffectsCtrller.CreateAndAttachEffects("main",
                        "Prefabs/Widgets/ExpMeterEffect", levelMeter.gameObject, new Vector3(-140, 0, 0),
                        delegate(GameObject go) { Destroy(go, 1.0f); });
                }
                else
                {
                    levelMeter.JumpToValues(user.currentLevel, user.experienceBalance);
                }

                // Stores the new baseline only on the non-throwing path.
                lastXP = user.experienceBalance;
            }
            catch
            {
                // After any exception in the block above, the meter still rolls and sets the
                // level, but lastXP keeps its old value.
                levelMeter.RollUpExperience(user.experienceBalance);
                levelMeter.SetLevel(user.currentLevel);
            }
        }
    }

    /// <summary>
    /// Resets the main menu's slide item without deactivating it, then slides the menu out over
    /// 0.25 seconds when the subview shows it.
    /// </summary>
    private void OnGambleGameStart()
    {
        ResetMainMenu(false);

        if (mainViewHUDItems != null)
        {
            foreach (MainViewHUDItem mainViewHudItem in mainViewHUDItems)
            {
                if (mainViewHudItem.type == MainViewHUDItem.Type.MAINMENU &&
                    GetSubview().IsMainViewHUDItemVisible(mainViewHudItem.type))
                {
                    mainViewHudItem.Hide(null, 0.25f);
                }
            }
        }
    }
    
    /// <summary>
    /// Reactivates and resets the main menu, then slides it back in when the subview shows it.
    /// </summary>
    private void OnGambleGameEnd()
    {
        ResetMainMenu(true);

        if (mainViewHUDItems != null)
        {
            foreach (MainViewHUDItem mainViewHudItem in mainViewHUDItems)
            {
                if (mainViewHudItem.type == MainViewHUDItem.Type.MAINMENU &&
                    GetSubview().IsMainViewHUDItemVisible(mainViewHudItem.type))
                {
                    mainViewHudItem.Show(0.25f);
                }
            }
        }
    }

    #endregion

    #region Inherited

    /// <summary>
    /// Gamble events are subscribed before the HUD is built, and the HUD is fully built before the
    /// base class prepares the view.
    /// </summary>
    public override IEnumerator PrepareView()
    {
        GambleManager.GambleGameStart += OnGambleGameStart;
        GambleManager.GambleGameEnd += OnGambleGameEnd;
        yield return StartCoroutine(BuildMainViewHUDItems());
        yield return StartCoroutine(Base_ViewController_PrepareView());
    }

    /// <summary>
    /// Subscribes the roll-up, XP, level-up and claim handlers when the view is about to appear.
    /// </summary>
    public override void OnViewWillAppear()
    {
        EventManager.UpdateChipDisplay += OnRollUpChip;
        EventManager.UpdateLoyaltyDisplay += OnRollUpLoyalty;
        EventManager.UpdateVipDisplay += OnUpdateXPDisplay;
        EventManager.VIPIconEffectForLevelUp += OnVIPIconEffectForLevelUp;
        EventManager.ClaimChips += OnClaimChips;
        EventManager.ClaimLoyalty += OnClaimLoyalty;
    }

    public override void OnViewDidAppear()
    {
        EventManager.OnTransitionToHome();
    }

    public RollUpTextField GetChipsRollUp()
    {
        return chipsRollUp;
    }

    /// <summary>
    /// Escape is checked on Android and the macOS editor, and F11 in the Windows editor; other
    /// platforms handle no back key here.
    /// </summary>
    public override void Update()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.Android:
                if (OnProcessAndroidBackButton(KeyCode.Escape)) return;
                break;
            case RuntimePlatform.WindowsEditor:
                if (OnProcessAndroidBackButton(KeyCode.F11)) return;
                break;
        }
    }

    /// <summary>
    /// Appends "main", the bundle every HUD widget and promo banner is loaded from, to the base
    /// dependencies.
    /// </summary>
    public override List<string> GetBundleDependencies()
    {
        List<string> dependencies = base.GetBundleDependencies();

        dependencies.AddRange(new List<string> { "main" });

        return dependencies;
    }

    /// <summary>
    /// Null until the hourly bonus widget is built; otherwise it is the ticker controller on that
    /// widget, if present.
    /// </summary>
    public IVIPEventController HourlyBonusController
    {
        get
        {
            if (hourlyBonusHI != null)
            {
                HourlyBonusTickerController controller = hourlyBonusHI.GetComponent<HourlyBonusTickerController>();

                return controller;
            }

            return null;
        }
    }

    /// <summary>
    /// Returns the TimedBonusManager singleton, or null when no instance exists.
    /// </summary>
    public IVIPEventController DailyBonusController
    {
        get
        {
            if (TimedBonusManager.GetInstance() != null)
            {
                TimedBonusManager controller = TimedBonusManager.GetInstance();
                return (controller);
            }

            return (null);
        }
    }

    public override MainViewHUDItem GetHourlyBonus()
    {
        return hourlyBonusHI;
    }

    public override MainViewHUDItem GetBackButton()
    {
        return backButtonHI;
    }

    public override LevelMeter GetLevelMeter()
    {
        return levelMeter;
    }


    public SubViewController GetSubViewController()
    {
        return GetSubview();
    }

    /// <summary>
    /// Walks the list from the end, showing matching items that the subview wants and hiding the
    /// rest. The cascade delay follows only a show. With no subview, nothing happens.
    /// </summary>
    public override IEnumerator EnableMainViewHudItemsOfType(MainViewHUDItem.Type type)
    {
        if (GetSubview() != null)
        {
            for (int i = mainViewHUDItems.Count - 1; i >= 0; --i)
            {
                MainViewHUDItem hi = mainViewHUDItems[i];

                if (hi != null && hi.type == type)
                {
                    bool isItemVisibile = GetSubview().IsMainViewHUDItemVisible(hi.type);

                    if (isItemVisibile)
                    {
                        hi.Show(0.25f);

                        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.MAINVIEW_HUD_ITEMS_CASCADE_INTERVAL));
                    }
                    else
                    {
                        hi.Hide(null, 0.25f);
                    }
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// For items the subview shows, flips each one between shown and hidden. Items the subview does
    /// not show are always hidden.
    /// </summary>
    public override IEnumerator ToggleMainViewHudItemsOfType(MainViewHUDItem.Type type)
    {
        if (GetSubview() != null)
        {
            for (int i = mainViewHUDItems.Count - 1; i >= 0; --i)
            {
                MainViewHUDItem hi = mainViewHUDItems[i];

                if (hi != null && hi.type == type)
                {
                    bool isItemVisibile = GetSubview().IsMainViewHUDItemVisible(hi.type);

                    if (isItemVisibile)
                    {
                        if (hi.isShown())
                        {
                            hi.Hide(null, 0.25f);
                        }
                        else
                        {
                            hi.Show(0.25f);
                        }

                        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.MAINVIEW_HUD_ITEMS_CASCADE_INTERVAL));
                    }
                    else
                    {
                        hi.Hide(null, 0.25f);
                    }
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Yields one frame before doing anything. It then lays out positions, refreshes meters
    /// (skipped for DailyBonusSubView), shows the header bar and main menu, raises OnHUDShown and
    /// cascades the listed items in.
    /// </summary>
    public override IEnumerator ShowMainViewHUDItems()
    {
        yield return null;

        var subView = GetSubview();

        if (!IsDestroyed() && subView != null)
        {
            PlaceMainViewHUDItemsForShowing();

            if (!(subView is DailyBonusSubView))
            {
                UpdateMainViewHUDItems(eHudItemType.eAll);
                OnUpdateChipDisplay();
            }

            if (subView.IsMainViewHUDItemVisible(MainViewHUDItem.Type.HEADERBAR) && headerBarHI != null)
            {
                headerBarHI.Show(0.25f);
            }

            ResetMainMenu(true);

            if (OnHUDShown != null)
            {
                OnHUDShown(this, new EventArgs());
            }

            // Because the cascade waits between items across frames, destruction of the view is
            // rechecked on every iteration.
            if (!IsDestroyed() && mainViewHUDItems != null)
            {
                for (int i = mainViewHUDItems.Count - 1; i >= 0; --i)
                {
                    if (!IsDestroyed() && mainViewHUDItems != null)
                    {
                        MainViewHUDItem hi = mainViewHUDItems[i];

                        if (hi != null)
                        {
                            // Items named like the promo banner are left untouched. Items named
                            // like the VIP button fall through to the else branch and are hidden.
                            if (subView != null && subView.IsMainViewHUDItemVisible(hi.type) &&
                                !hi.name.ToLower().Contains("promobanner(clone)") &&
                                !hi.name.ToLowerInvariant().Contains("vipbutton"))
                            {
                                hi.Show(0.25f);
                                yield return
                                    new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.MAINVIEW_HUD_ITEMS_CASCADE_INTERVAL));
                            }
                            else if (!hi.name.ToLower().Contains("promobanner(clone)"))
                            {
                                hi.Hide(null, 0.25f);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the VIP prefab top-right with the back button's hiding Y and Z. It is not
    /// wrapped in a MainViewHUDItem or added to the list. If either argument is null, nothing is
    /// created and the callback is not called.
    /// </summary>
    public override void AddVIPButton([NotNull] GameObject prefab, System.Action<GameObject> completionCallback)
    {
        if (prefab != null && completionCallback != null)
        {
            GameObject vipButton = InstantiateAndAnchorPrefab(prefab,
                NinePointAnchor.Location.UpperRight,
                new Vector3(0, BACK_BUTTON_HIDING_Y, BACK_BUTTON_HIDING_Z));

            _vipButton = vipButton.GetComponentInChildren<ScalingButton>();

            completionCallback(vipButton);
        }
    }

    /// <summary>
    /// Allows one banner load at a time. The wrapper clears _creatingBanner before calling the
    /// caller's callback, so a new banner can be requested from inside it. A call made mid-load is
    /// dropped with a warning and its callback never runs.
    /// </summary>
    public override void AddPromoBanner([NotNull] Action<GameObject> completionCallback)
    {
        if (_creatingBanner == null)
        {
            Action<GameObject> cc = prefab =>
            {
                if (_creatingBanner != null)
                {
                    _creatingBanner = null;
                }

                if (completionCallback != null)
                {
                    completionCallback(prefab);
                }
            };

            _creatingBanner = AddItem(cc);
            StartCoroutine(_creatingBanner);
        }
        else
        {
            Trace.TraceWarning("Already loading banner, do not attempt to load asecond one");
        }
    }

    /// <summary>
    /// Loads the promo banner prefab from the "main" bundle and hands it to HUDItemAdded together
    /// with the caller's callback.
    /// </summary>
    private IEnumerator AddItem(Action<GameObject> completionCallback)
    {
        string bundleHead = "main";

        string assetPath = "Prefabs/Widgets/PromoBanner";
        AssetBundleManager.AssetLoadedCallback<GameObject> callback = prefab => HUDItemAdded(prefab, completionCallback);
        yield return AssetBundleManager.GetAssetFromBundle(bundleHead, assetPath, callback);
    }

    /// <summary>
    /// Anchors the banner at the lower center, gives it a MainViewHUDItem with the promo positions
    /// and appends it to the list. It then moves the banner to its hiding position before returning
    /// it to the caller.
    /// </summary>
    private void HUDItemAdded(GameObject prefab, Action<GameObject> completionCallback)
    {
        GameObject promoBannerPrefab = InstantiateAndAnchorPrefab(prefab,
            NinePointAnchor.Location.LowerCenter,
            Vector3.zero);

        promoBannerHI = promoBannerPrefab.AddComponent<MainViewHUDItem>();
        promoBannerHI.type = MainViewHUDItem.Type.PROMOBANNER;
        promoBannerHI.hidingPosition = new Vector3(PROMO_BANNER_HIDING_X, PROMO_BANNER_HIDING_Y,
            PROMO_BANNER_HIDING_Z);
        promoBannerHI.showingPosition = new Vector3(PROMO_BANNER_SHOWING_X, PROMO_BANNER_SHOWING_Y,
            PROMO_BANNER_SHOWING_Z);
        promoBannerHI.visiblePosition = new Vector3(PROMO_BANNER_VISIBLE_X, PROMO_BANNER_VISIBLE_Y,
            PROMO_BANNER_VISIBLE_Z);

        mainViewHUDItems.Add(promoBannerHI);
        promoBannerPrefab.transform.localPosition = new Vector3(PROMO_BANNER_HIDING_X, PROMO_BANNER_HIDING_Y,
            PROMO_BANNER_HIDING_Z);
        completionCallback(promoBannerPrefab);
    }

    /// <summary>
    /// Yields one frame, resets the main menu without deactivating it, raises OnHUDHidden, cascades
    /// visible items out and hides the header bar last.
    /// </summary>
    public override IEnumerator HideMainViewHUDItems()
    {
        yield return null;

        var subView = GetSubview();

        if (!IsDestroyed() && subView != null)
        {
            ResetMainMenu(false);

            if (OnHUDHidden != null)
            {
                OnHUDHidden(this, new EventArgs());
            }

            if (!IsDestroyed() && mainViewHUDItems != null)
            {
                for (int i = mainViewHUDItems.Count - 1; i >= 0; --i)
                {
                    // Stops the cascade early if the view is destroyed between the waits.
                    if (IsDestroyed())
                    {
                        break;
                    }

                    MainViewHUDItem hi = mainViewHUDItems[i];

                    if (hi != null && subView.IsMainViewHUDItemVisible(hi.type) &&
                        !hi.name.ToLower().Contains("promobanner(clone)") &&
                        !hi.name.ToLowerInvariant().Contains("vipbutton"))
                    {
                        hi.Hide(null, 0.25f);
                        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.MAINVIEW_HUD_ITEMS_CASCADE_INTERVAL));
                    }
                    else if ((hi != null) && (hi.name.ToLower().Contains("promobanner(clone)")) &&
                             (PromoManager.GetInstance().PromoBannerController != null))
                    {
                        var promoController = PromoManager.GetInstance().PromoBannerController;

                        if (promoController.View != null && promoController.View.gameObject == hi.gameObject)
                        {
                            continue;
                        }

                        Trace.TraceWarning("Removing duplicate banner");
                        mainViewHUDItems.Remove(hi);
                        Destroy(hi.gameObject);
                    }
                }
            }

            if (!IsDestroyed() && subView.IsMainViewHUDItemVisible(MainViewHUDItem.Type.HEADERBAR))
            {
                if (headerBarHI != null)
                {
                    headerBarHI.Hide(null, 0.25f);
                }
            }
        }
    }

    /// <summary>
    /// eAll refreshes XP, chips and loyalty in that order; a single type refreshes only that meter.
    /// Any exception is logged rather than thrown.
    /// </summary>
    public override void UpdateMainViewHUDItems(eHudItemType updateOnly = eHudItemType.eAll)
    {
        if (isWaitingForSupressLevelUp)
        {
            return;
        }

        try
        {
            if (updateOnly == eHudItemType.eAll)
            {
                OnUpdateXPDisplay();
                OnUpdateChipDisplay();
                UpdateLoyaltyDisplay();
            }
            else
            {
                switch (updateOnly)
                {
                    case eHudItemType.eExperience:
                    {
                        OnUpdateXPDisplay();
                    }
                        break;
                    case eHudItemType.eChips:
                    {
                        OnUpdateChipDisplay();
                    }
                        break;
                    case eHudItemType.eLoyalty:
                    {
                        UpdateLoyaltyDisplay();
                    }
                        break;
                }
            }
        }
        catch (Exception e)
        {
            PSLog.LogError(this, "Error parsing user currencies: " + e);
        }
    }

    /// <summary>
    /// Replaces any earlier override. The button text changes only for a non-empty string, so an
    /// empty string keeps the current label.
    /// </summary>
    public override void SetBackButtonOverride(Action<object> backButtonDelegate, object callbackData = null, string buttonText = "")
    {
        backButtonOverrideEvent = null;
        backButtonOverrideEvent += backButtonDelegate;
        backButtonOverrideEventData = callbackData;

        if (!string.IsNullOrEmpty(buttonText))
        {
            backButton.SetButtonText(buttonText);
        }
    }

    /// <summary>
    /// Restores the localized back label and drops both the delegate and its data.
    /// </summary>
    public override void CancelBackButtonOverride()
    {
        backButton.SetButtonText(Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));

        backButtonOverrideEvent = null;
        backButtonOverrideEventData = null;
    }

    /// <summary>
    /// Invokes the override with its stored data but does not clear it; it stays active until
    /// CancelBackButtonOverride runs.
    /// </summary>
    public override bool TryActivateBackButtonOverride()
    {
        if (backButtonOverrideEvent != null)
        {
            backButtonOverrideEvent(backButtonOverrideEventData);
            return true;
        }

        return false;
    }

    public MainViewHUDItem GetHeaderBar()
    {
        return headerBarHI;
    }

    /// <summary>
    /// Returns true only when no back button exists. When one does exist, it triggers
    /// BackButtonTransition if the button accepts input and returns false either way. This path
    /// calls BackButtonTransition directly, not the override.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        if (backButton != null)
        {
            if (backButton.IsAcceptingInput)
            {
                BackButtonTransition();
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The subview gets the first chance to consume the press; otherwise the view's own back
    /// handling runs.
    /// </summary>
    public override bool OnAndroidBackButtonPressed()
    {
        if (GetSubview() != null && GetSubview().OnAndroidBackButtonPressed())
        {
            return true;
        }
        else
        {
            return OnBackButtonPressed();
        }
    }

    /// <summary>
    /// Presses during the first 8 seconds of TimeManager real time are discarded. A press is also
    /// ignored while an object named StoreDialog(Clone) exists. Otherwise the store opens and three
    /// analytics events record the top view name.
    /// </summary>
    public void BuyButtonPressed()
    {
        if (TimeManager.GetInstance().RealTime < 8.0f)
        {
            PSLog.LogWarning("Store Buy button pressed too early => action discarded.");
            return;
        }

        GameObject storeDialog = GameObject.Find("StoreDialog(Clone)");

        if (storeDialog != null)
        {
            // We should never get here. We should be swallowing Input.

            Trace.TraceWarning("We're trying to show the store, but it's already up.  Ignore me!!!");
            return;
        }
        else
        {
            DisplayStore(ViewManager.GetInstance().GetTopViewName());
            Singleton<UniversalAnalyticsManager>.Instance.LogEvent(
    ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Navigation_BuyButtonClick)
);
            Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.InAppCurrencyMenuOpened),
new Dictionary<string, string> { { "st2", ViewManager.GetInstance().GetTopViewName() }, { "st3", "Buy_Button" } },
new Dictionary<string, string> { { "GameView", ViewManager.GetInstance().GetTopViewName() } }
);
            Singleton<LeanplumManager>.Instance.Track(
                LeanplumEventId.BUY_BUTTON_PRESSED,
                new Dictionary<string, object> { { "view", ViewManager.GetInstance().GetTopViewName() } }
            );
        }
    }

    /// <summary>
    /// Logs the press to both analytics services with the top view name, then raises the transition
    /// to the previous view. The inner back button reaches this through its message name.
    /// </summary>
    public void BackButtonTransition()
    {
        Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
            ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.BackButtonPress), 
            new Dictionary<string, string> { { "st2", ViewManager.GetInstance().GetTopViewName() } }, null);
        Singleton<LeanplumManager>.Instance.Track( 
            LeanplumEventId.BACK_BUTTON_PRESSED, new Dictionary<string, object> { { "view", ViewManager.GetInstance().GetTopViewName() } });
        EventManager.OnTransitionToPrevious();
    }

    /// <summary>
    /// Records the source for store analytics before opening the store; showDefaultStore is only
    /// written to the trace.
    /// </summary>
    public override void DisplayStore(string source, Action onCloseCallback = null, bool showDefaultStore = false)
    {
        Trace.TraceInformation("SOURCE {0} CALLBACK {1} SHOW DEFAULT ? {2}", source, onCloseCallback, showDefaultStore);
        AnalyticsConfig.LastStoreViewSource = source;
        IPromoController storeController = PromoManager.GetInstance().PromoStoreController;
        storeController.RegisterCloseActions(onCloseCallback);
        storeController.InitializeView();
    }

    /// <summary>
    /// The dialog appears after a 0.3-second delay, but the analytics events are logged
    /// immediately.
    /// </summary>
    public override void DisplayPlayOnFB(string source, Action<Dialog> loadedCallback = null)
    {
        AnalyticsConfig.LastStoreViewSource = source;
        StartCoroutine( coShowDialogWithDelay(
            "main", 
            "prefabs/Dialogs/PlayOnFBDialog", 
            0.3f,
            loadedCallback
        ));
        Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
            ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PlayOnFBViewOpened),
                new Dictionary<string, string> { { "st2", "home_view" } }, null);
        Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.PLAY_ON_FB_BUTTON_PRESSED);
    }

    /// <summary>
    /// The callback casts the dialog to LevelUpEducationDialog. The XP fraction is floored to whole
    /// percent points and subtracted from 100. If getXpPercentage returns 0.45, the dialog receives
    /// 55 as its experience-to-next-level value. It also receives the current level plus 1 and the
    /// level's chip and loyalty awards.
    /// </summary>
    public void OpenVIPLevelEducationDialog()
    {
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/LevelUpEducationDialog",
            delegate(Dialog dialog)
            {
                LevelUpEducationDialog ledialog = (LevelUpEducationDialog) dialog;
                ledialog.SetNextLevelNumber(PlayerProgressManager.GetInstance().currentLevel + 1);

                float currentXpAcheivedInLevel = (float) System.Math.Floor(Util.getXpPercentage(
                                              PlayerProgressManager.GetInstance().experienceBalance,
                                              PlayerProgressManager.GetInstance().levelInfo.ExperienceBegin,
                                              PlayerProgressManager.GetInstance().levelInfo.ExperienceEnd) * 100);

                float remainingXpInLevel = 100 - currentXpAcheivedInLevel;
                ledialog.SetExperienceToNextLevel((long)remainingXpInLevel);
                ledialog.SetChipAwardAmountText((long)PlayerProgressManager.GetInstance().levelInfo.CreditsAwardedForCompletion);
                ledialog.SetLoyaltyAwardAmountText(
                    (long)PlayerProgressManager.GetInstance().levelInfo.LoyaltyAwardedForCompletion);
                ledialog.SetChipAwardVisible(true);
                ledialog.SetLoyaltyAwardVisible(true);

                ledialog.modifyIfValuesAreZero();
                Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
                    ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.VipMenuOpened), 
                    new Dictionary<string, string> { { "st3", ViewManager.GetInstance().GetTopViewName() } },
                    null);

            }, 
            DialogManager.DialogTagEnum.None);
    }

    public void OpenRewardsEducationDialog()
    {
        // Shows the rewards education dialog from the "main" bundle with no callback.
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Rewards/RewardEducationDialog");
    }

    public override GameObject GetChipsBezierTarget()
    {
        return chipsBezierTarget;
    }

    public override GameObject GetLoyaltyBezierTarget()
    {
        return loyaltyBezierTarget;
    }

    /// <summary>
    /// No XP fly-to target is provided.
    /// </summary>
    public override GameObject GetXpBezierTarget()
    {
        return null;
    }

    /// <summary>
    /// Snaps the level meter and sets the chip and loyalty targets to the current balances. It then
    /// makes the current XP the new baseline, so the next XP update animates only from this point.
    /// </summary>
    public override void ResetMeters()
    {
        if (levelMeter)
        {
            levelMeter.JumpToValues(PlayerProgressManager.GetInstance().currentLevel,
                PlayerProgressManager.GetInstance().experienceBalance);
        }

        if (chipsRollUp)
        {
            chipsRollUp.SetRollUpTarget(PlayerProgressManager.GetInstance().creditsBalance);
        }

        if (loyaltyRollUp)
        {
            loyaltyRollUp.SetRollUpTarget(PlayerProgressManager.GetInstance().loyaltyBalance);
        }

        lastXP = PlayerProgressManager.GetInstance().experienceBalance;
    }

	/// <summary>
	/// Unlike the other meter methods, this one has no null check on chipsRollUp, so it must be
	/// called only after PrepareView has built the chip meter.
	/// </summary>
	public override long AddChipClaim(long value) {
		return chipsRollUp.AddClaim(value);
    }

	/// <summary>
	/// Has the same precondition as AddChipClaim, but for the loyalty meter built during
	/// PrepareView.
	/// </summary>
	public override long AddLoyaltyClaim(long value) {
        return loyaltyRollUp.AddClaim(value);
    }
    #endregion
}
