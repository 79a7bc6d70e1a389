using System;
using System.Diagnostics;
using DorveRo;
using UnityEngine;

namespace GameEngine2
{
    /// <summary>
    /// Reacts to wager events from the event bus; the chosen line bet is kept as an index into the
    /// line bet unlock list and persisted under the "LastBet" PlayerPrefs key.
    /// </summary>
    public class WagerController: AController
    {
        public enum eWagerType
        {
            eNone,
            eBetValue,                  // arg = (int)totalwager
            eBetRefresh,
            eBetIncrease,
            eBetDecrease,
            eBetMax,
            eBetCurrentMax,
            eSPECIAL,                   // changes nothing; CHANGE_WAGER_COMPLETE re-announces the current bet
            SMALL
        };

        /// <summary>
        /// Static, so every instance and the static helpers share one wager state; set from the
        /// game data when the model is ready or a bet value arrives.
        /// </summary>
        protected static int totalLines = 0;
        protected static int sideWager;
        protected static int wagerPerLineIndex;

        /// <summary>
        /// Accepts either an eWagerType or an int total bet; any other payload type leaves betEvent
        /// at eNone and nothing changes.
        /// </summary>
        private void ChangeWagerLogic(object eventData)
        {
            eWagerType betEvent = WagerController.eWagerType.eNone;
            int incomingValue = -1;

            if (eventData.GetType() == typeof(WagerController.eWagerType))
            {
                betEvent = (WagerController.eWagerType)eventData;
            }

            // An int payload always wins over the enum check, since both checks run and this one
            // comes second.
            if (eventData.GetType() == typeof(int))
            {
                // When a value is sent, we assume it is the total bet amount and should set the Max Available Bet
                betEvent = WagerController.eWagerType.eBetValue;
                incomingValue = (int)eventData;
            }

            switch (betEvent)
            {
                case WagerController.eWagerType.eNone:
                    break;
                case WagerController.eWagerType.eBetValue:
                    
                    // -1 marks that no int was sent, which cannot happen here since eBetValue is
                    // only chosen from an int payload.
                    if (incomingValue == -1)
                    {
                        break;
                    }
                    // Lines and side wager are refreshed first because GetIndexForValue multiplies
                    // by them; stale zeros would match no bet.
                    totalLines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;
                    sideWager = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.SideWager;
                    // The incoming value is the TOTAL amount for the total number of bets
                    // Check if valid and then overwrite
                    int betIndex = GetIndexForValue(incomingValue);
                    // An unmatched total leaves "LastBet" untouched, and wagerPerLineIndex is not
                    // changed here; a later eBetRefresh picks up the stored value.
                    if (betIndex != -1)
                    {
                        UnityEngine.PlayerPrefs.SetInt("LastBet", betIndex);
                    }
                    break;
                case WagerController.eWagerType.eBetRefresh:
                    wagerPerLineIndex = UnityEngine.PlayerPrefs.GetInt("LastBet", 0);
                    break;
                case WagerController.eWagerType.eBetIncrease:
                    
                    // At max index already , do nothing
                    if (wagerPerLineIndex + 1 <= GetHighestAchievedValidIndex())
                    {
                        // Index grows by one step only, capped by the highest bet the player's
                        // level has unlocked.
                        wagerPerLineIndex++;
                        UnityEngine.PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);

                    }
                    else
                    {
                        // is max, do nothing
                    }
                    break;
                case WagerController.eWagerType.eBetDecrease:
                    // Check if cvalidCurrentWager - 1 is in validPaylines
                    // if true, change currentWager to that value
                    // else do nothiing

                    // At min index already , do nothing
                    if (wagerPerLineIndex - 1 >= GetLowestValidIndex())
                    {
                        // Lower bound is the validated index 0, so the index never goes below the
                        // first unlock.
                        wagerPerLineIndex--;
                        UnityEngine.PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);
                    }
                    else
                    {
                        // Already min, do nothing
                    }
                    break;
                case WagerController.eWagerType.eBetMax:
                    // Set the CurrentWager to the max valid index i.e. the end of the array
                    wagerPerLineIndex = GetHighestAchievedValidIndex();
                    UnityEngine.PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);

