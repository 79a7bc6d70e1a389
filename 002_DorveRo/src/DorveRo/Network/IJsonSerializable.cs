/*
 * Implemented by types that can render themselves as a JSON string.
 */
namespace DorveRo.Network
{
	public interface IJsonSerializable
	{		
		#region METHODS ////////////////////////////////////////////////////////
		string ToJson();
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
