/*
 * Lets the UI count collected symbols up one at a time toward the live totals read from
 * IQuestSymbolProgress. The constructor takes a snapshot of the live total, the current milestone
 * and the symbol total at which that milestone began. Each call to ResolveAccumulatedDifference
 * that returns a positive value advances the shown total by one. When the shown total catches up,
 * the snapshots are refreshed, or cleared if the quest goal was reached. SymbolsCollectedThisSpin
 * and ReturnAccumulatedTotal report gaps between the snapshots and the live count. A flag carries
 * over a reset so that the next call with a gap returns 0.
 */
using DorveRo.Network.Models;

namespace DorveRo.Utilities
{
    /// <summary>
    /// The QuestSymbolAccumulator is the reference to the variables that are abstracted away
    /// from the UI, and will feed the UI with different results based on the position of the
    /// accumulated values.
    /// 
    /// - CurrentMilestone
    /// - Symbol Count (Total)
    /// - Symbol Count (Current)
    /// - Symbol Count (To Complete Next Milestone)
    /// </summary>
    public class QuestSymbolAccumulator
    {
        private readonly IQuestSymbolProgress _questProgress;

        /// <summary>
        /// Set when the shown total reaches the goal. The next ResolveAccumulatedDifference call
        /// that finds a gap returns 0 and clears the flag.
        /// </summary>
        private bool _questCompleteCollectionIncomplete;
        
        private int _maxSymbolsInQuest;
        /// <summary>
        /// Symbol total at which the current milestone began: the shown total minus the progress
        /// within the milestone. For example, 12 minus 2 gives 10.
        /// </summary>
        private int _totalSymbolsToLastMilestone;
        private int _currentMilestone;
        private int _currentTotalSymbols;
        /// <summary>
        /// Live count at the last settle point; SymbolsCollectedThisSpin measures new symbols from
        /// here.
        /// </summary>
        private int _symbolsAtLastCollection;

        public QuestSymbolAccumulator(IQuestSymbolProgress questProgress)
        {
            _questProgress = questProgress;
            
            _currentTotalSymbols = _questProgress.SymbolCount;
            _currentMilestone = _questProgress.CurrentMilestone();
            _totalSymbolsToLastMilestone = GetSymbolsToLastMilestoneLevel(_questProgress.CurrentMilestoneSymbolProgress());
            _symbolsAtLastCollection = _currentTotalSymbols;
            _maxSymbolsInQuest = _questProgress.SymbolGoal;
        }

        ///Public
        public int CurrentMilestone
        {
            get { return _currentMilestone; }
        }

        public int CollectedTotal
        {
            get { return _currentTotalSymbols; }
        }

        /// <summary>
        /// Progress within the current milestone as shown. For example, a shown total of 12 with
        /// the milestone starting at 10 gives 2.
        /// </summary>
        public int CurrentSymbolsCollected
        {
            get { return _currentTotalSymbols - _totalSymbolsToLastMilestone; }
        }
        
        /// <summary>
        /// Returns the live count minus the last settle point, or 0 if the live count fell below
        /// it. It also returns 0 when all snapshots are 0 and the live count equals the goal read
        /// in the constructor while the goal is not 0.
        /// </summary>
        public int SymbolsCollectedThisSpin
        {
            get
            {
                if (_symbolsAtLastCollection <= _questProgress.SymbolCount)
                {
                    var questWasReset = _questProgress.SymbolGoal != _currentTotalSymbols && _maxSymbolsInQuest == _questProgress.SymbolCount;
                    var firstCollection = _symbolsAtLastCollection == 0 && _currentTotalSymbols == 0 && _currentMilestone == 0;
                    
                    System.Console.WriteLine("QUEST RESET {0} HAS COLLECTED {1}", questWasReset, firstCollection);

                    if (firstCollection && questWasReset)
                    {
                        return 0;
                    }
                    
                    return _questProgress.SymbolCount - _symbolsAtLastCollection;
                }
                
                return 0;
            }
        }
        
        /// <summary>
        /// Size of the current milestone: progress within it plus what remains. For example, 2 + 8
        /// gives 10.
        /// </summary>
        public int SymbolsToNextMilestone
        {
            get
            {
                int symbolsRemaining = _questProgress.SymbolsToNextMilestone();
                int symbolsProgress = _questProgress.CurrentMilestoneSymbolProgress();
                
                return symbolsProgress + symbolsRemaining;
            }
        }
        

