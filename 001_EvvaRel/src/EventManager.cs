using System;
using System.Collections.Generic;
using DorveRo.DI.Utils;
using DorveRo.Network;

public class EventManager : Manager, IEventManager
{
    /// <summary>
    /// The parameterless constructor is kept public so the generic GetInstance helper can create
    /// the instance.
    /// </summary>
    public EventManager()
    {
    }
    
    /// <summary>
    /// The single instance is kept here. It is passed by reference to the shared GetInstance
    /// helper, which is what lets that helper assign it. All the events below are static, so they
    /// work the same whether or not an instance has been created.
    /// </summary>
    protected static EventManager instance = null;

    /// <summary>
    /// Returns the shared EventManager. The instance only exists to satisfy IEventManager;
    /// subscribing and raising both go through the static members.
    /// </summary>
    public static EventManager GetInstance()
    {
        return GetInstance<EventManager>(ref instance);
    }

    public delegate void AssetBundleErrorHandler(string bundle, string assetPath, string extraLog, bool shouldShowDialogue);
    /// <summary>
    /// Every event starts with an empty delegate. Raising an event with no subscribers is therefore
    /// never a null reference, which is why none of the On* methods below check for null first.
    /// That empty delegate is anonymous and can't be removed with -=, so this holds even after
    /// every real subscriber has unsubscribed.
    /// </summary>
    public static event AssetBundleErrorHandler AssetBundleError = delegate {};
    
    /// <summary>
    /// We invoke this to make the tower come in for the stage it's supposed to show up for.
    /// This signal will only be invoked during Strip Navigation.
    /// </summary>
    public delegate void AnimateChallengeNodesInHandler(int zoneIndex, bool releaveSuppression, bool doNotAnimate);
    /// <summary>
    /// These events are static, so a subscriber's handler, and through it the subscriber object,
    /// stays reachable until it unsubscribes. A destroyed view that never removes its handler will
    /// still be called on the next raise.
    /// </summary>
    public static event AnimateChallengeNodesInHandler AnimateChallengeNodesIn = delegate {};

    /// <summary>
    /// Used to indicate the app has decided to clear the asset bundle cache.
    /// </summary>
    public delegate void AssetBundleCacheCleanHandler();
    public static event AssetBundleCacheCleanHandler AssetBundleCacheClean = delegate {};

    /// <summary>
    /// Use to indicate that new balance info has been received from the back-end.
    /// </summary>
    public delegate void BalancesUpdateHandler(DorveRo.Network.Models.Balances balances);
    public static event BalancesUpdateHandler BalancesUpdate = delegate {};
    
    /// <summary>
    /// Raised when a button is clicked by the player on a carousel view.
    /// </summary>
    public delegate void BannerButtonClickedHandler(string action);
    public static event BannerButtonClickedHandler BannerButtonClicked = delegate {};

    /// <summary>
    /// Raised when chips are actually added to the player's balance. Be careful
    /// with this. By the time this is raised, the GameBalancesController (for
    /// one) will have updated the player's balance. In other words, the player
    /// will have been paid again.
    /// </summary>
    public delegate void BuyCreditsSuccessHandler(long numChips);
    /// <summary>
    /// Raising this means the chips have already been credited. A handler must not add numChips to
    /// the balance again, or the player is paid twice.
    /// </summary>
    public static event BuyCreditsSuccessHandler BuyCreditsSuccess = delegate {};

    /// <summary>
    /// Raised when the VIP score meter needs an update during a backend call
    /// </summary>
    public delegate void UpdateVipValueHandler(decimal newValue);
    public static event UpdateVipValueHandler UpdateVipValue = delegate {};
    
    /// <summary>
    /// Discrete moment in time when the card slides in completely during the level up sequence.
    /// </summary>
    public delegate void CardSlideInCompleteHandler();
    public static event CardSlideInCompleteHandler CardSlideInComplete = delegate {};

    public delegate void ChallengeCompletedHandler(DorveRo.Network.Models.Challenges.ChallengeProgress completed,
        DorveRo.Network.Models.Challenges.ChallengeProgress next);
    public static event ChallengeCompletedHandler ChallengeCompleted = delegate {};
    
    /// <summary>
    /// Invoked when a game write happens and a currently active challenge comes back with
    /// more progress.
    /// </summary>
    public delegate void ChallengeProgressHandler(DorveRo.Network.Models.Challenges.ChallengeProgress progress);
    public static event ChallengeProgressHandler ChallengeProgress = delegate {};
    
    /// <summary>
    /// For the dev tool.
    /// </summary>
    public delegate void ChallengeSkippedHandler();
    public static event ChallengeSkippedHandler ChallengeSkipped = delegate {};
    
    /// <summary>
    /// Use this when the user decides to opt in or out of a challenge.
    /// </summary>
    public delegate void ChangeActiveChallengeHandler(int newChallengeId);
    public static event ChangeActiveChallengeHandler ChangeActiveChallenge = delegate {};
    public delegate void ChangeActiveChallengeMultiChoiceHandler(int newChallengeId, string actionName);
    public static event ChangeActiveChallengeMultiChoiceHandler ChangeActiveChallengeMultiChoice = delegate {};
    
