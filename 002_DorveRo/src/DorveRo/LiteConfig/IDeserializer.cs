/*
 * Turns a raw byte array of config data into an object of the requested type T.
 */
namespace DorveRo.LiteConfig
{
	public interface IDeserializer
	{
		#region METHODS ////////////////////////////////////////////////////////
		T Deserialize<T>(byte[] configData);
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
