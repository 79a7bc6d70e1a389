using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// A promo banner that the segmentation service pushed: its id, image, priority and how many hours before it shows again. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumPromoBannerData
	{
		public string bannerId;
		public string bannerImage;
		public double recurs;
		public double bannerPriority;
	}
}
