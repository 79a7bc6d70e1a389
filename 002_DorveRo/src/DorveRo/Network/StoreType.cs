namespace DorveRo.Network
{
	public enum StoreType
	{
		/// <summary>
		/// Unknown (0) is the default; None is a separate last value.
		/// </summary>
		Unknown,
		Amazon,
		Apple,
		GooglePlay,
		Facebook,
		None,	// PSA/Unreal uses this for the dev/test environment
		AmazonStore,
		IOSAppStore
	}
}
