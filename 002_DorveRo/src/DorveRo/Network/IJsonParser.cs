namespace DorveRo.Network
{
	/// <summary>
	/// Takes already-parsed JSON as object, not a raw string.
	/// </summary>
	public interface IJsonParser
	{
		/// <summary>
		/// Builds instances given from json
		/// </summary>
		/// <param name="parsedJson">Json to make from.</param>
		void FromJson(object parsedJson);
	}
}
