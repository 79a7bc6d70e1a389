namespace DorveRo.MyVegas.Mobile.Slots.Meta.Progressive
{
	/// <summary>
	/// Engine layers the progressive views are moved to.
	/// </summary>
	public static class UILayers
	{
		/// <summary>
		/// The progressive layer (CommonConfig.LAYER_INDEX_PROGRESSIVE), drawn above the game's
		/// other layers.
		/// </summary>
		public const int ShowAboveMost = CommonConfig.LAYER_INDEX_PROGRESSIVE;
	}
}
