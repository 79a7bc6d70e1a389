/*
 * Sends this slot game's server calls and turns the replies into models. GetMetaData fetches
 * "state" and ExtractMetaData wraps the typed reply in a MetaData. SpinReel and FreeSpin post a
 * ChinaMysterySpinRequest to "spin", and both extract methods read the ReelSpinDTO into this
 * game's SpinResult, while the wheel calls post to their own paths. Each Transaction pairs a
 * request with its recovery action: slot game recovery for spins and SetInBScreen, startup for the
 * rest. Each extract method expects the transaction its matching request method built.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using EvvaRel.Games.Garvetra.Common;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Slots;
using DorveRo.Network.Models.Games.Garvetra.ChinaMystery;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	public class ChinaMysteryController : GameController
	{
		/// <summary>
		/// Twenty lines are reported even though the payline table holds forty.
		/// </summary>
		public override int NumPayLines { get { return 20; } }

		public ChinaMysteryController(string path) : base(path)
		{

		}

		public override Transaction GetMetaData()
		{
			var builder = RequestBuilder.Get(GetPath("state"));
			return new Transaction<ChinaMysteryGameStateDTO>(builder, Bootstrap.Instance.StartUp);
		}

		public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
		{
			var concreteTransaction = transaction as Transaction<ChinaMysteryGameStateDTO>;
			// The cast gives null for any other transaction, and reading Response then throws.
			return new MetaData(concreteTransaction.Response);
		}

		public override Transaction SpinReel(int payLines, long wagerPerLine)
		{
			// Normal spins hold no reels.
			int[] lockedReelIndices = new int[0];
			// CLP carries the total wager, the line count and the per-line wager, so 20 lines at
			// 50 gives {1000, 20, 50}; SW is ten times the per-line wager, here 500.
			ChinaMysterySpinRequest request = new ChinaMysterySpinRequest()
			{
				SO = lockedReelIndices,
				CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
				FSRT = new int[0],
				SW = wagerPerLine * 10L
			};
			RequestBuilder builder = RequestBuilder.Post(GetPath("spin"), request);
			// Spin failures go to the slot game recovery.
			return new Transaction<ReelSpinDTO>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
		}

		public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
		{
			var concreteTransaction = transaction as Transaction<ReelSpinDTO>;
			SpinResult spinResult = new SpinResult(concreteTransaction.Response);
			return spinResult;

		}

		public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
		{
			// FSRT sends the remaining count first, then the totals; 8 remaining with totals {10}
			// gives {8, 10}.
			List<int> freeSpinTotalsArray = new List<int>(freeSpinTotals);
			freeSpinTotalsArray.Insert(0, freeSpinsRemaining);
			// Free spins hold reel 2, the middle reel.
			int[] lockedReelIndices = new int[1] { 2 };
			int[] FSRT = freeSpinTotalsArray.ToArray();
			// Unlike a normal spin, CLP holds only the wager passed in, and SW is ten times that
			// wager.
			ChinaMysterySpinRequest request = new ChinaMysterySpinRequest()
			{
				SO = lockedReelIndices,
				CLP = new long[] { wager },
				FSRT = FSRT,
				SW = wager * 10L
			};
			RequestBuilder builder = RequestBuilder.Post(GetPath("spin"), request);
			return new Transaction<ReelSpinDTO>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
		}

		public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
		{
			// Free spin replies take the same path as normal spins.
			return ExtractSpinResult(transaction);
		}

		/// <summary>
		/// Posts that the player is on the wheel screen; failures use the slot game recovery,
		/// unlike the other wheel calls.
		/// </summary>
		public Transaction SetBalanceOfFortune()
		{
			var builder = RequestBuilder.Post(GetPath("SetInBScreen"));
			return new Transaction(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
		}

		public Transaction ClearBalanceOfFortune()
		{
			var builder = RequestBuilder.Post(GetPath("ClearInBScreen"));
			// This wheel call and the two below fall back to startup on failure.
			return new Transaction(builder, Bootstrap.Instance.StartUp);
		}

		public Transaction<BalanceOfFortuneClaimResult> BalanceOfFortuneCashOutAndClear()
		{
			var builder = RequestBuilder.Post(GetPath("BalanceOfFortuneCashOutAndClear"));
			return new Transaction<BalanceOfFortuneClaimResult>(builder, Bootstrap.Instance.StartUp);
		}

		public Transaction<BalanceOfFortuneState> CreateBalanceOfFortune()
		{
			var builder = RequestBuilder.Post(GetPath("CreateBalanceOfFortune"));
			return new Transaction<BalanceOfFortuneState>(builder, Bootstrap.Instance.StartUp);
		}
	}
}
