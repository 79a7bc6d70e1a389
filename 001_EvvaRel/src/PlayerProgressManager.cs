using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Facebook.Unity;
using DorveRo.Analytics;
using DorveRo.DI.Utils;
using DorveRo.Helpshift;
using DorveRo.Network;
using DorveRo.Network.DtoExtensions;
using DorveRo.Network.DtoExtensions.Strip;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Challenges;
using DorveRo.Segmentation;
using DorveRo.Social;
using UnityEngine;

/// <summary>
/// Singleton that holds the player's balances, level, unlocked games, challenge journey state and
/// promo list, and refreshes them from EventManager notifications.
/// </summary>
public class PlayerProgressManager : Manager, IPlayerProgressManager
{
  // Instance must be defined this way for manager instance references.
  protected static PlayerProgressManager instance;

  /// @cond doxygen_ignore_event
  public event Action OnBalanceUpdate;
  /// @endcond

  /// <summary>
  /// Accesses the singleton PlayerProgressManager instance.
  /// </summary>
  /// <returns>The PlayerProgressManager instance.</returns>
  public static PlayerProgressManager GetInstance()
  {
    return GetInstance<PlayerProgressManager>(ref instance);
  }

  /// <summary>
  /// Awake is called during scene initialization.
  ///
  /// All overriding methods should call their base method in their implementation.
  /// </summary>
  protected virtual void Awake()
  {
    // Every handler is hooked up before ResetGameProgress runs, so the progress lists already
    // exist when the first event arrives.
    EventManager.BalancesUpdate += UpdateBalances;
    EventManager.LoyaltyAccumulator += OnLoyaltyAccumulator;
    EventManager.UpdatedUserLevel += UpdateUserLevel;
    EventManager.UnlockedGames += UpdateUnlockedGames;
    EventManager.ChallengeProgress += UpdateStripState;
    EventManager.ChallengeCompleted += UpdateStripStateWithCompletion;
    FacebookManager.Instance.OnLogout += OnFacebookGameServerLogout;
    EventManager.UpdateVipValue += OnUpdateVipValue;

    // Zero means no level has been seen yet; UpdateUserLevel relies on this to record the first
    // level it receives as the starting level.
    startingLevel = 0;
    startfbLevel = 0;
    ResetGameProgress();
  }

  /// <summary>
  /// Resets the this monoBehaviour.
  /// </summary>
  public virtual void Reset()
  {
    ResetGameProgress();
  }

  /// <summary>
  /// Initializes the specified session identifier, account identifier, and account SupportCode after
  /// a successful login.
  /// </summary>
  /// <param name="sessionId">The session identifier.</param>
  /// <param name="accountId">The account identifier.</param>
  /// <param name="accountSupportCode">The account SupportCode.</param>
  public virtual void Init(string sessionId, string accountId, string accountSupportCode, List<Promo> promoGroups, bool stripUnlocked, bool rateBonusCollected)
  {
    // The support code is also written to PlayerPrefs here, so GetAccountSupportCode can return it
    // before the next login.
    SetSessionId(sessionId);
    SetAccountId(accountId);
    SetAccountSupportCode(accountSupportCode);
    SetPromoGroups(promoGroups);
    stripIsUnlocked = stripUnlocked;
    ratingBonusCollected = rateBonusCollected;
    // Sends the current Facebook login state to Leanplum as a user attribute on every login.
    LeanplumManager.UserAttribute facebookAttr = LeanplumManager.UserAttribute.Facebook;
    LeanplumManager.Instance.SetUserAttribute(facebookAttr, FacebookManager.Instance.IsLoggedIn);
  }

  private void OnUpdateVipValue(decimal newValue)
  {
    VipValue = newValue;
  }

  /// Account identifier (Helpshift meta data)
  [IsHelpshiftMetaData]
  public string accountId { get; protected set; }

  /// Session identifier (Helpshift meta data)
  [IsHelpshiftMetaData]
  public string sessionId { get; protected set; }

  /// Current account support code (Helpshift meta data)
  [IsHelpshiftMetaData]
  public string accountSupportCode { get; protected set; }

  /// Current level (Helpshift meta data)
  [IsHelpshiftMetaData]
  public int currentLevel { get; protected set; }

