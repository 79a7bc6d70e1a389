/*
 * Turns ReelChef game actions into server Transactions and turns their responses into models. Each
 * request method posts to one endpoint under this controller's path, and each Extract method
 * expects the Transaction returned by the matching request. The `as` casts give null for any other
 * kind, and reading Response from null then throws. State loading uses the bootstrap start-up
 * handler as its second Transaction argument, and every other request passes the slot-game
 * recovery handler there.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.ReelChef;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Slots;

namespace EvvaRel.Games.ReelChef
{
    public class ReelChefController : GameController
    {
        public ReelChefController(string path)
            : base(path)
        {
        }

        public override int NumPayLines
        {
            get { return MetaData.NUM_PAYLINES; }
        }

        public override Transaction GetMetaData()
        {
            RequestBuilder requestBuilder = RequestBuilder.Get(GetPath("state"));
            return new Transaction<GameStateDTO>(requestBuilder, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
        }

        /// <summary>
        /// ExtractMetaData builds a MetaData, and that constructor registers it with GameManager as
        /// the current metadata.
        /// </summary>
        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            return new MetaData((transaction as Transaction<GameStateDTO>).Response);
        }

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // For paid spins CLP is [total wager, lines, wager per line]. For example, 30 lines at
            // 100 each send [3000, 30, 100]. The product is computed as long, so it can't overflow
            // int. SO and FSRT are sent empty.
            SpinReelRequestCLPFSRT content = new SpinReelRequestCLPFSRT()
            {
                SO = new int[] { },
                CLP = new[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[] { }
            };

            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("spin"), content);
            return new Transaction<ReelSpinDTO_Paid>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<ReelSpinDTO_Paid>).Response);
        }

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT is the remaining count followed by every entry of freeSpinTotals. For example,
            // 5 remaining with totals {10, 8} sends [5, 10, 8]. freeSpinTotals must not be null
            // because AddRange would throw.
            List<int> freeSpinRemaining = new List<int> { freeSpinsRemaining };
            freeSpinRemaining.AddRange(freeSpinTotals);
            // Free spins send SO = {2} and a CLP holding only the wager. This is unlike the
            // three-value CLP of a paid spin.
            SpinReelRequestCLPFSRT content = new SpinReelRequestCLPFSRT()
            {
                SO = new int[] { 2 },
                CLP = new[] { wager },
                FSRT = freeSpinRemaining.ToArray()
            };

            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("freespin"), content);
            return new Transaction<ReelSpinDTO_Free>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<ReelSpinDTO_Free>).Response);
        }

        /// <summary>
        /// Posts the player's free-spin selection string and answers with the free-spin package
        /// chosen.
        /// </summary>
        public Transaction<FreeSpinPackageDTO> selectChoice(string choice)
        {
            var request = new FreeSpinsChoiceRequest
            {
                Selection = choice,
            };

            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("selectfreespins"), request);
            return new Transaction<FreeSpinPackageDTO>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        /// <summary>
        /// WheelBonusSpin and WheelBonusClear post to the same "wheeladvance" endpoint. This one
        /// sets all three fields, and the clear variant leaves NumAdvance at its default of 0.
        /// </summary>
        public Transaction<BonusGameResultDTO> WheelBonusSpin(int numAdvance, bool clear, long claim)
        {
            var request = new WheelGameRequestDTO
            {
                NumAdvance = numAdvance,
                Clear = clear,
                Claim = claim,
            };

            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("wheeladvance"), request);
            return new Transaction<BonusGameResultDTO>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public Transaction<BonusGameResultDTO> WheelBonusClear(long claim)
        {
            var request = new WheelGameRequestDTO
            {
                Clear = true,
                Claim = claim
            };
            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("wheeladvance"), request);
            return new Transaction<BonusGameResultDTO>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        /// <summary>
        /// Sends the chosen pick ids along with the clear and claim flags. Here claim is a bool,
        /// while the wheel requests send a long amount.
        /// </summary>
        public Transaction<BonusGameResultDTO> PickBonusPick(int[] pickIDs, bool clear, bool claim)
        {
            var request = new PickGameRequestDTO
            {
                Picks = pickIDs,
                Claim = claim,
                Clear = clear
            };

            RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("pick"),request);
            return new Transaction<BonusGameResultDTO>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }
    }
}
