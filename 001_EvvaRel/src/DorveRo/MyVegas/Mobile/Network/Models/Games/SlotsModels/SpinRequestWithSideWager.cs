namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	using DorveRo.Network;
	using System.Collections.Generic;

	/// <summary>
	/// A <see cref="SpinRequest" /> that also sends the side wager, under the wire name SW the
	/// Garvetra spin requests use.
	/// </summary>
	public class SpinRequestWithSideWager : SpinRequest
	{
		public SpinRequestWithSideWager(int[] suppressedOutcomes, long[] clp, int[] fsrt, long sideWager)
			: base(suppressedOutcomes, clp, fsrt)
		{
			this.SW = sideWager;
		}

		public long SW { get; private set; }

		public override string ToJson()
		{
			return JSONWrapper.Serialize(new Dictionary<string, object>
			{
				{ "SO", this.SO },
				{ "CLP", this.CLP },
				{ "FSRT", this.FSRT },
				{ "SW", this.SW },
			}, JSONWrapper.JSONLibrary.JsonNet);
		}
	}
}
