namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	using Ninject;
	using DorveRo.Network;
	using System.Collections.Generic;

	/// <summary>
	/// Defines the <see cref="SpinRequest" />
	/// </summary>
	public class SpinRequest : IJsonSerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SpinRequest"/> class.
		/// </summary>
		/// <param name="suppressedOutcomes">The suppressedOutcomes<see cref="int[]"/></param>
		/// <param name="clp">The clp<see cref="long[]"/></param>
		/// <param name="fsrt">The fsrt<see cref="int[]"/></param>
		public SpinRequest(int[] suppressedOutcomes, long[] clp, int[] fsrt)
		{
			// Arrays are stored by reference, so later changes by the caller show up in the
			// serialized request.
			this.SO = suppressedOutcomes;
			this.CLP = clp;
			this.FSRT = fsrt;
		}

		/// <summary>
		/// Gets the SO
		/// </summary>
		public int[] SO { get; private set; }

		/// <summary>
		/// Gets the CLP
		/// </summary>
		public long[] CLP { get; private set; }

		/// <summary>
		/// Gets the FSRT
		/// </summary>
		public int[] FSRT { get; private set; }

		/// <summary>
		/// The ToJson
		/// </summary>
		/// <returns>The <see cref="string"/></returns>
		public virtual string ToJson()
		{
			// The three keys are sent exactly as named; a null array is passed to the serializer
			// unchanged rather than dropped or replaced.
			return JSONWrapper.Serialize(new Dictionary<string, object>
			{
				{ "SO", this.SO },
                { "CLP", this.CLP },
				{ "FSRT", this.FSRT },
			}, JSONWrapper.JSONLibrary.JsonNet);
		}
    }
}
