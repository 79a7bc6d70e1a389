/*
 * Turns Beanstalk game actions into server transactions and turns their responses back into model
 * objects. Each request method returns a Transaction typed by the DTO it expects. The matching
 * Extract method casts back to that typed Transaction and wraps its Response. Each Extract call
 * must get the transaction made by its paired request method.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Slots;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Beanstalk;
using DorveRo.Network.Models.Games.TypicalDTO;
using EvvaRel.Framework;

namespace EvvaRel.Games.Beanstalk
{
	public class BeanstalkController : GameController
	{
		public BeanstalkController(string path)
			: base(path)
		{
		}

		public override int NumPayLines
		{
			get
			{
				// Must match NUM_PAYLINES in this game's MetaData, whose PAYLINES table has
				// exactly 40 rows; change both together.
				return 40;
			}
		}

		public override Transaction GetMetaData()
		{
			var request = RequestBuilder.Get(GetPath("state"));

			return new Transaction<GameStateDTO>(
				request,
				Bootstrap.Instance.StartUp,
				true);
		}

		public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
		{
			// If the transaction came from a different request method, the as cast yields null and
			// reading Response throws NullReferenceException.
			GameStateDTO metaData = (transaction as Transaction<GameStateDTO>).Response;
			var gameModelMetaData = new MetaData(metaData);
			return gameModelMetaData;
		}

		public override Transaction SpinReel(int payLines, long wagerPerLine)
		{
			// CLP carries the total bet, the line count and the bet per line; 40 lines at 25 gives
			// {1000, 40, 25}. The int times long product is computed as long, so it does not
			// overflow int.
			SpinReelRequestCLPFSRT data = new SpinReelRequestCLPFSRT
			{
				SO = new int[0],
				CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
				FSRT = new int[0]
			};

			var request = RequestBuilder.Post(
				GetPath("spin"),
				data);

			return new Transaction<ReelSpinDTO_Paid>(
				request,
				DotNetMobileServer.GetInstance().RecoverForSlotGameAction,
				true);
		}

		public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
		{
			ReelSpinDTO_Paid data = (transaction as Transaction<ReelSpinDTO_Paid>).Response;
			var spinResult = new SpinResult(data);
			return spinResult;
		}

		public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
		{
			// FSRT puts the remaining count first and then the totals: 5 remaining with totals
			// {10} gives {5, 10}. A null freeSpinTotals makes AddRange throw
			// ArgumentNullException.
			var groupFsrt = new List<int> { freeSpinsRemaining };
			groupFsrt.AddRange(freeSpinTotals);

			SpinReelRequestCLPFSRT data =
			new SpinReelRequestCLPFSRT
			{
				SO = new int[] { 2 },
				CLP = new long[] { wager },
				FSRT = groupFsrt.ToArray()
			};

			var request = RequestBuilder.Post(
				GetPath("freespin"),
				data);

			return new Transaction<ReelSpinDTO_Free>(
				request,
				DotNetMobileServer.GetInstance().RecoverForSlotGameAction,
				true);
		}

		public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
		{
			ReelSpinDTO_Free data = (transaction as Transaction<ReelSpinDTO_Free>).Response;
			var spinResult = new FreeSpinResult(data);
			return spinResult;
		}

		/// <summary>
		/// Not an override and has no Extract counterpart in this class, so callers read Response
		/// from the returned typed transaction themselves.
		/// </summary>
		public Transaction<ReelSpinDTO_Respin> ReSpin()
		{
			var request = RequestBuilder.Post(GetPath("respin"));

			return new Transaction<ReelSpinDTO_Respin>(
				request,
				DotNetMobileServer.GetInstance().RecoverForSlotGameAction,
				true);
		}
	}
}