    /// <summary>
    /// Raised when a dialog (e.g., Out of Credits) indicates they would like to claim
    /// some amount of chips.
    /// </summary>
    /// <param name="claimId">The id of the claim that was just used</param>
    /// <param name="playSound">should we play the claim chips audio</param>
    public delegate void ClaimChipsHandler(long claimId, bool playSound = false);
    public static event ClaimChipsHandler ClaimChips = delegate { };
    
    /// <summary>
    /// This instance method raises exactly the same ClaimChips event as the static OnClaimChips. It
    /// exists so callers holding only the instance, or the IEventManager interface, can raise it.
    /// playSound defaults to false in both.
    /// </summary>
    public void ClaimChipID(long claimID, bool playSound = false)
    {
        ClaimChips(claimID, playSound);
    }
    
    /// <summary>
    /// Raised when a dialog (e.g., Out of Credits) indicates they would like to claim
    /// some amount of loyalty.
    /// </summary>
    public delegate void ClaimLoyaltyHandler(long claimId);
    public static event ClaimLoyaltyHandler ClaimLoyalty = delegate { };

    /// <summary>
    /// Raised when a dialog (e.g., Out of Credits) indicates they would like to claim
    /// some amount of XP.
    /// </summary>
    public delegate void ClaimXpHandler(long claimId);
    public static event ClaimXpHandler ClaimXp = delegate { };
    
    /// <summary>
    /// Raised when the daily bonus scene reports everything is done.
    /// </summary>
    public delegate void DailyBonusCompleteHandler();
    public static event DailyBonusCompleteHandler DailyBonusComplete = delegate { };
    
    /// <summary>
    /// Raised when a Dialog is opened.
    /// </summary>
    public delegate void DialogOpenedHandler(Dialog d);
    public static event DialogOpenedHandler DialogOpened = delegate {};

    /// <summary>
    /// Raised when a Dialog is closed.
    /// </summary>
    public delegate void DialogClosedHandler(Dialog d);
    public static event DialogClosedHandler DialogClosed = delegate {};
    
    /// <summary>
    /// Raised when an Alert is opened.
    /// </summary>
    public delegate void AlertOpenedHandler(Alert d);
    public static event AlertOpenedHandler AlertOpened = delegate {};

    /// <summary>
    /// Raised when an Alert is closed.
    /// </summary>
    public delegate void AlertClosedHandler(Alert d);
    public static event AlertClosedHandler AlertClosed = delegate {};
    
    /// <summary>
    /// Raised when a doober is collected and the number is shown at the currency
    /// location. This will trigger an update to the balance and make it look like
    /// the value in the label was actually added to the player's balance.
    /// </summary>
    public delegate void DooberFlyCompleteHandler();
    public static event DooberFlyCompleteHandler DooberFlyComplete = delegate {};

    /// <summary>
    /// For when a double xp buff has been won.
    /// </summary>
    public delegate void DoubleXPBuffShownHandler();
    public static event DoubleXPBuffShownHandler DoubleXPBuffShown = delegate { };

    /// <summary>
    /// For when a double xp buff is to be hidden.
    /// </summary>
    public delegate void DoubleXPBuffHideHandler();
    public static event DoubleXPBuffHideHandler DoubleXPBuffHide = delegate { };

    /// <summary>
    /// For when you collect the buff chip value.
    /// </summary>
    public delegate void DoubleXPBonusChipsAwardedHandler(int chipAward);
    public static event DoubleXPBonusChipsAwardedHandler DoubleXPBonusChipsAwarded = delegate { };

    public delegate void DoubleXPIconPressHandler(BaseButton b);
    public static event DoubleXPIconPressHandler DoubleXPButtonPress = delegate { };

    /// <summary>
    /// Raised when a game returns control to app.Flow with a memento that represents
    /// a session exit.
    /// </summary>
    public delegate void GameExitHandler(string gameName);
    public static event GameExitHandler GameExit = delegate {};

    /// <summary>
    /// Raised when the game has transitioned onto the screen.
    /// </summary>
    public delegate void GameTransitionCompleteHandler();
    public static event GameTransitionCompleteHandler GameTransitionComplete = delegate {};
    
    /// <summary>
    /// Fired when the waiting indicator must be hidden. This could be set
    /// to happen in a non-staggered fashion where the animation plays out.
    /// </summary>
    public delegate void HideWaitingAlertHandler(Action dismissedCallback);
    public static event HideWaitingAlertHandler HideWaitingAlert = delegate {};

    /// <summary>
    /// Informs any interested parties that a levelup has started.
    /// </summary>
    public delegate void LevelUpStartHandler(int newLevel, decimal chipAmount, decimal loyaltyAmount);
    public static event LevelUpStartHandler LevelUpStart = delegate {};

    /// <summary>
    /// This is raised when a level up sequence has been completed. The StateManager
    /// is one class that's listening for this so that it can trigger execution of
    /// queued states once in Home (e.g., show the WelcomeBackStateController).
    /// </summary>
    public delegate void LevelUpEndHandler();
    public static event LevelUpEndHandler LevelUpEnd = delegate {};

