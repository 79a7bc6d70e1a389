/*
 * A spin result is built from a free-spin DTO, and its component list always holds one
 * InstantFreeSpinsSpinResult, so a type lookup for that component succeeds. The constructor copies
 * reel layouts, padding, PLW and events from the DTO. If the DTO is null, it logs a warning and
 * leaves them null. TotalPayout reads the credit total for ReelSpin from Common's balances, but
 * only when PLW has entries. CheckExtraFreeSpins adds up the spins of every instant trigger
 * package and keeps IndicatorReels from the last package it visits.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.Beanstalk;
using DorveRo.Network;

namespace EvvaRel.Games.Beanstalk
{   /* FreeSpinResult is a spin result that actually only has a free spin. 
    * This is used when a reelspin has one instant free spin. */
    public class FreeSpinResult : ISpinResult
    {
        public FreeSpinResult(ReelSpinDTO_Free reelSpinDtoFree)
        {
            // The component list is built before the null check, so it exists even when the DTO is
            // missing.
            BonusComponents = new List<ISlotsModelComponent> {new InstantFreeSpinsSpinResult()};

            if (reelSpinDtoFree == null)
            {
                // Only a warning is logged. Common, PLW and the reel arrays stay null, and the
                // payout and reel getters rely on them.
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",
                    typeof(ReelSpinDTO_Free), GetType()));
            }
            else
            {
                Common = reelSpinDtoFree.Common;
                SpinResultPaddingBefore = reelSpinDtoFree.SpinResultPaddingBefore;
                SpinResultPaddingAfter = reelSpinDtoFree.SpinResultPaddingAfter;
                ReelsBySymbolIndexUnderlying = reelSpinDtoFree.ReelsBySymbolIndexUnderlying;
                PerReelRowIndicesForOverlay = reelSpinDtoFree.PerReelRowIndicesForOverlay;
                PLW = reelSpinDtoFree.PLW;
                ReelSpinEvents = reelSpinDtoFree.ReelSpinEvents;
            }
        }

        public Common Common { get; protected set; }

        public int[][] SpinResultPaddingBefore { get; protected set; }
        public int[][] SpinResultPaddingAfter { get; protected set; }
        public int[][] ReelsBySymbolIndexUnderlying { get; protected set; }
        public int[][] PerReelRowIndicesForOverlay { get; protected set; }
        public long[] PLW { get; protected set; }

        /// <summary>
        /// An empty PLW returns 0 without reading balances. Otherwise the result is the credit
        /// delta total for reason ReelSpin, cast to long.
        /// </summary>
        public long TotalPayout
        {
            get
            {
                if (PLW.Length > 0)
                {
                    return (long)Common.Balances.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.ReelSpin);
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// This returns the same array as ReelsBySymbolIndexUnderlying, not a copy.
        /// </summary>
        public int[][] ReelsBySymbolIndex
        {
            get { return ReelsBySymbolIndexUnderlying; }
        }

        // ISpinResult 

        public IList<ISlotsModelComponent> BonusComponents { get; protected set; }

        /// <summary>
        /// Returns the first component that is a T, or default(T) when none matches. Here the list
        /// holds only the instant free-spin component.
        /// </summary>
        public T getComponent<T> () where T : ISlotsModelComponent
        {
            foreach (ISlotsModelComponent component in BonusComponents) {
                if (component is T) {
                    return (T) component;
                }
            }
            return default(T);
        }
        public virtual bool ShouldTriggerCommonEvents
        {
            get { return true; }
        }   
 
        
        public ReelSpinEventDTO_Free[] ReelSpinEvents { get; protected set; }

        /// <summary>
        /// Packages of 3 and 5 spins across the events give 8. IndicatorReels then comes from the
        /// 5-spin package, because each package overwrites it.
        /// </summary>
        public int CheckExtraFreeSpins()
        {   int result = 0;
        	
            if (ReelSpinEvents != null && ReelSpinEvents.Length > 0) {
                foreach (ReelSpinEventDTO_Free reelSpinEvent in ReelSpinEvents) {
                    if (reelSpinEvent.FreeSpinsTriggerInstant != null &&
                        reelSpinEvent.FreeSpinsTriggerInstant.Length > 0) {
                        foreach (FreeSpinPackageDTO freeSpinPackage in reelSpinEvent.FreeSpinsTriggerInstant) {
                            result += freeSpinPackage.NumFreeSpins;
                           
                            IndicatorReels = freeSpinPackage.IndicatorReels;
                    		
                        }
                    }
                }
            }
            return result;
        }
        
          /// <summary>
          /// Only CheckExtraFreeSpins writes this. It stays null until a call finds at least one
          /// package.
          /// </summary>
          public int[] IndicatorReels {
          	get; private set;
          }
        
    }
}
