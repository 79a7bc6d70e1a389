using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using DorveRo.DI.Utils;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Meta.Gamble;
using EngineConfig = GameEngine2.GameEngineCommonConfig;

/// <summary>
/// Controls the actions of the adventure quests. Following the Ninject pattern, this class will be singleton and is required
/// to be fed dependencies (eg IDialogManager)
/// </summary>
public class AdventureQuestController : IDisposable
{
    public delegate void WagerChangedCallback(bool isAboveMinimum);
    public event WagerChangedCallback OnWagerChanged;

    private const string BUNDLE_NAME = "_meta/_adventurequest/adventure";
    private const string ACCUMULATOR_PATH = "Prefabs/UI/AdventureAccumulator"; 
    private const string POPUP_PATH = "Prefabs/UI/PopupMessage"; 

    // Expose whether ADVENTURE Controller was initialized properly
    public bool HasInitialized { get; protected set; }

    // Expose if we are in a reliable state or not
    public bool IsInReliableState { get; protected set; }

    private bool _isDebugable;
    private AdventureQuest _currentAdventure;
    private IDialogManager _dialogs;

    private SlotsProgressiveController _progressives;
    private IViewManager _views;
    private IMainView _main;
    private IEventManager _events;

    private Action<GameObject> _onPrefabLoaded;
    private bool _progressDialogCalledFor;
    private long? _numberOfPaylines;

    public AdventureQuestController(IDialogManager dialogs, SlotsProgressiveController progressiveController, IViewManager views, IMainView main, IEventManager events) 
	{
		_dialogs = dialogs;
        _events = events;

        HasInitialized = false;
        IsInReliableState = true;
        _progressDialogCalledFor = false;

        // Force adding the Adventure Celebration component to the Meta Canvas, that instantiates and anchors it
        if (MetaControllers.GetInstance() != null)
        {
            MetaControllers.GetInstance().gameObject.AddComponent<AdventureCelebration>();
        }

        // Listen for AssetBundle errors to see if our Adventure bundles / assets are under attack
        if (EventManager.GetInstance() != null)
        {
            EventManager.AssetBundleError += OnAssetBundleError;
        }

        _progressives = progressiveController;
        _views = views;
        _main = main;
    }

    /// <summary>
    /// Public accessor for the current adventure (null if no adventure is active)
    /// </summary>
    public AdventureQuest CurrentAdventure
    {
        get { return _currentAdventure; }
        set { _currentAdventure = value; }
    }

    // Expose the quest accumulator we use on just about every view
    public AdventureQuestAccumulator AdventureAccumulator { get; protected set; }

    /// <summary>
    /// Expose a property to get the time difference of the server vs this platform
    /// </summary>
    public TimeSpan ServerTimeDelta { get; private set; }

    /// <summary>
    /// The number of paylines read in for the current game; it is only set while unset
    /// (and reset to null when we're done with it)
    /// </summary>
    public long? NumberOfPayLines
    {
        get { return _numberOfPaylines; }
        // Write-once: the first non-null value sticks until Dispose or LeftSlotMachine resets it
        // to null, so later games must not set it before that reset.
        set { if ( _numberOfPaylines == null ) _numberOfPaylines = value; }
    }

    public long CurrentBet
    {
        get { return GetCurrentBet(); }
    }

    public int CurrentMinimumBet
    {
        get { return GetCurrentMinimumBet(); }
    }

    public float AutoDismissDuration
    {
        get { return GetAutoDismissDuration(); }
    }

    public bool IsInViableBet
    {
        get { return IsCurrentBetViable(); }
    }

	/// <summary>
	/// Clean ourselves up and set thinks to null, returning us to a clean state (only use of function is when Prepping GE controllers before Exit)
	/// </summary>
	public void Dispose ()
	{
		// If this functionality is ever used for anything other than Backing out of Quest GE wrapper, then change here
        _currentAdventure = null;
		_dialogs = null;
        _events = null;

        if ( AdventureAccumulator != null ) {
            UnityEngine.Object.Destroy( AdventureAccumulator.gameObject );
        }

        if ( EventManager.GetInstance() != null ) {
            EventManager.AssetBundleError -= OnAssetBundleError;
        }
        
        AdventureAccumulator = null;

        // Unsubscribing is harmless even when the handlers were never added.
        RegisterGE1Events( false );
        _numberOfPaylines = null;
        _onPrefabLoaded = null;
    }