  /// Starting Level (Helpshift meta data)
  [IsHelpshiftMetaData]
  public int startingLevel { get; protected set; }

  /// Starting Level when linked to facebook
  [IsHelpshiftMetaData]
  public int startfbLevel { get; protected set; }

  public LevelInfo levelInfo { get; protected set; }

  /// Current credits balance (Helpshift meta data)
  [IsHelpshiftMetaData]
  public decimal creditsBalance { get; protected set; }

  /// Current experience balance (Helpshift meta data)
  [IsHelpshiftMetaData]
  public decimal experienceBalance { get; protected set; }

  /// Current loyalty balance (Helpshift meta data)
  [IsHelpshiftMetaData]
  public decimal loyaltyBalance { get; protected set; }
  public LoyaltyAccumulator loyaltyAccumulatorBalance { get; protected set; }

  /// Is using the loyalty system enabled? (Helpshift meta data)
  [IsHelpshiftMetaData]
  public bool loyaltyIsAvailable { get; protected set; }

  [IsHelpshiftMetaData]
  public decimal VipValue { get; protected set; }

  /// Active Challenge State
  public JourneyStateResponse currentStripState { get; protected set; }

  /// Active Challenge refers to goals the player is "trying right now"
  public int currentChallengeId { get; protected set; }

  /// <summary>
  /// Determines whether the strip is accessible to the player (Helpshift meta data)
  /// </summary>
  /// <value><c>true</c> if strip available; otherwise, <c>false</c>.</value>
  [IsHelpshiftMetaData]
  public bool stripIsUnlocked { get; set; }

  public bool stripStateIsNeeded { get; set; }

  public List<Promo> promos { get; private set; }

  /// Determines if the bonus for rating the app has been collected
  public bool ratingBonusCollected { get; set; }

  /// <summary>
  /// Cleared by ResetGameProgress along with the other per-account progress.
  /// </summary>
  public bool firstSessionSpin { get; set; }

  /// <summary>
  /// Extracts the helpshift meta data.
  /// </summary>
  /// <returns>The helpshift meta data.</returns>
  public List<KeyValuePair<string, object>> ExtractHelpshiftMetaData()
  {
    // Each tagged property is reported by its property name, and its value is turned into a string
    // with ToString; a null value stays null.
    List<KeyValuePair<string, object>> metaData = new List<KeyValuePair<string, object>>();
    PlayerProgressManager progressManager = GetInstance();
    // Reads the properties of the base class of the runtime type, so properties declared only on
    // the runtime subclass itself are not listed.
    System.Reflection.PropertyInfo[] propertyInfos = progressManager.GetType().BaseType.GetProperties();

    string key = string.Empty;
    object value = null;

    foreach (System.Reflection.PropertyInfo propertyInfo in propertyInfos)
    {
      foreach (object attributeObject in propertyInfo.GetCustomAttributes(false))
      {
        if (attributeObject is IsHelpshiftMetaDataAttribute)
        {
          value = propertyInfo.GetValue(progressManager, null);
          key = propertyInfo.Name;
          metaData.Add(new KeyValuePair<string, object>(key, value != null ? value.ToString() : null));
        }
      }
    }
    return metaData;
  }

  public virtual void ResetAccount()
  {
    // Clears only the non-persistent prefs, so keys kept by PersistentPlayerPrefsManager outlive
    // an account reset.
    PersistentPlayerPrefsManager.GetInstance().ClearNonPersistentPrefs();

    ResetGameProgress();
  }

  /// <summary>
  /// Balances, level and promos are left alone here; only unlocks, journey state, the strip flag
  /// and the first-spin flag go back to their defaults.
  /// </summary>
  protected virtual void ResetGameProgress()
  {
    unlockedGames = new List<string>();
    currentStripState = null;
    currentChallengeId = 0;
    stripIsUnlocked = false;
    firstSessionSpin = false;
  }

  protected virtual void SetAccountId(string accountId)
  {
    this.accountId = accountId;
  }

  protected virtual void SetSessionId(string sessionId)
  {
    this.sessionId = sessionId;
  }

