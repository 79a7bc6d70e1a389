/*
 * Builds the server requests for this 30-line slot and turns their typed responses back into game
 * models. Each request method returns a Transaction whose generic type the matching Extract method
 * casts back to: GetMetaData pairs with ExtractMetaData, SpinReel with ExtractSpinResult and
 * FreeSpin with ExtractFreeSpinResult. The planet choice, dig pick and sector prize calls return
 * typed transactions directly, so callers read those responses themselves.
 */
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.CrystalPlanet;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Slots;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using Transaction = DorveRo.Network.Transaction;
using State = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;
using ISpinResult = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult;
using DigGameRequestDTO = DorveRo.Network.Models.Games.CrystalPlanet.DigGameRequestDTO;
using PlanetChoiceRequestDTO = DorveRo.Network.Models.Games.CrystalPlanet.PlanetChoiceRequestDTO;

namespace EvvaRel.Games.CrystalPlanet
{
	public class CrystalPlanetController : GameController
	{
		public CrystalPlanetController(string path) : base(path)
		{
		}

		/// <summary>
		/// Kept equal to MetaData.NUM_PAYLINES and to the thirty entries of its payline table.
		/// </summary>
		public override int NumPayLines
		{
			get { return 30; }
		}

		public override Transaction GetMetaData()
		{
			var request = RequestBuilder.Get(GetPath("state"));
			return new Transaction<GameStateDTO>(request, Bootstrap.Instance.StartUp);
		}

		/// <summary>
		/// Expects the Transaction&lt;GameStateDTO&gt; produced by GetMetaData.
		/// </summary>
		public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
		{
			var metaDataTransaction = transaction as Transaction<GameStateDTO>;
			return new MetaData(metaDataTransaction.Response);
		}

        public override Transaction SpinReel(int payLines, long wagerPerLine)
        {
            // CLP carries the total wager first, then the line count, then the per-line wager. For
            // example, 30 lines at 100 send { 3000, 30, 100 }. The multiply is done in long
            // because wagerPerLine is long.
            var request = new SpinReelRequestCLPFSRT
            {
                SO = new int[0],
                CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[0],
            };

            var rbr = RequestBuilder.Post(GetPath("spin"), request);
            return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>>(rbr, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
        }

        public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
        {
            var result = transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>>;
            return new SpinResult(result.Response);
        }

		public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
        {
			// FSRT starts with the remaining count and then lists every total in order, so 4
			// remaining with totals { 10 } sends { 4, 10 }. CLP holds only the single wager here.
			List<int> freeSpinsRemainingList = new List<int>();
			freeSpinsRemainingList.Add(freeSpinsRemaining);
			freeSpinsRemainingList.AddRange(freeSpinTotals);

			var request = new SpinReelRequestCLPFSRT
			{
				SO = new[] { 2 },
				CLP = new[] { wager },
				FSRT = freeSpinsRemainingList.ToArray(),
			};

			var rbr = RequestBuilder.Post(GetPath("FreeSpin"), request);
            return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Free>>(rbr, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
        }

		/// <summary>
		/// Must receive the transaction from FreeSpin, since the cast names the free-spin event
		/// DTO; paid and free results share one SpinResult type.
		/// </summary>
		public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
		{
			var result = transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Free >>;
			return new SpinResult(result.Response);
		}

		/// <summary>
		/// Unlike the spin and dig calls, this passes Bootstrap.Instance.StartUp as the second
		/// Transaction argument, the same as GetMetaData.
		/// </summary>
		public Transaction<PlanetChoiceResultDTO> ChoosePlanet(int PlanetID)
		{
			var request = new PlanetChoiceRequestDTO
			{
				PlanetID = PlanetID
			};
			var rbr = RequestBuilder.Post(GetPath("ChoosePlanet"), request);
			return new Transaction<PlanetChoiceResultDTO>(rbr, Bootstrap.Instance.StartUp);
		}

		/// <summary>
		/// Sends the chosen pick IDs, the clear flag and the claim amount in one DigGameRequestDTO.
		/// The response type is the one State.ApplyDigBonusCompletion takes.
		/// </summary>
		public Transaction<DigBonusAdvanceResponseDTO> PickBonusPick(int[] pickIDs, bool clear, decimal claim)
		{
			var request = new DigGameRequestDTO
			{
				Picks = pickIDs,
				Clear = clear,
				Claim = claim
			};
			var rbr = RequestBuilder.Post(GetPath("DigGameAdvance"), request);
			return new Transaction<DigBonusAdvanceResponseDTO>(rbr, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
		}

		/// <summary>
		/// Posts with no request body; the endpoint path alone names the action.
		/// </summary>
		public Transaction<BonusGameResultDTO> SectorPrize()
		{
			var rbr = RequestBuilder.Post(GetPath("ClaimAndClearSectorPrize"));
			return new Transaction<BonusGameResultDTO>(rbr, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
		}
	}
}