    /// <summary>
    /// Update the current time difference between this server and the AdventureController
    /// </summary>
    public void SetServerTime( DateTime serverTime )
    {
        var deviceTime = DateTime.UtcNow;

        // Positive when the server clock is ahead; CurrentAdventureTimeLeft adds this to device
        // UTC to estimate server now.
        ServerTimeDelta = serverTime - deviceTime;
    }

    /// <summary>
    /// Starts the overarching Adventure Quest (aka in context of the Server as an Adventure), but not yet the next stage or node (aka as a Quest).
    /// The Adventure is populated by the given AdventureStartup data from network.
    /// </summary>
    public void StartAdventureTime( AdventureStartupDTO startup )
    {
        // Only the first valid startup builds an adventure; later calls are ignored until
        // HasInitialized is reset.
        if ( startup != null && startup.PossibleAdventureState != null && !HasInitialized )
        {
            var currentAdventureData = startup.PossibleAdventureState;

            _currentAdventure = new AdventureQuest( currentAdventureData, _main );
            HasInitialized = true;

            var bundleName = _currentAdventure.GetAssetBundleName();
            bool bundleExists = AssetBundleManager.DoesBundleExist( bundleName );

            if ( !bundleExists ) {
                Trace.TraceWarning( "BUNDLE {0} DOES NOT EXIST, SETTING ADVENTURE TO NOT IN A RELIABLE STATE", bundleName );

                // A missing bundle still leaves the adventure created, but the accumulator and
                // results handling will bail out.
                IsInReliableState = false;
            }
        }
    }

    /// <summary>
    /// Update any notion of quest progress/how many stages we've accomplished through the current Adventure
    /// </summary>
    /// <param name="state">The data that represents the network state for the current Stage.</param>
    public void UpdateAdventure( AdventureCommonDTO state )
    {
        bool shouldFeedProgressiveBalance = isGE1Game();

        // Be sure we have a current adventure
        if ( CurrentAdventure != null )
        {
            if ( state.PossibleNodeProgress != null ) {
                CurrentAdventure.UpdateAdventureProgress( state.PossibleNodeProgress );
            }

            if ( state.PossibleCollect != null ) {
                CurrentAdventure.CollectProgress( state.PossibleCollect );
            }

            // Completion is only logged here; the dialog itself opens from SpinFinished.
            if ( CurrentAdventure.CreditsToCollect != null && shouldFeedProgressiveBalance ) {
                Trace.TraceInformation( "Trigger Completion Dialog" );
            }
        }
    }

    /// <summary>
    /// Called when the node completion dialog closes; moves the meter on to the server's next node and shows the minimum
    /// wager message if the current bet is below the node minimum
    /// </summary>
    public void PlayNodeCompleteEffect()
    {
        Trace.TraceInformation( "Completion Dialog closed" );

        // Only a paid spin's accumulation (SlotsSpinController) brings the meter to the finished node's goal and resets
        // it; a node completed in free spins never reached the meter, which would count the next node against the old one.
        if ( AdventureAccumulator != null ) {
            AdventureAccumulator.ResetAdventureAccumulator();
        }

        int minimumNodeBet = CurrentMinimumBet;
        long currentBet = CurrentBet;
        bool isJackpotGoal = CurrentAdventure.IsJackpotGoal;

        // Jackpot goals need minimumNodeBet > -1, so a jackpot goal on a game with no progressive
        // never shows the message from here.
        bool isBetBelowMin = ( !CurrentAdventure.IsComplete && ( ( !isJackpotGoal && currentBet < minimumNodeBet ) || ( isJackpotGoal && currentBet < minimumNodeBet && minimumNodeBet > -1 ) ) );
        if ( isBetBelowMin ) {
            TriggerMinimumWagerMessage();
        }
    }