  /// <summary>
  /// Sets the account SupportCode.
  /// </summary>
  /// <param name="accountSupportCode">The account SupportCode.</param>
  protected virtual void SetAccountSupportCode(string accountSupportCode)
  {
    this.accountSupportCode = accountSupportCode;
    // The support code is stored under a fixed key, so only the code from the most recent login is
    // kept across restarts.
    PlayerPrefs.SetString("ACCOUNT_SUPPORT_CODE", accountSupportCode);
  }

  public virtual string GetAccountSupportCode()
  {
    return PlayerPrefs.GetString("ACCOUNT_SUPPORT_CODE", string.Empty);
  }

  /// <summary>
  ///   Updates the level.
  /// </summary>
  /// <param name="currentLevel">Current Level</param>
  public virtual void UpdateUserLevel(int currentLevel)
  {
    // Leanplum always gets the new level, even when pop-up events are suppressed and the local
    // level is left unchanged.
    LeanplumManager.Instance.SetUserAttribute(LeanplumManager.UserAttribute.Level, (long)currentLevel);
    if (!GlobalEventManager.GetInstance().PopUpEventsSupressed())
    {
      this.currentLevel = currentLevel;

      // The first level received becomes startingLevel. After that, each level received while
      // logged in to Facebook overwrites startfbLevel.
      if (startingLevel == 0)
      {
        startingLevel = currentLevel;
      }
      else if (FacebookManager.Instance.IsLoggedIn) // If we are logged in and gain a level record it here
      {
        startfbLevel = currentLevel;
      }
    }
  }

  /// <summary>
  ///   Updates the level.
  /// </summary>
  /// <param name="level">Current level</param>
  public virtual void UpdatePlayerLevel(int level)
  {
    SetLevelInfo(levelInfo);
    currentLevel = level;
    EventManager.OnUpdateVipDisplay();
  }

  public virtual void SetLevelInfo(LevelInfo info)
  {
    levelInfo = info;
  }

  /// <summary>
  /// Sets the credits, loyalty and experience balances from the passed balances.
  /// </summary>
  /// <param name="balances">Balances.</param>
  protected virtual void UpdateBalances(Balances balances)
  {
    if (balances != null)
    {
      SetBalances(balances.Credits, balances.Loyalty, balances.Experience);
    }
  }

  /// <summary>
  /// Updates the balances delta.
  ///   If incoming values are below zero they will not be updated.
  /// </summary>
  /// <param name="creditsDelta">The credits delta.</param>
  /// <param name="loyaltyDelta">Loyalty delta.</param>
  public virtual void UpdateBalances(decimal creditsDelta, decimal loyaltyDelta, decimal experienceDelta)
  {
    // Each delta is applied on its own and clamped at zero. For example, a balance of 50 with a
    // delta of -80 gives 0, not -30.
    if (creditsDelta != 0)
    {
      creditsBalance += creditsDelta;
      if (creditsBalance < 0)
      {
        PSLog.LogWarning(this, "Attempt to update credits balance lower than zero!");
        creditsBalance = 0;
      }
    }

    if (loyaltyDelta != 0)
    {
      loyaltyBalance += loyaltyDelta;
      if (loyaltyBalance < 0)
      {
        PSLog.LogWarning(this, "Attempt to update loyalty balance lower than zero!");
        loyaltyBalance = 0;
      }
    }

    if (experienceDelta != 0)
    {
      experienceBalance += experienceDelta;
      if (experienceBalance < 0)
      {
        PSLog.LogWarning(this, "Attempt to update experience balance lower than zero!");
        experienceBalance = 0;
      }

      // The VIP display is refreshed only when experience changes, because credits and loyalty do
      // not affect it.
      EventManager.OnUpdateVipDisplay();
    }

    // Listeners hear about every call, even when all three deltas are zero.
    if (OnBalanceUpdate != null)
    {
      OnBalanceUpdate();
    }
  }

  /// <summary>
  /// Sets the balances.
  ///   If incoming values are below zero they will not be updated.
  /// </summary>
  /// <param name="credits">Credits.</param>
  /// <param name="loyalty">Loyalty.</param>
  /// <param name="experience">Experience</param>
  public virtual void SetBalances(decimal credits, decimal loyalty, decimal experience)
  {
    // Negative values are ignored rather than clamped, so passing -1 for one balance leaves it
    // untouched while the other balances are still set.
    if (credits >= 0)
    {
      creditsBalance = credits;
    }

    if (loyalty >= 0)
    {
      loyaltyBalance = loyalty;
    }

    if (experience >= 0)
    {
      experienceBalance = experience;
      EventManager.OnUpdateVipDisplay();
    }

    if (OnBalanceUpdate != null)
    {
      OnBalanceUpdate();
    }
  }