    /// <summary>
    /// Raised when a view is triggering a fullscreen lock.
    /// </summary>
    public delegate void LockViewHandler(bool shouldLockBackButton);
    public static event LockViewHandler LockView = delegate {};

    /// <summary>
    /// Invoked when we have gameplay writes back from the server with loyalty information.
    /// </summary>
    /// <param name="accumulator">Loyalty status information pertaining to this transaction</param>
    /// <param name="isLoyaltyAvailable">Whether loyalty is available</param>
    public delegate void LoyaltyAccumulatorHandler(DorveRo.Network.Models.LoyaltyAccumulator accumulator, bool isLoyaltyAvailable);
    public static event LoyaltyAccumulatorHandler LoyaltyAccumulator = delegate {};
    
    /// <summary>
    /// Informs the app that a new active (the next active) challenge has been seen.
    /// </summary>
    public delegate void NewChallengeSeenHandler(DorveRo.Network.Models.Challenges.ChallengeProgress challenge);
    public static event NewChallengeSeenHandler NewChallengeSeen = delegate {};
    
    /// <summary>
    /// Occurs when there is a new JourneyState object that has been seen.
    /// </summary>
    public delegate void NewStripStateSeenHandler(DorveRo.Network.Models.Challenges.JourneyStateResponse newState);
    public static event NewStripStateSeenHandler NewStripStateSeen = delegate {};
    
    /// <summary>
    /// A signal that indicates that we received a 408 back from the Network.
    /// </summary>
    public delegate void NetworkDelaySeenHandler();
    public static event NetworkDelaySeenHandler NetworkDelaySeen = delegate {};
    
    /// <summary>
    /// Indicates that network communication should be paused.
    /// </summary>
    public delegate void NetworkPausedHandler();
    public static event NetworkPausedHandler NetworkPaused = delegate {};

    /// <summary>
    /// Should an IAP we started fail after we initiate it, this tells the currency manager logic
    /// that the current IAP has completed.
    /// </summary>
    public delegate void PendingPurchaseValidatedHandler(int bundleType, decimal creditsPurchased, decimal loyaltyPurchased);
    public static event PendingPurchaseValidatedHandler PendingPurchaseValidated = delegate {};
        
    public delegate void PendingSpinPurchaseValidatedHandler(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin packageSpin);
    public static event PendingSpinPurchaseValidatedHandler PendingSpinPurchaseValidated = delegate {};

    /// <summary>
    /// Raised after a popsicle has been opened. Use for achievements and
    /// any other non-UI triggers.
    /// </summary>
    public delegate void PopsicleOpenedHandler();
    public static event PopsicleOpenedHandler PopsicleOpened = delegate {};

    /// <summary>
    /// Raised to prepare the challenge nodes for a zone that is about to be unlocked.
    /// </summary>
    /// <param name="zoneToBeUnlocked">The zone that is about to be unlocked</param>
    public delegate void PrepareNodesForZoneUnlockHandler(int zoneToBeUnlocked);
    public static event PrepareNodesForZoneUnlockHandler PrepareNodesForZoneUnlock = delegate {};

    /// <summary>
    /// Raised when the game should do a restart due to a post-IAP credential
    /// refresh that is separate from a game transition.
    /// </summary>
    public delegate void SessionRestartHandler();
    public static event SessionRestartHandler SessionRestart = delegate {};
    
    /// <summary>
    /// When we ask for the IAP dollar value
    /// </summary>
    public delegate void SetIAPValuePercentageHandler(tk2dTextMesh textToModify);
    public static event SetIAPValuePercentageHandler SetIAPValuePercentage = delegate {};
    
    /// <summary>
    /// When we ask for the Jackpot value
    /// </summary>
    public delegate void SetJackpotValueHandler(tk2dTextMesh textToModify);
    public static event SetJackpotValueHandler SetJackpotValue = delegate {};
    
    /// <summary>
    /// When the Game Manager recieves products from Apple's API
    /// </summary>
    public delegate void IapProductsRecievedHandler(List<IapProduct> products);
    public static event IapProductsRecievedHandler IapProductsRecieved = delegate {};
    
    /// <summary>
    /// When we ask to set the jackpot value, this will tell the last thing in the chain when that call is finished.
    /// </summary>
    public delegate void SetJackpotValueUpdatedHandler();
    public static event SetJackpotValueUpdatedHandler SetJackpotValueUpdated = delegate { };

    public delegate void ShowActiveChallengeDialogHandler();
    public static event ShowActiveChallengeDialogHandler ShowActiveChallengeDialog = delegate {};

    /// <summary>
    /// Raised when a journey state is obtained (via any backend call) that contains a new challenge.
    /// This indicates the app wants to invoke the app with that new challenge displayed.
    /// </summary>
    /// <param name="gameToReturnToName">The game name to use when the continue button is pressed</param>
    public delegate void ShowFirstChallengeHandler(string gameToReturnToName);
    public static event ShowFirstChallengeHandler ShowFirstChallenge = delegate {};

