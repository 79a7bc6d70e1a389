/*
 * Builds the free-spin request for an on-reel choice game and wraps it as a typed SpinResult
 * transaction with the server's slot recovery handler.
 */
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Framework
{
	public class OnReelChoiceBasedFreeSpinController : ApiController, ICheatController
	{
		public OnReelChoiceBasedFreeSpinController(string path) : base(path) { }

		public Transaction<SpinResult> FreeSpin(int payLines, int wager, int freeSpinsRemaining, int[] freeSpinTotals)
		{
			// The remaining count goes first, followed by the totals, so 5 remaining with totals
			// [10, 8] sends [5, 10, 8].
			var freespinsRemainingArray = new List<int>();
			freespinsRemainingArray.Add(freeSpinsRemaining);
			freespinsRemainingArray.AddRange(freeSpinTotals);

			var slotsRequest = new SpinRequest(new int[] { 2 }, new long[] { wager }, freespinsRemainingArray.ToArray());
			var web = RequestBuilder.Post(GetPath("spin"), slotsRequest);
			return new Transaction<SpinResult>(web, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public Transaction GetMetaData()
		{
			return null;
		}
	}
}
