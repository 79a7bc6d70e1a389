using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Nero;
using DorveRo.Slots;

namespace EvvaRel.Games.SheerluckHound
{
    public class SheerluckHoundController : GameController
    {
        /// <summary>
        /// Server requests and response extraction for this game, with forty paylines.
        /// </summary>
        public SheerluckHoundController(string path) : base(path) { }

        /// <summary>
        /// The number of paylines available in this game.
        /// </summary>
        public override int NumPayLines { get { return 40; } }

        /// <summary>
        /// Gets the request for meta data retrieval (the initial state of game).
        /// </summary>
        /// <returns> A transaction containing the request to get the meta data </returns>
        public override Transaction GetMetaData()
        {
            // Construct server request
            var request = RequestBuilder.Get(GetPath("state"));

            // Construct transaction
            var transaction = new Transaction<GameStateDTO>(request, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
            return transaction;
        }

        /// <summary>
        /// Given the transaction, extract the dtos and build the corresponding model objects.
        /// </summary>
        /// <param name="transaction">The initial transaction. </param>
        /// <returns>The meta data model objects. </returns>
        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            return new MetaData((transaction as Transaction<GameStateDTO>).Response);
        }
        
        /// <summary>
        /// Gets the request for spinning a regular reel.
        /// </summary>
        /// <returns> A transaction containing the request to spin a reel. </returns>
        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // CLP is ordered as total wager, line count, then wager per line. For example, 40
            // lines at 250 per line gives {10000, 40, 250}. The int product is widened to long
            // only after it is computed.
            var requestBody = new SpinReelRequestCLPFSRT
            {
                SO = new int[0],
                CLP = new[]
                {
                    payLines * wagerPerLine,
                    // total wager
                    payLines,
                    // NumPaylines
                    wagerPerLine,
                },
                FSRT = new int[0]
            };

            var request = RequestBuilder.Post(GetPath("spin"), requestBody);
            var transaction = new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
            return transaction;
        }

        /// <summary>
        /// Given the transaction, extract the dtos and build the corresponding model objects.
        /// </summary>
        /// <returns>The spin result model object.</returns>
        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<ReelSpinDTO>).Response);
        }


        /// <summary>
        /// Gets the request for spinning a free spin reel.
        /// </summary>
        /// <returns> A transaction containing the request to spin a free spin reel. </returns>
        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT starts with the spins remaining, followed by the totals. For example, 5
            // remaining with totals {10} gives {5, 10}.
            var freespinsArray = new List<int> { freeSpinsRemaining };
            freespinsArray.AddRange(freeSpinTotals);
            // Unlike the base spin, CLP here holds only the wager.
            var requestBody = new SpinReelRequestCLPFSRT
            {
                SO = new int[0],
                CLP = new[]
                {
                    wager,
                },
                FSRT = freespinsArray.ToArray()
            };

            var request = RequestBuilder.Post(GetPath("freespin"), requestBody);
            var transaction = new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
            return transaction;
        }
        /// <summary>
        /// Given the transaction, extract the dtos and build the corresponding model objects.
        /// </summary>
        /// <returns>The free ispin result model object.</returns>
        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            // Free spins use the same DTO as regular spins, so the same extraction applies.
            return ExtractSpinResult(transaction);
        }

        /// <summary>
        /// Gets the request for pick transaction for Sherluck Hound.
        /// </summary>
        /// <returns> A transaction containing the request. </returns>
        public Transaction<PickToClaimChipsResponseDTO> PickBonusPick()
        {
            var request = RequestBuilder.Post(GetPath("PickGameClaimToChips"));

            var transaction = new Transaction<PickToClaimChipsResponseDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
            return transaction;
        }

        /// <summary>
        /// Gets the request for pick free spins for the Sherluck Hound free bonus pick.
        /// </summary>
        /// <returns> A transaction containing the request. </returns>
        public Transaction<FreeSpinPackageDTO> FreeSpinBonusPick()
        {
            var request = RequestBuilder.Post(GetPath("PickGameClaimToFreeSpins"));

            var transaction = new Transaction<FreeSpinPackageDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
            return transaction;
        }
    }
}
