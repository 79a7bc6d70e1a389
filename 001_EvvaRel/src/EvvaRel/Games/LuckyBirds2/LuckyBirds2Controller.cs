/*
 * Builds the server requests for this slot game and turns their responses into client models.
 * GetMetaData fetches the game state, and ExtractMetaData wraps that state in MetaData. SpinReel
 * and FreeSpin post wager bodies, and both result extractors read the returned ReelSpinDTO into
 * the same SpinResult type. Each extractor expects the transaction made by its matching request
 * method, because it casts to that typed transaction before reading Response.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Otho;

namespace EvvaRel.Games.LuckyBirds2
{
    public class LuckyBirds2Controller : GameController
    {
        public LuckyBirds2Controller(string path) : base(path)
        {
        }       

        public override int NumPayLines
        {
            // Reports the 50 paylines fixed in MetaData.
            get { return MetaData.NUM_PAYLINES; }
        }

        public override Transaction GetMetaData()
        {
			RequestBuilder request = RequestBuilder.Get(GetPath("state"));
			// The state fetch recovers through the bootstrap start-up routine, while spins recover
			// through the slot game action handler.
			return new Transaction<GameStateDTO>(request, DorveRo.Slots.Bootstrap.Instance.StartUp);
        }
        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
			return new MetaData( (transaction as Transaction<GameStateDTO>).Response );
        }

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
			// CLP carries total wager, line count and per-line wager, in that order: 50 lines at
			// 100 each sends {5000, 50, 100}. The product is computed as a long.
			SpinReelRequestCLPFSRT postBody = new SpinReelRequestCLPFSRT()
			{
				SO = new int[0],
				CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
				FSRT = new int[0],
			};
			RequestBuilder request = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("spin"), postBody);
			return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance ().RecoverForSlotGameAction);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            return new SpinResult((transaction as Transaction<ReelSpinDTO>).Response);
        }

		public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
		{
            // FSRT puts the remaining count first, then the awarded batch sizes: 7 remaining with
            // totals {10, 5} sends {7, 10, 5}.
            List<int> currentFreeSpins = new List<int>() { freeSpinsRemaining };
            currentFreeSpins.AddRange(freeSpinTotals);
			SpinReelRequestCLPFSRT postBody = new SpinReelRequestCLPFSRT()
			{
				SO = new int[0],
				CLP = new long[] { wager },
				FSRT = currentFreeSpins.ToArray(),
			};
            RequestBuilder request = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("freespin"), postBody);
			return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
		}

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            // Free spin responses share the regular spin format, so the same extraction is reused.
            return ExtractSpinResult(transaction);
        }
    }
}