    /// <summary>
    /// Sent when the app intends to show the waiting indicator.
    /// </summary>
    public delegate void ShowWaitingAlertHandler(bool isBlocking, string message, Action<Dialog> readyCallback);
    public static event ShowWaitingAlertHandler ShowWaitingAlert = delegate {};

    /// <summary>
    /// Raised when a game begins executing an action that should debit chips from the player's
    /// balance.
    /// </summary>
    public delegate void SpendChipsHandler(int amount);
    public static event SpendChipsHandler SpendChips = delegate {};
    
    /// <summary>
    /// Used when something changes that would require the Starter Pack content to be updated.
    /// </summary>
    public delegate void StarterPackRefreshHandler();
    public static event StarterPackRefreshHandler StarterPackRefresh = delegate {};
    
    /// <summary>
    /// This indicates that the Starter Pack View should update its timer.
    /// </summary>
    public delegate void StarterPackTimerTickHandler(TimeSpan timeRemaining);
    public static event StarterPackTimerTickHandler StarterPackTimerTick = delegate {};

    /// <summary>
    /// Happens when a strip node has popped into view and the animation in ToMono2 has completed.
    /// </summary>
    public delegate void StripNodePopInCompleteHandler();
    public static event StripNodePopInCompleteHandler StripNodePopInComplete = delegate {};

    /// <summary>
    /// Fires when the strip has transitioned into view.
    /// </summary>
    public delegate void StripTransitionCompleteHandler();
    public static event StripTransitionCompleteHandler StripTransitionComplete = delegate { };

    /// <summary>
    /// Fires when a zone has been unlocked.
    /// </summary>
    public delegate void StripUnlockedHandler();
    public static event StripUnlockedHandler StripUnlocked = delegate { };

    /// <summary>
    /// Activated when ANY view needs to load a sub view.
    /// </summary>
    public delegate void SubViewLoadHandler(string caller);
    public static event SubViewLoadHandler SubViewLoad = delegate { };

    /// <summary>
    /// Activated when a new SubView is added to a view.
    /// </summary>
    public delegate void SubViewLoadedHandler(SubViewController subView);
    public static event SubViewLoadedHandler SubViewLoaded = delegate { };

    /// <summary>
    /// Used to turn on|off the suppress of a suppressable popup queue event
    /// </summary>
    /// <param name="shouldSuppress">Whether popups should be suppressed</param>
    public delegate void SuppressPopupHandler(bool shouldSuppress);
    public static event SuppressPopupHandler SuppressPopup = delegate {};
    
    /// <summary>
    /// Fires when a next listener on a view is added to the queue
    /// </summary>
    public delegate void SuppressionQueueDrainedHandler();
    public static event SuppressionQueueDrainedHandler SuppressionQueueDrained = delegate { };
    
    /// <summary>
    /// Informs any views that might contain 'ME' content or coroutines to stop refreshing and wait until land on timed promotion information.
    /// </summary>
    public delegate void TimedPromotionRefreshHandler();
    public static event TimedPromotionRefreshHandler TimedPromotionRefresh = delegate {};
    
    /// <summary>
    /// Informs any views that might contain a Tiny Homebar Banner to stop refreshing and wait until they land on 'Home' view to continue loading.
    /// </summary>
    public delegate void BottomBannerRefreshHandler();
    public static event BottomBannerRefreshHandler BottomBannerRefresh = delegate {};
    
    /// <summary>
    /// Raised when the app is about to transition to another view during a level up
    /// (most likely).
    /// </summary>
    public delegate void TransitionToDifferentViewHandler();
    public static event TransitionToDifferentViewHandler TransitionToDifferentView = delegate {};

    /// <summary>
    /// Use to transition to a bonus game.
    /// </summary>
    /// <param name="bonusGameName">Bonus game name, from Constants</param>
    /// <param name="bonusGameState">The current state of the strip zone, as an untyped object</param>
    /// <param name="transitionType">The type of transition to play</param>
    public delegate void TransitionToBonusGameHandler(string bonusGameName, object bonusGameState, ViewTransition.Type transitionType);
    public static event TransitionToBonusGameHandler TransitionToBonusGame = delegate {};
    
    /// <summary>
    /// Use to transition to a game.
    /// </summary>
    /// <param name="gameName">Game name, from Constants</param>
    /// <param name="gameState">The current state of the game you're headed to, as an untyped object</param>
    /// <param name="transitionType">The type of transition to play</param>
    public delegate void TransitionToGameHandler(string gameName, object gameState, ViewTransition.Type transitionType, bool shouldPopCurrentView);
    public static event TransitionToGameHandler TransitionToGame = delegate {};

    /// <summary>
    /// Use to transition to the home view.
    /// </summary>
    public delegate void TransitionToHomeHandler();
    public static event TransitionToHomeHandler TransitionToHome = delegate {};

    /// <summary>
    /// Use to transition to a menu view.
    /// </summary>
    /// <param name="menuViewName">Menu view name, from Constants</param>
    public delegate void TransitionToMenuHandler(string menuViewName, bool shouldClearViewStack);
    public static event TransitionToMenuHandler TransitionToMenu = delegate {};

