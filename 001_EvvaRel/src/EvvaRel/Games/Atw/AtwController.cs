/*
 * Builds the server requests for the Atw slot game as Transaction objects and turns their
 * completed responses back into game models. Each request method joins a route from GetPath with a
 * RequestBuilder and a recovery callback. Each Extract method casts the transaction back to the
 * generic type its request created, so GetMetaData pairs with ExtractMetaData, SpinReel with
 * ExtractSpinResult and FreeSpin with ExtractFreeSpinResult. State loading and hidden-object calls
 * recover through the bootstrap StartUp, while spins and rewind recover through
 * RecoverForSlotGameAction.
 */
using EvvaRel.Framework;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Atw;
using DorveRo.MyVegas.Mobile;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Atw
{
	public class AtwController : GameController
	{
        /// <summary>
        /// Fixed at 30, the same count as MetaData.NUM_PAYLINES and the number of rows in its
        /// PAYLINES table.
        /// </summary>
        public override int NumPayLines
		{
			get
			{
				return 30;
			}
		}

		public AtwController(string path) : base(path)
		{
		}

		public override Transaction GetMetaData()
		{
			var requestBuilder = RequestBuilder.Get(GetPath("state"));
			return new Transaction<GameStateDTO>(requestBuilder, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
		}

		public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
		{
			Transaction<GameStateDTO> response = transaction as Transaction<GameStateDTO>;
			// Expects the Transaction<GameStateDTO> made by GetMetaData; the MetaData constructor
			// also registers the new instance with GameManagerBase.
			return new MetaData(response.Response);
		}

		public override Transaction SpinReel(int payLines, long wagerPerLine)
		{
			// CLP carries the total wager, the line count and the per-line wager, in that order.
			// Int times long is computed as long, so 30 lines at 100 per line sends {3000, 30,
			// 100}.
			var requestDto = new SpinReelRequestCLPFSRT()
			{
				SO = new int[] { },
				CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[] { }
			};

            var requestBuilder = RequestBuilder.Post(GetPath("spin"), requestDto);
            return new Transaction<ReelSpinDTO>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
		{
            Transaction<ReelSpinDTO> response = transaction as Transaction<ReelSpinDTO>;
            return new SpinResult(response.Response);
		}

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT is the remaining count followed by freeSpinTotals in order, so 5 remaining with
            // totals {10, 3} sends {5, 10, 3}. freeSpinTotals must not be null, since
            // List.AddRange throws on null.
            var _freeSpinTotals = new System.Collections.Generic.List<int>();
            _freeSpinTotals.Add(freeSpinsRemaining);
            _freeSpinTotals.AddRange(freeSpinTotals);

            var requestDto = new SpinReelRequestCLPFSRT()
            {
                SO = new int[] { 2 },
                CLP = new long[] { wager },
                FSRT = _freeSpinTotals.ToArray()
            };

            var requestBuilder = RequestBuilder.Post(GetPath("FreeSpin"), requestDto);
            return new Transaction<FreeReelSpinDTO>(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            Transaction<FreeReelSpinDTO> response = transaction as Transaction<FreeReelSpinDTO>;
            return new SpinResult(response.Response);
        }

        /// <summary>
        /// Posts the found-object count and the days remaining; State.ApplyHogBonusCompletion takes
        /// this response type and turns its free spins into a package.
        /// </summary>
        public Transaction<HiddenObjectGameCompleteResponseDTO> HiddenObjectGameComplete(decimal daysRemaining, int objectsFound)
		{
			var requestDto = new HiddenObjectGameCompleteRequest()
			{
				ObjectsFound = objectsFound,
				DaysRemaining = daysRemaining
			};

			var requestBuilder = RequestBuilder.Post(GetPath("HiddenObjectGameComplete"), requestDto);
			return new Transaction<HiddenObjectGameCompleteResponseDTO>(requestBuilder, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
		}

        public Transaction<AckGameOverResponseDTO> AcknowledgeGameOver()
        {
            var requestBuilder = RequestBuilder.Post(GetPath("AckGameOver"));
            return new Transaction<AckGameOverResponseDTO>(requestBuilder, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
        }

        public Transaction RespondWithRewind()
        {
            var requestBuilder = RequestBuilder.Post(GetPath("Rewind"));
            return new Transaction(requestBuilder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
        }

	}
}
