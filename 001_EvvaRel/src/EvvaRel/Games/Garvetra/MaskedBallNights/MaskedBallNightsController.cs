/*
 * Builds the network requests for this 20-line slot and turns their responses into the game's
 * models. GetMetaData fetches the "state" path, and ExtractMetaData wraps its MBNGameStateDTO in
 * MetaData. SpinReel and FreeSpin both post an MBNSpinRequest to the "spin" path, and
 * ExtractSpinResult or ExtractFreeSpinResult wraps the returned ReelSpinDTO in SpinResult. Each
 * Extract method must get the transaction made by its matching request method: for any other type
 * the `as` cast yields null, and reading Response then throws.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Network;
using Network = DorveRo.Network;
using NetworkModDTO = DorveRo.Network.Models.Games.Garvetra.MaskedBallNights;
using RequestBuilder = DorveRo.Network.RequestBuilder;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using Transaction = DorveRo.Network.Transaction;
using EngineSpinResult = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
    public class MaskedBallNightsController : GameController
    {
        public MaskedBallNightsController( string path ) : base( path )
        {
        }

        public override int NumPayLines
        {
            get
            {
                // Matches MetaData.NUM_PAYLINES and the 20 entries in its payline table.
                return 20;
            }
        }

        public override Transaction GetMetaData()
        {
            RequestBuilder req = RequestBuilder.Get( GetPath("state") );
            return new Transaction<NetworkModDTO.MBNGameStateDTO>(req, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
        }

        public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
        {
            NetworkModDTO.MBNGameStateDTO mbnGameStateDto = (transaction as Transaction<NetworkModDTO.MBNGameStateDTO>).Response;
            return new MetaData(mbnGameStateDto);
        }

        public override Transaction SpinReel( int payLines, long wagerPerLine)
        {
            int[] rmlIndices = new int[0];
			// For a paid spin, CLP holds the total wager, the line count and the per-line wager,
			// and SW is ten times the per-line wager. With 20 lines at 50 each, CLP is {1000, 20,
			// 50} and SW is 500. SO and FSRT are sent empty.
			NetworkModDTO.MBNSpinRequest payload = new NetworkModDTO.MBNSpinRequest
			{
				SO = rmlIndices,
                CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[0],
                SW = wagerPerLine * 10
			};

			RequestBuilder req = RequestBuilder.Post(GetPath ("spin"), payload);
			return new Transaction<NetworkModDTO.ReelSpinDTO>(req, DotNetMobileServer.GetInstance ().RecoverForSlotGameAction, true);
        }

        public override EngineSpinResult ExtractSpinResult(Transaction transaction)
        {
            NetworkModDTO.ReelSpinDTO reelSpinDto = (transaction as Transaction<NetworkModDTO.ReelSpinDTO>).Response;
            return new SpinResult(reelSpinDto);
        }

        public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
            // FSRT lists the remaining count first and then the totals in order, so 5 remaining
            // with totals {10, 3} gives {5, 10, 3}.
            List<int> frst = new List<int>() { freeSpinsRemaining };
            frst.AddRange(freeSpinTotals);

			// Unlike a paid spin, SO carries 2 and CLP holds only the wager; SW is again ten times
			// that wager.
			NetworkModDTO.MBNSpinRequest payload = new NetworkModDTO.MBNSpinRequest
			{
				SO = new int[]{2},
                CLP = new long[] { wager },
                FSRT = frst.ToArray(),
                SW = wager * 10
			};
			RequestBuilder req = RequestBuilder.Post(GetPath ("spin"), payload);
			return new Transaction<NetworkModDTO.ReelSpinDTO>(req, DotNetMobileServer.GetInstance ().RecoverForSlotGameAction, true);
        }

        public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
        {
            // Free spins use the same endpoint and response type, so the paid-spin extraction is
            // reused.
            return ExtractSpinResult(transaction);
        }
    }
}