    /// <summary>
    /// Sends the claim of the current Adventure to the main view
    /// </summary>
    public void TriggerCollection()
    {
        // ClaimID.Value throws when the adventure has no claim, so this must only run once a claim
        // exists.
        SendClaimToMainView( _currentAdventure.ClaimID.Value );
        // Clearing the flag lets the next SpinFinished show a completion dialog again.
        _progressDialogCalledFor = false;
    }

    /// <summary>
    /// Passes the claim on to the event manager
    /// </summary>
    /// <param name="claimID">The ClaimID to use during the  claim balance</param>
    public void SendClaimToMainView( long claimID )
    {
        if ( _events != null ) {
            _events.ClaimChipID( claimID, false );
        }
    }

    public void RegisterPrefabLoaded( Action<GameObject> prefabLoadedCallback )
    {
        _onPrefabLoaded = prefabLoadedCallback;
    }

    public void TriggerMinimumWagerMessage()
    {
        var isBetBelowMin = false;
        var goalType = _currentAdventure.NodeProgress.GoalType.ToLowerInvariant();
        bool isJackpotGoal = goalType.Contains( "jackpot" );
        bool hasProgressive = _progressives.getGameHasProgressive( _views.CurrentGame );

        // Adventure has a jackpot goal
        if ( isJackpotGoal )
        {
            // Game has a progressive (normal adventure jackpot goal)
            if ( hasProgressive ) {
                var progressiveMinBetValue = _progressives.getCurrentProgressiveMinBet();
                isBetBelowMin = ( CurrentBet < progressiveMinBetValue );
            } else {
                // "fake jp", no progressive on the game, DISREGARD the min wager value of the node (activate a popup)
                isBetBelowMin = true;
            }
        }
        else
        {
            isBetBelowMin = ( CurrentBet < CurrentMinimumBet );
        }

        if ( isBetBelowMin )
        {
            // A jackpot goal with no progressive skips the popup here.
            if ( isJackpotGoal && hasProgressive ) {
                DisplayAccumulatorPopup( _onPrefabLoaded );
            } else if ( !isJackpotGoal ) {
                DisplayAccumulatorPopup( _onPrefabLoaded );
            }
        }

        if ( OnWagerChanged != null ) {
            OnWagerChanged( !isBetBelowMin );
        }
    }

    public void DisplayAccumulatorPopup( Action<GameObject> prefabLoaded )
    {
        IEnumerator popupMessage = DisplayAccumulatorPopupMessage( prefabLoaded );
        while ( popupMessage.MoveNext() ) ;
    }

    /// <summary>
    /// Returns the time remaining in the current adventure
    /// </summary>
    public TimeSpan CurrentAdventureTimeLeft()
    {
        if ( _currentAdventure != null )
        {
            // Debug builds take the absolute value, so a past end date still counts as time left;
            // otherwise a past end date gives a negative span, which is clamped to zero below.
            var remaining = _isDebugable ? ( _currentAdventure.EndDate - DateTime.UtcNow.Add( ServerTimeDelta ) ).Duration() : _currentAdventure.EndDate - DateTime.UtcNow.Add( ServerTimeDelta );

            if ( remaining.TotalSeconds > 0 ) {
                return remaining;
            }
        }

        return new TimeSpan( 0, 0, 0, 0, 0 );
    }

    public string CurrentAdventureTimeLeftString()
    {
        TimeSpan timeLeft = CurrentAdventureTimeLeft();
        string timeLeftFormatted = string.Empty;

        // Only the largest unit is shown, and a span of zero gives "0 SECONDS".
        if( timeLeft.Days > 1 ) {
            timeLeftFormatted = timeLeftFormatted + timeLeft.Days + " DAYS";
        } else if( timeLeft.Days == 1 ) {
            timeLeftFormatted = timeLeftFormatted + timeLeft.Days + " DAY";
        } else if( timeLeft.Days == 0 ) {
            if ( timeLeft.Hours == 0 ) {
                if ( timeLeft.Minutes == 0 ) {
                    timeLeftFormatted += string.Format( "{0} SECONDS", timeLeft.Seconds.ToString() );
                } else {
                    string pluralModifier = "MINUTES";
                    if ( timeLeft.Minutes == 1 ) {
                        pluralModifier = "MINUTE";
                    }
                    timeLeftFormatted += string.Format( "{0} {1}", timeLeft.Minutes.ToString(), pluralModifier );
                }
            } else {
                string pluralModifier = "HOURS";
                if ( timeLeft.Hours == 1 ) {
                    pluralModifier = "HOUR";
                }
                timeLeftFormatted += string.Format( "{0} {1}", timeLeft.Hours.ToString(), pluralModifier );
            }
        }

        return timeLeftFormatted;
    }