                    break;
                case WagerController.eWagerType.eBetCurrentMax:
                    // Get the highest index in validPaylines that the user can afford and sets it to that
                    wagerPerLineIndex = GetLowestAffordableIndex();
                    UnityEngine.PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);
                    break;
            }
        }

        /// <summary>
        /// Always announces completion, even when the wager did not change.
        /// </summary>
        private void Handle_CHANGE_WAGER(object eventData)
        {
            ChangeWagerLogic(eventData);
            GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE, wagerPerLineIndex);
        }

        /// <summary>
        /// Compares the persisted index before and after, so CHANGE_WAGER_COMPLETE is sent only on
        /// an actual change.
        /// </summary>
        private void Handle_CHANGE_WAGER_ATOMIC(object eventData)
        {
            // No default given, so a missing key reads as 0.
            int previousBet = UnityEngine.PlayerPrefs.GetInt("LastBet");
            ChangeWagerLogic(eventData);
            int newBet = UnityEngine.PlayerPrefs.GetInt("LastBet");
            if (previousBet != newBet)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE, wagerPerLineIndex);
            }
        }

        private void Handle_MODEL_READY(object eventData)
        {
            totalLines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;
            sideWager = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.SideWager;
            wagerPerLineIndex = UnityEngine.PlayerPrefs.GetInt("LastBet", 0);
            // The stored index may point at a bet no longer offered; validation falls back to 0 in
            // that case before it is saved back.
            wagerPerLineIndex = ValidateWagerPerLineIndex(wagerPerLineIndex);
            UnityEngine.PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);
        }

        // Deregister all events
        private void Handle_ON_DESTROY(object eventData)
        {
            Destroy();
        }

        public void Initialize()
        {
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.CHANGE_WAGER, Handle_CHANGE_WAGER);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.CHANGE_WAGER_ATOMIC, Handle_CHANGE_WAGER_ATOMIC);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.SET_WAGER_CHANGED, Handle_CHANGE_WAGER);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.MODEL_READY, Handle_MODEL_READY);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.ON_DESTROY, Handle_ON_DESTROY);
            // Reads the saved bet early so getters have a value before MODEL_READY clamps it.
            wagerPerLineIndex = UnityEngine.PlayerPrefs.GetInt("LastBet", 0);
            
        }

        public override void Destroy()
        {
            // During quit the singleton may already be gone, so unregistering is skipped.
            if (!GE2GameManager.isApplicationQuitting)
            {
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }
        }
        /// <summary>
        /// Returns the index unchanged if its line bet, clamped into the ValidPaylineWagers range,
        /// exists in the unlock list; otherwise 0. A null wager array also gives 0.
        /// </summary>
        public static int ValidateWagerPerLineIndex(int index)
        {
            var possibleLineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
            long[] validPaylineWagers = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long[]>("ValidPaylineWagers");
            if (validPaylineWagers != null)
            {
                if (index < 0 || index >= possibleLineBets.Count)
                { 
                    index = 0;
                }

                // Gets the wager per line the model index points to
                // An index past the end of the list has already been reset to 0 above; an empty
                // list gives 0.
                long currentWagerPerLine = possibleLineBets.Count > 0 ? possibleLineBets[index].value : 0;

                int curWagerIndex = Array.IndexOf(validPaylineWagers, currentWagerPerLine);
                if (curWagerIndex == -1)
                {
                    Trace.TraceWarning("WagerController.ValidateWagerPerLineIndex: The line bet value of " + currentWagerPerLine + " is not in the ValidPaylineWagers array.");
                }

                // if what we have isn't even in the buckets, put it in the first ultimate bucket
                // so it'll basically round that super low value up if it doesn't exist
                if (currentWagerPerLine < validPaylineWagers[0])
                {
                    currentWagerPerLine = validPaylineWagers[0];
                }

                // roll off the top if too high
                else if (currentWagerPerLine > validPaylineWagers[validPaylineWagers.Length - 1])
                {
                    currentWagerPerLine = validPaylineWagers[validPaylineWagers.Length - 1];
                }

                // assume all is great, then validate...
                bool didFindWager = false;

                // Loop through all possibleWagers to look for the one were trying to validate
                // and set didFindWager to true
                foreach (var item in possibleLineBets)
                {
                    if (item.value == currentWagerPerLine)
                    {
                        didFindWager = true;
                        break;
                    }
                }

                if (!didFindWager)
                {
                    Trace.TraceError("WagerController.ValidateWagerPerLineIndex: The line bet value of " + currentWagerPerLine + " is not in the lineBets.Values list.");
                    return 0;   // use what we know to be valid as a min, so we don't fall off the table...
                }
                else
                {
                    // The clamped value is only used for the check; the original index is
                    // returned, not one for the clamped wager.
                    return index;   // what we got is valid, so just pass it along
                }
            }
            else
            {
                // WE ARE SCREWED!
                Trace.TraceError("WagerController.ValidateWagerPerLineIndex: could not load information for validPaylineWagers from SpinMetaDataModelStrategy.");
                return 0;
            }

        }

        // Returns the last valid wager index unlock
        public static int GetHighestAchievedValidIndex()
        {
            // Walks unlocks in list order and stops at the first one above the player's level, so
            // the list must be sorted by level.
            var BetUnlocks = GE2GameManager.GetInstance().GetLineBetUnlocks();

            int newWagerPerLineIndex = -1;

            int playerLevel = GE2GameManager.GetInstance().MetaInfo.getPlayerLevel();
            int ind = 0;

            foreach (var item in BetUnlocks)
            {
                if (item.level > playerLevel)
                {
                    // With levels 1,5,10 and player level 7 this gives 2-1=1; if the very first
                    // unlock is above the level, 0-1 is -1 and is treated as all unlocked.
                    newWagerPerLineIndex = ind - 1;
                    break;
                }
                ind++;
            }
            if (newWagerPerLineIndex == -1)
            {
                // No unlock above the player's level means every entry is reachable.
                newWagerPerLineIndex = BetUnlocks.Count - 1;
            }

            newWagerPerLineIndex = ValidateWagerPerLineIndex(newWagerPerLineIndex);

            return newWagerPerLineIndex;
        }

        // Returns the lowest wager index unlock 
        public static int GetLowestValidIndex()
        {
            return ValidateWagerPerLineIndex(0);
        }

        // Given current player coins and wager per line, get the highest wager index
        public static int GetLowestAffordableIndex()
        {
            var BetUnlocks = GE2GameManager.GetInstance().GetLineBetUnlocks();

            int newWagerPerLineIndex = -1;

            int maximumWager = GetHighestAchievedValidIndex();
            int totalLines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;

            decimal playerCoins = GE2GameManager.GetInstance().MetaInfo.getPlayerCoins();

            foreach (var item in BetUnlocks)
            {
                if (item.value * totalLines > playerCoins)
                {
                    break;
                }

                // The result is the last affordable index, capped by the level maximum below.
                newWagerPerLineIndex++;
            }

            if (newWagerPerLineIndex > maximumWager)
            {
                return maximumWager;
            }

            // If nothing is affordable the index is -1, which is then validated as the lowest bet.
            newWagerPerLineIndex = ValidateWagerPerLineIndex(newWagerPerLineIndex);
            return newWagerPerLineIndex;
        }

        // Given a value, check if it is a multiple of (total payline + side wager) and returns the index at the bet per line index
        public static int GetIndexForValue(int value)
        {
            var possibleLineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
            for (var i = 0; i < possibleLineBets.Count; i++)
            {
                // Total includes the side wager lines, e.g. bet 10 with 20 lines and side wager 5
                // matches 250.
                if (possibleLineBets[i].value * (totalLines + sideWager) == value)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int getCurretnWagerPerLineIndex()
        {
            return wagerPerLineIndex;
        }

        // Returns the wager per line the current index points to
        public static int GetCurrentWagerPerLine()
        {
            var possibleLineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
            var i = 0;
            foreach (var item in possibleLineBets)
            {
                if (i == wagerPerLineIndex)
                {
                    // Line bet is a long narrowed to int; values above int range would not survive
                    // the cast.
                    return (int)item.value;
                }
                i++;
            }
            // 0 when the index is past the end of the unlock list.
            return 0;
        }

        public static int GetTotalLines()
        {
            return totalLines;
        }

        public static int GetSideWager()
        {
            return sideWager;
        }

        public static int GetWagerPerLineIndex()
        {
            return wagerPerLineIndex;
        }
    }
}