  /// <summary>
  /// Sets the credits balance.
  ///   If incoming value is below zero it will not be updated.
  /// </summary>
  /// <param name="credits">Credits.</param>
  public virtual void SetCreditsBalance(decimal credits)
  {
    // No OnBalanceUpdate is raised here, so callers that need listeners notified must raise it
    // another way.
    if (credits >= 0)
    {
      creditsBalance = credits;
    }
  }

  /// <summary>
  /// Sets the loyalty balance.
  ///   If incoming value is below zero it will not be updated.
  /// </summary>
  /// <param name="loyalty">Loyalty.</param>
  public virtual void SetLoyaltyBalance(decimal loyalty)
  {
    if (loyalty >= 0)
    {
      loyaltyBalance = loyalty;
    }
  }

  public virtual void SetExperienceBalance(decimal experience)
  {
    if (experience >= 0)
    {
      experienceBalance = experience;
      EventManager.OnUpdateVipDisplay();
    }
  }

  protected virtual void OnLoyaltyAccumulator(LoyaltyAccumulator accumulator, bool loyaltyAvailable)
  {
    loyaltyAccumulatorBalance = accumulator;
    loyaltyIsAvailable = loyaltyAvailable;
  }

  /// <summary>
  /// Does the player have enough credits to cover the "creditsNeeded"
  /// </summary>
  /// <returns><c>true</c>, if enough credits, <c>false</c> otherwise.</returns>
  /// <param name="creditsNeeded">Credits needed.</param>
  public virtual bool HasEnoughCredits(decimal creditsNeeded)
  {
    // Equality counts as enough. For example, a balance of 100 covers a need of 100.
    if (creditsNeeded > creditsBalance)
    {
      return false;
    }
    return true;
  }