    /// <summary>
    /// This is the entry point to cause loading of adventures that can be used at lobby or in a view where it does not need an accumulator (lobby currently)
    /// </summary>
    public IEnumerator PrepareAdventureForView( SubViewController view )
    {
        // Bail out early if the adventure went away while waiting for previous step to complete
        if ( _currentAdventure != null )
        {
            // Unity's overloaded null check is not used here, so "this == null" is only false for
            // a plain C# object.
            if ( view == null || this == null ) {
                Trace.TraceWarning( "AdventureQuestController -- went away during PrepareQuestForView, so aborting." );
                yield break;
            }

            if ( !AssetBundleManager.DoesBundleExist( _currentAdventure.GetAssetBundleName() ) ) {
                Trace.TraceWarning( "There is a problem with ADVENTURE ID {0}", _currentAdventure.GetAssetBundleName() );
                yield break;
            }

            // One timer is shared by the download wait and the asset-preparation wait, so together
            // they get 15 seconds.
            float currentLoadTime = 0.0f;

            // If the bundle is downloading, or waiting to, do not try to download it again
            if ( !_currentAdventure.Downloaded && AssetBundleManager.IsBundleDownloading( _currentAdventure.GetAssetBundleName() ) ) {
                Trace.TraceInformation( "PrepareAdventureForView - Adventure not downloaded yet, but is currently downloading." );

            } 
            // Otherwise kick off the download 
            else if ( !_currentAdventure.Downloaded && !AssetBundleManager.IsBundleDownloading( _currentAdventure.GetAssetBundleName() ) )
            {
                Trace.TraceInformation( "PrepareAdventureForView - Adventure not downloaded yet, initiating download." );
                _currentAdventure.DownloadAdventureAssetBundle();
            }

            // If its downloading, wait until it finishes
            if ( !_currentAdventure.Downloaded && AssetBundleManager.IsBundleDownloading( _currentAdventure.GetAssetBundleName() ) ) {

                // Wait for the download to actually finish, giving up after 15 seconds
                while ( !_currentAdventure.Downloaded ) {
                    currentLoadTime += Time.unscaledDeltaTime;

                    // On timeout the loop breaks with Downloaded still false, so the load step
                    // below is skipped.
                    if ( currentLoadTime > 15.0f ) {
                        IsInReliableState = false;
                        Trace.TraceWarning( "PrepareAdventureForView - Failure to download, download timed out!" );
                        break;
                    }

                    yield return null;
                }

                Trace.TraceInformation( "PrepareAdventureForView - Adventure Asset Downloaded!" );
            }

            // If we downloaded, then assets are ready for loading
            if ( _currentAdventure.Downloaded ) 
            {
                _currentAdventure.LoadAssetsForView();

                // Wait until the assets are prepared for the view
                while ( !_currentAdventure.Prepared && !_currentAdventure.AssetsReadyForView ) {
                    currentLoadTime += Time.unscaledDeltaTime;

                    // Same dubious situation as above, but different enough to warrant separation
                    if ( currentLoadTime > 15.0f ) {
                        IsInReliableState = false;
                        break;
                    }

                    yield return null;
                }
            }

        } else {
            // If for any reason we aren't in an adventure, then just don't go anywhere
            Trace.TraceInformation( "NO ACTIVE ADVENTURE, BREAKING OUT" );
            yield break;
        }
    }