        public IQuestSymbolProgress QuestProgress
        {
            get { return _questProgress; }
        }
        
        /// <summary>
        /// Returns the live count minus the shown total. If that is negative and the shown total
        /// equals the goal, the shown total is reset to 0. For example, shown 50, goal 50 and live
        /// 3 return -47 and set shown to 0.
        /// </summary>
        public int ReturnAccumulatedTotal()
        {
            int outValue = 0;
            
            if (_currentTotalSymbols != _questProgress.SymbolCount)
            {
                outValue = _questProgress.SymbolCount - _currentTotalSymbols;
            }

            if (outValue < 0 && _questProgress.SymbolGoal == _currentTotalSymbols)
            {
                _currentTotalSymbols = 0;
            }
            
            return outValue;
        }

        /// <summary>
        /// Example with milestone start 10, shown 10 and live 13: a call with 0 returns 3 (shown
        /// becomes 11), a call with 1 returns 2 (12), and a call with 2 returns 1 (13). At 13 the
        /// shown total matches live, so the milestone snapshots are refreshed.
        /// </summary>
        public int ResolveAccumulatedDifference(int currentAccumulation)
        {
            int outValue = 0;

            if (_currentTotalSymbols != _questProgress.SymbolCount)
            {
                int difference = _questProgress.SymbolCount - _totalSymbolsToLastMilestone;

                if (difference > currentAccumulation)
                {
                    difference -= currentAccumulation;

                    if (_questCompleteCollectionIncomplete)
                    {
                        System.Console.WriteLine("LAST COLLECTION, [IF] QUEST DONE");

                        difference = 0;
                        _questCompleteCollectionIncomplete = false;
                    }
                }
                else
                {
                    // Once the caller's count has reached the gap, the shown offset into the
                    // milestone is subtracted instead of the caller's count.
                    int offset = _currentTotalSymbols - _totalSymbolsToLastMilestone;
                    
                    difference -= offset;
                
                    if (_questCompleteCollectionIncomplete)
                    {
                        System.Console.WriteLine("LAST COLLECTION, [ELSE] QUEST DONE");

                        difference = 0;
                        _questCompleteCollectionIncomplete = false;
                    }
                }
                
                outValue = difference;

                // The shown total moves one step per positive call, however large the result.
                if (outValue > 0)
                {
                    _currentTotalSymbols++;
                }

                // On catch-up, reaching the goal clears all snapshots; otherwise they are re-read
                // for the new milestone.
                if (_currentTotalSymbols == _questProgress.SymbolCount)
                {
                    if(!_questCompleteCollectionIncomplete && _currentTotalSymbols == _questProgress.SymbolGoal)
                    {
                        System.Console.WriteLine("QUEST COMPLETE");
                        
                        _questCompleteCollectionIncomplete = true;
                        ResetValues();
                    }
                    else
                    {
                        _symbolsAtLastCollection = _currentTotalSymbols;
                        _currentMilestone = _questProgress.CurrentMilestone();
                        _totalSymbolsToLastMilestone = GetSymbolsToLastMilestoneLevel(_questProgress.CurrentMilestoneSymbolProgress());
                    }
                }
            }

            // A zero result settles the baseline at the shown total.
            if (outValue == 0)
            {
                _symbolsAtLastCollection = _currentTotalSymbols;
            }
            
            return outValue;
        }

        /// <summary>
        /// True only after a reset has set the shown total to 0 while the source reports the quest
        /// complete.
        /// </summary>
        public bool HasCompletedQuest()
        {
            return _currentTotalSymbols == 0 && _questProgress.IsQuestComplete();
        }
        
        ///Private
        private void ResetValues()
        {
            _symbolsAtLastCollection = 0;
            _currentTotalSymbols = 0;
            _currentMilestone = 0;
            _totalSymbolsToLastMilestone = 0;
        }

        /// <summary>
        /// Reads _currentTotalSymbols at call time, so callers set the total first.
        /// </summary>
        private int GetSymbolsToLastMilestoneLevel(int progress)
        {
            return _currentTotalSymbols - progress;
        }
        
        private bool HasRestarted()
        {
            return _questProgress.IsQuestComplete();
        }
    }
}
