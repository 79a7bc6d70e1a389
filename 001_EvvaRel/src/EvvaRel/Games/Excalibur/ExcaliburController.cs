/*
 * Builds the server requests for a 30-line slot game and turns the responses into models. It
 * covers the state fetch, paid and free spins, and the wheel and pick bonus actions. Each request
 * method returns a Transaction paired with a recovery handler. Each Extract method expects the
 * transaction made by its matching request method, since it casts with as and then reads Response.
 */
using System.Linq;
using System.Collections.Generic;

using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;

using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_001;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_001;

namespace EvvaRel.Games.Excalibur
{
    public class ExcaliburController : GameController
    {
        public ExcaliburController(string path) : base(path)
        {
        }

        public override int NumPayLines
        {
            get { return 30; }
        }

        public override DorveRo.Network.Transaction GetMetaData()
        {
            var request = RequestBuilder.Get(GetPath("state"));
            // The state fetch recovers through the bootstrap StartUp handler. Every game action
            // below uses RecoverForSlotGameAction instead.
            return new Transaction<GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>>(request, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
        }

        public override IGameModelsMetaData ExtractMetaData(DorveRo.Network.Transaction transaction)
        {
            // If the transaction was not built by GetMetaData, the as cast gives null and reading
            // Response throws.
            return new MetaData((transaction as Transaction<GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>>).Response);
        }

        public override DorveRo.Network.Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // SO and FSRT go out empty for a paid spin, while FreeSpin fills both.
            var soList = new int[0];
            // CLP carries the total bet, the line count and the per-line bet, so 30 lines at 100
            // per line sends {3000, 30, 100}. payLines is widened to long before multiplying, so
            // the total cannot overflow int.
            var body = new SpinReelRequestCLPFSRT()
            {
                SO = soList,
                CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[0]
            };
            var request = RequestBuilder.Post(GetPath("spin"), body);
            return new Transaction<ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO>>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(DorveRo.Network.Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO>>).Response);
        }

        public override DorveRo.Network.Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // The remaining count goes first, then the totals in order, so 5 remaining with totals
            // {10, 3} sends {5, 10, 3}. CLP here holds only the wager.
            var freeSpins = new List<int> { freeSpinsRemaining };
            freeSpins.AddRange(freeSpinTotals);

            var body = new SpinReelRequestCLPFSRT()
            {
                SO = new[] {2},
                CLP = new long[] { wager },
                FSRT = freeSpins.ToArray()
            };
            var request = RequestBuilder.Post(GetPath("spin"), body);
            return new Transaction<ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO>>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override ISpinResult ExtractFreeSpinResult(DorveRo.Network.Transaction transaction)
        {
            // Free spins share the spin response type, so the paid-spin extraction is reused.
            return ExtractSpinResult(transaction);
        }

        public Transaction<BonusGameResultDTO> WheelBonusSpin(int numAdvance, bool justShowedChipWheel, bool justShowedMultiplierWheel, bool clear, decimal claim)
        {
            var body = new WheelGameRequestDTO()
            {
                NumAdvance = numAdvance,
                Clear = clear,
                Claim = claim
            };
            var request = RequestBuilder.Post(GetPath("wheeladvance"), body);
            return new Transaction<BonusGameResultDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public Transaction<BonusGameResultDTO> WheelBonusClear(decimal claim)
        {
            // Posts to the same wheeladvance path as WheelBonusSpin with Clear set, leaving
            // NumAdvance at its default.
            var body = new WheelGameRequestDTO()
            {
                Clear = true,
                Claim = claim
            };
            var request = RequestBuilder.Post(GetPath("wheeladvance"), body);
            return new Transaction<BonusGameResultDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public Transaction<BonusGameResultDTO> PickBonusPick(int[] pickIDs, int[] multiplierPickIDs, bool clear, decimal claim)
        {
            // Chip picks and multiplier picks are sent as separate arrays in one request.
            var body = new PickGameRequestDTO()
            {
                ChipPickIDs = pickIDs,
                MultiplierPickIDs = multiplierPickIDs,
                Clear = clear,
                Claim = claim
            };
            var request = RequestBuilder.Post(GetPath("pick"), body);
            return new Transaction<BonusGameResultDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }
    }
}
