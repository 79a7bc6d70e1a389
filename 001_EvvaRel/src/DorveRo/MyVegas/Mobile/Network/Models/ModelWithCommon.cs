namespace DorveRo.MyVegas.Mobile.Network.Models
{
	// Abstract class to hold the common data for all models
	public abstract class ModelWithCommon : DorveRo.Network.IModelWithCommon
	{
		/// <summary>
		/// Subclasses get Common from here, so they should not declare their own Common property.
		/// </summary>
		public ModelWithCommon() { }
		/// <summary>
		/// The attribute marks the property explicitly for Json.NET serialization.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]		//supports Json based serialization
		public DorveRo.Network.Models.Common Common { get; set; }
	}
}