  protected virtual void ShowLowFundsDialog(bool canReduceBet = false, Action onReduceBet = null)
  {
    // Before showing the low funds dialog we need to make sure
    // that our latest DLC is reflected in the local copy of counter prices, etc.
    UniversalIAPManager.GetInstance().RefreshServerProducts(() =>
    {
      // Show the low funds dialog.
      DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/InsufficientFundsDialog", (Dialog dialog) =>
      {
        InsufficientFundsDialog insufficientFundsDialog = dialog.GetComponent<InsufficientFundsDialog>();
        insufficientFundsDialog.SetHighRoller(canReduceBet, onReduceBet);
        // Leanplum low-funds content, when present, replaces the dialog's default title, message
        // and background.
        if (LeanplumManager.Instance.leanplumLowFundsData != null)
        {
          insufficientFundsDialog.SetTitle(false, LeanplumManager.Instance.leanplumLowFundsData.title);
          insufficientFundsDialog.SetMessage(false, LeanplumManager.Instance.leanplumLowFundsData.description, null);
          insufficientFundsDialog.SetBackgroundImage(LeanplumManager.Instance.leanplumLowFundsData.backgroundImage);
        }
      }, DialogManager.DialogTagEnum.None, null, false);
    });
  }

  /// <summary>
  /// Spends the credits.
  /// </summary>
  /// <returns><c>true</c>, if credits were spent, <c>false</c> if player has insufficient funds.</returns>
  /// <param name="dialogDisplayCallback">Callback method of type Action<bool> to be executed after insufficient funds dialog is displayed.
  ///   bool is set to true if dialog can be displayed and should be shown or false if dialog should not be shown to the player (such as in the case of low priority Events) </param>
  /// <param name="creditsNeeded">Credits needed.</param>
  /// <param name="canReduceBet">Can the player potentially reduce their bet?</param>
  /// <param name="onReduceBet">What happens if the player chooses to reduce their bet?</param>
  /// <param name="useCallback">Should the dialogDisplayCallback be invoked?</param>
  public virtual bool SpendCredits(ref Action<bool> dialogDisplayCallback, decimal creditsNeeded, bool canReduceBet = false, Action onReduceBet = null, bool useCallback = false, bool rollupDisplay = true, bool playRollUpSound = true, bool showInsufficientFunds = true)
  {
    // When useCallback is true, the method only checks funds and deducts nothing; the caller is
    // expected to take the chips itself.
    if (HasEnoughCredits(creditsNeeded))
    {
      if (!useCallback)
      {
        // Goes through SetCreditsBalance, which skips negative values, but HasEnoughCredits has
        // already ensured the result is not below zero.
        SetCreditsBalance(creditsBalance - creditsNeeded);
        EventManager.OnUpdateChipDisplay(rollupDisplay, playRollUpSound);
      }
      return true;
    }
    else
    {
      // The willShowInsufficientFunds flag lets only one low-funds dialog be pending at a time.
      // Later calls return false without showing another dialog until the callback clears the
      // flag.
      if (!willShowInsufficientFunds && showInsufficientFunds)
      {
        willShowInsufficientFunds = true;
        Action<bool> showInsufficientFundsDialogCallback = (show) =>
        {
          if (show)
          {
            ShowLowFundsDialog(canReduceBet, onReduceBet);
          }
          // The flag is cleared whether or not the dialog was shown, so the next shortfall can
          // raise a dialog again.
          willShowInsufficientFunds = false;
        };

        if (useCallback)
        {
          // The dialog is deferred to the caller. Until the caller invokes this callback,
          // willShowInsufficientFunds stays set and no further dialog is offered.
          dialogDisplayCallback = showInsufficientFundsDialogCallback;
        }
        else
        {
          showInsufficientFundsDialogCallback(true);
        }
      }
    }
    return false;
  }

  #region Games
  private List<string> unlockedGames;
  private IDictionary<string, int> lockedGames = new Dictionary<string, int>();
  private bool willShowInsufficientFunds = false;

  protected DorveRo.Network.Models.Unlocks Unlocks;

  protected virtual void UpdateUnlockedGames(IEnumerable<string> unlockedGames)
  {
    if (unlockedGames != null)
    {
      // Only names not already in the list are added, so repeated events never create duplicates.
      // The notification fires only when something is new.
      IEnumerable<string> newGames = unlockedGames.Except(this.unlockedGames);
      if (newGames.Any())
      {
        this.unlockedGames.AddRange(newGames);

        // Notify firstOnUnlock new game unlocked
        EventManager.OnUnlockedGame();
      }
    }
  }

  public virtual void UpdateLockedGameLevels(IEnumerable<KeyValuePair<string, int>> gameLevelPairs)
  {
    foreach (KeyValuePair<string, int> gameLevelPair in gameLevelPairs)
    {
      // Keys are lowercased here to match TranslateGameNameToServerName, which is applied to
      // lookups. A later pair for the same game overwrites the earlier one.
      this.lockedGames[gameLevelPair.Key.ToLower()] = gameLevelPair.Value;
    }
  }

  public virtual bool IsGameUnlocked(string gameName)
  {
    return Unlocks.IsGameUnlocked(gameName);
  }

  public virtual bool HasPlayerUnlockedGame(string gameName)
  {
    gameName = TranslateGameNameToServerName(gameName);

    foreach (string gameKey in unlockedGames)
    {
      // Stored names are lowercased only at comparison time, because the list keeps the server's
      // original casing.
      if (gameKey.ToLower() == gameName)
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Gets the level required to unlock a game.
  /// </summary>
  /// <returns>The level required for a specific locked game, -1 if game doesn't exits or is unlocked.</returns>
  /// <param name="gameName">Game name.</param>
  public virtual int GetLevelRequiredForGame(string gameName)
  {
    gameName = TranslateGameNameToServerName(gameName);

    // Returns -1 for any name missing from the dictionary, including names never sent through
    // UpdateLockedGameLevels.
    if (lockedGames.ContainsKey(gameName))
    {
      return lockedGames[gameName];
    }

    return -1;
  }
  #endregion

  #region Stars
  public virtual void GetStarsCompleted(out int bronze, out int silver, out int gold)
  {
    bronze =
      silver =
      gold = 0;
  }
  #endregion

  #region Challenge Methods
  public virtual ChallengeProgress GetMetaForChallengeId(int challengeId)
  {
    ChallengeProgress result = null;
    return result;
  }

  public virtual ChallengeProgress GetHighestChallenge()
  {
    ChallengeProgress highestChallengeProgress = null;

    if (currentStripState == null)
      return highestChallengeProgress;

    // The highest challenge is chosen by ChallengeId, not by list order. An empty list returns
    // null.
    for (int i = 0; i < currentStripState.Challenges.Count; i++)
    {
      if (highestChallengeProgress == null
        || highestChallengeProgress.ChallengeId < currentStripState.Challenges[i].ChallengeId)
      {
        highestChallengeProgress = currentStripState.Challenges[i];
      }
    }

    return highestChallengeProgress;
  }

  public virtual void ProcessNewStripState(JourneyStateResponse stripState)
  {
    if (stripState == null)
      return;

    // The active challenge id is taken from the server state before listeners are told the new
    // state has been seen.
    currentChallengeId = stripState.ActiveChallengeId;
    currentStripState = stripState;
    EventManager.OnNewStripStateSeen(stripState);
  }

  /// <summary>
  /// Sets the currentChallengeId to the passed challengeId and tracks the challenge status.
  /// </summary>
  /// <param name="challengeId">Challenge Id of the active challenge</param>
  public virtual void ActivateNewChallenge(int challengeId)
  {
    currentChallengeId = challengeId;

    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeStatus), new Dictionary<string, string>()
    {
      { "v", challengeId.ToString() },
      { "st1", MetaControllers.GetInstance().JourneyController.getActiveJourney() },
      { "st2", ViewManager.GetInstance().GetTopViewName() }
    }, null);
  }

  /// <summary>
  /// Returns the ChallengeProgress for the currently active challenge
  /// </summary>
  /// <returns><see cref="ChallengeProgress" /> for the active (live) challenge</returns>
  public virtual DorveRo.Network.Models.Challenges.ChallengeProgress GetMetaForCurrentChallenge()
  {
    return GetMetaForChallengeId(currentChallengeId);
  }

  /// <summary>
  /// Updates the challenge goal progress for the matching goal ID.
  /// </summary>
  /// <param name="progress">The challenge progress information to update.</param>
  protected virtual void UpdateStripState(ChallengeProgress progress)
  {
    if (currentStripState == null || progress == null || currentStripState.Challenges == null || progress.CurrentGoals == null)
      return;

    for (int i = 0; i < currentStripState.Challenges.Count; i++)
    {
      ChallengeProgress progressFromServer = currentStripState.Challenges[i];
      if (progress.ChallengeId == progressFromServer.ChallengeId)
      {
        for (int j = 0; j < currentStripState.Challenges[i].CurrentGoals.Count; j++)
        {
          // A goal counts as just completed only when it moves from below 1 to exactly 1. Goals
          // that were already complete are not flagged again.
          if (currentStripState.Challenges[i].CurrentGoals[j].PercentComplete < 1 && progress.CurrentGoals[j].PercentComplete == 1)
          {
            ChallengeGoalProgressManager.GetInstance().SetJustCompleted(progress.ChallengeId, progress.CurrentGoals[j].ActionId, true);
          }

          // Goals are matched by index, so the incoming goals list is expected to follow the same
          // order and length as the stored one.
          currentStripState.Challenges[i].CurrentGoals[j].SetNewProgress(progress.CurrentGoals[j].PercentComplete);
        }
      }
    }
  }

  /// <summary>
  /// Updates the strip state with the completed challenge upon it's completion and moves to the next based on the goal progress passed
  /// </summary>
  /// <param name="complete">The challenge complete information</param>
  /// <param name="progress">The next challenge progress</param>
  protected virtual void UpdateStripStateWithCompletion(ChallengeProgress complete, ChallengeProgress progress)
  {
    // Completing challenge 0 unlocks the strip and saves the welcome-seen flag straight away.
    if (complete.ChallengeId == 0)
    {
      stripIsUnlocked = true;
      PlayerPrefs.SetInt(ConfigManager.Config.PLAYER_PREFS_HAS_SEEN_STRIP_WELCOME, 1);
      PlayerPrefs.Save();
    }

    for (int i = 0; i < currentStripState.Challenges.Count; i++)
    {
      if (complete.ChallengeId == currentStripState.Challenges[i].ChallengeId)
      {
        for (int j = 0; j < currentStripState.Challenges[i].CurrentGoals.Count; j++)
        {
          if (currentStripState.Challenges[i].CurrentGoals[j].PercentComplete < 1 && complete.CurrentGoals[j].PercentComplete == 1)
          {
            ChallengeGoalProgressManager.GetInstance().SetJustCompleted(complete.ChallengeId, complete.CurrentGoals[j].ActionId, true);
          }
        }

        // The completed challenge's entry is replaced before the analytics events are logged, so
        // the events report the finished state.
        currentStripState.UpdateProgress(i, complete);
      }
    }

    Dictionary<string, string> customStatements = new Dictionary<string, string>();
    customStatements.Add("st1", MetaControllers.GetInstance().JourneyController.getActiveJourney());
    customStatements.Add("st2", "" + complete.CompletedStars);
    customStatements.Add("st3", "" + complete.ChallengeId);
    // The duration is the whole number of minutes since the time saved when this challenge became
    // current. If the key is missing or cannot be parsed, "v" is left out.
    if (PlayerPrefs.HasKey("StartTimeChallenge_" + complete.ChallengeId))
    {
      long startTime;
      if (long.TryParse(PlayerPrefs.GetString("StartTimeChallenge_" + complete.ChallengeId), out startTime))
      {
        DateTime currentTime = DateTime.Now;
        // The start time is stored as UTC file time, but it is subtracted from the local
        // DateTime.Now.
        TimeSpan timeSpan = currentTime.Subtract(DateTime.FromFileTimeUtc(startTime));
        customStatements.Add("v", "" + (int)timeSpan.TotalMinutes);
      }
    }

    // The newly-completed event fires only for a first-star completion.
    if (complete.CompletedStars == 1)
    {
      UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeProgressNewlyCompleted), customStatements, new Dictionary<string, string>() { { "st2", complete.GetFullChallengeName() }, { "v", "" + complete.ChallengeId }, { "challenge_id", "" + complete.ChallengeId } });
    }

    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeProgress), customStatements, new Dictionary<string, string>() { { "challenge_id", "" + complete.ChallengeId } });

    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeComplete), new Dictionary<string, string>()
    {
      { "st1", MetaControllers.GetInstance().JourneyController.getActiveJourney() },
      { "st2", "" + complete.CompletedStars },
      { "v", "" + complete.ChipAward },
      { "challenge_id", "" + complete.ChallengeId }
    }, null);

    LeanplumManager.Instance.Track(LeanplumEventId.Challenge_Complete, new Dictionary<string, object>()
    {
          {"challengeId", complete.ChallengeId},
          {"journey", MetaControllers.GetInstance().JourneyController.getActiveJourney()},
          {"stars", complete.CompletedStars},
          {"chips", complete.ChipAward}
    });
    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeChestOpen), new Dictionary<string, string>()
    {
      { "st1", MetaControllers.GetInstance().JourneyController.getActiveJourney() },
      { "st2", "" + complete.CompletedStars },
      { "v", "" + complete.LoyaltyAward },
      { "challenge_id", "" + complete.ChallengeId }
    }, null);

    // If the next challenge is already in the strip, its entry is updated in place; otherwise it
    // is appended.
    bool added = true;
    for (int i = 0; i < currentStripState.Challenges.Count; i++)
    {
      ChallengeProgress progressFromServer = currentStripState.Challenges[i];
      if (progress.ChallengeId == progressFromServer.ChallengeId)
      {
        currentStripState.UpdateProgress(i, progress);
        added = false;
      }
    }

    if (added)
    {
      currentStripState.AddNewChallenge(progress);
    }

    currentChallengeId = progress.ChallengeId;

    // The start time is saved only once per challenge id, so reactivating a challenge keeps its
    // first start time.
    if (!PlayerPrefs.HasKey("StartTimeChallenge_" + currentChallengeId))
    {
      PlayerPrefs.SetString("StartTimeChallenge_" + currentChallengeId, DateTime.Now.ToFileTimeUtc().ToString());
      PlayerPrefs.Save();
    }

    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.ChallengeStatus), new Dictionary<string, string>()
        {
            { "v", "" + currentChallengeId },
            { "st1", MetaControllers.GetInstance().JourneyController.getActiveJourney() },
            { "st2", ViewManager.GetInstance().GetTopViewName() }
        }, null);
  }

  #endregion

  #region Promos
  protected virtual void SetPromoGroups(List<Promo> groups)
  {
    promos = groups;
  }

  public virtual List<Promo> GetPromoGroups()
  {
    // Never returns null; an empty list is returned when no promos have been set.
    if (promos != null)
    {
      return promos;
    }

    return new List<Promo>();
  }

  public virtual bool PromoExists(string promoId)
  {
    if (promos == null || string.IsNullOrEmpty(promoId))
    {
      return false;
    }

    // Promo ids are compared without regard to case.
    var result = promos.Any((x) => { return promoId.Equals(x.Id, StringComparison.OrdinalIgnoreCase); });
    return result;
  }

  public virtual bool IsInPromoGroup(string promoId, string promoGroup)
  {
    if (!PromoExists(promoId))
    {
      return false;
    }

    // The group name is compared exactly, including case, unlike the id.
    var result = promos.Any((x) => { return promoId.Equals(x.Id, StringComparison.OrdinalIgnoreCase) && x.Group == promoGroup; });
    return result;
  }

  public virtual string GetAttributionPromo()
  {
    // The attribution promo is offered only once per device. After one has been returned, this key
    // blocks any further attribution promo.
    if (PlayerPrefs.HasKey(ConfigManager.Config.PLAYER_PREFS_ATTRIBUTION_BLOCKER_SEEN))
    {
      Trace.TraceInformation("[Checking for attribution promo]: Attribution promo has already been seen");
      return null;
    }

    if (!UniversalAnalyticsManager.Instance.Adjust_HasAttribution())
    {
      Trace.TraceInformation("[Checking for attribution promo]: Attribution data *not* available");
    }
    else
    {
      Trace.TraceInformation("[Checking for attribution promo]: Attribution data available");
      // The Adjust creative value is preferred. The campaign value is used only when the creative
      // is empty.
      string attributionPromoId =
        UniversalAnalyticsManager.Instance.Adjust_GetAttributionValue(UniversalAnalyticsManager.AdjustAttributions.Creative);
      if (!string.IsNullOrEmpty(attributionPromoId))
      {
        Trace.TraceInformation("[Checking for attribution promo]: Attribution creative[{0}] provided", attributionPromoId);
      }
      else
      {
        Trace.TraceInformation("[Checking for attribution promo]: Attribution creative not provided");
        attributionPromoId =
          UniversalAnalyticsManager.Instance.Adjust_GetAttributionValue(UniversalAnalyticsManager.AdjustAttributions.Campaign);
        if (!string.IsNullOrEmpty(attributionPromoId))
        {
          Trace.TraceInformation("[Checking for attribution promo]: Attribution campaign[{0}] provided", attributionPromoId);
        }
        else
        {
          Trace.TraceInformation("[Checking for attribution promo]: Attribution campaign not provided");
        }
      }

      if (string.IsNullOrEmpty(attributionPromoId))
      {
        Trace.TraceInformation("[No attribution promo]: Neither attribution creative nor campaign provided");
      }
      else
      {
        if (!PromoExists(attributionPromoId))
        {
          Trace.TraceInformation("[No attribution promo]: Attribution A/B Test promo id[{0}] does not exist", attributionPromoId);
          return null;
        }
        else if (!IsInPromoGroup(attributionPromoId, attributionPromoId))
        {
          Trace.TraceInformation("[No attribution promo]: Player is not in group[{1}] of A/B Test promo id[{0}]", attributionPromoId, attributionPromoId);
          return null;
        }

        Trace.TraceInformation("Showing attribution promo id[{0}]", attributionPromoId);
        // The seen flag is written and saved before returning, so the same promo id is returned at
        // most once.
        PlayerPrefs.SetInt(ConfigManager.Config.PLAYER_PREFS_ATTRIBUTION_BLOCKER_SEEN, (int)GameEnum.DialogBlockerState.Seen);
        PlayerPrefs.Save();
        return attributionPromoId;
      }
    }

    return null;
  }
  #endregion

  protected virtual string TranslateGameNameToServerName(string gameName)
  {
    return gameName.ToLower();
  }

  protected virtual void OnFacebookGameServerLogout()
  {
  }
}