    /// <summary>
    /// Use to transition to the strip.
    /// </summary>
    public delegate void TransitionToStripHandler();
    public static event TransitionToStripHandler TransitionToStrip = delegate {};
    
    /// <summary>
    /// Use to transition to the daily bonus.
    /// </summary>
    public delegate void TransitionToDailyBonusHandler();
    public static event TransitionToDailyBonusHandler TransitionToDailyBonus = delegate {};

    /// <summary>
    /// Fired when a view needs data from its previous view (e.g., previous game)
    /// </summary>
    public delegate void TransitionToPreviousHandler();
    public static event TransitionToPreviousHandler TransitionToPrevious = delegate {}; 


    /// <summary>
    /// Raised when the (initial) tutorial is done.
    /// </summary>
    public delegate void TutorialCompleteHandler();
    public static event TutorialCompleteHandler TutorialComplete = delegate {};
    
    /// <summary>
    /// Raised after the list of unlocked games is retrieved.
    /// </summary>
    public delegate void UnlockedGamesHandler(IEnumerable<string> unlockedGames);
    public static event UnlockedGamesHandler UnlockedGames = delegate {};
    
    /// <summary>
    /// Raised when a new game is unlocked. The game unlock view listens for this and will invoke
    /// the view at the right point in time.
    /// </summary>
    public delegate void UnlockedGameHandler();
    public static event UnlockedGameHandler UnlockedGame = delegate { };

    /// <summary>
    /// Raised when a game is unlocked. The app (ViewManager) listens for this and will
    /// unlock the view.
    /// </summary>
    public delegate void UnlockViewHandler();
    public static event UnlockViewHandler UnlockView = delegate {};
    
    /// <summary>
    /// Raised when the user's chip balance needs to be updated in the nav bar.
    /// </summary>
    public delegate void UpdateChipDisplayHandler(bool rollup = true, bool playSound = true);
    public static event UpdateChipDisplayHandler UpdateChipDisplay = delegate {};

    /// <summary>
    /// Raised when the user's level needs to be updated. The only class that listens for it is the
    /// LevelView that updates its label.
    /// </summary>
    public delegate void UpdatedUserLevelHandler(int newLevel);
    public static event UpdatedUserLevelHandler UpdatedUserLevel = delegate { };

	/// <summary>
	/// Raised when the user's loyalty balance needs to be updated in the nav bar.
	/// </summary>
	public delegate void UpdateLoyaltyDisplayHandler();
	public static event UpdateLoyaltyDisplayHandler UpdateLoyaltyDisplay = delegate {};
    
    /// <summary>
    /// Raised when the user's VIP score needs to be updated in the nav bar.
    /// </summary>
    public delegate void UpdateVipDisplayHandler();
    public static event UpdateVipDisplayHandler UpdateVipDisplay = delegate {};

	/// <summary>
	/// Raised when the vip icon needs to be updated and trigger the effect.
	/// </summary>
	public delegate void VIPIconEffectForLevelUpHandler(int newLevel);
	public static event VIPIconEffectForLevelUpHandler VIPIconEffectForLevelUp = delegate {};
    
    /// <summary>
    /// Use to indicate a wager is complete across all games.
    /// </summary>
    public delegate void WagerCompleteHandler();
    public static event WagerCompleteHandler WagerComplete = delegate { };
    
    /// <summary>
    /// Use to indicate a wager has started.
    /// </summary>
    public delegate void WagerStartHandler();
    public static event WagerStartHandler WagerStart = delegate { };

    /// <summary>
    /// Raised when the timer runs out on a dialog
    /// </summary>
    public delegate void AutoDismissDialogHandler();
    public static event AutoDismissDialogHandler AutoDismissDialog = delegate { };

    /// <summary>
    /// Raised when the purchase of spins has been confirmed. The bonus
    /// view listens for this.
    /// </summary>
    public delegate void SpinPurchaseHandler(string productID, string spinToken);
    public static event SpinPurchaseHandler SpinBonusPurchased = delegate { };

    /// <summary>
    /// Raised when the a spin purchase has completed successfully. The session manager listens
    /// for this.
    /// </summary>
    public delegate void SpinPurchaseComplete(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin packageSpin);
    public static event SpinPurchaseComplete SpinPurchaseCompleted = delegate { };

    /// <summary>
    /// Raised when a spin purchase has failed. The session manager listens for this.
    /// </summary>
    public delegate void SpinPurchaseFail(string productId);
    public static event SpinPurchaseFail SpinPurchaseFailed = delegate { };

    /// <summary>
    /// Raised when all retries to redeem a spin fail.
    /// </summary>
    public delegate void SpinRedeemFail(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin packageSpin);
    public static event SpinRedeemFail SpinRedeemFailed = delegate { };

    // --------- methods ---------

