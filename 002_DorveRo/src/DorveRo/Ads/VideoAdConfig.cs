namespace DorveRo.Ads
{
	/// <summary>
	/// The video ad settings of the remote config: how many rewarded ads a day, how long to wait
	/// before offering another, and the vendors to ask.
	/// </summary>
	public class VideoAdConfig
	{
		public int TotalDailyCap { get; set; }

		public int GraceWaitSecs { get; set; }

		public VideoAdVendor[] Vendors { get; set; }
	}
}
