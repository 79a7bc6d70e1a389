/*
 * Builds the Mirage server requests: state fetch, paid spin, free spin, and the wheel and pick
 * bonus actions. Each request is wrapped in a Transaction typed to its response DTO, and the
 * matching Extract methods cast a completed Transaction back to that type to build Mirage models.
 * Paths come from GetPath with the action name, and every transaction except the state fetch uses
 * the server's slot-game recovery handler.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_002;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_002;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.Mirage
{
    public class MirageController : GameController
    {
        public MirageController(string path) : base(path)
        {
        }

        public override int NumPayLines
        {
            get
            {
                return MetaData.NUM_PAYLINES;
            }
        }

        /// <summary>
        /// The state fetch recovers through the bootstrap StartUp handler instead of the slot-game
        /// recovery used by the other actions.
        /// </summary>
        public override Transaction GetMetaData()
        {
            var builder = RequestBuilder.Get(GetPath("state"));
            return new Transaction<GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>>(builder, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
        }

        /// <summary>
        /// The cast must match the Transaction type built in GetMetaData; any other type casts to
        /// null, and reading Response then throws.
        /// </summary>
        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            return new MetaData((transaction as Transaction<GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO,CosmeticSupport>>).Response);
        }

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // CLP carries total bet, line count and per-line wager; for example, 30 lines at 100
            // sends {3000, 30, 100}. SO and FSRT stay empty for a paid spin.
            var ss = new SpinReelRequestCLPFSRT()
            {
                SO = new int[]{},
                CLP = new long[]{payLines * wagerPerLine, payLines, wagerPerLine},
                FSRT = new int[]{},
            };
            var builder = RequestBuilder.Post(GetPath("spin"), ss);
            return new Transaction<ReelSpinDTO<WheelMiniGameEntryDTO,PickMiniGameEntryDTO>>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<ReelSpinDTO<WheelMiniGameEntryDTO,PickMiniGameEntryDTO>>).Response);
        }

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT lists the remaining free-spin count first, followed by the totals; for example,
            // 5 remaining with totals {10, 3} sends {5, 10, 3}.
            var fsrt = new List<int>() { freeSpinsRemaining };
            fsrt.AddRange(freeSpinTotals);
            var ss = new SpinReelRequestCLPFSRT()
            {
                SO = new int[] { 2 },
                CLP = new long[] { wager },
                FSRT = fsrt.ToArray(),
            };
            var builder = RequestBuilder.Post(GetPath("spin"), ss);
            return new Transaction<ReelSpinDTO<WheelMiniGameEntryDTO,PickMiniGameEntryDTO>>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        /// <summary>
        /// Free spins come back as the same ReelSpinDTO, so parsing reuses ExtractSpinResult.
        /// </summary>
        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            return ExtractSpinResult(transaction);
        }

        #region Bonus

        /// <summary>
        /// Tells the wheeladvance path which wheels the client just displayed, together with the
        /// clear flag and claim amount.
        /// </summary>
        public Transaction<BonusGameResultDTO> WheelBonusSpin(bool justShowedChipWheel, bool justShowedMultiplierWheel, bool clear, decimal claim)
        {
            WheelGameRequestDTO wgd = new WheelGameRequestDTO()
            {
                JustShowedChip = justShowedChipWheel,
                JustShowedMultiplier = justShowedMultiplierWheel,
                Clear = clear,
                Claim = claim,
            };

            RequestBuilder builder = RequestBuilder.Post(GetPath("wheeladvance"), wgd);
            return new Transaction<BonusGameResultDTO>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        /// <summary>
        /// Sends the chosen pick IDs as Picks to the pick path, together with the clear flag and
        /// claim amount.
        /// </summary>
        public Transaction<BonusGameResultDTO> PickBonusPick(int[] pickIDs, bool clear, decimal claim)
        {
            PickGameRequestDTO pgr = new PickGameRequestDTO()
            {
                Picks = pickIDs,
                Clear = clear,
                Claim = claim,
            };

            RequestBuilder rb = RequestBuilder.Post(GetPath("pick"), pgr);
            return new Transaction<BonusGameResultDTO>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        #endregion
    }
}