    public static void OnAssetBundleError(string bundle, string assetPath, string extraLog = null, bool shouldShowDialogue = false)
    {
        // All On* methods raise their event synchronously on the calling thread, and handlers run
        // in subscription order. If one handler throws, the later handlers are skipped and the
        // exception reaches the caller of the On* method.
        AssetBundleError(bundle, assetPath, extraLog, shouldShowDialogue);
    }
    ////////////////////////////
    
    /// <summary>
    /// We invoke this to make the tower come in for the stage it's supposed to show up for.
    /// This signal will only be invoked during Strip Navigation.
    /// </summary>
    public static void OnAnimateChallengeNodesIn(int zoneIndex, bool releaveSuppression, bool doNotAnimate)
    {
        // releaveSuppression and doNotAnimate are forwarded unchanged. Interpreting them is up to
        // the subscribers.
        AnimateChallengeNodesIn(zoneIndex, releaveSuppression, doNotAnimate);
    }
    ////////////////////////////

    public static void OnAssetBundleCacheClean()
    {
        AssetBundleCacheClean();
    }
    ////////////////////////////

    public static void OnBalancesUpdate(DorveRo.Network.Models.Balances balances)
    {
        BalancesUpdate(balances);
    }
    ////////////////////////////
    
    public static void OnBannerButtonClicked(string action)
    {
        BannerButtonClicked(action);
    }
    ////////////////////////////

    public static void OnBuyCreditsSuccess(long numChips)
    {
        BuyCreditsSuccess(numChips);
    }
    ////////////////////////////

    public static void OnUpdateVipValue(decimal newValue)
    {
        UpdateVipValue(newValue);
    }
    ////////////////////////////
    
    /// <summary>
    /// Discrete moment in time when the card slides in completely during the level up sequence.
    /// </summary>
    public static void OnCardSlideInComplete()
    {
        CardSlideInComplete();
    }
    ////////////////////////////

    public static void OnChallengeCompleted(DorveRo.Network.Models.Challenges.ChallengeProgress completed, DorveRo.Network.Models.Challenges.ChallengeProgress next)
    {
        // The flag is set before the event is raised. Handlers of ChallengeCompleted can then rely
        // on the strip state already being marked as needed. Swapping these two lines would let a
        // handler read a stale flag.
        PlayerProgressManager.GetInstance().stripStateIsNeeded = true;
        ChallengeCompleted(completed, next);
    }
    ////////////////////////////
    
    /// <summary>
    /// Invoked when a game write happens and a currently active challenge comes back with
    /// more progress.
    /// </summary>
    public static void OnChallengeProgress(DorveRo.Network.Models.Challenges.ChallengeProgress progress)
    {
        // A null progress is dropped here, so ChallengeProgress handlers never receive null when
        // raised through this method. Other events pass their arguments through unchecked,
        // including null.
        if (progress != null)
        {
            ChallengeProgress(progress);
        }
    }
    ////////////////////////////
    
    public static void OnChallengeSkipped()
    {
        ChallengeSkipped();
    }
    ////////////////////////////
    
    public static void OnChangeActiveChallenge(int newChallengeId)
    {
        ChangeActiveChallenge(newChallengeId);
    }
    ////////////////////////////
    
    public static void OnChangeActiveChallengeMultiChoice(int newChallengeId, string actionName)
    {
        ChangeActiveChallengeMultiChoice(newChallengeId, actionName);
    }
    
    ////////////////////////////
    
    public static void OnClaimChips(long claimId, bool playSound = false)
    {
        ClaimChips(claimId, playSound);
    }
    ////////////////////////////
    
    /// <summary>
    /// Raised when a dialog (e.g., Out of Credits) indicates they would like to claim
    /// some amount of loyalty.
    /// </summary>
    public static void OnClaimLoyalty(long claimId)
    {
        ClaimLoyalty(claimId);
    }
    ////////////////////////////

    public static void OnClaimXp(long claimId)
    {
        ClaimXp(claimId);
    }
    ////////////////////////////      

    public static void OnDailyBonusComplete()
    {
        DailyBonusComplete();
    }
    ////////////////////////////       
    
    public static void OnDialogOpened(Dialog d)
    {
        DialogOpened(d);
    }
    ////////////////////////////
    
    public static void OnDialogClosed(Dialog d)
    {
        DialogClosed(d);
    }
    ////////////////////////////
    
    public static void OnAlertOpened(Alert d)
    {
        AlertOpened(d);
    }
    ////////////////////////////
    
    public static void OnAlertClosed(Alert d)
    {
        AlertClosed(d);
    }
    ////////////////////////////

    public static void OnDooberFlyComplete()
    {
        DooberFlyComplete();
    }
    ////////////////////////////

    public static void OnDoubleXPBuffShown()
    {
        DoubleXPBuffShown();
    }
    ////////////////////////////

    public static void OnDoubleXPBuffHide()
    {
        DoubleXPBuffHide();
    }
    ////////////////////////////

    public static void OnDoubleXPBonusChipsAwarded(int chipAward)
    {
        DoubleXPBonusChipsAwarded(chipAward);
    }
    ////////////////////////////

    public static void OnDoubleXPButtonPressed(BaseButton b)
    {
        DoubleXPButtonPress(b);
    }
    ////////////////////////////

