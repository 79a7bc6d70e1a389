/*
 * Chains, across several reel sets shown side by side, a column lock that holds the same column in
 * each set, and drives lock animations. Each time a reel finishes stopping, the column lock arrays
 * from the symbol transfer model are read. The first reel of a column group to stop records the
 * other reels in that group. For that first reel, every locked strategy's OnReelStop runs with the
 * group and a symbol sprite. Only after that is the base stop callback called. StartSpin clears
 * both lock maps, so each spin builds its groups again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace GameEngine2.Strategies
{
    public class MultiSlotsReelSetStrategy : ReelSetStrategy
    {
        /// <summary>
        /// Maps every reel in a registered lock group to the first element of its column lock
        /// array, which is used as the symbol id for the sprite lookup.
        /// </summary>
        protected Dictionary<int, int> reelLockIndexToSymbolID = new Dictionary<int, int>();
        /// <summary>
        /// Keyed only by the first stopping reel of a group; the value lists the same column in the
        /// other games that have a non-empty lock array.
        /// </summary>
        protected Dictionary<int, List<int>> reelLockIndexToLockReels = new Dictionary<int, List<int>>();
        /// <summary>
        /// Number of games the reel list is split into; the reel count divided by this gives the
        /// reels per game.
        /// </summary>
        protected int totalGamesDisplayed = 4;
        protected List<AMultiSlotsReelsLockedStrategy> reelsLockedStrategies = new List<AMultiSlotsReelsLockedStrategy>();

        public MultiSlotsReelSetStrategy()
        {
        }

        public override IEnumerator Init()
        {
            // Locked strategies are given the reel list before base.Init runs, one after another.
            foreach (AMultiSlotsReelsLockedStrategy strategy in ReelsLockedStrategies)
            {
                yield return StartCoroutine(strategy.Init(slotReelStrategies));
            }
            yield return StartCoroutine(base.Init());
        }

        protected void RegisterReelSetReelLock(int reelIndex)
        {
            // ColumnLocks is indexed by reel index; a null or empty entry means that reel is not
            // locked.
            int[][] lockedReels = GetLockedReels();
            if (lockedReels != null && lockedReels[reelIndex] != null)
            {
                int[] lockedReelArray = lockedReels[reelIndex];
                if (lockedReelArray.Length == 0)
                {
                    return;
                }
                else if (IsReelLockActive(reelIndex))
                {
                    int succeedingReelIndex = 0;
                    // Example: 20 reels and 4 games give 5 reels per game. Reel 2 checks 2, 7, 12
                    // and 17, skips itself, and keeps those with non-empty lock arrays. Reel 7
                    // checks 7, 12, 17 and 22, and the bounds check skips 22.
                    int numReelsPerGame = SlotReelStrategies.Count / TotalGamesDisplayed;
                    List<int> succeedingReelIndices = new List<int>();
                    reelLockIndexToSymbolID[reelIndex] = lockedReelArray[0];
                    
                    for (int i = 0; i < TotalGamesDisplayed; i++)
                    {
                        succeedingReelIndex = reelIndex + (i * numReelsPerGame);
                        if (reelIndex == succeedingReelIndex)
                        {
                            continue;
                        }
                        else if (succeedingReelIndex < lockedReels.Length)
                        {
                            int[] succeedingLockedReelArray = lockedReels[succeedingReelIndex];
                            if (succeedingLockedReelArray != null && succeedingLockedReelArray.Length > 0)
                            {
                                succeedingReelIndices.Add(succeedingReelIndex);
                                reelLockIndexToSymbolID[succeedingReelIndex] = succeedingLockedReelArray[0];
                            }
                        }
                    }
                    // Stored even when empty, so this reel still counts as the key of a group and
                    // OnReelStop still runs for it.
                    reelLockIndexToLockReels[reelIndex] = succeedingReelIndices;
                }

            }
        }

        /// <summary>
        /// True only when the reel appears in no registered group, either as a key or as a
        /// succeeding reel.
        /// </summary>
        protected bool IsReelLockActive(int reelIndex)
        {
            foreach (KeyValuePair<int, List<int>> kvp in reelLockIndexToLockReels)
            {
                if ((kvp.Key == reelIndex) || kvp.Value.Contains(reelIndex))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns null when the game model holds no SymbolTransferModelStrategy;
        /// RegisterReelSetReelLock then does nothing.
        /// </summary>
        protected int[][] GetLockedReels()
        {
            GameEngine2.ModelStrategies.SymbolTransferModelStrategy symbolTransferModelStrategy = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GameEngine2.ModelStrategies.SymbolTransferModelStrategy>(string.Empty, string.Empty, true);
            if (symbolTransferModelStrategy != null)
            {
                return symbolTransferModelStrategy.ColumnLocks;
            }
            return null;
        }

        protected IEnumerator WaitForReelStopCompletion(ASlotReelStrategy slotReel)
        {
            // Registering here, one stop at a time, means the first reel of a column to stop
            // becomes the group key.
            RegisterReelSetReelLock(slotReel.ReelIndex);
            if (reelLockIndexToLockReels.ContainsKey(slotReel.ReelIndex))
            {
                foreach (AMultiSlotsReelsLockedStrategy strategy in ReelsLockedStrategies)
                {
                    // The first symbol on the reel is used only as a lookup source for the sprite.
                    // If the reel has no symbols or no sprite is found, the strategy is skipped.
                    if (slotReel.SlotSymbolStrategies.Count > 0 && reelLockIndexToSymbolID.ContainsKey(slotReel.ReelIndex))
                    {
                        ASlotSymbolStrategy symbol = slotReel.SlotSymbolStrategies[0];
                        Sprite sprite = GetSymbolSpriteFromID(symbol, reelLockIndexToSymbolID[slotReel.ReelIndex]);
                        if (sprite != null)
                        {
                            yield return StartCoroutine(strategy.OnReelStop(slotReel.ReelIndex, reelLockIndexToLockReels[slotReel.ReelIndex], sprite));
                        }
                    }
                }
            }
            // The base completion runs only after every OnReelStop coroutine has finished, so the
            // base handling of this reel's stop waits for the lock animation.
            base.ReelStoppedCompleteCallback(slotReel);

            yield break;
        }

        /// <summary>
        /// Looks at the direct children of the symbol object and takes the sprite of the first
        /// child whose name matches the name for the id. It returns null if no child matches or the
        /// matching child has no SpriteRenderer.
        /// </summary>
        protected Sprite GetSymbolSpriteFromID(ASlotSymbolStrategy slotSymbol, int symbolID)
        {
            Sprite spriteFound = null;
            if (slotSymbol != null)
            {   
                string symbolName = slotSymbol.GetSymbolName(symbolID);
                foreach(Transform transform in slotSymbol.SlotSymbolObject.transform)
                {
                    if (symbolName.CompareTo(transform.gameObject.name) == 0)
                    {
                        SpriteRenderer spriteRenderer = transform.gameObject.GetComponent<SpriteRenderer>();
                        if (spriteRenderer != null)
                        {
                            spriteFound = spriteRenderer.sprite;
                        }
                        break;
                    }
                }
            }
            
            return spriteFound;
        }
        
        public int TotalGamesDisplayed
        {
            get
            {
                return totalGamesDisplayed;
            }
            set
            {
                totalGamesDisplayed = value;
            }
        }

        public List<AMultiSlotsReelsLockedStrategy> ReelsLockedStrategies
        {
            get
            {
                return reelsLockedStrategies;
            }
            set
            {
                reelsLockedStrategies = value;
            }
        }

        public override IEnumerator StartSpin()
        {
            // Must be cleared before a new spin; otherwise IsReelLockActive would still report the
            // old groups and no new locks would register.
            reelLockIndexToLockReels.Clear();
            reelLockIndexToSymbolID.Clear();
            foreach (AMultiSlotsReelsLockedStrategy strategy in ReelsLockedStrategies)
            {
                yield return StartCoroutine(strategy.OnStartSpin());
            }
            yield return StartCoroutine(base.StartSpin());
        }

        public override IEnumerator StopSpin()
        {
            // The base stop finishes before the locked strategies are told the spin stopped.
            yield return StartCoroutine(base.StopSpin());
            foreach (AMultiSlotsReelsLockedStrategy strategy in ReelsLockedStrategies)
            {
                yield return StartCoroutine(strategy.OnStopSpin());
            }
        }

        /// <summary>
        /// Returns at once; the base completion for this reel is deferred to
        /// WaitForReelStopCompletion.
        /// </summary>
        public override void ReelStoppedCompleteCallback(ASlotReelStrategy slotReel)
        {
            StartCoroutine(WaitForReelStopCompletion(slotReel));
        }
    }
}
