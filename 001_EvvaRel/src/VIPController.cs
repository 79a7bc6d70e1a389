/*
 * Runs the VIP feature: it loads the VIP dialog prefabs and the HUD button from asset bundles,
 * asks the server for the player's status, config and tier bonuses, and opens VIP dialogs behind a
 * curtain animation when the HUD button is pressed. The constructor only stores services, and
 * nothing is subscribed or loaded until Init runs. A later Init with isSecondary set, or a social
 * login or logout through Reinitialize, repeats the fetch. Daily, hourly and purchase events pass
 * server events into UpdateEventAndStatus, which stores a pending dialog target in player prefs
 * and in the dialog state object. HandleDialogButtonPress moves that state object between dialogs,
 * and LoadDialog and SetCurtainsDisplay show the result. Game-engine lock and spin events update
 * _inputEnabled and _isSpinning, which CanOpenVIP reads to decide whether VIP may open over a
 * running game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using GameEngine2;
using static GameEngine2.GameEvents;
using DorveRo.CacheDataManager;
using DorveRo.DI.Utils;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using DorveRo.MyVegas.Mobile.Meta.VIPPlatform;
using DorveRo.Network;
using DorveRo.Network.Controllers;
using DorveRo.Network.Models;
using UnityEngine;
using Trace = System.Diagnostics.Trace;
using ProgressiveController = DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveController;
using DorveRo.Promo.Utils;

public class VIPController : IDisposable, IVIPController
{
  private const string HUD_BUTTON_PATH = "Prefabs/Widgets/VIPButton";

  /// <summary>
  /// Names the player-prefs entry that holds a pending dialog target as an int (LEVEL_UP, MAINTAIN
  /// or MILESTONE), so the event survives a restart. Init reads it back, UpdateEventAndStatus
  /// writes it, and LoadDialog and Reinitialize delete it.
  /// </summary>
  private const string VIP_EVENT_KEY = "VIP_EVENT_KEY";

  private const int NUM_TIERS = 10;
  
  private ISocialManager _social;

  private IDialogManager _dialogs;
  
  private IViewManager _views;

  private IMainView _main;

  private INetworkManager _network;

  private IPlayerPrefsAdapter _prefsAdapter;

  private VIPNetworkController _networkController;

  private ScalingButton _hudButton;

  private VIPHUDButton _hudObject;

  private VIPEventType _eventType;

  private VIPStatus _currentStatus;

  private VIPConfig _currentTierConfig;

  private GameObject _activeCurtains;

  private GameObject _activeDialog;

  private VIPDialogState _dialogState;

  private VIPAnalyticsTracker _analyticsTracker;

  private VIPBonuses _tierConfigs;

  private TransitionToGameData _transitionGameData;

  private Action _forceCloseCompleteCallback;

  private Action _reInitializationCompletion;

  private Action<VIPStatus, bool> _onStatusInit;

  private bool _isReinitializing;

  private bool _isSpinning;

  private bool _inputEnabled = true;

  private List<GameObject> _prefabs;

  private Dictionary<int, GameObject> _orderedPrefabs;

  private const string BUNDLE_NAME = "_meta/_vip/vipplatform";

  /// <summary>
  /// The order must match PREFAB_TYPE, because PrefabLoaded rebuilds _prefabs in this index order
  /// and callers index _prefabs by the enum value. For example, Curtains = 1 selects
  /// "Prefabs/VIPCurtainTransition", and Milestone = 6 selects the level-maintain dialog.
  /// </summary>
  private static List<String> PREFABS = new List<String>
  {
    "Prefabs/VIPCelebration",
    "Prefabs/VIPCurtainTransition",
    "Prefabs/VIPLevelUpEventDialog",
    "Prefabs/VIPStatusDialog",
    "Prefabs/VIPBenefitsDialog",
    "Prefabs/VIPHowToDialog",
    "Prefabs/VIPLevelMaintainEventDialog",
    "Prefabs/VIPPeriodEndMaintainEventDialog"
  };

  /// <summary>
  /// Only the targets listed here can open a dialog. HandleDialogButtonPress returns without
  /// changing state when the next target is missing from this map.
  /// </summary>
  private static Dictionary<VIPDialogTargets, PREFAB_TYPE> _dialogMapping = new Dictionary<VIPDialogTargets, PREFAB_TYPE>
  {
    { VIPDialogTargets.BENEFITS, PREFAB_TYPE.Benefits },
    { VIPDialogTargets.HELP, PREFAB_TYPE.Help },
    { VIPDialogTargets.LEVEL_UP, PREFAB_TYPE.LevelUp },
    { VIPDialogTargets.MAINTAIN, PREFAB_TYPE.Maintain },
    { VIPDialogTargets.STATUS, PREFAB_TYPE.Status },
    { VIPDialogTargets.MILESTONE, PREFAB_TYPE.Milestone },
  };

  /// <summary>
  /// On these top views, CanOpenVIP skips the input-enabled and not-spinning checks. Any other
  /// non-home view, such as a slot game, must be idle.
  /// </summary>
  private static List<string> _topViewWhiteList = new List<string>
  {
    "Home", "Games", "MoreGames", "Rewards", "Journey", "Wallet",
  }; 
  
  /// <summary>
  /// Chooses which VIPNetworkController request CreateTransactionDelegate builds. CHECK_STATUS maps
  /// to GetEndOfStatus, whose response carries both the event and the current status.
  /// </summary>
  private enum NETWORK_CALL
  {
    CURRENT_STATUS,
    CHECK_STATUS,
    GET_CONFIG,
    GET_TIER
  }

  /// <summary>
  /// The values double as indices into _prefabs and into the PREFABS list.
  /// </summary>
  private enum PREFAB_TYPE 
  {
    Celebration,
    Curtains,
    LevelUp,
    Status,
    Benefits,
    Help,
    Milestone,
    Maintain
  }

  /// <summary>
  /// Records the game being entered and whether a bonus game was entered from it. LeftGE1Machine
  /// uses this to ignore exits that only leave a bonus game.
  /// </summary>
  private class TransitionToGameData
  {
    public string TargetGame { get; set; }

    public bool FromBonusGame { get; set; }

    public TransitionToGameData()
    {
    }
  }

  /// <summary>
  /// Set by Init and cleared by OnNetworkCallFail. While false, GetInitVIPStatus and
  /// GetCurrentStatus only log a warning.
  /// </summary>
  public bool IsActive { get; protected set; }

  /// <summary>
  /// Becomes true the first time UpdateStatus passes a status to the init callback. Any failed
  /// request clears it.
  /// </summary>
  public bool IsInitialized { get; protected set; }

  /// <summary>
  /// Reading this property can also unsubscribe AssetLoadFail, because ArePrefabsReady removes that
  /// handler once every prefab is present.
  /// </summary>
  public bool AssetsAreReady
  {
    get { return ArePrefabsReady(); }
  }

  /// <summary>
  /// True while a pending dialog target is stored under the VIP_EVENT_KEY pref. It is cleared once
  /// LoadDialog opens a dialog from a closed state, or by Reinitialize.
  /// </summary>
  public bool HasCachedEvent { get; protected set; }

  /// <summary>
  /// Passed to the status-init callback so the caller knows a level-up dialog is waiting.
  /// </summary>
  public bool HasLevelUpCached { get; protected set; }

  public VIPConfig Configuration
  {
    get { return _currentTierConfig; }
  }

  public VIPBonuses TierConfigurations
  {
    get { return _tierConfigs; }
  }

  public VIPStatus Status
  {
    get { return _currentStatus; }
  }

  public ScalingButton HUDButton
  {
    get { return _hudButton; }
  }

  public IMainView MainView
  {
    get { return _main; }
  }

  public IViewManager Views
  {
    get { return _views; }
  }

  public VIPHUDButton HUDObject
  {
    get { return _hudObject; }
  }

  /// <summary>
  /// The difference in time between the network server and this host application
  /// </summary>
  public TimeSpan ServerTimeDelta { get; protected set; }

  /// <summary>
  /// Only stores services and builds empty prefab containers. The dialog state starts as a closed
  /// NoDialogState, and no events are hooked until Init.
  /// </summary>
  public VIPController(IViewUtilityFacade facade, INetworkManager networkManager, VIPNetworkController networkController, IPlayerPrefsAdapter prefs)
  {
    this._social = facade.Social;
    this._dialogs = facade.Dialogs;
    this._views = facade.Views;
    this._main = facade.Main;
    this._network = networkManager;
    this._networkController = networkController;
    this._prefsAdapter = prefs;
    this._prefabs = new List<GameObject>(VIPController.PREFABS.Count);
    this._orderedPrefabs = new Dictionary<int, GameObject>(VIPController.PREFABS.Count);
    this._dialogState = new NoDialogState((int) VIPDialogTargets.CLOSED);
    this._activeCurtains = null;
    this._analyticsTracker = new VIPAnalyticsTracker(this);
  }

  /// <summary>
  /// The primary path (isSecondary false) restores any cached event, loads assets and fetches
  /// status with a connection check. The secondary path discards cached flags without reading prefs
  /// and subscribes at once. If VIP is inactive, only the social login and logout handlers are
  /// attached.
  /// </summary>
  public void Init(bool isActive, bool isSecondary = false)
  {
    this.IsActive = isActive;
    this.SubscribeToStaticEvents();

    if(!isSecondary)
    {
      if(this.IsActive)
      {
       // Primes the dialog state's next state with the stored target, so the first HUD press opens
       // the cached dialog. Only a stored LEVEL_UP value sets HasLevelUpCached.
       if(this._prefsAdapter.KeyExists("VIP_EVENT_KEY"))
       {
         this.HasLevelUpCached = this._prefsAdapter.GetInt("VIP_EVENT_KEY") == (int) VIPDialogTargets.LEVEL_UP; 
         this.HasCachedEvent = true;
         this._dialogState.SetNextState(this._prefsAdapter.GetInt("VIP_EVENT_KEY"));
       }
       else
       {
         this.HasCachedEvent = false;
         this.HasLevelUpCached = false;
       }
       this.LoadAssetsForView();
       // Dependent events read DailyBonusController and HourlyBonusController from the main view,
       // so subscribing waits until the main view reports its assets loaded.
       this._main.RegisterMainViewAssetsLoadedCallback(new Action(this.SubscribeToVIPDependentEvents));
       this.GetInitVIPStatus(false);
      }
    }
    else if(this.IsActive)
    {
     this.HasCachedEvent = false;
     this.HasLevelUpCached = false;
     this.LoadAssetsForView();
     // The secondary path subscribes straight away instead of waiting for the main-view callback.
     this.SubscribeToVIPDependentEvents();
     // Runs the deferred fetch that Reinitialize stored while on the home view. Without a stored
     // action, the secondary Init fetches nothing.
     if(this._reInitializationCompletion != null)
     {
       Trace.TraceInformation("REINIT Action exists");
       this.TriggerReinitializationCompletion();
     }
     else
     {
       Trace.TraceInformation("REINIT Action DOES NOT EXIST");
     }
    }
  }

  /// <summary>
  /// Unhooks every handler attached by the subscribe, hook and register methods, then drops
  /// references. A newly created delegate removes the earlier one because delegates compare equal
  /// by target and method.
  /// </summary>
  public void Dispose()
  {
    this._social.OnLogin -= new EventHandler(this.OnLoginFacebook);
    this._social.OnLogout -= new EventHandler(this.OnLogoutFacebook);
    this._social = null;
    EventManager.TransitionToGame -= new EventManager.TransitionToGameHandler(this.TransitionToGameStart);
    EventManager.GameTransitionComplete -= new EventManager.GameTransitionCompleteHandler(this.GameTransitionComplete);
    EventManager.TransitionToDifferentView -= new EventManager.TransitionToDifferentViewHandler(this.OnViewTransition);
    this._prefabs.Clear();
    this._prefabs = null;
    this._orderedPrefabs.Clear();
    this._orderedPrefabs = null;
    IVIPEventController dailyBonusController = this._main.DailyBonusController;
    IVIPEventController hourlyBonusController = this._main.HourlyBonusController;
    if(dailyBonusController != null)
      dailyBonusController.OnVIPEventOccured -= new EventHandler(this.VIPEventTriggered);
    if(hourlyBonusController != null)
      hourlyBonusController.OnVIPEventOccured -= new EventHandler(this.VIPEventTriggered);
    // The button handler is removed and the HUD object destroyed only when both components were
    // found by HookIntoVIPButton.
    if((bool)this._hudButton && (bool)this._hudObject)
    {
      this._hudButton.ButtonUpEvent -= new BaseButton.ButtonHandlerDelegate(this.OnButtonPressed);
      UnityEngine.Object.Destroy(this._hudObject.gameObject);
      this._hudObject = null;
      this._hudButton = null;
    }
    IAPPurchaser.OnVIPEventOccured -= new EventHandler(this.VIPEventTriggered);
    this._dialogs = (IDialogManager) null;
    this._main = null;
    this._views = null;
  }

  /// <summary>
  /// Close the VIP base anchor for VIP and lightslate
  /// </summary>
  public void ForceCloseVIP(Action onComplete)
  {
    // The first callback passed in is kept until it runs. Later callbacks are ignored while one is
    // pending.
    if(onComplete != null && this._forceCloseCompleteCallback == null)
      this._forceCloseCompleteCallback = onComplete;
    // With no dialog open and the state already CLOSED, the callback runs at once. Otherwise a
    // simulated CLOSE press goes through HandleDialogButtonPress, and CloseVIP runs the callback
    // once the state reaches CLOSED.
    if(this._forceCloseCompleteCallback != null && !(bool) this._activeDialog && this._dialogState.State == (int) VIPDialogTargets.CLOSED)
    {
      this._forceCloseCompleteCallback();
      this._forceCloseCompleteCallback = null;
    }
    else
      this.HandleDialogButtonPress((int) DialogButtonPresses.CLOSE);
  }

  /// <summary>
  /// Runs the stored re-init action at most once and then clears it.
  /// </summary>
  public void TriggerReinitializationCompletion()
  {
    Trace.TraceInformation("Reinitialization complete trigger called <<<<<<<<");
    if(this._reInitializationCompletion == null)
      return;
    Trace.TraceInformation("================== REINITIALIZE");
    this._reInitializationCompletion();
    this._reInitializationCompletion = null;
  }

  /// <summary>
  /// Called when the dialog state reaches CLOSED. It plays the curtain outro, resets the event type
  /// and runs any pending force-close callback exactly once.
  /// </summary>
  private void CloseVIP()
  {
    this._activeDialog = null;
    this.SetCurtainsDisplay(false);
    this._eventType = new VIPEventType();
    if(this._forceCloseCompleteCallback == null)
      return;
    this._forceCloseCompleteCallback();
    this._forceCloseCompleteCallback = null;
  }

  /// <summary>
  /// Assign the callback that needs to happen after the status had been complete
  /// the callback must be cleared and garbage collected (or it will be handled in section of code)
  /// </summary>
  public void AssignStatusInitCallback(Action<VIPStatus, bool> onInit)
  {
    if(onInit != null && this._onStatusInit == null)
      this._onStatusInit = onInit;
  }

  /// <summary>
  /// Disables the HUD button, drops the cached event and sets _isReinitializing.
  /// CompleteReinitialization clears that flag and re-enables the button when the next status
  /// arrives.
  /// </summary>
  public void Reinitialize()
  {
    if((bool) this._hudObject)
      this._hudObject.ToggleButton(false);
    this._prefsAdapter.DeleteKey("VIP_EVENT_KEY");
    this.HasCachedEvent = false;
    this.HasLevelUpCached = false;
    this._isReinitializing = true;
    // Away from the home view, the fetch runs on the next menu load and checks the connection. On
    // the home view, the fetch is stored and runs, skipping the connection check, when
    // TriggerReinitializationCompletion is called.
    bool isNotHomeView = (this._views.GetMainController().GetSubview() as HomeView) == null;
    Trace.TraceInformation("IS NOT HOME VIEW ?? {0}", new object[1]
    {
      isNotHomeView
    });
    if(isNotHomeView)
      this._views.OnMenuLoaded += new EventHandler(this.MenuLoaded);
    else
    {
      Trace.TraceInformation("Setting RE_INIT Action on Reinitialize at HOME VIEW");
      this._reInitializationCompletion = (() => this.GetInitVIPStatus(true));
    }
  }

  /// <summary>
  /// De-register the *new* REINIT and attribute the proper REINIT
  /// used to provide a better user-experience (if on non-home view)
  /// </summary>
  private void MenuLoaded(object sender, EventArgs e)
  {
    this._views.OnMenuLoaded -= new EventHandler(this.MenuLoaded);
    this.GetInitVIPStatus(false);
  }

  /// <summary>
  /// Example: a server time of 12:00:05 and a local UTC time of 12:00:00 give a delta of +5
  /// seconds. DateTime subtraction ignores Kind, so the delta is an offset from UTC only when
  /// serverTime is given in UTC.
  /// </summary>
  public void SetServerTime(DateTime serverTime)
  {
    DateTime utcNow = DateTime.UtcNow;
    DateTime dateTime = serverTime;
    this.ServerTimeDelta = dateTime - utcNow;
  }

  /// <summary>
  /// Subscribe to any non-volatile, OR permission-based events (anything that would show up to global)
  /// </summary>
  private void SubscribeToStaticEvents()
  {
    this._social.OnLogin += new EventHandler(this.OnLoginFacebook);
    this._social.OnLogout += new EventHandler(this.OnLogoutFacebook);
  }

  /// <summary>
  /// Subscribe to any events that can cause VIP dialogs to open (event triggers, state changes)
  /// </summary>
  private void SubscribeToVIPDependentEvents()
  {
    this.HookIntoTimedBonusEvents();
    this.HookIntoPurchasing();
    EventManager.TransitionToGame += new EventManager.TransitionToGameHandler(this.TransitionToGameStart);
    EventManager.GameTransitionComplete += new EventManager.GameTransitionCompleteHandler(this.GameTransitionComplete);
    EventManager.TransitionToDifferentView += new EventManager.TransitionToDifferentViewHandler(this.OnViewTransition);
  }

  /// <summary>
  /// Fires on any view change, but only forces VIP closed when curtains are currently shown.
  /// </summary>
  private void OnViewTransition()
  {
    if(!(bool) this._activeCurtains)
      return;
    this.ForceCloseVIP(null);
  }

  private void OnLoginFacebook(object sender, EventArgs e)
  {
    this.Reinitialize();
  }

  private void OnLogoutFacebook(object sender, EventArgs e)
  {
    this.Reinitialize();
  }

  /// <summary>
  /// Initial function to execute network calls at VIP startup
  /// </summary>
  /// <param name="ignoreConnect">If ReInit, do not check for connection (this is potentially a resume/post internet outage)</param>
  private void GetInitVIPStatus(bool ignoreConnect = false)
  {
    if(this.IsActive)
    {
      this.ExecuteNetworkCall<VIPEvent>(VIPController.NETWORK_CALL.CHECK_STATUS, new Action<VIPEvent>(this.UpdateEventAndStatus), ignoreConnect);
      this.ExecuteNetworkCall<VIPConfig>(VIPController.NETWORK_CALL.GET_CONFIG, new Action<VIPConfig>(this.UpdateConfig), ignoreConnect);
      this.ExecuteNetworkCall<VIPBonuses>(VIPController.NETWORK_CALL.GET_TIER, new Action<VIPBonuses>(this.UpdateTierBonusConfigs), ignoreConnect);
    }
    else
      Trace.TraceWarning("Trying to GetInitVIPStatus network events, but VIP is not active!");
  }

  /// <summary>
  /// Make one-off network call (NON ReInit)
  /// </summary>
  private void GetCurrentStatus()
  {
    if(this.IsActive)
      this.ExecuteNetworkCall<VIPStatus>(VIPController.NETWORK_CALL.CURRENT_STATUS, new Action<VIPStatus>(this.UpdateStatus), false);
    else
      Trace.TraceWarning("Trying to send GetCurrentStatus network event, but VIP is not active!");
  }

  /// <summary>
  /// Handle the network call decisions to ensure proper method is called
  /// </summary>
  /// <param name="ignoreConnect"> IF called from REINIT, we need to bypass connection checks due to 
  /// possible adverse connection</param>
  private void ExecuteNetworkCall<T>(VIPController.NETWORK_CALL type, Action<T> onComplete, bool ignoreConnect = false) where T : new()
  {
    // When ignoreConnect is true the condition is true. When it is false, the result is
    // _network.IsConnected.
    if(!ignoreConnect ? this._network.IsConnected : ignoreConnect)
    {
      // The request is built lazily inside the delegate, so the network controller is called only
      // when PerformRequest invokes it.
      Func<Transaction> transactionDel = this.CreateTransactionDelegate(type);
      Action<Transaction> transactionSuccessCallback = this.CreateTransactionSuccessCallback<T>(onComplete);
      IEnumerator enumerator = this._network.PerformRequest(transactionDel, transactionSuccessCallback, new Func<Transaction, bool>(this.OnNetworkCallFail), true, true);
      // The request runs as a coroutine on the SlotsMetaControllers singleton. If that singleton
      // or its GameObject is missing, the request never starts and neither callback fires.
      SlotsMetaControllers instance = SlotsMetaControllers.GetInstance();
      if((bool) instance && (bool) instance.gameObject)
        instance.StartCoroutine(enumerator);
    }
    else
      Trace.TraceWarning("NETWORK IS NOT CONNECTED");
  }

  private Func<Transaction> CreateTransactionDelegate(VIPController.NETWORK_CALL type)
  {
    return (() =>
    {
      Trace.TraceInformation("{0} - Activated -> Triggering appropriate action", type);
      switch(type)
      {
        case VIPController.NETWORK_CALL.CHECK_STATUS:
          return this._networkController.GetEndOfStatus();
        case VIPController.NETWORK_CALL.CURRENT_STATUS:
          return this._networkController.GetStatus();
        case VIPController.NETWORK_CALL.GET_CONFIG:
          return this._networkController.GetConfig();
        case VIPController.NETWORK_CALL.GET_TIER:
          return this._networkController.GetTierBonuses();
        default:
          return this._networkController.GetStatus();
      }
    });
  }

  /// <summary>
  /// The cast requires the transaction for the chosen NETWORK_CALL to be a Transaction&lt;T&gt; of
  /// the same T as the update method. For example, GET_CONFIG must yield
  /// Transaction&lt;VIPConfig&gt; for UpdateConfig.
  /// </summary>
  private Action<Transaction> CreateTransactionSuccessCallback<T>(Action<T> onComplete) where T : new()
  {
    return (transaction =>
    {
      Trace.TraceInformation("Transaction Completed Successfully\n{0}", transaction);
      if (onComplete == null)
        return;
      onComplete(((Transaction<T>) transaction).Response);
    });
  }

  private void UpdateTierBonusConfigs(VIPBonuses tierBonuses)
  {
    // The field is assigned whenever it is null or the new value differs under ==, including a
    // null argument. The early return only skips assigning an equal value.
    if(this._tierConfigs != null && (this._tierConfigs == null || this._tierConfigs == tierBonuses))
      return;
    this._tierConfigs = tierBonuses;
  }

  /// <summary>
  /// callback for when triggering a VIP completed purchase
  /// </summary>
  private void VIPEventTriggered(object sender, EventArgs args)
  {
    // A null sender is counted as a purchase. A TimedBonusManager sender counts as daily, and a
    // HourlyBonusTickerController sender counts as hourly. Other senders send no analytics but
    // still update the event. A missing Bonus is reported as 0.
    if(args == null || !(args is VIPEventArgs))
      return;
    VIPEventArgs vipEventArgs = args as VIPEventArgs;
    Decimal bonusValue = vipEventArgs.Bonus != null ? vipEventArgs.Bonus.BonusValue : new Decimal(0);
    if(sender == null)
      this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.COLLECT_PURCHASE, new Decimal?(bonusValue));
    else if(sender != null)
    {
      if((sender as TimedBonusManager) != null || (sender as HourlyBonusTickerController) != null)
      {
        if((sender as TimedBonusManager) != null)
          this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.COLLECT_DAILY, new Decimal?(bonusValue));
        else
          this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.COLLECT_HOURLY, new Decimal?(bonusValue));
      }
    }
    this.UpdateEventAndStatus(vipEventArgs.Event);
  }

  /// <summary>
  /// Update the event and status if there is a change in EITHER (it happens independantly)
  /// </summary>
  /// My understanding of this event is that there is no sudden change, then regardless, you
  /// only get the event when either your tier changes, or you had the event and it surpassed tier limits.
  /// That said, it would make sense to only execute for the event change, but to not put everything into ONE
  /// mega method (since the method is updating the Cache and regardless you should know your status)
  /// we get status back regardless of whether we had event or not.
  private void UpdateEventAndStatus(VIPEvent eventStatus)
  {
    VIPEventType vipEventType = new VIPEventType(eventStatus.EventType);
    bool isButtonReady = false;
    switch(vipEventType.EventType)
    {
      case VIPEventEnum.Down:
        Trace.TraceInformation("STATUS GONE DOWN");
        break;
      case VIPEventEnum.RetainEndOfStatus:
        Trace.TraceInformation("STATUS RETAINED AND CURRENT TIME PERIOD FINISHED");
        isButtonReady = true;
        if(this.NextDialogStateValidToUpdate())
        {
          this._dialogState.SetNextState((int) VIPDialogTargets.MAINTAIN);
          this._prefsAdapter.SetInt("VIP_EVENT_KEY", (int) VIPDialogTargets.MAINTAIN);
          this.HasCachedEvent = true;
        }
        break;
      case VIPEventEnum.RetainThreshold:
        Trace.TraceInformation("STATUS THRESHHOLD REACHED");
        isButtonReady = true;
        if(this.NextDialogStateValidToUpdate())
        {
          this._dialogState.SetNextState((int) VIPDialogTargets.MILESTONE);
          this._prefsAdapter.SetInt("VIP_EVENT_KEY", (int) VIPDialogTargets.MILESTONE);
          this.HasCachedEvent = true;
        }
        break;
      case VIPEventEnum.Up:
        Trace.TraceInformation("STATUS GONE UP");
        isButtonReady = true;
        this._dialogState.SetNextState((int) VIPDialogTargets.LEVEL_UP);
        this._prefsAdapter.SetInt("VIP_EVENT_KEY", (int) VIPDialogTargets.LEVEL_UP);
        this.HasCachedEvent = true;
        break;
      case VIPEventEnum.NoChange:
      case VIPEventEnum.UNASSIGNED:
        Trace.TraceInformation("NO DISCERNABLE CHANGE");
        break;
    }
    // The event type is stored for every event, including no-change events. CloseVIP resets it.
    this._eventType = vipEventType;
    if(isButtonReady && (bool) this._hudObject)
      this._hudObject.UpdateButtonState(VIP_BUTTON_STATE.READY);
    // The status is updated on every event, whether or not a dialog was queued.
    this.UpdateStatus(eventStatus.CurrentStatus);
  }

  /// <summary>
  /// Finishes a re-init started by Reinitialize: it redraws the HUD tier without the flag
  /// Reinitialize passed and re-enables the button.
  /// </summary>
  private void CompleteReinitialization()
  {
    this._isReinitializing = false;
    if(!(bool) this._hudObject)
      return;
    this._hudObject.SetActiveTier(this._currentStatus.Tier, false);
    this._hudObject.ToggleButton(true);
  }

  /// <summary>
  /// update the current status for player VIP levels
  /// </summary>
  private void UpdateStatus(VIPStatus status)
  {
    // A null status never replaces an existing one. The first call stores whatever it receives,
    // even null.
    if(this._currentStatus == null)
      this._currentStatus = status;
    else if(status != null && status != this._currentStatus)
      this._currentStatus = status;
    // The callback fires only once a non-null status exists. After it fires, the button shows
    // READY if an event is cached, and IsInitialized becomes true.
    if(this._onStatusInit != null && this._currentStatus != null)
    {
      this._onStatusInit(this._currentStatus, this.HasLevelUpCached);
      this._onStatusInit = null;
      if(this.HasCachedEvent && (bool) this._hudObject)
        this._hudObject.UpdateButtonState(VIP_BUTTON_STATE.READY);
      if(!this.IsInitialized)
        this.IsInitialized = true;
    }
    // CompleteReinitialization runs on the first status update after Reinitialize.
    if(!this._isReinitializing)
      return;
    this.CompleteReinitialization();
  }

  /// <summary>
  /// Update the config for all Top-Spends and any display Copy pertaining to the last
  /// known configuration from server
  /// </summary>
  private void UpdateConfig(VIPConfig config)
  {
    // Keeps the last non-null config. A null response does not clear a known config.
    if(this._currentTierConfig == null)
      this._currentTierConfig = config;
    else if(config != null && this._currentTierConfig != config)
      this._currentTierConfig = config;
  }

  /// <summary>
  /// Callback for network call to fail :(
  /// </summary>
  private bool OnNetworkCallFail(Transaction transaction)
  {
    // Any failed request turns VIP off, which blocks further requests until Init sets IsActive
    // again. The return value reports error codes of 401 or above as handled: 404 gives true,
    // while 400 or a missing code gives false.
    Trace.TraceWarning("Transaction failed to complete\n{0} :: {1}", new object[2]
    {
      transaction.ErrorCode,
      transaction.ErrorString
    });
    this.IsInitialized = false;
    this.IsActive = false;
    bool isHandled = false;
    if(transaction.ErrorCode.HasValue)
      isHandled = transaction.ErrorCode.Value >= 401;
    return isHandled;
  }

  /// <summary>
  /// Handle the custom Bundle loading of assets
  /// There are ~8 assets that would otherwise cause a hitch when calling
  /// Instantiate on them
  /// </summary>
  private void LoadAssetsForView()
  {
    EventManager.AssetBundleError += new EventManager.AssetBundleErrorHandler(this.AssetLoadFail);
    for(int preFabIndex = 0; preFabIndex < VIPController.PREFABS.Count; ++preFabIndex)
    {
      AssetBundleManager.AssetLoadedCallback<GameObject> assetLoadedCallback = (prefab =>
      {
        if (!(prefab != null))
          return;
        this.PrefabLoaded(prefab);
      });
      AssetBundleManager.GetAssetFromBundle<GameObject>("_meta/_vip/vipplatform", VIPController.PREFABS[preFabIndex], assetLoadedCallback, true, true, true, true);
    }
    Action<GameObject> onLoadComplete = (hudButton =>
    {
      if(!(hudButton != null) || this._main == null)
        return;
      this._main.AddVIPButton(hudButton, new Action<GameObject>(this.HookIntoVIPButton));
    });
    // Draining the iterator with MoveNext runs LoadHUDButton's body, which issues the bundle
    // request. The yielded value is ignored because the loop body is empty.
    IEnumerator enumerator = this.LoadHUDButton(onLoadComplete);
    while(enumerator.MoveNext())
    {
      if(enumerator.Current != null)
      {
      }
    }
  }

  /// <summary>
  /// Matches the lowercased prefab name against each lowercased path and fills every slot whose
  /// path contains the name and is still empty. Until all eight slots are filled, _prefabs stays
  /// empty.
  /// </summary>
  private void PrefabLoaded(GameObject prefab)
  {
    string prefabName = prefab.name.ToLowerInvariant();
    for(int key = 0; key < VIPController.PREFABS.Count; ++key)
    {
      string prefabPath = VIPController.PREFABS[key].ToLowerInvariant();
      if(prefabPath.Contains(prefabName) && !this._orderedPrefabs.ContainsKey(key))
        this._orderedPrefabs[key] = prefab;
    }
    if(this._orderedPrefabs.Count != VIPController.PREFABS.Count)
      return;
    // Keys are only ever 0 to 7, so a count of eight means every index exists and _prefabs ends up
    // in PREFAB_TYPE order.
    for(int index = 0; index < this._orderedPrefabs.Count; ++index)
      this._prefabs.Add(this._orderedPrefabs[index]);
  }

  /// <summary>
  /// AssetBundleError is global, so only failures from the VIP bundle, or for the HUD button in the
  /// main bundle, are logged here.
  /// </summary>
  private void AssetLoadFail(string bundle, string asset, string log, bool shouldShowDialog)
  {
    if(bundle.ToLowerInvariant() == "_meta/_vip/vipplatform")
      Trace.TraceWarning("[{0}] [{1}] [{2}] ? Should Show Dialog ? {3}", new object[4]
      {
        bundle,
        asset,
        log,
        shouldShowDialog
      });
    else if(bundle.ToLowerInvariant() == "main" && asset.ToLowerInvariant() == "Prefabs/Widgets/VIPButton".ToLowerInvariant())
      Trace.TraceWarning("ERROR LOADING HUD BUTTON [{0}] [{1}] [{2}]", new object[3]
      {
        bundle,
        asset,
        log
      });
  }

  /// <summary>
  /// Get the scalingbutton to listen into any "press" events
  /// </summary>
  private void HookIntoVIPButton(GameObject vipButton)
  {
    if(!(vipButton != null))
      return;
    this._hudObject = vipButton.GetComponent<VIPHUDButton>();
    this._hudButton = vipButton.GetComponentInChildren<ScalingButton>();
    if(!(this._hudButton != null))
      return;
    this._hudButton.ButtonUpEvent += new BaseButton.ButtonHandlerDelegate(this.OnButtonPressed);
    this._hudObject.Init(this);
  }

  /// <summary>
  /// Either bonus controller may be null, and only the ones present are hooked.
  /// </summary>
  private void HookIntoTimedBonusEvents()
  {
    IVIPEventController dailyBonusController = this._main.DailyBonusController;
    IVIPEventController hourlyBonusController = this._main.HourlyBonusController;
    if(dailyBonusController != null)
      dailyBonusController.OnVIPEventOccured += new EventHandler(this.VIPEventTriggered);
    if(hourlyBonusController == null)
      return;
    hourlyBonusController.OnVIPEventOccured += new EventHandler(this.VIPEventTriggered);
  }

  private void HookIntoPurchasing()
  {
    IAPPurchaser.OnVIPEventOccured += new EventHandler(this.VIPEventTriggered);
  }

  /// <summary>
  /// Attached by GameTransitionComplete when a GE1 or GE1_5 game becomes the top view. Detached by
  /// LeftGE1Machine.
  /// </summary>
  private void RegisterGE1Events(bool register)
  {
    if(register)
    {
      EventManager.UnlockView += new EventManager.UnlockViewHandler(this.OnGE1UnlockView);
      EventManager.LockView += new EventManager.LockViewHandler(this.OnGE1LockView);
      EventManager.GameExit += new EventManager.GameExitHandler(this.LeftGE1Machine);
      EventManager.TransitionToBonusGame += new EventManager.TransitionToBonusGameHandler(this.TransitionToBonusGame);
    }
    else
    {
      EventManager.UnlockView -= new EventManager.UnlockViewHandler(this.OnGE1UnlockView);
      EventManager.LockView -= new EventManager.LockViewHandler(this.OnGE1LockView);
      EventManager.GameExit -= new EventManager.GameExitHandler(this.LeftGE1Machine);
      EventManager.TransitionToBonusGame -= new EventManager.TransitionToBonusGameHandler(this.TransitionToBonusGame);
    }
  }

  /// <summary>
  /// Attached by GameTransitionComplete for any other engine. Detached when GE2 raises
  /// GameTransitionOut.
  /// </summary>
  private void RegisterGE2Events(bool register)
  {
    GE2GameManager instance = GE2GameManager.GetInstance();
    if(register)
    {
      instance.Events.RegisterEvent(ArtEvent.ShowFreeSpinsBanner, new EventDelegate(this.OnGE2SpecialSpinEnter));
      instance.Events.RegisterEvent(ArtEvent.ShowAutoSpinsBanner, new EventDelegate(this.OnGE2SpecialSpinEnter));
      instance.Events.RegisterEvent(ArtEvent.ShowFreeSpinStartBanner, new EventDelegate(this.OnGE2SpecialSpinEnter));
      instance.Events.RegisterEvent(ArtEvent.FreeSpinCompleted, new EventDelegate(this.OnGE2SpecialSpinExit));
      instance.Events.RegisterEvent(ArtEvent.AutoSpinsStop, new EventDelegate(this.OnGE2SpecialSpinExit));
      instance.Events.RegisterEvent(CoreEvents.GameTransitionOut, new EventDelegate(this.LeftGE2Machine));
      EventManager.LockView += new EventManager.LockViewHandler(this.OnGE2UILock);
      EventManager.UnlockView += new EventManager.UnlockViewHandler(this.OnGE2UIUnlock);
    }
    else
    {
      instance.Events.UnRegisterEvent(ArtEvent.ShowFreeSpinsBanner, new EventDelegate(this.OnGE2SpecialSpinEnter));
      instance.Events.UnRegisterEvent(ArtEvent.ShowAutoSpinsBanner, new EventDelegate(this.OnGE2SpecialSpinEnter));
      instance.Events.UnRegisterEvent(ArtEvent.ShowFreeSpinStartBanner, new EventDelegate(this.OnGE2SpecialSpinEnter));
      instance.Events.UnRegisterEvent(ArtEvent.FreeSpinCompleted, new EventDelegate(this.OnGE2SpecialSpinExit));
      instance.Events.UnRegisterEvent(ArtEvent.AutoSpinsStop, new EventDelegate(this.OnGE2SpecialSpinExit));
      instance.Events.UnRegisterEvent(CoreEvents.GameTransitionOut, new EventDelegate(this.LeftGE2Machine));
      EventManager.LockView -= new EventManager.LockViewHandler(this.OnGE2UILock);
      EventManager.UnlockView -= new EventManager.UnlockViewHandler(this.OnGE2UIUnlock);
    }
  }

  /// <summary>
  /// Callback for External locking call
  /// Disabled if a pop-up is open or something else is occurring
  /// </summary>
  private void OnGE1UnlockView()
  {
    if(!this._inputEnabled)
      this._inputEnabled = true;
    if(!this._isSpinning)
      return;
    SlotsSubView subview = this._views.GetMainController().GetSubview() as SlotsSubView;
    this._isSpinning = !(bool) subview || subview.CurrentSpinController == null ? false : subview.CurrentSpinController.IsAutoSpinMode() && subview.CurrentSpinController.IsFreeSpinMode();
  }

  /// <summary>
  /// On a GE1 lock, spinning becomes true if either mode is active, or if no slots subview or spin
  /// controller exists. The lock flag itself is ignored here.
  /// </summary>
  private void OnGE1LockView(bool shouldLockBackButton)
  {
    if(this._inputEnabled)
      this._inputEnabled = false;
    if(this._isSpinning)
      return;
    SlotsSubView subview = this._views.GetMainController().GetSubview() as SlotsSubView;
    this._isSpinning = !(bool) subview || subview.CurrentSpinController == null ? true : subview.CurrentSpinController.IsAutoSpinMode() || subview.CurrentSpinController.IsFreeSpinMode();
  }

  private void OnGE2SpecialSpinEnter(object eventData)
  {
    if(this._isSpinning)
      return;
    this._isSpinning = true;
  }

  /// <summary>
  /// Spinning clears only when both remaining counters are zero. For example, ending auto spins
  /// with 3 free spins left keeps VIP blocked.
  /// </summary>
  private void OnGE2SpecialSpinExit(object eventData)
  {
    GE2GameManager instance = GE2GameManager.GetInstance();
    int autoSpinsRemaining = instance.GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0);
    int freeSpinsRemaining = instance.GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0);
    if(autoSpinsRemaining != 0 || freeSpinsRemaining != 0)
      return;
    this._isSpinning = false;
  }

  /// <summary>
  /// Callback for External locking call
  /// Disabled if a pop-up is open or something else is occurring
  /// </summary>
  private void OnGE2UIUnlock()
  {
    if(this._inputEnabled)
      return;
    this._inputEnabled = true;
  }

  /// <summary>
  /// Unlike GE1, a GE2 lock disables input only when it also locks the back button.
  /// </summary>
  private void OnGE2UILock(bool shouldLockBackButton)
  {
    if(!shouldLockBackButton || !this._inputEnabled)
      return;
    this._inputEnabled = false;
  }

  /// <summary>
  /// The target game is recorded only when no transition data exists yet. When data exists and a
  /// bonus game was flagged, the flag is cleared, marking the return to the main game.
  /// </summary>
  private void TransitionToGameStart(string gameName, object gameState, ViewTransition.Type transitionType, bool shouldPopCurrentView)
  {
    if(this._transitionGameData == null)
    {
      this._transitionGameData = new TransitionToGameData();
      this._transitionGameData.TargetGame = gameName;
    }
    if(this._transitionGameData == null || !this._transitionGameData.FromBonusGame)
      return;
    this._transitionGameData.FromBonusGame = false;
  }

  /// <summary>
  /// For GE1, events are registered only if the top view is the recorded game, and the data is kept
  /// so LeftGE1Machine can match it. For GE2, events are registered and the data is dropped.
  /// </summary>
  private void GameTransitionComplete()
  {
    if(this._transitionGameData == null)
      return;
    if(this.IsGE1Game())
    {
      if(!(this._transitionGameData.TargetGame == this._views.GetTopViewName()))
        return;
      this.RegisterGE1Events(true);
    }
    else
    {
      this.RegisterGE2Events(true);
      this._transitionGameData = null;
    }
  }

  private void LeftGE2Machine(object eventData)
  {
    this.RegisterGE2Events(false);
  }

  /// <summary>
  /// Exits are ignored while the bonus flag is set, so leaving a bonus game keeps the GE1 handlers
  /// attached.
  /// </summary>
  private void LeftGE1Machine(string gameName)
  {
    bool isTopView = this._views.GetTopViewName() == gameName;
    if(!isTopView || this._transitionGameData == null || this._transitionGameData.FromBonusGame)
      return;
    this.RegisterGE1Events(false);
    this._transitionGameData = null;
  }

  /// <summary>
  /// Only marks a bonus game when entered from a game that TransitionToGameStart recorded.
  /// </summary>
  private void TransitionToBonusGame(string bonusGameName, object bonusGameState, ViewTransition.Type transitionType)
  {
    if(this._transitionGameData == null)
      return;
    this._transitionGameData.FromBonusGame = true;
  }

  /// <summary>
  /// Make the Curtains appear.
  /// This will create the Animation that occurs for a VIP event
  /// </summary>
  private void SetCurtainsDisplay(bool displayCurtains)
  {
    if(!this.ArePrefabsLoadedProperlyForType(VIPController.PREFAB_TYPE.Curtains))
      return;
    GameObject dialogAnchor = this._views.GetDialogAnchor();
    if(!(bool) dialogAnchor)
      return;
    if(displayCurtains)
    {
      if(!(bool) this._activeCurtains)
      {
        this._activeCurtains = UnityEngine.Object.Instantiate<GameObject>(this._prefabs[(int) VIPController.PREFAB_TYPE.Curtains]);
        this._activeCurtains.transform.SetParent(dialogAnchor.transform);
        this._activeCurtains.transform.localPosition = Vector3.zero;
        Animator animator = this._activeCurtains.GetComponent<Animator>();
        if((bool) animator)
          animator.Play("Intro");
        SubViewController subview = this._views.GetMainController().GetSubview();
        if((bool) subview)
          subview.StartCoroutine(subview.HideSubViewHUDItems());
        MainView mainView = this._views.GetMainView().GetComponent<MainView>();
        if((bool) mainView)
          mainView.StartCoroutine(mainView.ToggleMainViewHudItemsOfType(MainViewHUDItem.Type.MAINMENU));
        ProgressiveController slotsProgressiveController = SlotsMetaControllers.GetInstance().SlotsProgressiveController;
        if((bool) slotsProgressiveController && slotsProgressiveController.getProgressiveActiveOnGame())
          slotsProgressiveController.hideProgressiveContainer();
      }
    }
    else
    {
      if(!(bool) this._activeCurtains)
        return;
      // The curtains are destroyed and the HUD restored only from the AnimatorEventTrigger
      // callback that runs after Outro finishes, so _activeCurtains stays set during the outro and
      // CanOpenVIP keeps refusing to open.
      AnimatorEventTrigger eventTrigger = this._activeCurtains.GetComponent<AnimatorEventTrigger>();
      if((bool) eventTrigger)
        eventTrigger.OnAnimationComplete = (() =>
        {
          this._activeCurtains.transform.SetParent(null);
          UnityEngine.Object.Destroy(this._activeCurtains);
          this._activeCurtains = null;
          SubViewController subview = this._views.GetMainController().GetSubview();
          if ((bool) subview)
            subview.StartCoroutine(subview.ShowSubViewHUDItems());
          MainView mainView = this._views.GetMainView().GetComponent<MainView>();
          if ((bool) mainView)
            mainView.StartCoroutine(mainView.ToggleMainViewHudItemsOfType(MainViewHUDItem.Type.MAINMENU));
          ProgressiveController slotsProgressiveController = SlotsMetaControllers.GetInstance().SlotsProgressiveController;
          if (!(bool) slotsProgressiveController || !slotsProgressiveController.getProgressiveActiveOnGame())
            return;
          slotsProgressiveController.showProgressiveContainer();
        });
      Animator animator = this._activeCurtains.GetComponent<Animator>();
      if(!(bool) animator)
        return;
      animator.Play("Outro");
    }
  }

  /// <summary>
  /// Helper to determine if array of prefabs is returned properly
  /// </summary>
  private bool ArePrefabsLoadedProperlyForType(VIPController.PREFAB_TYPE prefabType)
  {
    return this._prefabs != null && this._prefabs.Count == VIPController.PREFABS.Count && (this._prefabs.Count > (int) prefabType && (bool) this._prefabs[(int) prefabType]);
  }

  /// <summary>
  /// Determine if the next dialog state is valid for an update (can happen while VIP is open)
  /// </summary>
  private bool NextDialogStateValidToUpdate()
  {
    int nextState = this._dialogState.GetNextState();
    return (VIPDialogTargets) nextState != VIPDialogTargets.LEVEL_UP;
  }

  /// <summary>
  /// Determine whether or not VIP events can be displayed
  /// </summary>
  private bool CanOpenVIP()
  {
    bool canTierOpen = this._currentStatus.Tier > 0 || this._currentStatus.Tier == 0 && this._dialogState.GetNextState() == (int) VIPDialogTargets.LEVEL_UP;
    bool noCurtainsOpen = !(bool) this._activeCurtains;
    if(!((this._views.GetMainController().GetSubview() as HomeView) != null))
    {
      string topViewName = this._views.GetTopViewName();
      if(VIPController._topViewWhiteList.Contains(topViewName))
        return canTierOpen && noCurtainsOpen;
      bool isIdle = this._inputEnabled && !this._isSpinning;
      return canTierOpen && noCurtainsOpen && isIdle;
    }
    bool homeViewStartupFinished = ((HomeView) this._views.GetMainController().GetSubview()).HomeViewStartupFinished;
    return canTierOpen && noCurtainsOpen && homeViewStartupFinished;
  }

  /// <summary>
  /// VIP does not support GE1, therefore this method 
  /// will tell us whether or not we are on said machine
  /// </summary>
  private bool IsGE1Game()
  {
    GameListController controller = Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>();
    GameManager instance = GameManager.GetInstance();
    bool isGE1 = false;
    if((bool) instance && (bool) instance && (!string.IsNullOrEmpty(instance.GetGameName()) && (controller.getVersionByGameName(instance.GetGameName()) == GameEngineCommonConfig.GameEngineVersion.GE1 || controller.getVersionByGameName(instance.GetGameName()) == GameEngineCommonConfig.GameEngineVersion.GE1_5)))
      isGE1 = true;
    return isGE1;
  }

  /// <summary>
  /// Main dialog opener
  /// Also determines whether or not the user is within game using this.CanOpenVIP()
  /// </summary>
  private void OnButtonPressed(BaseButton button)
  {
    if(!this.CanOpenVIP())
      return;
    int targetState = (int) DialogButtonPresses.TARGET;
    Action action = (() =>
    {
      this.HandleDialogButtonPress(targetState);
    });
    if(this.AssetsAreReady)
    {
      action();
    }
    else
    {
      // Draining WaitForAssetsReady with MoveNext runs its whole wait inside this call rather than
      // across frames. Each iteration adds one Time.fixedDeltaTime; at 0.02 that gives 1500
      // iterations before it stops.
      IEnumerator enumerator = this.WaitForAssetsReady(action);
      while (enumerator.MoveNext())
      {
        if(enumerator.Current != null)
        {
        }
      }
    }
  }

  /// <summary>
  /// Load the specific prefab type
  /// </summary>
  private void LoadDialog(VIPController.PREFAB_TYPE prefabType)
  {
    bool prefabsLoaded = this.ArePrefabsLoadedProperlyForType(prefabType);
    bool noDialogOpen = !(bool) this._activeDialog;
    if(prefabsLoaded)
    {
      Action createPopUp = (() =>
      {
        GameObject dialogObject = UnityEngine.Object.Instantiate<GameObject>(this._prefabs[(int) prefabType]);
        VIPInfoDialog infoDialog = dialogObject.GetComponent<VIPInfoDialog>();
        infoDialog.Init(this);
        infoDialog.OnTargetPressed += new VIPInfoDialog.TargetButtonPressedCallback(this.HandleDialogButtonPress);
        this._dialogs.AddDialog(dialogObject, DialogManager.DialogTagEnum.None);
        this._activeDialog = infoDialog.gameObject;
        this.ExecuteShowCall((VIPDialogTargets) this._dialogState.State);
      });
      // With no dialog open, the cached event is cleared after the popup is created. When a dialog
      // is open, it is closed first and the new popup is built from its close action.
      if(noDialogOpen)
      {
        if((bool) this._hudObject)
          this._hudObject.UpdateButtonState(VIP_BUTTON_STATE.NORMAL);
        createPopUp();
        if(!this.HasCachedEvent)
          return;
        this._prefsAdapter.DeleteKey("VIP_EVENT_KEY");
        this.HasCachedEvent = false;
        this.HasLevelUpCached = false;
      }
      else
      {
        VIPInfoDialog infoDialog = this._activeDialog.GetComponent<VIPInfoDialog>();
        string name = infoDialog.gameObject.name;
        // The old dialog's press handler is removed before closing, so the close does not send
        // another press back into the state machine.
        infoDialog.OnTargetPressed -= new VIPInfoDialog.TargetButtonPressedCallback(this.HandleDialogButtonPress);
        infoDialog.RegisterCloseAction(createPopUp);
        infoDialog.CloseDialog();
      }
    }
    else
      Trace.TraceWarning("VIP Prefabs were not loaded properly, check that the prefabs have been built and added to the manifest");
  }

  /// <summary>
  /// MILESTONE is tracked as a maintain show and MAINTAIN as a period-end maintain show, matching
  /// the prefab mapping.
  /// </summary>
  private void ExecuteShowCall(VIPDialogTargets dialogTarget)
  {
    switch(dialogTarget)
    {
      case VIPDialogTargets.BENEFITS:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.BENEFITS_SHOWN, new Decimal?());
        break;
      case VIPDialogTargets.HELP:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.HOW_TO_SHOWN, new Decimal?());
        break;
      case VIPDialogTargets.LEVEL_UP:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.LEVEL_UP_SHOWN, new Decimal?());
        break;
      case VIPDialogTargets.MILESTONE:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.MAINTAIN_SHOWN, new Decimal?());
        break;
      case VIPDialogTargets.MAINTAIN:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_SHOWN, new Decimal?());
        break;
      case VIPDialogTargets.STATUS:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.STATUS_SHOWN, new Decimal?());
        break;
      default:
        Trace.TraceInformation("Invalid Type for Analytics Call");
        break;
    }
  }

  /// <summary>
  /// Only the LEVEL_UP, MILESTONE, MAINTAIN and STATUS dialogs report target clicks. The others log
  /// an invalid type.
  /// </summary>
  private void ExecuteButtonClickCall(VIPDialogTargets dialogTarget)
  {
    switch(dialogTarget)
    {
      case VIPDialogTargets.LEVEL_UP:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.LEVEL_UP_STATUS_CLICK, new Decimal?());
        break;
      case VIPDialogTargets.MILESTONE:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.MAINTAIN_STATUS_CLICK, new Decimal?());
        break;
      case VIPDialogTargets.MAINTAIN:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_STATUS_CLICK, new Decimal?());
        break;
      case VIPDialogTargets.STATUS:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.STATUS_BENEFITS_CLICK, new Decimal?());
        break;
      default:
        Trace.TraceInformation("Invalid Type for Analytics Call");
        break;
    }
  }

  /// <summary>
  /// STATUS is the only dialog whose back button sends analytics.
  /// </summary>
  private void ExecuteAlternateButtonClickCall(VIPDialogTargets dialogTarget)
  {
    switch(dialogTarget)
    {
      case VIPDialogTargets.STATUS:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.STATUS_HOW_TO_CLICK, new Decimal?());
        break;
      default:
        Trace.TraceInformation("Invalid Type for Analytics Call");
        break;
    }
  }

  private void ExecuteClosedCall(VIPDialogTargets dialogTarget)
  {
    switch(dialogTarget)
    {
      case VIPDialogTargets.BENEFITS:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.BENEFITS_CLOSED, new Decimal?());
        break;
      case VIPDialogTargets.HELP:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.HOW_TO_CLOSED, new Decimal?());
        break;
      case VIPDialogTargets.LEVEL_UP:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.LEVEL_UP_CLOSED, new Decimal?());
        break;
      case VIPDialogTargets.MILESTONE:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.MAINTAIN_CLOSED, new Decimal?());
        break;
      case VIPDialogTargets.MAINTAIN:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_CLOSED, new Decimal?());
        break;
      case VIPDialogTargets.STATUS:
        this._analyticsTracker.ExecuteAnalyticsCall(VIP_TRACKING_EVENT.STATUS_CLOSED, new Decimal?());
        break;
      default:
        Trace.TraceInformation("Invalid Type for Analytics Call");
        break;
    }
  }

  /// <summary>
  /// Logic to handle dialog button pressed to close/open new dialogs
  /// </summary>
  private void HandleDialogButtonPress(int state)
  {
    int nextState = -1;
    switch((DialogButtonPresses) state)
    {
      case DialogButtonPresses.TARGET:
        nextState = this._dialogState.GetNextState();
        if(this._dialogState.State != (int) VIPDialogTargets.CLOSED)
        {
          this.ExecuteButtonClickCall((VIPDialogTargets) this._dialogState.State);
          break;
        }
        break;
      case DialogButtonPresses.BACK:
        nextState = this._dialogState.GetPreviousState();
        if(this._dialogState.State == (int) VIPDialogTargets.STATUS)
        {
          this.ExecuteAlternateButtonClickCall((VIPDialogTargets) this._dialogState.State);
          break;
        }
        break;
      case DialogButtonPresses.CLOSE:
        nextState = this._dialogState.GetClosedState();
        this.ExecuteClosedCall((VIPDialogTargets) this._dialogState.State);
        break;
      default:
        Trace.TraceWarning("Invalid Button Action");
        break;
    }
    // Values of -1 (an unrecognised press) and CLOSED take the else branch.
    if(nextState > -1 && nextState != (int) VIPDialogTargets.CLOSED)
    {
      VIPDialogTargets key = (VIPDialogTargets) nextState;
      if(!VIPController._dialogMapping.ContainsKey(key))
        return;
      // Curtains open only on the transition out of CLOSED. Moving between dialogs reuses the
      // curtains already shown.
      if(this._dialogState.State == (int) VIPDialogTargets.CLOSED)
        this.SetCurtainsDisplay(true);
      PREFAB_TYPE type = VIPController._dialogMapping[key];
      this._dialogState = this._dialogState.GoToState(nextState);
      this.LoadDialog(type);
    }
    else
    {
      this._dialogState = this._dialogState.GoToState(nextState);
      if(this._dialogState.State != (int) VIPDialogTargets.CLOSED)
        return;
      this.CloseVIP();
    }
  }

  /// <summary>
  /// The HUD button comes from the main bundle, not the VIP bundle. A null prefab or a null
  /// callback skips the hand-off.
  /// </summary>
  private IEnumerator LoadHUDButton(Action<GameObject> onLoadComplete)
  {
    string bundle = "main";
    AssetBundleManager.AssetLoadedCallback<GameObject> loadingComplete = (prefab =>
    {
      if(onLoadComplete == null || !(prefab != null))
        return;
      onLoadComplete(prefab);
    });
    yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, "Prefabs/Widgets/VIPButton", loadingComplete, true, true, true, true);
  }

  /// <summary>
  /// Handle the when the assets are ready to show VIP button ght HUD
  /// </summary>
  private IEnumerator WaitForAssetsReady(Action onReady)
  {
    float timeElapsed = 0f;
    while(!this.AssetsAreReady)
    {
      timeElapsed += Time.fixedDeltaTime;
      if(timeElapsed < 30f)
      {
        yield return null;
      }
      else
      {
        Trace.TraceInformation("Timed out");
        break;
      }
    }
    if(onReady != null && this.AssetsAreReady)
      onReady();
    else
      Trace.TraceError("There was a problem getting the assets, button not enabling");
  }

  /// <summary>
  /// Check if the all the prefabs are ready
  /// Used in the WaitForAssets callback
  /// </summary>
  private bool ArePrefabsReady()
  {
    if(this._prefabs == null || this._prefabs.Count != VIPController.PREFABS.Count)
      return false;
    for(int index = 0; index < this._prefabs.Count; ++index)
    {
      if(!(bool) this._prefabs[index])
        return false;
    }
    EventManager.AssetBundleError -= new EventManager.AssetBundleErrorHandler(this.AssetLoadFail);
    return true;
  }
}