    /// <summary>
    /// Loads an instance of the Adventure Accumulator into the given "base" view
    /// </summary>
    public IEnumerator CreateAdventureAccumulator( ViewController view )
    {
        // An unreliable state skips the accumulator entirely, so a failed bundle hides the
        // adventure on this view.
        if ( this == null || _currentAdventure == null || !IsInReliableState ) {
            yield break;
        }

        if ( _currentAdventure.UIConfig == null ) {
            var uiConfigLoad = _currentAdventure.LoadUIConfig();
            while ( uiConfigLoad.MoveNext() ) {
                yield return null;
            }
        }

        // Rollup / begin listening to events so that we can latch on the increment progress of backing view (which is always GE1 game to trigger increments)
        if ( isGE1Game() && !CurrentAdventure.IsComplete ) {
            RegisterGE1Events( true );
        }

        AssetBundleManager.AssetLoadedCallback<GameObject> assetLoaded = delegate( GameObject prefab ) {
            HandleAccumulatorLoaded( prefab, view );
        };

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>( BUNDLE_NAME, ACCUMULATOR_PATH, assetLoaded, false, false, false, true );
    }

    /// <summary>
    /// This function is responsible for translating meaningful results so that adventures can be actionable about them
    /// </summary>
    public IEnumerator HandleGameResults()
    {
        // Wait for the dialog to be created
        yield return null;

        if ( this == null || AdventureAccumulator == null || _currentAdventure == null || !IsInReliableState ) {
            yield break;
        }

        bool isGE1 = isGE1Game();

        // This ensures the accumulator game is GE1 and there is progress that needs to be accumulated
        int accumValue = AdventureAccumulator.CurrentAccumulation;
        int progressAccumulated = Convert.ToInt32( _currentAdventure.NodeProgress.GoalAccrued );

        // A dual check to see if current node goal is not equivalent to the total already accrued
        if ( isGE1 && progressAccumulated > accumValue && _currentAdventure.HasAccumlationToDisplay( -1 ) && IsInViableBet ) {
            int accumulatedProgress = progressAccumulated - accumValue;

            AdventureAccumulator.SetAccumulation( accumulatedProgress );
        }

        yield break;
    }

    private void OnAssetBundleError( string bundle, string assetPath, string extraLog, bool shouldShowDialogue )
    {
        var bundleLower = bundle.ToLowerInvariant();
        var assetLower = assetPath.ToLowerInvariant();

        // Either the shared adventure bundle or the current adventure's own bundle failing puts
        // the controller into an unreliable state.
        if ( bundleLower == BUNDLE_NAME.ToLowerInvariant() ) {
            Trace.TraceWarning( "Error Loading ADVENTURE GLOBAL {0} Asset {1}", bundleLower, assetLower );

            // Secondary, in case we fail to load adventure at the end of the functions run
            // We will fail out totally, not showing the adventure
            IsInReliableState = false;
        }

        if ( CurrentAdventure != null && bundleLower == CurrentAdventure.GetAssetBundleName().ToLowerInvariant() ) {
            Trace.TraceWarning( "Error Loading ADVENTURE SPECIFIC {0} Asset {1}", bundleLower, assetLower );

            // If we fail to load this adventure, we will not show it
            IsInReliableState = false;
        }
    }

    private void RegisterGE1Events( bool register )
    {
        if ( register ) {
            SlotsEventManager.SpinComplete += SpinFinished;
            EventManager.GameExit += LeftSlotMachine;
        } else {
            SlotsEventManager.SpinComplete -= SpinFinished;
            EventManager.GameExit -= LeftSlotMachine;
        }
    }

