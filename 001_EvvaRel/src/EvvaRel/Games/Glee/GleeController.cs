/*
 * Builds the network transactions for the Glee slot game and turns their responses into the game's
 * own model types. Each request method has a matching Extract method: GetMetaData goes with
 * ExtractMetaData, SpinReel with ExtractSpinResult, and FreeSpin with ExtractFreeSpinResult. Each
 * Extract casts the transaction back to the exact generic Transaction type its request created, so
 * each pair must stay in step. Request paths come from GetPath with a short endpoint name. The
 * minigame and prize calls return typed transactions directly and have no extract step.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Glee;
using DorveRo.Slots;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Glee
{
    public class GleeController : GameController
    {
        public GleeController(string path)
            : base(path)
        {
        }

        #region IGameController

        /// <summary>
        /// Reports the fixed 30 lines from the Glee MetaData, which also sizes the payline table
        /// there.
        /// </summary>
        public override int NumPayLines { get { return MetaData.NUM_PAYLINES; } }

        //  Get MetaData
        public override Transaction GetMetaData()
        {
            RequestBuilder requestBuilder = RequestBuilder.Get(GetPath("state"));
            Transaction transaction = new Transaction<GameStateDTO>(requestBuilder, Bootstrap.Instance.StartUp, true);
            return transaction;
        }

        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            // Expects the transaction made by GetMetaData. A transaction of any other generic type
            // makes the 'as' cast null before Response is read.
            MetaData result = new MetaData((transaction as Transaction<GameStateDTO>).Response);
            return result;
        }

        //  Regular Spins
        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            SpinReelRequestCLPFSRT parameters;
            // CLP packs the total wager, the line count and the per-line wager in that order. For
            // example, 30 lines at 100 gives {3000, 30, 100}. SO and FSRT are sent empty for a
            // paid spin.
            parameters = new SpinReelRequestCLPFSRT
            {
                SO = new int[0],
                CLP = new[] {payLines*wagerPerLine, payLines, wagerPerLine},
                FSRT = new int[0]
            };
            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("spin"), parameters);

            // Paid and free spins use the slot-game recovery handler from DotNetMobileServer,
            // while the state, minigame and prize requests pass Bootstrap's StartUp instead.
            return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            SpinResult result = new SpinResult((transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>>).Response);
            return result;
        }

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT holds the remaining count followed by the totals. For example, 4 remaining with
            // totals {10, 5} gives {4, 10, 5}. freeSpinTotals must not be null, because AddRange
            // rejects null.
            List<int> freeSpinsRequestParameter = new List<int>();
            freeSpinsRequestParameter.Add(freeSpinsRemaining);
            freeSpinsRequestParameter.AddRange(freeSpinTotals);

            // Unlike SpinReel, CLP here holds only the wager, and SO flags the request as a free
            // spin. payLines is not sent.
            SpinReelRequestCLPFSRT parameters = new SpinReelRequestCLPFSRT
            {
                SO = new[] {(int) SpinOptions.FreeSpin},
                CLP = new[] {wager},
                FSRT = freeSpinsRequestParameter.ToArray()
            };
            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("freespin"), parameters);

            return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Free>>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            // Uses the free-spin SpinResult constructor, so the transaction must be the
            // ReelSpinEventDTO_Free one that FreeSpin creates.
            ISpinResult result = new SpinResult((transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Free>>).Response);
            return result;
        }

        #endregion //IGameController

        //  Mini Game Apis

        #region Minigame

        public Transaction<MusketeerAdvanceResultDTO> MusketeerAdvance(MusketeerGameRequestDTO musketeerGameRequestDto)
        {
            // Posts the caller's request DTO as is to the MusketeerAdvance endpoint.
            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("MusketeerAdvance"), musketeerGameRequestDto);
            return new Transaction<MusketeerAdvanceResultDTO>(requestBuilder, Bootstrap.Instance.StartUp, true);
        }

        #endregion //Minigame

        #region Critic's Prize

        public Transaction<CriticsPrizeAcknowledgeResultDTO> CriticsPrizeAcknowledge()
        {
            // This post sends no body.
            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("CriticsPrizeAcknowledge"));
            return new Transaction<CriticsPrizeAcknowledgeResultDTO>(requestBuilder, Bootstrap.Instance.StartUp, true);
        }
        #endregion
    }
}
