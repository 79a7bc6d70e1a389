/*
 * Builds the server requests for a 30-line slot game and turns the finished replies into game
 * models. Each action gets or posts to a path from the base controller's GetPath and wraps the
 * request in a Transaction, typed by the expected reply. The matching Extract methods cast the
 * transaction back to read its Response. Spins, free spins and the hi-lo advance pass the
 * slot-game recovery handler, while the hi-lo acknowledgement and both pick calls pass null.
 */
namespace EvvaRel.Games.Frontier {

    using System;
    using System.Collections.Generic;

    
    using UnityEngine;

    
    using EvvaRel.Framework;
    using DorveRo.Network;
    using DorveRo.Network.Models.Games;
    using DorveRo.Network.Models.Games.Frontier;

    public class FrontierController : GameController {
        public override int NumPayLines {
            get {
                return 30;
            }
        }

        public FrontierController (string path) : base(path) {
        }

        public override Transaction GetMetaData () {
            RequestBuilder request = RequestBuilder.Get (GetPath ("state"));
            return new Transaction<GameStateDTO> (request, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
        }

        public override IGameModelsMetaData ExtractMetaData (Transaction transaction) {
            // The as-cast gives null for a transaction that GetMetaData did not create, so reading
            // Response then throws a NullReferenceException.
            return new MetaData ((transaction as Transaction<GameStateDTO>).Response);
        }

        public override Transaction SpinReel (int payLines, long wagerPerLine) {
            // CLP holds the total wager, the line count and the per-line wager. For example, 30
            // lines at 50 sends {1500, 30, 50}. A regular spin sends SO and FSRT empty.
            var req = new SpinReelRequestCLPFSRT {
                SO = new int[0],
                CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[0]
            };

            RequestBuilder request = RequestBuilder.Post (GetPath ("spin"), req);
            return new Transaction<ReelSpinDTO> (request, DotNetMobileServer.GetInstance ().RecoverForSlotGameAction, true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult (
            Transaction transaction) {
            return new SpinResult ((transaction as Transaction<ReelSpinDTO>).Response);
        }

        public override Transaction FreeSpin (int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals) {
            // FSRT lists the remaining free spins first and then the given totals. For example, 5
            // remaining with totals {3, 7} sends {5, 3, 7}.
            var stotals = new List<int> { freeSpinsRemaining };
            stotals.AddRange (freeSpinTotals);

            var req = new SpinReelRequestCLPFSRT {
                SO = new int[] { 2 },
                CLP = new long[] { wager, },
                FSRT = stotals.ToArray ()
            };
            RequestBuilder request = RequestBuilder.Post (GetPath ("spin"), req);
            return new Transaction<ReelSpinDTO> (request, DotNetMobileServer.GetInstance ().RecoverForSlotGameAction, true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult ExtractFreeSpinResult (Transaction transaction) {
            // Free spins return the same reel-spin reply, so they reuse the ordinary spin parsing.
            return ExtractSpinResult (transaction);
        }

        public Transaction<HiLoPlayResultDTO> HiLoAdvance (bool high) {
            var req = new HiLoAdvanceRequestDTO { High = high, };

            RequestBuilder request = RequestBuilder.Post (GetPath ("hiloadvance"), req);
            return new Transaction<HiLoPlayResultDTO> (request, DotNetMobileServer.GetInstance ().RecoverForSlotGameAction, true);
        }

        public Transaction HiLoAcknowledgeGameOver (int knownMoneyWon) {
            var req = new HiLoGameOverRequestDTO { KnownMoneyWon = knownMoneyWon, };

            RequestBuilder request = RequestBuilder.Post (GetPath ("hiloackgameover"), req);
            // The transaction is untyped, so no reply body is parsed for the acknowledgement.
            return new Transaction (request, null, true);
        }

        public Transaction MatchBonusPickA (int cardIndex) {
            var req = new PickGamePickRequestDTO { Index = cardIndex };

            RequestBuilder request = RequestBuilder.Post (GetPath ("pickgamepicka"), req);
            return new Transaction<PickAResponseDTO> (request, null, true);
        }

        /// <summary>
        /// Differs from pick A only in its endpoint and in expecting a PickBResponseDTO reply.
        /// </summary>
        public Transaction MatchBonusPickB (int cardIndex) {
            var req = new PickGamePickRequestDTO { Index = cardIndex };

            RequestBuilder request = RequestBuilder.Post (GetPath ("pickgamepickb"), req);
            return new Transaction<PickBResponseDTO> (request, null, true);
        }

    };

}