    private void SpinFinished(ISpinResult spin)
    {
        // A gamble taken while the spin's win shows is still up when the spin ends. The completion dialog
        // opened over it would hide it (DialogManager.PushActiveDialog), which stops its coroutines, and
        // its close dismisses every dialog, the gamble's too: the gamble never ended. It opens after the gamble's end.
        if ( GambleManager.GetInstance().IsGambleGameInProgress() ) {
            Action afterGamble = null;
            afterGamble = delegate {
                GambleManager.GambleGameEnd -= afterGamble;
                SpinFinished( spin );
            };
            GambleManager.GambleGameEnd += afterGamble;
            return;
        }

        var creditsToCollect = _currentAdventure.CreditsToCollect;

        // The flag keeps repeated spins from opening a second completion dialog for the same
        // pending credits.
        if ( creditsToCollect != null && !_progressDialogCalledFor ) {
            _progressDialogCalledFor = true;
        
            Action nodeComplete = delegate {
                PlayNodeCompleteEffect();
            };
        
            Action collect = delegate {
                TriggerCollection();
            };
        
            var shouldAutoDismiss = _dialogs.shouldAutoDismissDialogs;
            _currentAdventure.ShowCompletionDialog( nodeComplete, collect, shouldAutoDismiss );        
        }
    }

    private void LeftSlotMachine( string gameName )
    {
        // Leaving the machine drops the spin listeners and the payline count so the next game
        // reads its own.
        RegisterGE1Events( false );
        _numberOfPaylines = null;
    }

    /// <summary>
    /// Callback for the GameObject that represents the Adventure Accumulator - anchors it at the bottom center of the view
    /// and initializes it with the current adventure.
    /// </summary>
    private void HandleAccumulatorLoaded( GameObject accumulatorPrefab, ViewController view )
    {
        AdventureAccumulator = view.InstantiateAndAnchorPrefab( accumulatorPrefab, NinePointAnchor.Location.Bottom_Centered, new Vector3( 0f, 0f, -150f ) ).GetComponent<AdventureQuestAccumulator>();

        AdventureAccumulator.InitWithAdventure( _currentAdventure );
    }

    /// <summary>
    /// Determines the current bet amount, which corresponds to line bet * lines of the current machine.
    /// </summary>
    /// <returns>The calculated betamount * linecount of the current machine engaged</returns>
    private long GetCurrentBet()
    {
        if ( isGE1Game() ) {
            Unlockables.Unlockable<int> lineBetUnlocks = GameManager.GetInstance().GetLineBetUnlocks();
            // The "LastBet" pref is used as an index into the unlock list, so a stored tier past
            // the end of that list throws here.
            int playerLineBetTier = PlayerPrefs.GetInt( "LastBet", 0 );
            // With no payline count yet, 30 lines are assumed; e.g. a tier value of 50 gives a bet
            // of 50 * 30 = 1500.
            long paylines = _numberOfPaylines != null ? _numberOfPaylines.Value : 30L;
            long currentBet = lineBetUnlocks.Values[ playerLineBetTier ] * paylines;

            return currentBet;
        } else {
            var ge2Manager = GameEngine2.GE2GameManager.GetInstance();

            if ( ge2Manager != null ) {
                var linesPerPlay = ge2Manager.GameModel.GameConfiguration.GameData.NumberOfPaylines;
                var sideWager = ge2Manager.GameModel.GameConfiguration.GameData.SideWager;
                var playerLineBetTier = PlayerPrefs.GetInt( "LastBet", 0 );
                var betAmounts = ge2Manager.GetLineBetUnlocks();
                // Side wager is added to the line count before multiplying; e.g. 25 lines plus a
                // side wager of 5 at a line bet of 10 gives 300.
                var currentBet = betAmounts[playerLineBetTier].value * ( linesPerPlay + sideWager );

                return currentBet;
            }
            return 0;
        }
    }

    private int GetCurrentMinimumBet()
    {
        var minWagerForNode = CurrentAdventure.AdventureProgress.CurrentNodeProgress.MinimumWager;
        bool hasProgressive = _progressives.getGameHasProgressive(_views.CurrentGame);

        if( CurrentAdventure.IsJackpotGoal && !hasProgressive ) {
            // In the instance of the fake jackpot... bypass min wager validation (see triggerMinimumWagerMessage)
            minWagerForNode = -1;
        } else if( CurrentAdventure.IsJackpotGoal && hasProgressive ) {
            minWagerForNode = _progressives.getCurrentProgressiveMinBet();
        }

        return minWagerForNode;
    }