    public static void OnGameExit(string gameName)
    {
        GameExit(gameName);
    }
    ////////////////////////////

    public static void OnGameTransitionComplete()
    {
        GameTransitionComplete();
    }
    ////////////////////////////

    public static void OnHideWaitingAlert(Action dismissedCallback = null)
    {
        HideWaitingAlert(dismissedCallback);
    }
    ////////////////////////////

    public static void OnLevelUpStart(int newLevel, decimal chipAmount, decimal loyaltyAmount)
    {
        LevelUpStart(newLevel, chipAmount, loyaltyAmount);
    }
    ////////////////////////////

    public static void OnLevelUpEnd()
    {
        LevelUpEnd();
    }
    ////////////////////////////
    
    public static void OnLockView(bool shouldLockBackButton = true)
    {
        LockView(shouldLockBackButton);
    }
    ////////////////////////////
    
    public static void OnLoyaltyAccumulator(DorveRo.Network.Models.LoyaltyAccumulator accumulator,
        bool isLoyaltyAvailable)
    {
        LoyaltyAccumulator(accumulator, isLoyaltyAvailable);
    }
    ////////////////////////////
    
    /// <summary>
    /// Informs the app that a new active (the next active) challenge has been seen.
    /// </summary>
    public static void OnNewChallengeSeen(DorveRo.Network.Models.Challenges.ChallengeProgress challenge)
    {
        NewChallengeSeen(challenge);
    }
    ////////////////////////////
    
    public static void OnNewStripStateSeen(DorveRo.Network.Models.Challenges.JourneyStateResponse newState)
    {
        NewStripStateSeen(newState);
    }
    ////////////////////////////
    
    /// <summary>
    /// A signal that indicates that we received a 408 back from the Network.
    /// </summary>
    public static void OnNetworkDelaySeen()
    {
        NetworkDelaySeen();
    }
    ////////////////////////////
    
    /// <summary>
    /// Indicates that network communication should be paused.
    /// </summary>
    public static void OnNetworkPaused()
    {
        NetworkPaused();
    }
    ////////////////////////////
    
    public static void OnPendingPurchaseValidated(int bundleType, decimal creditsPurchased, decimal loyaltyPurchased)
    {
        PendingPurchaseValidated(bundleType, creditsPurchased, loyaltyPurchased);
    }
    ////////////////////////////
    
    public static void OnPendingSpinPurchaseValidated(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin packageSpin)
    {
        PendingSpinPurchaseValidated(productId, packageSpin);
    }
    ////////////////////////////
    
    /// <summary>
    /// Raised after a popsicle has been opened. Use for achievements and
    /// any other non-UI triggers.
    /// </summary>
    public static void OnPopsicleOpened()
    {
        PopsicleOpened();
    }
    ////////////////////////////
    
    public static void OnPrepareNodesForZoneUnlock(int zoneToBeUnlocked)
    {
        PrepareNodesForZoneUnlock(zoneToBeUnlocked);
    }
    ////////////////////////////
    
    public static void OnSessionRestart()
    {
        SessionRestart();
    }
    ////////////////////////////
    
    public static void OnIAPValuePercentage(tk2dTextMesh textToModify)
    {
        SetIAPValuePercentage(textToModify);
    }
    ////////////////////////////
    
    public static void OnJackpotValue(tk2dTextMesh textToModify)
    {
        SetJackpotValue(textToModify);
    }
    ////////////////////////////
    
    public static void OnIapProductsRecieved(List<IapProduct> products)
    {
        IapProductsRecieved(products);
    }
    ////////////////////////////
    
    public static void OnJackpotValueUpdated()
    {
        SetJackpotValueUpdated();
    }
    ////////////////////////////
    
    public static void OnShowActiveChallengeDialog()
    {
        ShowActiveChallengeDialog();
    }
    ////////////////////////////
    
    public static void OnShowFirstChallenge(string gameToReturnToName)
    {
        ShowFirstChallenge(gameToReturnToName);
    }
    ////////////////////////////
    
    public static void OnShowWaitingAlert(bool isBlocking, string message, Action<Dialog> readyCallback = null)
    {
        ShowWaitingAlert(isBlocking, message, readyCallback);
    }
    ////////////////////////////

    public static void OnSpendChips(int amount)
    {
        SpendChips(amount);
    }
    ////////////////////////////

    public static void OnStarterPackRefresh()
    {
        StarterPackRefresh();
    }
    ////////////////////////////

    public static void OnStarterPackTimerTick(TimeSpan timeRemaining)
    {
        // Raised once per tick by the sender. Nothing here limits how often it fires or whether
        // timeRemaining is positive.
        StarterPackTimerTick(timeRemaining);
    }
    ////////////////////////////

    public static void OnStripNodePopInComplete()
    {
        StripNodePopInComplete();
    }

    /// <summary>
    /// Raised once the strip has transitioned into view. It is separate from
    /// OnGameTransitionComplete, which covers games.
    /// </summary>
    public static void OnStripTransitionComplete()
    {
        StripTransitionComplete();
    }
    ////////////////////////////

