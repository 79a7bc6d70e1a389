/*
 * Turns server jackpot data into client-side models for the progressive display.
 * ProgressiveDataElement is built from one game's jackpot record plus a map of jackpot indexes
 * keyed by JackpotID. It creates a JackpotDataWrapper for each single or multi-level jackpot whose
 * id appears in that map. Each wrapper holds the real Balance and a separate DisplayedBalance that
 * starts below it and is stepped upward by UpdateDisplayBalance, clamped to a band of the real
 * balance. Later server updates go through SetSingleJackpotBalance or SetMultiJackpotBalance,
 * which call SetBalance on the existing wrappers. Win lists are compared by their newest entry,
 * and a changed amount raises the static NewJackpotWinner event.
 */
using System;
using System.Collections.Generic;
using DorveRo.Network.Models;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
    public class JackpotDataWrapper
    {
        /// <summary>
        /// Static, so one subscriber hears wins from every wrapper; the empty delegate lets the
        /// event be raised with no subscribers and no null check.
        /// </summary>
        public static event Action<GameJackpotWinEvent> NewJackpotWinner = delegate { };

        public JackpotDataWrapper()
        {
            GameId = string.Empty;
            Balance = 0; // The display balance should not start as the actual balance.
            DisplayedBalance = 0;
            MinLineBet = 0;
            // -1 marks that no start value has been chosen yet; the first SetBalance call replaces
            // it.
            StartDisplayedBalance = -1;
            WinEvents = new List<ProgressiveWin>();
            // Stays -1 for single jackpots; the multi-level constructor sets the level, which
            // SetMultiJackpotBalance matches on.
            MLPLevel = -1;
        }

        /// <summary>
        /// A null model leaves every default from the parameterless constructor in place except
        /// GameId.
        /// </summary>
        public JackpotDataWrapper(SingleJackpot singleJackpotModel , GameJackpotIndex index, string gameId, decimal startPercentage) : this()
        {
            GameId = gameId;

            if (singleJackpotModel != null)
            {
                MinLineBet = (long)singleJackpotModel.MinLineBet;
                // Runs after the parameterless constructor, so StartDisplayedBalance is still -1
                // and the display starts at startPercentage of the balance.
                SetBalance(index.Balance, singleJackpotModel.MinLineBet, startPercentage);
                ReplaceWinEvents(index.WinEvents);
            }
        }

        public JackpotDataWrapper(MultiLevelJackpot multiJackpotModel, GameJackpotIndex index, string gameId, decimal startPercentage) : this()
        {
            GameId = gameId;

            if (multiJackpotModel != null)
            {
                MinLineBet = (long)multiJackpotModel.MinLineBet;
                SetBalance(index.Balance, multiJackpotModel.MinLineBet, startPercentage);
                ReplaceWinEvents(index.WinEvents);
                MLPLevel = multiJackpotModel.Level;
            }
        }

        public long DisplayedBalance { get; private set; }
        public string GameId { get; private set; }
        public long Balance { get; set;}
        public long MinLineBet { get; set;}
        public long StartDisplayedBalance {  get; set; }
        public int MLPLevel { get; private set; } // Multi-level only, not sure if there is a cleaner way to check without making two lists.
        public List<ProgressiveWin> WinEvents { get; private set;}
        /// <summary>
        /// When set, this wrapper mirrors that wrapper's balances instead of animating its own.
        /// </summary>
        public JackpotDataWrapper associatedJackpot;

        private void OnNewWinnerFound(GameJackpotWinEvent winEvent)
        {
            // The newest win goes to index 0, which is the slot SetWinEvents compares against on
            // the next update.
            WinEvents.Insert(0, new ProgressiveWin(winEvent));
            NewJackpotWinner(winEvent);
        }

        /// <summary>
        /// Sets our internal win event list to the passed in values. We don't
        /// want to change the object address or we would lose the subscriptions
        /// on the existing object.
        /// </summary>
        /// <param name="newJackpotEvents">newJackpotEvents The events to populate our internal list.</param>
        public void ReplaceWinEvents(GameJackpotWinEvent[] newJackpotEvents)
        {
            // A null array keeps the current list, while an empty array clears it.
            if (newJackpotEvents == null)
                return;

            WinEvents.Clear();

            foreach (var jackpotWinEvent in newJackpotEvents)
            {
                WinEvents.Add(new ProgressiveWin(jackpotWinEvent));
            }
        }

        /// <summary>
        /// These are percentages of Balance for the display clamp: the default is lower 0.95 and
        /// upper 1.0.
        /// </summary>
        private decimal cachedlowerBoundPercentage = .95M;
        private decimal cachedupperBoundPercentage = 1M;

        /// <summary>
        /// -1 is a sentinel meaning keep the cached value, so a call with no arguments leaves both
        /// bounds unchanged and a bound of exactly -1 can never be stored.
        /// </summary>
        public void SetBalanceUpdateBounds(decimal lowerBound = -1, decimal upperBound = -1)
        {
            if (lowerBound == -1)
            {
                lowerBound = cachedlowerBoundPercentage;
            }

            if (upperBound == -1)
            {
                upperBound = cachedupperBoundPercentage;
            }

            cachedlowerBoundPercentage = lowerBound;
            cachedupperBoundPercentage = upperBound;
        }

        /// <summary>
        /// Grows the display by a share of the remaining gap, then clamps it into the band of
        /// Balance set by the cached percentages. With Balance 1000, DisplayedBalance 900,
        /// updateStep 0.5 and changeRate 0.2, the increase is 0.5 × 100 × 0.2 = 10, giving 910,
        /// which the default lower bound raises to 950.
        /// </summary>
        public long UpdateDisplayBalance(float updateStep, decimal changeRate)
        {
            if (associatedJackpot == null)
            {
                // Because of Math.Abs, a display above the balance also moves upward, and the
                // clamp's upper bound then holds it at Balance times the upper percentage.
                long amountToIncrease = (long)((decimal)updateStep * Math.Abs(Balance - DisplayedBalance) * changeRate);
                DisplayedBalance = NumberUtil.Clamp(DisplayedBalance + amountToIncrease, (long)(Balance * cachedlowerBoundPercentage),
                    (long) (Balance * cachedupperBoundPercentage));

                return DisplayedBalance;
            }
            return associatedJackpot.DisplayedBalance;
        }

        /// <summary>
        /// With Balance 1000 and startPercentage 0.9, the first call shows 900. A later call with a
        /// higher balance keeps the current display as the new start. A balance that falls below
        /// the display restarts the display from the new balance times startPercentage.
        /// </summary>
        public void SetBalance(decimal jackpotBalance, decimal minLineBet, decimal startPercentage, JackpotDataWrapper associatedJackpot = null)
        {
            this.associatedJackpot = associatedJackpot;

            if (associatedJackpot == null)
            {
                // Decimal amounts above long.MaxValue are capped to it before the cast.
                Balance = (jackpotBalance > long.MaxValue) ? long.MaxValue : (long)jackpotBalance;
                MinLineBet = (long)minLineBet;

                if (Balance < DisplayedBalance)
                {
                    StartDisplayedBalance = -1;
                }

                if (StartDisplayedBalance == -1)
                {
                    StartDisplayedBalance = (long)(Balance * startPercentage);
                    SetBalanceUpdateBounds();
                }
                else
                {
                    StartDisplayedBalance = DisplayedBalance;
                }

                DisplayedBalance = StartDisplayedBalance;
            }
            else
            {
                // With an associated jackpot, only Balance and DisplayedBalance are copied, and
                // StartDisplayedBalance and the bounds are left untouched.
                Balance = associatedJackpot.Balance;
                minLineBet = (long)minLineBet;
                DisplayedBalance = associatedJackpot.DisplayedBalance;
            }
        }

        /// <summary>
        /// Only element 0 of each list is compared, which matches OnNewWinnerFound inserting the
        /// newest win at index 0. A win is recorded whenever the incoming amount, truncated to
        /// long, differs from the stored newest amount. With an empty stored list, the first
        /// incoming event is recorded as long as it is not null.
        /// </summary>
        public void SetWinEvents(GameJackpotWinEvent[] progressiveWins)
        {
            if (progressiveWins != null && progressiveWins.Length > 0)
            {
                if (WinEvents.Count > 0)
                {
                    bool isNewWinner = true;
                    // Winner ids are compared only when both sides have one; otherwise the entry
                    // counts as a new winner.
                    if (progressiveWins[0].FacebookId != null && WinEvents[0].AppScopeID != null)
                    {
                        isNewWinner = progressiveWins[0].FacebookId != WinEvents[0].AppScopeID;
                    }
                    bool isNewAmount = (long)progressiveWins[0].AmountWon != WinEvents[0].AmountWon;

                    if (isNewAmount || isNewWinner && isNewAmount)
                    {
                        OnNewWinnerFound(progressiveWins[0]);
                    }
                }
                else if(progressiveWins[0] != null)
                {
                    OnNewWinnerFound(progressiveWins[0]);
                }
            }
        }    
    }

    /// <summary>
    /// The default is a disabled NoJackpot element with no wrapper lists, and the data constructor
    /// fills in whatever the server record holds.
    /// </summary>
    public class ProgressiveDataElement
    {
        public ProgressiveDataElement()
        {
            ServerGameId = string.Empty;
            GameId = string.Empty;
            Disabled = true;
            CatIfSingle = null;
            CatsIfMLP = null;
            TypeOfProgressive = ProgressiveType.NoJackpot;
        }

        public ProgressiveDataElement(GameJackpot gameJackpotDataModel, Dictionary<int, GameJackpotIndex> jackpotIndexes, decimal startPercentage) : this()
        {
            ServerGameId = gameJackpotDataModel.GameId;
            // ServerGameId keeps the server's id, and GameId holds the client name the progressive
            // controller derives from it; that client name is what the wrappers receive.
            GameId = MetaControllers.GetInstance().ProgressiveController.ParseClientNames(ServerGameId);
            Disabled = gameJackpotDataModel.Disabled;

            if (gameJackpotDataModel.CatIfSingle != null && (gameJackpotDataModel.CatIfSingle).Length > 0)
            {
                CatIfSingle = new List<JackpotDataWrapper>();
                foreach (SingleJackpot tempCatIfSingle in gameJackpotDataModel.CatIfSingle)
                {
                    // Jackpots without an entry in the index map are skipped, so the list can end
                    // up empty while the type is still set to SingleJackpot.
                    if (jackpotIndexes.ContainsKey(tempCatIfSingle.JackpotID))
                    {
                        CatIfSingle.Add(new JackpotDataWrapper(tempCatIfSingle,
                            jackpotIndexes[tempCatIfSingle.JackpotID], GameId, startPercentage));
                    }
                }

                TypeOfProgressive = ProgressiveType.SingleJackpot;
            }

            // This block runs after the single-jackpot one, so a record holding both kinds is
            // typed MultiLevel.
            if (gameJackpotDataModel.CatsIfMLP != null && gameJackpotDataModel.CatsIfMLP.Length > 0)
            {
                CatsIfMLP = new List<JackpotDataWrapper>();
                // The nested arrays of levels are flattened into one list.
                foreach (MultiLevelJackpot[] tempCatsIfMLP in gameJackpotDataModel.CatsIfMLP)
                {
                    foreach (MultiLevelJackpot tempMLPLevel in tempCatsIfMLP)
                    {
                        if (jackpotIndexes.ContainsKey(tempMLPLevel.JackpotID))
                        {
                            CatsIfMLP.Add(new JackpotDataWrapper(tempMLPLevel,
                                jackpotIndexes[tempMLPLevel.JackpotID], GameId, startPercentage));
                        }
                    }
                }

                // Sorting ascending by MinLineBet orders the levels from cheapest to dearest; min
                // bets of 500, 100 and 1000 end up as 100, 500, 1000.
                TypeOfProgressive = ProgressiveType.MultiLevel;
                
                (CatsIfMLP as List<JackpotDataWrapper>).Sort((a, b) => a.MinLineBet.CompareTo(b.MinLineBet));
            }
        }

        private IList<JackpotDataWrapper> CatIfSingle { get; set; }
        private IList<JackpotDataWrapper> CatsIfMLP { get; set; }

        public ProgressiveType TypeOfProgressive { get; private set; }
        public string ServerGameId { get; private set;}
        public string GameId { get; private set; }
        public bool Disabled { get; private set; }

        /// <summary>
        /// Returns null rather than an empty list when there are no levels.
        /// </summary>
        public IList<JackpotDataWrapper> GetMultiJackpotDataWrappers()
        {
            if (CatsIfMLP == null || CatsIfMLP.Count < 1)
                return null;

            return CatsIfMLP;
        }

        /// <summary>
        /// Only the first single jackpot is used, and the result is null when none were created.
        /// </summary>
        public JackpotDataWrapper GetSingleJackpotDataWrapper()
        {
            if (CatIfSingle == null || CatIfSingle.Count < 1)
                return null;
            return CatIfSingle[0];
        }
    
        public void SetSingleJackpotBalance(SingleJackpot singleJackpotModel, GameJackpotIndex index, decimal startPercentage, JackpotDataWrapper associatedJackpot = null)
        {
            if (singleJackpotModel != null)
            {
                GetSingleJackpotDataWrapper().SetBalance(index.Balance, singleJackpotModel.MinLineBet, startPercentage, associatedJackpot);
            }
        }

        /// <summary>
        /// Each stored level wrapper is updated from the incoming level with the same Level whose
        /// JackpotID has an index entry, and unmatched wrappers keep their old values. With
        /// shouldClearWinEvents true, balances still update but the win lists are left alone.
        /// </summary>
        public void SetMultiJackpotBalance(MultiLevelJackpot[] multiJackpotModel, Dictionary<int, GameJackpotIndex> indecies, decimal startPercentage, bool shouldClearWinEvents)
        {
            if (multiJackpotModel != null)
            {
                // The ?? fallback turns a missing level list into an empty loop.
                foreach (var jackpotDataWrapper in GetMultiJackpotDataWrappers() ?? new List<JackpotDataWrapper>())
                {
                    foreach (MultiLevelJackpot mlp in multiJackpotModel)
                    {
                        if(jackpotDataWrapper.MLPLevel == mlp.Level && indecies.ContainsKey(mlp.JackpotID))
                        {
                            var index = indecies[mlp.JackpotID];
                            jackpotDataWrapper.SetBalance(index.Balance, mlp.MinLineBet, startPercentage);
                            
                            if (!shouldClearWinEvents)
                            {
                                jackpotDataWrapper.SetWinEvents(index.WinEvents);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the first single wrapper only when one exists; otherwise the new data is
        /// dropped.
        /// </summary>
        public void UpdateSingleJackpotData(JackpotDataWrapper newJackpotData)
        {
            if (CatIfSingle != null && CatIfSingle.Count > 0)
            {
                CatIfSingle[0] = newJackpotData;
            }
        }

        public void SetWinEvents(GameJackpotWinEvent[] winEvents)
        {
            GetSingleJackpotDataWrapper().SetWinEvents(winEvents);
        }
    }

    public class ProgressiveDataModel
    {
        public Dictionary<string, ProgressiveDataElement> GameJackpots;
    }

    /// <summary>
    ///The Jackpot model for use in the UI
    /// </summary>
    public class ProgressiveWin
    {
        public ProgressiveWin()
        {
            winEventModel = null;
            AmountWon = 0;
            AppScopeID = null;
            DisplayedToUser = false;
        }
        /// <summary>
        /// Amounts above long.MaxValue are capped and an empty FacebookId becomes null, while a
        /// null event leaves every field at its default, including EpochTimeM at 0.
        /// </summary>
        public ProgressiveWin(GameJackpotWinEvent winEventDataModel) : this()
        {
            winEventModel = winEventDataModel;

            if(winEventModel != null)
            {
                AmountWon = (winEventModel.AmountWon > long.MaxValue) ? long.MaxValue : (long)winEventModel.AmountWon;
                // Storing null for an empty id makes SetWinEvents skip the id comparison for
                // entries that have no id.
                AppScopeID = !string.IsNullOrEmpty(winEventModel.FacebookId) ? winEventModel.FacebookId : null;
                EpochTimeM = winEventDataModel.EpochTimeM;
            }
        }

        private GameJackpotWinEvent winEventModel;
        public long AmountWon { get; set; }
        public bool DisplayedToUser { get; private set; }
        public string AppScopeID { get; private set; }
        public ulong EpochTimeM { get; private set; }
    }
}
