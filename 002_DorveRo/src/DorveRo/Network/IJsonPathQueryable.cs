namespace DorveRo.Network
{
	///Allows for difrent json path providers to be used
	/// Such as heavyjson, lightjson, etc.
	public interface IJsonPathQueryable
	{		
		#region METHODS ////////////////////////////////////////////////////////
		/// <summary>
		/// For when your final call is taking an object i.e.
		/// LegacyLimitedRestv2.Query{List{IAvailableReward}}(avaliable)
		/// </summary>
		/// <typeparam name="T">Type to return</typeparam>
		/// <param name="jsonPath">path to value</param>
		/// <returns>the type you made it to</returns>
		T Query<T>(string jsonPath); //For when it is a last node and requires some casting
		
		/// <summary>
		/// Always provides us a nice chainable type.
		/// </summary>
		IJsonPathQueryable Query(string jsonPath);
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
