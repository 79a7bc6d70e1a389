/*
 * Plain value bundle that pairs a model strategy with a model key, the response to received data,
 * and a serialize-type override.
 */
namespace GameEngine2
{
	public struct RecievedStrategy
	{
		#region Public Fields

		public ModelStrategies.AModelStrategy modelStrategy;
		public ModelStrategies.eDataRecievedResponse dataResponse;
		public string modelKey;
		public ModelStrategies.eSerializeType serializeTypeOverride;

		#endregion Public Fields	
	}
}
