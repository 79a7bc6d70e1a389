/*
 * Tracks progressive jackpot state for the slot game on screen: which game ids have a jackpot,
 * their balances and minimum bets, whether the current bet qualifies, and each spin's win events.
 * SetupProgressiveController must run first, since it creates the jackpot table and the lists the
 * other methods index. SetupControllerForGame or SetupControllerForMenu then set currentGameId;
 * while it is empty, setSpinStarted and the container update in setCurrentBetLevel do nothing.
 * During a spin, setSpinStarted resets the won flag, queueWinEvent and queueRemoteWinEvent collect
 * results, and processSpinEnd merges them into one celebration and at most one remote-winner
 * animation on the attached container. LoadProgressiveData loads jackpot level assets and caches
 * them per game id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.LiteConfig;
using DorveRo.Network;
using DorveRo.Segmentation;
using UnityEngine;
using Trace = System.Diagnostics.Trace;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
	public class ProgressiveController : MonoBehaviour
	{
		/// <summary>
		/// One win reported for another player, held in RemoteWinEvents until processSpinEnd; Level
		/// defaults to -1 and is not passed on by processSpinEnd.
		/// </summary>
		public class RemoteWinData
		{
			public string facebookId;

			public long Amount;

			public int Level;

			public RemoteWinData(string fbid, long amt, int level = -1)
			{
				facebookId = fbid;
				Amount = amt;
				Level = level;
			}
		}

		/// <summary>
		/// One jackpot win of the local player, queued by queueWinEvent; a Level of -1 means no
		/// level was given.
		/// </summary>
		public class InternalWinData
		{
			public long Amount;

			public int Level;

			public InternalWinData(long amt, int level)
			{
				Amount = amt;
				Level = level;
			}
		}

		public bool isEnabled;

		protected ProgressiveDataModel parsedProgressiveData;

		protected string currentGameId;

		/// <summary>
		/// One symbol index per reel; shouldShowSymbolAtIndex reads entry reelIndex, and a reel
		/// without an entry never shows the progressive symbol.
		/// </summary>
		protected List<int> symbolIndices;

		private BaseProgressiveContainerController ProgressiveContainer;

		/// <summary>
		/// Per-line bets by level, indexed by currentBetLevel; a total bet is betLevels[level] *
		/// numLines.
		/// </summary>
		protected List<int> betLevels;

		protected int currentBetLevel;

		protected string previousGameId = string.Empty;

		protected int numLines = 30;

		protected int symbolSize = 300;

		protected float symbolSizeWidth = 1f;

		protected bool hasSpun;

		protected bool isSpinning;

		protected bool firstEntry;

		protected decimal BoundLowerPercentage = 0.8m;

		protected decimal BoundHigherPercentage = 1.05m;

		protected decimal CounterChangeRate = 0.027m;

		/// <summary>
		/// Set by queueWinEvent so that queueRemoteWinEvent drops exactly one following remote
		/// report instead of queuing it.
		/// </summary>
		public bool claimNextWin;

		protected long cachedProgressiveValue;

		/// <summary>
		/// Side effect of progressiveQualifyingLevel: true once the current bet meets any jackpot
		/// minimum. It gates shouldShowSymbolAtIndex.
		/// </summary>
		public bool shouldShowProgressiveSymbols;

		protected List<InternalWinData> WinEventValues;

		protected List<RemoteWinData> RemoteWinEvents;

		/// <summary>
		/// True from queueWinEvent until setSpinStarted, handleWinCelebrationComplete or a setup
		/// call clears it; progressiveWonOnSpin returns it.
		/// </summary>
		protected bool didWinProgressive;

		public Dictionary<string, ProgressiveLevelData> progressiveLevelData;

		public Dictionary<string, ProgressiveGameData> progressiveGameData;

		private static readonly Color NORMAL_COLOR = new Color(0.494f, 1f, 0f, 1f);

		/// <summary>
		/// Null when currentGameId has no entry, which holds until LoadProgressiveData succeeds for
		/// that game.
		/// </summary>
		public ProgressiveLevelData currentProgressiveLevelData
		{
			get
			{
				if (progressiveLevelData.ContainsKey(currentGameId))
				{
					return progressiveLevelData[currentGameId];
				}
				return null;
			}
		}

		public ProgressiveGameData currentProgressiveGameData
		{
			get
			{
				if (progressiveGameData.ContainsKey(currentGameId))
				{
					return progressiveGameData[currentGameId];
				}
				return null;
			}
		}

		/// <summary>
		/// Creates the two cache dictionaries here, so the current-game properties and
		/// LoadProgressiveData can use them before SetupProgressiveController runs; that method
		/// leaves them alone.
		/// </summary>
		public ProgressiveController()
		{
			progressiveLevelData = new Dictionary<string, ProgressiveLevelData>();
			progressiveGameData = new Dictionary<string, ProgressiveGameData>();
		}

		public void ClearLastProgressiveIndices()
		{
			symbolIndices.Clear();
		}

		/// <summary>
		/// Must run before the other methods: it creates the lists they use without null checks and
		/// resets the jackpot table to empty, so getGameHasProgressive is false until entries are
		/// added.
		/// </summary>
		public virtual void SetupProgressiveController()
		{
			parsedProgressiveData = new ProgressiveDataModel();
			parsedProgressiveData.GameJackpots = new Dictionary<string, ProgressiveDataElement>();
			betLevels = new List<int>();
			symbolIndices = new List<int>();
			WinEventValues = new List<InternalWinData>();
			RemoteWinEvents = new List<RemoteWinData>();
			currentGameId = string.Empty;
		}

		public virtual void SetupControllerForGame(string gameId, int numberOfPaylines, int symbolSize, float symbolSizeWidth = 1f)
		{
			SpinButtonBase.COLOR_NORMAL = NORMAL_COLOR;
			// The id is mapped through ParseClientNames first, so the mapped id is both looked up
			// and stored as currentGameId.
			gameId = ParseClientNames(gameId);
			// Only a game with a jackpot entry becomes current; otherwise the empty id keeps the
			// spin and bet hooks inert.
			if (getGameHasProgressive(gameId))
			{
				currentGameId = gameId;
				numLines = numberOfPaylines;
				this.symbolSize = symbolSize;
				this.symbolSizeWidth = symbolSizeWidth;
				hasSpun = false;
				// A view set up anew has a new container: the celebration whose end clears the won flag went with the
				// last view (a bonus round that the jackpot spin also brought), and the flag left set refused every spin.
				didWinProgressive = false;
				// Switching to another game forgets previousGameId; re-entering the same game
				// keeps it.
				if (previousGameId != gameId)
				{
					previousGameId = string.Empty;
				}
				return;
			}
			hasSpun = false;
			currentGameId = string.Empty;
			previousGameId = string.Empty;
			didWinProgressive = false;
		}

		public virtual void SetupControllerForMenu()
		{
			hasSpun = false;
			currentGameId = string.Empty;
			previousGameId = string.Empty;
			didWinProgressive = false;
			// Arms the one-shot flag that consumeFirstEntry reports once.
			firstEntry = true;
			SpinButtonBase.COLOR_NORMAL = NORMAL_COLOR;
		}

		public virtual BaseProgressiveContainerController getProgressiveContainer()
		{
			return ProgressiveContainer;
		}

		public virtual GameObject getProgressiveContainerGameObject()
		{
			BaseProgressiveContainerController progressiveContainer = getProgressiveContainer();
			if (progressiveContainer != null)
			{
				return progressiveContainer.gameObject;
			}
			return null;
		}

		public virtual void setProgressiveContainer(BaseProgressiveContainerController value)
		{
			ProgressiveContainer = value;
		}

		/// <summary>
		/// An empty argument means the current game. Returns DisplayedBalance, not the Balance that
		/// getProgressiveActualValue uses, truncated to int; 0 when the feature is off or the id is
		/// missing, and only the missing case logs an error.
		/// </summary>
		public virtual int getProgressiveValue(string GameId = "")
		{
			if (GameId == string.Empty)
			{
				GameId = currentGameId;
			}
			if (isEnabled)
			{
				if (parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots.ContainsKey(GameId))
				{
					return (int)parsedProgressiveData.GameJackpots[GameId].GetSingleJackpotDataWrapper().DisplayedBalance;
				}
				Trace.TraceError("Progressive for GameId:" + GameId + " Could not be found (Attempt to retrieve progressive value)");
				return 0;
			}
			return 0;
		}

		/// <summary>
		/// Takes the id explicitly with no current-game fallback, and returns Balance truncated to
		/// int.
		/// </summary>
		public virtual int getProgressiveActualValue(string GameId)
		{
			if (isEnabled)
			{
				if (parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots.ContainsKey(GameId))
				{
					return (int)parsedProgressiveData.GameJackpots[GameId].GetSingleJackpotDataWrapper().Balance;
				}
				Trace.TraceError("Progressive for GameId:" + GameId + " Could not be found (Attempt to retrieve progressive value)");
				return 0;
			}
			return 0;
		}

		public virtual int getCurrentProgressiveValue()
		{
			if (isEnabled && parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots.ContainsKey(currentGameId))
			{
				return (int)parsedProgressiveData.GameJackpots[currentGameId].GetSingleJackpotDataWrapper().DisplayedBalance;
			}
			return 0;
		}

		/// <summary>
		/// Returns the id of the game with the largest Balance, not the amount. maxBalance starts
		/// at 0 and the test is strict, so an empty table or all balances at or below 0 give the
		/// empty string, and a tie goes to the first one enumerated: A=500, B=900, C=900 in that
		/// order yields B.
		/// </summary>
		public virtual string getMaximumProgressiveValue()
		{
			if (isEnabled && parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null)
			{
				int maxBalance = 0;
				string result = string.Empty;
				foreach (KeyValuePair<string, ProgressiveDataElement> gameJackpot in parsedProgressiveData.GameJackpots)
				{
					if (gameJackpot.Value.GetSingleJackpotDataWrapper().Balance > maxBalance)
					{
						maxBalance = gameJackpot.Value.GetSingleJackpotDataWrapper().Balance.AsInt();
						result = gameJackpot.Key;
					}
				}
				return result;
			}
			return string.Empty;
		}

		/// <summary>
		/// Reports disabled (true) whenever the feature is off or the game has no entry, so unknown
		/// games count as unavailable.
		/// </summary>
		public virtual bool getProgressiveDisabled(string GameId)
		{
			if (isEnabled)
			{
				if (parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots.ContainsKey(GameId))
				{
					return parsedProgressiveData.GameJackpots[GameId].Disabled;
				}
				Trace.TraceError("Progressive for GameId:" + GameId + " Could not be found (Attempt to deterime if disabled)");
				return true;
			}
			return true;
		}

		/// <summary>
		/// Turns per-line minimums into total-bet thresholds by multiplying by numLines: MinLineBet
		/// 50 on 30 lines gives 1500. A single-jackpot wrapper wins and gives one element;
		/// otherwise each multi wrapper adds one, in order. Null means the current game when one is
		/// set; a miss returns an empty list.
		/// </summary>
		public virtual List<int> getProgressiveMinBet(string GameId = null)
		{
			if (GameId == null && currentGameId != null && currentGameId != string.Empty)
			{
				GameId = currentGameId;
			}
			List<int> list = new List<int>();
			if (isEnabled)
			{
				if (parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots.ContainsKey(GameId))
				{
					if (parsedProgressiveData.GameJackpots[GameId].GetSingleJackpotDataWrapper() != null)
					{
						list.Add((int)parsedProgressiveData.GameJackpots[GameId].GetSingleJackpotDataWrapper().MinLineBet * numLines);
						return list;
					}
					if (parsedProgressiveData.GameJackpots[GameId].GetMultiJackpotDataWrappers() != null)
					{
						IList<JackpotDataWrapper> multiJackpotDataWrappers = parsedProgressiveData.GameJackpots[GameId].GetMultiJackpotDataWrappers();
						{
							foreach (JackpotDataWrapper item in (IEnumerable<JackpotDataWrapper>)multiJackpotDataWrappers)
							{
								list.Add((int)item.MinLineBet * numLines);
							}
							return list;
						}
					}
				}
				Trace.TraceError("Progressive for GameId:" + GameId + " Could not be found (Attempt to retrieve progressive value)");
				return list;
			}
			return list;
		}

		public ProgressiveDataElement GetProgressiveDataModelElementForCurrentGame()
		{
			if (isEnabled && parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots.ContainsKey(currentGameId))
			{
				return parsedProgressiveData.GameJackpots[currentGameId];
			}
			return null;
		}

		/// <summary>
		/// An empty id means the current game; any other id must pass getGameHasProgressive, which
		/// checks isEnabled and the table itself. A miss returns null.
		/// </summary>
		public ProgressiveDataElement GetProgressiveDataElement(string gameId = "")
		{
			if (gameId == string.Empty)
			{
				return GetProgressiveDataModelElementForCurrentGame();
			}
			ProgressiveDataElement value = null;
			if (getGameHasProgressive(gameId) && isEnabled && parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null)
			{
				parsedProgressiveData.GameJackpots.TryGetValue(gameId, out value);
				return value;
			}
			return value;
		}

		/// <summary>
		/// The same threshold as getProgressiveMinBet, as one value: the single wrapper's, else the
		/// first multi wrapper's, else 0.
		/// </summary>
		public virtual int getCurrentProgressiveMinBet()
		{
			if (isEnabled && parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots.ContainsKey(currentGameId) && parsedProgressiveData.GameJackpots != null && parsedProgressiveData.GameJackpots[currentGameId] != null)
			{
				if (parsedProgressiveData.GameJackpots[currentGameId].GetSingleJackpotDataWrapper() != null)
				{
					return (int)parsedProgressiveData.GameJackpots[currentGameId].GetSingleJackpotDataWrapper().MinLineBet * numLines;
				}
				if (parsedProgressiveData.GameJackpots[currentGameId].GetMultiJackpotDataWrappers() != null && parsedProgressiveData.GameJackpots[currentGameId].GetMultiJackpotDataWrappers().Count > 0)
				{
					return (int)parsedProgressiveData.GameJackpots[currentGameId].GetMultiJackpotDataWrappers()[0].MinLineBet * numLines;
				}
			}
			return 0;
		}

		/// <summary>
		/// Only a null argument falls back to currentGameId; an explicit empty string is looked up
		/// as a key.
		/// </summary>
		public virtual bool getGameHasProgressive(string GameId = null)
		{
			if (GameId == null)
			{
				GameId = currentGameId;
				if (GameId == null || GameId == string.Empty)
				{
					return false;
				}
			}
			if (isEnabled && parsedProgressiveData != null && parsedProgressiveData.GameJackpots != null)
			{
				return parsedProgressiveData.GameJackpots.ContainsKey(GameId);
			}
			return false;
		}

		/// <summary>
		/// No range check here, unlike GetBetPerLineForBetLevel: currentBetLevel must be a valid
		/// index into betLevels, or List throws.
		/// </summary>
		public int GetCurrentBetPerLine()
		{
			return betLevels[currentBetLevel];
		}

		public int GetCurrentBetAmount()
		{
			return betLevels[currentBetLevel] * numLines;
		}

		public int GetCurrentBetLevel()
		{
			return currentBetLevel;
		}

		/// <summary>
		/// Base rule: every reel can carry the progressive symbol; an override may narrow it.
		/// </summary>
		public virtual bool getIsProgressiveActiveOnReel(int reel)
		{
			return true;
		}

		/// <summary>
		/// Out-of-range levels yield 0 instead of throwing.
		/// </summary>
		public int GetBetPerLineForBetLevel(int betLevel)
		{
			if (betLevel >= 0 && betLevel < betLevels.Count)
			{
				return betLevels[betLevel];
			}
			return 0;
		}

		public int GetBetAmountForBetLevel(int betLevel)
		{
			if (betLevel >= 0 && betLevel < betLevels.Count)
			{
				return betLevels[betLevel] * numLines;
			}
			return 0;
		}

		/// <summary>
		/// True only while SetupControllerForGame has accepted a game with a jackpot entry.
		/// </summary>
		public bool getProgressiveActiveOnGame()
		{
			return currentGameId != string.Empty;
		}

		public void shouldDisableFeature(bool disable)
		{
			isEnabled = !disable;
		}

		/// <summary>
		/// The level is stored unchecked; the container re-evaluates only when a progressive game
		/// is active and a container is attached.
		/// </summary>
		public void setCurrentBetLevel(int BetLevel, bool isBetMax)
		{
			currentBetLevel = BetLevel;
			if (currentGameId != string.Empty && ProgressiveContainer != null)
			{
				ProgressiveContainer.setIsBetMaxEnabled(isBetMax);
				ProgressiveContainer.evaluateProgressiveState(true);
			}
		}

		/// <summary>
		/// The container is used without a null check, so one must be attached whenever a
		/// progressive game is current. Clearing didWinProgressive here makes the won flag describe
		/// only the spin now starting.
		/// </summary>
		public virtual void setSpinStarted()
		{
			if (currentGameId != string.Empty)
			{
				ProgressiveContainer.dismissAllWarningDialogs();
				ProgressiveContainer.hideWinCelebration();
				hasSpun = true;
				isSpinning = true;
				didWinProgressive = false;
			}
		}

		/// <summary>
		/// Empty in this class; an override takes the spin's progressive results here.
		/// </summary>
		public virtual void setSpinResult(object[] progressiveObjects)
		{
		}

		public virtual void setSpinResult(object progressiveObject)
		{
		}

		/// <summary>
		/// Counts the jackpot thresholds the current total bet meets, using &gt;=. A per-line bet
		/// of 100 on 30 lines (3000) against [1500, 3000, 6000] returns 2. It also resets and then
		/// sets shouldShowProgressiveSymbols, so calling it changes symbol display. The guard
		/// checks only the upper bound of currentBetLevel.
		/// </summary>
		public int progressiveQualifyingLevel(string GameId)
		{
			int qualifyingLevels = 0;
			shouldShowProgressiveSymbols = false;
			if (betLevels.Count > currentBetLevel)
			{
				int currentBetAmount = GetCurrentBetAmount();
				List<int> progressiveMinBet = getProgressiveMinBet(GameId);
				using (List<int>.Enumerator enumerator = progressiveMinBet.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						if (currentBetAmount >= enumerator.Current)
						{
							qualifyingLevels++;
							shouldShowProgressiveSymbols = true;
						}
					}
					return qualifyingLevels;
				}
			}
			return qualifyingLevels;
		}

		/// <summary>
		/// Needs an exact match, unlike progressiveQualifyingLevel: a bet of 3000 against [1500,
		/// 3000, 6000] is true, 4000 is false.
		/// </summary>
		public bool progressiveOnQualifyingLevel(string GameId)
		{
			if (betLevels.Count > currentBetLevel)
			{
				int currentBetAmount = GetCurrentBetAmount();
				List<int> progressiveMinBet = getProgressiveMinBet(GameId);
				using (List<int>.Enumerator enumerator = progressiveMinBet.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						if (currentBetAmount == enumerator.Current)
						{
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Goes through the MetaControllers instance's ProgressiveController, so it uses that
		/// object's bet state and updates its shouldShowProgressiveSymbols.
		/// </summary>
		public bool progressiveIsQualified()
		{
			if (isEnabled && currentGameId != string.Empty)
			{
				if (MetaControllers.GetInstance().ProgressiveController.progressiveQualifyingLevel(currentGameId) >= 1)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True exactly when currentBetLevel is the last index of betLevels, such as level 4 of
		/// five levels.
		/// </summary>
		public bool progressiveCanIncreaseBetLevel()
		{
			return betLevels.Count == currentBetLevel + 1;
		}

		/// <summary>
		/// A symbol shows only when the current bet qualifies, the feature is on, and symbolIndices
		/// holds that exact index for the reel.
		/// </summary>
		public bool shouldShowSymbolAtIndex(int reelIndex, int symbolIndex)
		{
			if (!shouldShowProgressiveSymbols || !isEnabled)
			{
				return false;
			}
			if (reelIndex >= 0 && symbolIndices.Count > reelIndex && symbolIndex >= 0 && symbolIndices[reelIndex] == symbolIndex)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Nothing shows until processSpinEnd, but the won flag is set at once, so
		/// progressiveWonOnSpin is already true before the celebration.
		/// </summary>
		public void queueWinEvent(long Amount, int jackpotLevel = -1)
		{
			claimNextWin = true;
			WinEventValues.Add(new InternalWinData(Amount, jackpotLevel));
			didWinProgressive = true;
		}

		/// <summary>
		/// Each local win suppresses exactly one remote report: if claimNextWin is set the report
		/// is dropped, and the flag is cleared either way.
		/// </summary>
		public void queueRemoteWinEvent(string facebookId, long Amount)
		{
			if (!claimNextWin)
			{
				RemoteWinEvents.Add(new RemoteWinData(facebookId, Amount));
			}
			claimNextWin = false;
		}

		/// <summary>
		/// Does nothing without a container, the analytics events included. The view is locked
		/// before the celebration starts, and both tracking calls record Amount for currentGameId.
		/// </summary>
		public virtual void handleWinEvent(long Amount, int jackpotLevel = -1)
		{
			if (getProgressiveContainer() != null)
			{
				EventManager.OnLockView(true);
				getProgressiveContainer().showWinCelebration(Amount, jackpotLevel);
				getProgressiveContainer().onWinCelebrationStart();
				DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.CHIPS_EARNED), new Dictionary<string, string>
				{
					{
						"st2",
						currentGameId
					},
					{
						"st3",
						"ProgressiveJackpot"
					},
					{
						"n",
						"chips_award"
					},
					{
						"v",
						Amount.ToString()
					}
				}, null);
				DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.PROGRESSIVE_WIN, new Dictionary<string, object>
				{
					{
						"game",
						currentGameId
					},
					{
						"chips",
						Amount
					}
				});
			}
		}

		/// <summary>
		/// Clears the won flag only once the celebration ends (or a game view is set up anew), so
		/// progressiveWonOnSpin stays true throughout it.
		/// </summary>
		public void handleWinCelebrationComplete()
		{
			// Called without a null check, so the container must still be attached when the
			// celebration ends.
			getProgressiveContainer().onWinCelebrationComplete();
			didWinProgressive = false;
		}

		public void handleRemoteWinEvent(string facebookId, long Amount)
		{
			if (getProgressiveContainer() != null)
			{
				getProgressiveContainer().playRemoteWinnerAnimation(facebookId, Amount);
			}
		}

		/// <summary>
		/// Merges the spin's local wins into one celebration with their summed amount and highest
		/// level: wins (1000, level 0) and (5000, level 2) give 6000 at level 2, and if every level
		/// is -1 it stays -1. Only the first remote win is animated, and only if its amount is
		/// positive; the rest are discarded.
		/// </summary>
		public void processSpinEnd()
		{
			if (WinEventValues.Count > 0)
			{
				long totalAmount = 0L;
				int highestLevel = -1;
				foreach (InternalWinData winEventValue in WinEventValues)
				{
					totalAmount += winEventValue.Amount;
					if (winEventValue.Level > highestLevel)
					{
						highestLevel = winEventValue.Level;
					}
				}
				// Cleared before handleWinEvent, so a second call does not celebrate the same wins
				// again.
				WinEventValues.Clear();
				handleWinEvent(totalAmount, highestLevel);
			}
			if (RemoteWinEvents.Count > 0)
			{
				if (RemoteWinEvents[0].Amount > 0)
				{
					handleRemoteWinEvent(RemoteWinEvents[0].facebookId, RemoteWinEvents[0].Amount);
				}
				RemoteWinEvents.Clear();
			}
			isSpinning = false;
		}

		public bool progressiveWonOnSpin()
		{
			return didWinProgressive;
		}

		public bool progressiveIsSpinning()
		{
			return isSpinning;
		}

		/// <summary>
		/// Returns true once after SetupControllerForMenu, then false until the next menu setup.
		/// </summary>
		public bool consumeFirstEntry()
		{
			if (firstEntry)
			{
				firstEntry = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Compares the player's level with the unlock level configured for currentGameId.
		/// </summary>
		public bool IsProgressivePlayable()
		{
			return PlayerProgressManager.GetInstance().currentLevel >= LiteConfigAdapter.Instance.DataModel.GetProgressiveUnlockLevel(currentGameId);
		}

		/// <summary>
		/// Loads a game's jackpot level data once per id. The first successful load stores both
		/// progressiveGame and its level data; a failed load stores nothing, so a later call tries
		/// again. Later calls apply the cached level data to the object passed in, but the stored
		/// game entry stays the one from the first load.
		/// </summary>
		public IEnumerator LoadProgressiveData<T>(T progressiveGame, string progressiveGameID) where T : ProgressiveGameData
		{
			if (!progressiveGameData.ContainsKey(progressiveGameID))
			{
				// The bundle path comes from the game's JackpotLevelString; yielding the inner
				// coroutine waits for the asset before Value is read.
				Coroutine<ProgressiveLevelData> gameCor = AssetBundleManager.GetAssetFromBundle<ProgressiveLevelData>("_menus/_progressive/_progressivelevels/" + progressiveGame.JackpotLevelString, "progressiveleveldata", false, true);
				yield return gameCor.coroutine;
				if (gameCor.Value != null)
				{
					progressiveGame.setJackpotLevel(gameCor.Value);
					progressiveGameData[progressiveGameID] = progressiveGame;
					progressiveLevelData[progressiveGameID] = gameCor.Value;
				}
			}
			else
			{
				progressiveGame.setJackpotLevel(progressiveLevelData[progressiveGameID]);
			}
			yield return null;
		}

		/// <summary>
		/// Base versions only yield one frame and produce nothing.
		/// </summary>
		public virtual IEnumerator CreateProgressiveContainer(ViewController view, string gameId, bool inGame = false)
		{
			yield return null;
		}

		public virtual IEnumerator coCreateSymbol(GameObject BaseSymbol, Action<GameObject> callback = null)
		{
			yield return null;
		}

		public virtual IEnumerator PrepareProgressiveForView(SubViewController ctrl)
		{
			yield return null;
		}

		public void hideProgressiveContainer()
		{
			if (ProgressiveContainer != null)
			{
				ProgressiveContainer.hideContainer();
			}
		}

		public void showProgressiveContainer()
		{
			if (ProgressiveContainer != null)
			{
				ProgressiveContainer.showContainer();
			}
		}

		/// <summary>
		/// Runs the fade as a coroutine on this controller, so it stops if this component's
		/// GameObject is disabled or destroyed.
		/// </summary>
		public void hideProgressiveContainerElements()
		{
			if (ProgressiveContainer != null)
			{
				StartCoroutine(ProgressiveContainer.fadeAllWarningDialogs());
			}
		}

		public virtual void updateProgressiveData()
		{
		}

		/// <summary>
		/// Identity here; SetupControllerForGame routes ids through it, so an override can map them
		/// to the keys used in the jackpot table.
		/// </summary>
		public virtual string ParseClientNames(string id)
		{
			return id;
		}
	}
}
