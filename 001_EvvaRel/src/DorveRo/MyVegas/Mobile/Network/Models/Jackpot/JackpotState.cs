/*
 * Json.NET models for a jackpot: its balance, whether it is disabled, a list of payouts each
 * flagged as jackpot or not, and an optional total payout. Private setters with JsonProperty keep
 * the values read-only for callers while the deserializer can still fill them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DorveRo.MyVegas.Mobile.Network.Models.Jackpot
{
	public class JackpotState
	{
		public JackpotState()
		{}

		[JsonProperty]
		public JackpotBalance Balance
		{
			get;
			private set;
		}
	
		[JsonProperty]
		public bool Disabled
		{
			get;
			private set;
		}
		
		[JsonProperty]
		public IList<JackpotPayout> Payouts
		{
			get;
			private set;
		}	
	
		/// <summary>
		/// Nullable, so a total absent from the JSON stays null rather than 0.
		/// </summary>
		[JsonProperty]
		public decimal? TotalPayout
		{
			get;
			private set;
		}
	}

	public class JackpotPayout
	{
		public JackpotPayout()
		{}

		[JsonProperty]
		public decimal Amount
		{
			get;
			private set;
		}

		[JsonProperty]
		public bool IsJackpot
		{
			get;
			private set;
		}
    }

	public class JackpotBalance
    {
		public JackpotBalance()
		{}

		[JsonProperty]
		public decimal Actual
		{
			get;
			private set;
        }
	}
}
