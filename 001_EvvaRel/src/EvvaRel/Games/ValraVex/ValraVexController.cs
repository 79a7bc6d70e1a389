/*
 * Builds the server requests for this game and turns their responses into models. Each request
 * method returns a Transaction typed to its response DTO, and each Extract method casts the
 * transaction back to that same type. A transaction must therefore be passed to the Extract method
 * that matches the call that made it. The state request is given Bootstrap's StartUp as its
 * handler, while spin, free-spin, wheel and end-game requests are given RecoverForSlotGameAction.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.ValraVex;
using DorveRo.Slots;



namespace EvvaRel.Games.ValraVex
{
    public class ValraVexController : GameController
    {
        /// <summary>
        /// Fixed at 40, matching MetaData.NUM_PAYLINES and its payline table.
        /// </summary>
        public override int NumPayLines { get { return 40; } }

        public ValraVexController(string path)
            : base(path)
        {
        }

        public override Transaction GetMetaData()
        {
            RequestBuilder builder = RequestBuilder.Get(GetPath("state"));
            return new Transaction<GameStateDTO>(builder, Bootstrap.Instance.StartUp, true);
        }

        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            // If the transaction is not a Transaction<GameStateDTO>, the as-cast gives null and
            // reading Response throws.
            return new MetaData((transaction as Transaction<GameStateDTO>).Response);
        }

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {   
            // CLP carries the total bet, then the line count, then the per-line wager. For
            // example, 40 lines at 25 per line sends {1000, 40, 25}. The int-by-long product is
            // computed as a long. SO and FSRT go out empty for a paid spin.
            SpinReelRequestCLPFSRT req = new SpinReelRequestCLPFSRT
            {
                SO = new int[0],
                CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[0]
            };

            RequestBuilder request = RequestBuilder.Post(GetPath("spin"), req);
            return new Transaction<ReelSpinDTO_Paid>(request,DotNetMobileServer.GetInstance().RecoverForSlotGameAction,true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<ReelSpinDTO_Paid>).Response);
        }

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining,int[] freeSpinTotals)
        {
            // FSRT lists the remaining free spins first and the totals after them. For example, 5
            // remaining with totals {10, 8} sends {5, 10, 8}. CLP holds only the single wager.
            List<int> fsLeftAndRest = new List<int>() {freeSpinsRemaining};
            fsLeftAndRest.AddRange(freeSpinTotals);
            SpinReelRequestCLPFSRT req = new SpinReelRequestCLPFSRT
            {
                SO = new int[] { 2 },
                CLP = new long[] { wager },
                FSRT = fsLeftAndRest.ToArray()
            };

            RequestBuilder request = RequestBuilder.Post(GetPath("FreeSpin"), req);
            return new Transaction<ReelSpinDTO_Free>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }



        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            return
                new SpinResult(
                    (transaction as Transaction<ReelSpinDTO_Free>).Response);
        }

        public Transaction<WheelGameAdvanceResponseDTO> WheelBonusSpin(bool acknowledgeGameEndingSpin,int advanceWheel,bool claim ,bool clear)
        {
            WheelGameAdvanceRequestDTO advanceRequest = new WheelGameAdvanceRequestDTO { AcknowledgeGameEndingSpin = acknowledgeGameEndingSpin,AdvanceWheel = advanceWheel,ClaimMoney = claim,Clear = clear};
            RequestBuilder request = RequestBuilder.Post(GetPath("WheelAdvance"), advanceRequest);
            return new Transaction<WheelGameAdvanceResponseDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public Transaction<AckEndGameResponseDTO> GameOverTransaction()
        {
            // Posts with no request body.
            RequestBuilder request = RequestBuilder.Post(GetPath("AckEndGame"));
            return new Transaction<AckEndGameResponseDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }
    }
}
