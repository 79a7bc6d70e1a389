/*
 * Builds the server requests for this 50-line slot game and turns the replies into game models.
 * Each request method posts or gets against a sub-path from GetPath and wraps it in a typed
 * Transaction, and the matching Extract method reads that same Transaction type back. GetMetaData
 * pairs with ExtractMetaData, SpinReel and FreeSpin pair with ExtractSpinResult, and the two pick
 * requests return their typed transactions directly for the caller to read.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Nero;
using EvvaRel.Framework;

namespace EvvaRel.Games.ReelAmigos {
	public class ReelAmigosController : GameController {

		public ReelAmigosController(string path): base(path) { } 

		/// <summary>
		/// Matches MetaData.NUM_PAYLINES and the 50 rows of its payline table.
		/// </summary>
		public override int NumPayLines {
			get {
				return 50;
			}
		}  

		/// <summary>
		/// The state request recovers through the startup bootstrap, while every other request here
		/// recovers through RecoverForSlotGameAction.
		/// </summary>
		public override Transaction GetMetaData() {
			var request = RequestBuilder.Get(GetPath("state"));
			return new Transaction<GameStateDTO>(request, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
		}


		/// <summary>
		/// Expects the transaction returned by GetMetaData: any other type makes the `as` cast
		/// yield null and reading Response throws.
		/// </summary>
		public override IGameModelsMetaData ExtractMetaData(Transaction transaction) {
			return new MetaData((transaction as Transaction<GameStateDTO>).Response);
		}


		/// <summary>
		/// CLP carries the total bet first, then lines and per-line wager; for example 50 lines at
		/// 200 sends {10000, 50, 200}. SO and FSRT go as empty arrays rather than null.
		/// </summary>
		public override Transaction SpinReel( int payLines, long wagerPerLine ) {
			var requestData = new SpinReelRequestCLPFSRT {
				SO = new int[0],
				CLP = new long[] {payLines*wagerPerLine, payLines, wagerPerLine},
				FSRT = new int[0]
			};

			var request = RequestBuilder.Post(GetPath("spin"), requestData);
			return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}


		public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction) {
			return new SpinResult( ( transaction as Transaction<ReelSpinDTO> ).Response );
		}

		/// <summary>
		/// FSRT puts the remaining count ahead of the per-award totals, so 7 remaining with totals
		/// [10, 5] sends [7, 10, 5]. CLP here holds only the single wager value.
		/// </summary>
		public override Transaction FreeSpin( int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals) {
			var spinResult = new List<int>();
			spinResult.Add(freeSpinsRemaining);
			spinResult.AddRange(freeSpinTotals);
			var requestData = new SpinReelRequestCLPFSRT {
				SO = new int[0],
				CLP = new long[] {wager},
				FSRT = spinResult.ToArray()
			};

			var request = RequestBuilder.Post(GetPath("freespin"), requestData);
			return new Transaction<ReelSpinDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}


		/// <summary>
		/// Free-spin replies use the same ReelSpinDTO shape as normal spins, so they are parsed the
		/// same way.
		/// </summary>
		public override ISpinResult ExtractFreeSpinResult(Transaction transaction) {
			return ExtractSpinResult(transaction);
		}

		/// <summary>
		/// Posts with no body and claims the pick-game result as chips, while FreeSpinBonusPick
		/// claims it as a free-spin package.
		/// </summary>
		public Transaction<PickToClaimChipsResponseDTO> PickBonusPick() {
			var request = RequestBuilder.Post(GetPath("PickGameClaimToChips"));
			return new Transaction<PickToClaimChipsResponseDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public Transaction<FreeSpinPackageDTO> FreeSpinBonusPick() {
			var request = RequestBuilder.Post(GetPath("PickGameClaimToFreeSpins"));
			return new Transaction<FreeSpinPackageDTO>(request, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}
	}
}
