/*
 * Builds the server requests for the Luxor slot game and turns the replies into game models. Each
 * request method resolves an endpoint name through GetPath, wraps it in a RequestBuilder, and
 * returns a Transaction typed to the response it expects; the caller runs that transaction. The
 * paired Extract method later casts the same transaction back and wraps its Response. An Extract
 * call must therefore receive a transaction built by its matching request method, or the as-cast
 * yields null and reading Response throws a NullReferenceException.
 */
using EvvaRel.Framework;
using System.Linq;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Luxor;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Slots;
using EvvaRel.Games.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Luxor
{
	public class LuxorController : GameController
	{
		public LuxorController(string path) : base(path)
		{
		}

		public override int NumPayLines => 30;


		public override Transaction GetMetaData()
        {                        
			RequestBuilder baseRequest = RequestBuilder.Get(GetPath("state"));
			// The state fetch passes Bootstrap.Instance.StartUp as its second argument, where
			// every other request here passes RecoverForSlotGameAction.
			return new Transaction<GameStateDTO>(baseRequest, Bootstrap.Instance.StartUp, true);
		}

		public override IGameModelsMetaData ExtractMetaData(Transaction transaction) 
		{
			return new MetaData(( transaction as Transaction<GameStateDTO>).Response);
		}

		public override Transaction SpinReel(int payLines, long wagerPerLine)
		{
			// CLP carries the total wager, the line count and the per-line wager. payLines is
			// promoted to long before the multiply, so 30 lines at 100 gives {3000, 30, 100} with
			// no int overflow. SO and FSRT are sent empty.
			SpinReelRequestCLPFSRT spinReelRequest = new SpinReelRequestCLPFSRT{ SO = new int[0]{ }, CLP = new long[3] { payLines * wagerPerLine, payLines, wagerPerLine }, FSRT = new int[0]{ } };
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("spin"), spinReelRequest);
			return new Transaction<ReelSpinDTO>(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
		{
			return new Generic.SpinResult(( transaction as Transaction<ReelSpinDTO>).Response);
		}

		public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
		{
			// FSRT for a free spin is the remaining count followed by the totals, e.g. 5 remaining
			// with totals {10, 3} gives {5, 10, 3}. A null freeSpinTotals makes AddRange throw.
			System.Collections.Generic.List<int> tempMultiList = new System.Collections.Generic.List<int>();
			tempMultiList.Add(freeSpinsRemaining);
			tempMultiList.AddRange(freeSpinTotals);

			// Unlike a paid spin, SO is {2} and CLP holds only the single wager value.
			SpinReelRequestCLPFSRT spinReelRequest = new SpinReelRequestCLPFSRT { SO = new int[] { 2 }, CLP = new long[1] { wager }, FSRT = tempMultiList.ToArray()};
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("spin"), spinReelRequest);
			return new Transaction<ReelSpinDTO>(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
		{
			// Free spins come back as the same ReelSpinDTO as paid spins, so they reuse the normal
			// spin parsing.
			return ExtractSpinResult(transaction);
		}

		///
		/// Luxor Specific Functions
		///

		public Transaction WheelShown()
		{
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("wheelshown"));
			// Builds an untyped Transaction, so this call has no DTO to extract afterwards.
			return new Transaction(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public Transaction<BonusGameResultDTO> WheelClaimCurrent()
		{
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("wheelclaimcurrent"));
			return new Transaction<BonusGameResultDTO>(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public Transaction<WheelRetryEagerResponseDTO> WheelRetryEager()
		{
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("wheelretryeager"));
			return new Transaction<WheelRetryEagerResponseDTO>(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public Transaction<WheelRetryLazyResponseDTO> WheelRetryLazy()
		{
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("wheelretrylazy"));
			return new Transaction<WheelRetryLazyResponseDTO>(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public Transaction<BonusGameResultDTO> WheelClearGameOver()
		{
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("wheelcleargameover"));
			return new Transaction<BonusGameResultDTO>(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public Transaction<BonusGameResultDTO> PickBonusPick(int[] pickIDs, bool clear, decimal claim)
		{
			// Sends the chosen pick ids, the clear flag and the claim amount together in one
			// request body.
			var bonusPickRequest = new PyramidGameRequestDTO { Picks = pickIDs, Claim = claim, Clear = clear };
			RequestBuilder baseRequest = RequestBuilder.Post(GetPath("pick"), bonusPickRequest);
			return new Transaction<BonusGameResultDTO>(baseRequest, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}
	}
}
