namespace DorveRo.Ads
{
	/// <summary>
	/// One video ad vendor of the remote config: the lower Priority is asked first, Weight shares
	/// out vendors of equal priority, Cap limits its ads a day.
	/// </summary>
	public class VideoAdVendor
	{
		public string Name { get; set; }

		public int Priority { get; set; }

		public int Weight { get; set; }

		public int Cap { get; set; }
	}
}
