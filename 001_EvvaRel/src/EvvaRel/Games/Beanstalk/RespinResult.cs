/*
 * A respin result is built from a respin DTO, whose reel data carries an extra nesting level per
 * reel (int[][][]). The padding and ReelsBySymbolIndex getters flatten that data by taking each
 * reel's first entry. The result has the same int[][] shape that FreeSpinResult exposes. The
 * component list always holds one RespinsSpinResult. TotalPayout takes the first credit delta from
 * Common's balances. CheckExtraJacks gathers the jacks of the first event's first respin trigger.
 * CheckExtraRespins turns those jacks into a respin count.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.Beanstalk;
using EvvaRel.Framework;

namespace EvvaRel.Games.Beanstalk
{
    public class RespinResult : ISpinResult
    {
        public RespinResult(ReelSpinDTO_Respin reelSpinDtoRespin)
        {
            // The component is added before the null check, so getComponent works even without a
            // DTO.
            BonusComponents = new List<ISlotsModelComponent> {new RespinsSpinResult()};

            if (reelSpinDtoRespin == null)
            {
                // Only a warning is logged. The nested arrays stay null, and the flattening
                // getters index into them.
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",
                    typeof(ReelSpinDTO_Respin), GetType()));
            } else {
                Common = reelSpinDtoRespin.Common;
                PReelIndex = reelSpinDtoRespin.PReelIndex;
                PSpinResultPaddingBefore = reelSpinDtoRespin.PSpinResultPaddingBefore;
                PSpinResultPaddingAfter = reelSpinDtoRespin.PSpinResultPaddingAfter;
                PReelsBySymbolIndex = reelSpinDtoRespin.PReelsBySymbolIndex;
                ReelIndexOfRisingJack = reelSpinDtoRespin.ReelIndexOfRisingJack;
                PLW = reelSpinDtoRespin.PLW;
                ReelSpinEvents = reelSpinDtoRespin.ReelSpinEvents;
            }
        }

        public Common Common { get; protected set; }

        public int[][] PReelIndex { get; protected set; }
        public int[][][] PSpinResultPaddingBefore { get; protected set; }
        public int[][][] PSpinResultPaddingAfter { get; protected set; }
        public int[][][] PReelsBySymbolIndex { get; protected set; }
        public int ReelIndexOfRisingJack { get; protected set; }
        public long[] PLW { get; protected set; }

        /// <summary>
        /// Uses the Amount of the first credit delta of any reason. With no credit delta, First
        /// throws. Any exception in the lookup is caught, logged, and gives 0. A null or empty
        /// Deltas list also gives 0.
        /// </summary>
        public long TotalPayout
        {
            get 
            {
                long payout = 0;
                if (Common.Balances.Deltas != null && Common.Balances.Deltas.Count > 0) {
                try { 
                    payout = (long)Common.Balances.Deltas
                        .Where(x => x.CurrencyType == DeltaCurrencyType.Credits).First().Amount;
                    } catch {
                        Trace.TraceWarning("No payout for this respin");
                        payout = 0;
                    }
                }
                return payout;
            }
        }

        /// <summary>
        /// This holds a single zero. The same instance is handed out for every empty reel by both
        /// padding getters, so writing into one of those results changes them all.
        /// </summary>
        private int[] zeros = new int[1];
        /// <summary>
        /// Each call builds a new outer array. For example, [[[1,2]], []] becomes [[1,2],[0]].
        /// Entries after a reel's first are dropped.
        /// </summary>
        public int[][] SpinResultPaddingBefore
        {
            get {
                int[][] result = new int[PSpinResultPaddingBefore.Length][];
                for (int i=0;i<PSpinResultPaddingBefore.Length; i++) {
                    if (PSpinResultPaddingBefore[i].Length == 0) {
                        result[i] = zeros;
                    } else {
                        result[i] = PSpinResultPaddingBefore[i][0];
                    }
                }
                return result;
            }
        }
        public int[][] SpinResultPaddingAfter
        {
            get {
                int[][] result = new int[PSpinResultPaddingAfter.Length][];
                for (int i=0;i<PSpinResultPaddingAfter.Length; i++) {
                    if (PSpinResultPaddingAfter[i].Length == 0) {
                        result[i] = zeros;
                    } else {
                        result[i] = PSpinResultPaddingAfter[i][0];
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Unlike the padding getters, an empty reel here becomes a zero-length array, not a single
        /// zero.
        /// </summary>
        public int[][] ReelsBySymbolIndex
        {
            get {
                int[][] result = new int[PReelsBySymbolIndex.Length][];
                int[] empty = new int[0];
                for (int i=0;i<PReelsBySymbolIndex.Length; i++) {
                    if (PReelsBySymbolIndex[i].Length > 0) {
                        result[i] = PReelsBySymbolIndex[i][0];
                    } else {
                        result[i] = empty;
                    }
                }
                return result;
            }
        }

        public ReelSpinEventDTO_Respin[] ReelSpinEvents { get; protected set; }

        /// <summary>
        /// Reads only the first event and that event's first trigger. LeftMost is always the first
        /// entry, followed by Others in their order.
        /// </summary>
        public List<JackStatusDTO> CheckExtraJacks()
        {
            List<JackStatusDTO> extraJacks = new List<JackStatusDTO>();
            if (ReelSpinEvents != null && ReelSpinEvents.Length > 0) {
                if (ReelSpinEvents[0].RespinTriggerInstant != null &&
                    ReelSpinEvents[0].RespinTriggerInstant.Length > 0) {
                    extraJacks.Add(ReelSpinEvents[0].RespinTriggerInstant[0].LeftMost);
                    if (ReelSpinEvents[0].RespinTriggerInstant[0].Others != null &&
                        ReelSpinEvents[0].RespinTriggerInstant[0].Others.Length>0) {
                        foreach (JackStatusDTO jack in ReelSpinEvents[0].RespinTriggerInstant[0].Others) {
                            extraJacks.Add(jack);
                        }
                    } 
                }
            }
            return extraJacks;
        }
        /// <summary>
        /// Each jack contributes RowIndex + 1. Jacks at rows 0 and 2 give 1 + 3 = 4, and no jacks
        /// give 0.
        /// </summary>
        public int CheckExtraRespins()
        {
            int result = 0;
            List<JackStatusDTO> extraJacks = CheckExtraJacks();
            if (extraJacks.Count > 0) {
                result = extraJacks.Select(x=>x.RowIndex+1).Sum();
            }
            return result;
        }

        // ISpinResult 
        public IList<ISlotsModelComponent> BonusComponents { get; protected set; }

        /// <summary>
        /// Returns the first component that is a T, or default(T). Only the respin component is
        /// present.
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
    }
}
