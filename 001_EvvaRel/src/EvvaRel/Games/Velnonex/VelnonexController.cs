/*
 * Sends Velnonex game requests to paths under this controller. Each action wraps its request in a
 * typed Transaction, and the matching Extract method later turns that transaction's response into
 * a client model. State, paid spin, free spin and spin-til-win spin each use their own path and
 * DTO type.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games;

namespace EvvaRel.Games.Velnonex
{
    public class VelnonexController : GameController
    {

        public VelnonexController(string path) : base(path)
        {
        }

        /// <summary>
        /// Fixed at 50, the same as MetaData.NUM_PAYLINES and the size of its payline table.
        /// </summary>
        public override int NumPayLines
        {
            get { return 50; }
        }

        public override Transaction GetMetaData()
        {
            RequestBuilder request = RequestBuilder.Get(GetPath("state"));
            return new Transaction<DorveRo.Network.Models.Games.Galba.GameStateDTO>(request, DorveRo.Slots.Bootstrap.Instance.StartUp);
        }

        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            // Expects the transaction from GetMetaData. Any other transaction type makes the 'as'
            // cast null, and reading Response then throws.
            return new MetaData((transaction as Transaction<DorveRo.Network.Models.Games.Galba.GameStateDTO>).Response);
        }

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // CLP holds the total wager, the line count and the per-line wager. With 50 lines at
            // 100 per line it is {5000, 50, 100}. The product is computed as a long because
            // wagerPerLine is a long.
            SpinReelRequestCLPFSRT request = new SpinReelRequestCLPFSRT()
            {
                SO = new int[0],
                CLP = new long[3] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[0]
            };
            RequestBuilder builder = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("spin"), request);
            // Uses the server's slot game recovery delegate, as FreeSpin and SpinTilWinSpin do.
            return new Transaction<DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Paid>(builder, new Transaction.CustomRecoveryDelegate(DotNetMobileServer.GetInstance().RecoverForSlotGameAction));
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Paid>).Response);
        }

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT is the remaining count followed by every entry of freeSpinTotals. So 3
            // remaining with totals {10} sends {3, 10}. A null freeSpinTotals makes AddRange
            // throw.
            var args = new List<int>() { freeSpinsRemaining };
            args.AddRange(freeSpinTotals);

            // Unlike a paid spin, CLP holds only the single wager value.
            SpinReelRequestCLPFSRT request = new SpinReelRequestCLPFSRT()
            {
                SO = new int[] { 2 },
                CLP = new long[1] { wager },
                FSRT = args.ToArray()
            };
            RequestBuilder builder = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("freespin"), request);
            return new Transaction<DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Free>(builder, new Transaction.CustomRecoveryDelegate(DotNetMobileServer.GetInstance().RecoverForSlotGameAction));
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            return new FreeSpinResult((transaction as Transaction<DorveRo.Network.Models.Games.Galba.ReelSpinDTO_Free>).Response);
        }

        /// <summary>
        /// Posts with no request body. The response carries the SpinsEnd value that SpinResult's
        /// spin-til-win builder reads.
        /// </summary>
        public Transaction<DorveRo.Network.Models.Games.Galba.SpinTilWinSpinResultDTO> SpinTilWinSpin()
        {
            var builder = RequestBuilder.Post(GetPath("SpinTilWinSpin"));
            return new Transaction<DorveRo.Network.Models.Games.Galba.SpinTilWinSpinResultDTO>(builder,
                new Transaction.CustomRecoveryDelegate(DotNetMobileServer.GetInstance().RecoverForSlotGameAction));
        }

    }
}
