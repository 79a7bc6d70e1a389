using Newtonsoft.Json.Linq;
using DorveRo.Analytics;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Outcome of a data fetch for a model; only eDataRecieved means data arrived.
	/// </summary>
	public enum eDataRecievedResponse
	{
		/// <summary>
		/// Clears the model's data when there is no data recieved
		/// </summary>
		eNoDataRecievedClear,

		/// <summary>
		/// Signals to the view that we left the view without clearing the assigned view
		/// </summary>
		eNoDataRecievedLeave,

		/// <summary>
		/// Signals to the view that we recieved data for the model	
		/// </summary>
		eDataRecieved,
	}

	/// <summary>
	/// Overwrite choices for a model's data.
	/// </summary>
	public enum eOverwriteType
	{
		eOverwriteClear,

		eOverwriteNone,

		/// <summary>
		/// uses the empty type
		/// </summary>
		eEmpty,
	}

	public enum eSerializeType
	{
		/// <summary>
		/// Serializes every path, in contrast with eSerializePartial.
		/// </summary>
		eSerializeAll,

		/// <summary>
		/// Serializes the constructive paths
		/// </summary>
		eSerializePartial,

		/// <summary>
		/// Uses the default type for the model
		/// </summary>
		eEmpty,
	}
}