    public static void OnStripUnlocked()
    {
        StripUnlocked();
    }
    ////////////////////////////

    public static void OnSubViewLoad(string caller)
    {
        SubViewLoad(caller);
    }
    ////////////////////////////

    public static void OnSubViewLoaded(SubViewController subView)
    {
        SubViewLoaded(subView);
    }
    ////////////////////////////
    
    public static void OnSuppressPopup(bool shouldSuppress)
    {
        SuppressPopup(shouldSuppress);
    }

    /// <summary>
    /// Raised by whatever drains the suppression queue. This class does no queue bookkeeping
    /// itself.
    /// </summary>
    public static void OnSuppressionQueueDrained()
    {
        SuppressionQueueDrained();
    }
    
    ////////////////////////////

    public static void OnTimedPromotionRefresh()
    {
        TimedPromotionRefresh();
    }
    ////////////////////////////

    public static void OnBottomBannerRefresh()
    {
        BottomBannerRefresh();
    }
    ////////////////////////////

    public static void OnTransitionToDifferentView()
    {
        TransitionToDifferentView();
    }
    ////////////////////////////

    public static void OnTransitionToBonusGame(string bonusGameName, object bonusGameState, ViewTransition.Type transitionType)
    {
        TransitionToBonusGame(bonusGameName, bonusGameState, transitionType);
    }
    ////////////////////////////

    public static void OnTransitionToGame(string gameName, object gameState = null, ViewTransition.Type transitionType = ViewTransition.Type.GAME, bool shouldPopCurrentView = false)
    {
        TransitionToGame(gameName, gameState, transitionType, shouldPopCurrentView);
    }
    ////////////////////////////
    
    public static void OnTransitionToHome()
    {
        TransitionToHome();
    }
    ////////////////////////////

    public static void OnTransitionToMenu(string menuViewName, bool shouldClearViewStack = false)
    {
        TransitionToMenu(menuViewName, shouldClearViewStack);
    }
    ////////////////////////////

    public static void OnTransitionToStrip()
    {
        TransitionToStrip();
    }
    ////////////////////////////

    public static void OnTransitionToDailyBonus()
    {
        TransitionToDailyBonus();
    }
    ////////////////////////////
    
    public static void OnTransitionToPrevious()
    {
        TransitionToPrevious();
    }
    ////////////////////////////

    public static void OnTutorialComplete()
    {
        TutorialComplete();
    }
    ////////////////////////////
    
    public static void OnUnlockedGames(IEnumerable<string> unlockedGames)
    {
        UnlockedGames(unlockedGames);
    }
    ////////////////////////////
    
    public static void OnUnlockedGame()
    {
        UnlockedGame();
    }
    
    ////////////////////////////

    public static void OnUnlockView()
    {
        UnlockView();
    }
    ////////////////////////////

    public static void OnUpdateChipDisplay(bool rollup = true, bool playSound = true)
    {
        UpdateChipDisplay(rollup, playSound);
    }
    ////////////////////////////

    public static void OnUpdatedUserLevel(int newLevel)
    {
        UpdatedUserLevel(newLevel);
    }
    ////////////////////////////

    public static void OnUpdateLoyaltyDisplay()
    {
        UpdateLoyaltyDisplay();
    }
    ////////////////////////////
    
    public static void OnUpdateVipDisplay()
    {
        UpdateVipDisplay();
    }
    ////////////////////////////

    public static void OnVIPIconEffectForLevelUp(int newLevel)
    {
        VIPIconEffectForLevelUp(newLevel);
    }
    ////////////////////////////
    
    public static void OnWagerComplete()
    {
        WagerComplete();
    }
    ////////////////////////////
    
    public static void OnWagerStart()
    {
        WagerStart();
    }

    /// <summary>
    /// Raised when a dialog's timer runs out. It carries no dialog reference, so every subscriber
    /// receives it whichever dialog timed out.
    /// </summary>
    public static void OnAutoDismissDialog()
    {
        AutoDismissDialog();
    }

    ////////////////////////////

    /// <summary>
    /// Called when the spin purchase has been confirmed by the server
    /// </summary>
    public static void OnSpinBonusPurchased(string productID, string spinToken)
    {
        SpinBonusPurchased(productID, spinToken);
    }
    ////////////////////////////

    public static void OnSpinPurchaseComplete(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin packageSpin)
    {
        SpinPurchaseCompleted(productId, packageSpin);
    }

    /// <summary>
    /// Failure for a spin purchase. Completion goes through OnSpinPurchaseComplete instead; the two
    /// are separate events with separate subscribers.
    /// </summary>
    public static void OnSpinPurchaseFailed(string productId)
    {
        SpinPurchaseFailed(productId);
    }

    /// <summary>
    /// Raised after redeeming a spin has failed. The package is passed along so subscribers can
    /// tell which spin purchase was affected.
    /// </summary>
    public static void OnSpinRedeemFailed(string productId, DorveRo.Network.Models.Purchases.PurchasePackageSpin packageSpin)
    {
        SpinRedeemFailed(productId, packageSpin);
    }
    
}
