/*
 * Builds the server requests for this slot game and turns their replies into game models. Each
 * request method creates a request for an endpoint under this game's path (state, spin, wheel
 * advance or pick complete). It wraps the request in a typed Transaction that has a recovery
 * handler. Each Extract method casts the finished transaction back to its typed form and wraps the
 * response. So an Extract call expects the transaction made by the matching request method.
 */
using System.Collections.Generic;

using DorveRo.Slots;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.PiratesCove;
using BonusGameResultDTO = DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO;

using EvvaRel.Framework;
using EvvaRel.Games.Generic;

namespace EvvaRel.Games.PiratesCove
{
    public class PiratesCoveController : GameController
    {
        public PiratesCoveController(string path) : base(path)
        {
        }

        public override int NumPayLines
        {
            // The game always reports 30 pay lines.
            get { return 30; }
        }

        public override Transaction GetMetaData()
        {
            var builder = RequestBuilder.Get(
                GetPath("state")
            );

            // Unlike the gameplay requests, the state request uses the startup routine as its
            // handler.
            return new Transaction<GameStateDTO>(
                builder,
                DorveRo.Slots.Bootstrap.Instance.StartUp,
                true
            );
        }

        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            // If the transaction is not the typed one from `GetMetaData`, the cast gives null and
            // reading `Response` throws.
            var gsTransaction = transaction as Transaction<GameStateDTO>;
            return new MetaData(gsTransaction.Response);
        }

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // For a normal spin, CLP carries the total bet, the line count and the per-line wager,
            // in that order. For example, 30 lines at 100 each gives {3000, 30, 100}. The
            // multiplication is done in long, because an int times a long is a long. SO and FSRT
            // are sent empty.
            var spinDTO = new SpinReelRequestCLPFSRT
            {
                SO = new int[] { },
                CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[] { }
            };

            var builder = RequestBuilder.Post(
                GetPath("spin"),
                spinDTO
            );

            return new Transaction<ReelSpinDTO>(
                builder,
                DotNetMobileServer.GetInstance().RecoverForSlotGameAction,
                true
            );
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            var spinTransaction = transaction as Transaction<ReelSpinDTO>;
            return new EvvaRel.Games.Generic.SpinResult(spinTransaction.Response);
        }

        /// <summary>
        /// A free spin sends SO {2}, a single-value CLP with the wager, and FSRT with the remaining
        /// count first, then the totals. For example, 5 remaining with totals {10, 3} gives {5, 10,
        /// 3}. A null `freeSpinTotals` makes `AddRange` throw.
        /// </summary>
        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            var freeSpinTotalList = new List<int>();
            freeSpinTotalList.Add(freeSpinsRemaining);
            freeSpinTotalList.AddRange(freeSpinTotals);

            var spinDTO = new SpinReelRequestCLPFSRT
            {
                SO = new int[] { 2 },
                CLP = new long[] { wager },
                FSRT = freeSpinTotalList.ToArray()
            };

            var builder = RequestBuilder.Post(
                GetPath("spin"),
                spinDTO
            );

            return new Transaction<ReelSpinDTO>(
                builder,
                DotNetMobileServer.GetInstance().RecoverForSlotGameAction,
                true
            );
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            // Free spin replies share the normal spin reply type, so the same extraction is
            // reused.
            return this.ExtractSpinResult(transaction);
        }


        /// <summary>
        /// Sends the wheel bonus state flags and the claim amount to the wheel advance endpoint;
        /// the reply type comes from the alias declared above.
        /// </summary>
        public Transaction<BonusGameResultDTO> WheelAdvance(bool justShowedChip, bool justShowedMultiplier, bool clear, decimal claim)
        {
            var wheelDTO = new WheelGameRequestDTO
            {
                JustShowedChip = justShowedChip,
                JustShowedMultiplier = justShowedMultiplier,
                Clear = clear,
                Claim = claim
            };

            var builder = RequestBuilder.Post(
                GetPath("wheeladvance"),
                wheelDTO
            );

            return new Transaction<BonusGameResultDTO>(
                builder,
                DotNetMobileServer.GetInstance().RecoverForSlotGameAction,
                true
            );
        }

        public Transaction<BonusGameResultDTO> PickComplete()
        {
            // An empty request body is enough; the endpoint itself signals that the pick game is
            // finished.
            var pickDTO = new PickGameRequestDTO();
            var builder = RequestBuilder.Post(
                GetPath("pickcomplete"),
                pickDTO
            );

            return new Transaction<BonusGameResultDTO>(
                builder,
                DotNetMobileServer.GetInstance().RecoverForSlotGameAction,
                true
            );
        }
    }
}