    private bool IsCurrentBetViable()
    {
        long currentBet = CurrentBet;
        int minWager = CurrentMinimumBet;
        
        // -1 is our code for BAIL OUT
        if ( minWager < 0 ) {
            return false;
        }

        return ( currentBet >= minWager );
    }

    /// <summary>
    /// Determines if the game we are playing is GE1
    /// </summary>
    private bool isGE1Game()
    {
        var gamelistController = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<GameListController>();

        var gameManager = GameManager.GetInstance();

        var isGE1 = false;

        if ( gameManager != null && gameManager != null && !string.IsNullOrEmpty( gameManager.GetGameName() ) ) {
            var engineResult = gamelistController.getVersionByGameName( gameManager.GetGameName() );
            isGE1 = ( engineResult == EngineConfig.GameEngineVersion.GE1 || engineResult == EngineConfig.GameEngineVersion.GE1_5 );
        }

        return isGE1;
    }

    /// <summary>
    /// Calculates the Auto Dismiss duration which means how long will be ticking before auto dismiss the node completion dialog.
    /// </summary>
    /// <returns>The auto dismiss duration.</returns>
    private float GetAutoDismissDuration()
    {
        int currentStageIndex = CurrentAdventure.AdventureProgress != null ? CurrentAdventure.AdventureProgress.CurrentStageIndex : 0;
        // The stage index is used directly on StageConfigs, so UIConfig must be loaded and hold
        // that stage.
        int lastNodeIndexOfStage = CurrentAdventure.UIConfig.StageConfigs[currentStageIndex].NodeConfigs.Length - 1;
        float stageIntroDuration = CurrentAdventure.UIConfig.StageConfigs[currentStageIndex].DialogDuration;
        float collectingDuration = CurrentAdventure.UIConfig.StageConfigs[currentStageIndex].DialogDuration * 0.25f;

        // This ensures the duration of the completion dialog actually has contextually length; adds more if it is the the final node of the stage
        float multiplier = 2.25f;
        if ( !CurrentAdventure.IsComplete && CurrentAdventure.NodeProgress != null && CurrentAdventure.NodeProgress.NodeIndex == lastNodeIndexOfStage ) {
            multiplier = 3.5f;
        }

        float autoDismissDuration = ( stageIntroDuration + collectingDuration ) * multiplier;

        return autoDismissDuration;
    }

    /// <summary>
    /// This actually triggers autodismiss after the duration of the processing has elapsed.
    /// </summary>
    public IEnumerator AutoDismissDialog( AdventureQuest currentAdventure )
    {
        float elapsedTime = 0;
        float duration = AutoDismissDuration;

        // The timer only starts once the pending credits have been collected.
        while ( CurrentAdventure.CreditsToCollect != null )
        {
            yield return null;
        }

        while ( elapsedTime < duration ) {
            // Fixed delta is added once per rendered frame, so real time differs from the duration
            // when the frame rate and fixed step differ.
            elapsedTime += Time.fixedDeltaTime;
            yield return null;
        }

        // Emit signal that the full duration of the dialog elapsed and we should dismiss it now
        EventManager.OnAutoDismissDialog();

        yield break;
    }

    /// <summary>
    /// Displays the accumulator popup message for when players are playing blow the minimum wager to make progress
    /// </summary>
    private IEnumerator DisplayAccumulatorPopupMessage( Action<GameObject> prefabLoaded )
    {
        AssetBundleManager.AssetLoadedCallback<GameObject> assetLoaded = delegate( GameObject prefab ) {
            prefabLoaded( prefab );
        };

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>( BUNDLE_NAME, POPUP_PATH, assetLoaded, false, false, false, true );
    }

    /// <summary>
    /// Determines if autodismiss feature is enabled to dismissed dialogs during the adventures process automatically
    /// </summary>
    private void CheckForAutoDismiss( AdventureQuest currentAdventure )
    {
        if ( _dialogs.shouldAutoDismissDialogs ) {
            IEnumerator autoDismiss = AutoDismissDialog( currentAdventure );
            // Running the whole routine synchronously means the wait loops spin without yielding
            // to the engine.
            while ( autoDismiss.MoveNext() )
                ;
        }
    }
}
