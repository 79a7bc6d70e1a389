using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.CaddyShaq;
using DorveRo.Slots;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	/// <summary>
	/// Builds the server transactions for this slot: state, paid, free and Shaq spins, and the golf
	/// bonus actions.
	/// </summary>
	public class CaddyShaqController : GameController
	{
		/// <summary>
		/// Constructor for the <see cref="CaddyShaqController"/> class.
		/// </summary>
		/// <param name="path">The path for the game controller.</param>
		public CaddyShaqController(string path)
			: base(path)
		{
		}

		public override int NumPayLines
		{
			get
			{
				// Matches MetaData.NUM_PAYLINES and the 30 rows in its payline table.
				return 30; 
			}
		}

		/// <summary>
		/// Gets the meta data.
		/// </summary>
		/// <returns>The meta data transaction.</returns>
		public override Transaction GetMetaData()
		{
			var builder = RequestBuilder.Get( GetPath( "state" ) );
			return new Transaction<GameStateDTO>( builder, DorveRo.Slots.Bootstrap.Instance.StartUp, true );
		}

		/// <summary>
		/// Extracts the meta data.
		/// </summary>
		/// <param name="transaction">The meta data transaction.</param>
		/// <returns>The meta data for the game.</returns>
		public override IGameModelsMetaData ExtractMetaData( Transaction transaction )
		{
			return new MetaData( ( transaction as Transaction<GameStateDTO> ).Response );
		}

		/// <summary>
		/// Gets the spin reel transaction.
		/// </summary>
		/// <param name="paylines">The number of paylines played.</param>
		/// <param name="wagerPerLine">The wager per line for the spin.</param>
		/// <returns>The spin reel transaction.</returns>
		public override Transaction SpinReel( int payLines, long wagerPerLine )
		{
			// Paid spin payload: CLP holds total wager, lines and wager per line, so 30 lines at
			// 100 per line sends { 3000, 30, 100 }; SO and FSRT stay empty.
			var requestData = new SpinReelRequestCLPFSRT
			{
				SO  = new int[0],
				CLP = new long[] { payLines * wagerPerLine, payLines, wagerPerLine },
				FSRT = new int[0]
			};

			var builder = RequestBuilder.Post( GetPath( "spin" ), requestData );
			// Spin actions recover via the slot game action handler, while state and golf requests
			// use the startup recovery.
			return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>>( builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true );
		}

		/// <summary>
		/// Extracts the spin result.
		/// </summary>
		/// <param name="transaction">The spin result transaction.</param>
		/// <returns>The <see cref="SpinResult"/> resulting from the transaction.</returns>
		public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult( Transaction transaction )
		{
			return new SpinResult( ( transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Paid>> ).Response );
		}

		/// <summary>
		/// Call ShaqSpin action in server
		/// </summary>
		/// <returns>Shaq Spin result</returns>
		public Transaction<ShaqSpinResultDTO> ShaqSpin()
		{
			// The Shaq spin request carries no body; the server holds the Shaq spin state.
			var builder = RequestBuilder.Post( GetPath( "shaqspin" ) );
			return new Transaction<ShaqSpinResultDTO>( builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true );
		}


		/// <summary>
		/// Gets the free spin transaction.
		/// </summary>
		/// <param name="payLines">The number of paylines played.</param>
		/// <param name="wager">The wager per line for the spin.</param>
		/// <param name="freeSpinsRemaining">The number of free spins remaining.</param>
		/// <param name="freeSpinTotals">The total number of free spins granted.</param>
		/// <returns>The free spin transaction.</returns>
		public override Transaction FreeSpin( int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals )
		{
			// FSRT lists remaining spins first and then each granted total, so 5 remaining with
			// totals { 10 } sends { 5, 10 }.
			var freeSpinTrackers = new List<int> { freeSpinsRemaining };
			freeSpinTrackers.AddRange( freeSpinTotals );

			var requestData = new SpinReelRequestCLPFSRT
			{
				SO  = new int[] { 2 },
				CLP = new long[] { wager },
				FSRT = freeSpinTrackers.ToArray()
			};

			var builder = RequestBuilder.Post( GetPath( "freespin" ), requestData );
			return new Transaction<ReelSpinDTO<ReelSpinEventDTO_Free>>( builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true );
		}
				
		/// <summary>
		/// Extracts the free spin result.
		/// </summary>
		/// <param name="transaction">The free spin result transaction.</param>
		/// <returns>The <see cref="ISpinResult"/> resulting from the transaction.</returns>
		public override ISpinResult ExtractFreeSpinResult( Transaction transaction )
		{
			return new SpinResult( ( transaction as Transaction<ReelSpinDTO<ReelSpinEventDTO_Free>> ).Response );
		}


		/// <summary>
		/// Call AckGolfGameOver action in server
		/// </summary>
		/// <returns>Golf Bonus result</returns>
		public Transaction<GolfGameOverResultDTO> AckGolfGameOver( decimal winMoney )
		{
			// The winMoney argument is not sent; the request has no body.
			var builder = RequestBuilder.Post( GetPath( "AckGolfGameOver" ) );
			return new Transaction<GolfGameOverResultDTO>( builder, DorveRo.Slots.Bootstrap.Instance.StartUp, true );
		}

		/// <summary>
		/// Call GolfAdvance action in server
		/// </summary>
		/// <returns>Golf Advance result</returns>
		public Transaction<GolfAdvanceResult2DTO> GolfAdvance( string moveQuality )
		{
			var requestData = new GolfAdvance2RequestDTO
			{
				MoveQuality = moveQuality
			};
			// The move quality string goes to the server unchanged, so it has to be a value the
			// GolfAdvance2 endpoint accepts.
			var builder = RequestBuilder.Post( GetPath( "GolfAdvance2" ), requestData );
			return new Transaction<GolfAdvanceResult2DTO>( builder, DorveRo.Slots.Bootstrap.Instance.StartUp, true );
		}

		/// <summary>
		/// Calls Skip action in the server.
		/// </summary>
		/// <returns>The Skip results.</returns>
		public Transaction<GolfSkipResultDTO> Skip()
		{
			var builder = RequestBuilder.Post( GetPath( "SkipRunningGolf" ) );
			return new Transaction<GolfSkipResultDTO>( builder, DorveRo.Slots.Bootstrap.Instance.StartUp, true );
		}
	}
}
