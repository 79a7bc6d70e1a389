/*
 * Builds the server requests for this 30-line slot game and turns their responses into game
 * models: the state fetch, paid and free spins, and two bonus-round actions (wheel advance and
 * pick). Each request method sends to a relative path resolved by GetPath and returns a
 * Transaction typed to the response it expects. An Extract method must get the transaction made by
 * its matching request method, because it casts the transaction back to that typed form and wraps
 * its Response in a model object. The bonus actions return the typed transaction directly, so
 * callers read the BonusGameResultDTO themselves.
 */
using EvvaRel.Framework;
using EvvaRel.Games.Generic;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.MonsterManiacs;
using DorveRo.Slots;
using BonusGameResultDTO = DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.MonsterManiacs
{
    public class MonsterManiacsController : GameController
    {
        public MonsterManiacsController(string path) : base(path)
        {
        }


        /// <summary>
        /// Constant for this game; nothing here reads it from server state or config.
        /// </summary>
        public override int NumPayLines
        {
            get { return 30; }
        }

        public override Transaction GetMetaData()
        {
            RequestBuilder request = RequestBuilder.Get(GetPath("state"));
            // The state fetch is the one request here handed Bootstrap's StartUp; the other four
            // requests all pass the slot-game recovery handler RecoverForSlotGameAction.
            return new Transaction<GameStateDTO>(request, DorveRo.Slots.Bootstrap.Instance.StartUp);
        }

        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            // The cast throws InvalidCastException if the transaction did not come from
            // GetMetaData.
            GameStateDTO stateResponse = ((Transaction<GameStateDTO>)transaction).Response;
            return new MetaData(stateResponse);
        }

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // A paid spin sends CLP as total bet, line count and per-line bet: 30 lines at 100 per
            // line gives {3000, 30, 100}. SO and FSRT stay empty.
            var body = new SpinReelRequestCLPFSRT()
            {
                SO = new int[0],
                CLP = new[]
                  {
                      payLines * wagerPerLine,
                      payLines,
                      wagerPerLine,
                  },
                FSRT = new int[0]
            };
            RequestBuilder request = RequestBuilder.Post(GetPath("spin"), body);
            return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
        }


        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            ReelSpinDTO spinResponse = ((Transaction<ReelSpinDTO>)transaction).Response;
            return new Generic.SpinResult(spinResponse);
        }

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT lists the remaining count first, then the totals in order: 5 remaining with
            // totals {10, 3} sends {5, 10, 3}.
            List<int> freeSpinsList = new List<int>() { freeSpinsRemaining };
            freeSpinsList.AddRange(freeSpinTotals);

            // Unlike a paid spin, SO holds the single value 2 and CLP holds only the wager as
            // given. The request still goes to the spin path and is read as a ReelSpinDTO.
            var spinRequest = new SpinReelRequestCLPFSRT()
            {
                SO = new int[]
                {
                    2
                },
                CLP = new[]
                {
                   wager
                },
                FSRT = freeSpinsList.ToArray()
            };
            RequestBuilder request = RequestBuilder.Post(GetPath("spin"), spinRequest);
            return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            // response is identical, just recall normal parser
            return ExtractSpinResult(transaction);
        }

        public Transaction<BonusGameResultDTO> WheelAdvance(bool justShowedChip, bool justShowedMultiplier, bool clear, decimal claim)
        {
            DorveRo.Network.Models.Games.BonusGameModels.WG_13_002.WheelGameRequestDTO requestDTO = new DorveRo.Network.Models.Games.BonusGameModels.WG_13_002.WheelGameRequestDTO()
            {
                JustShowedChip = justShowedChip,
                JustShowedMultiplier = justShowedMultiplier,
                Clear = clear,
                Claim = claim
            };
            // The flags and the claim amount are posted to the wheeladvance path unchanged.
            RequestBuilder request = RequestBuilder.Post(GetPath("wheeladvance"), requestDTO);
            return new Transaction<BonusGameResultDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
        }

        public Transaction<BonusGameResultDTO> PickGamePick(int[] picks, bool clear, decimal claim)
        {
            PickGameRequestDTO requestDTO = new PickGameRequestDTO
            {
                Picks = picks,
                Clear = clear,
                Claim = claim,
            };

            // The chosen pick indices go out as given, together with the clear flag and claim
            // amount.
            RequestBuilder request = RequestBuilder.Post(GetPath("pick"), requestDTO);
            return new Transaction<BonusGameResultDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
        }
    }
}
