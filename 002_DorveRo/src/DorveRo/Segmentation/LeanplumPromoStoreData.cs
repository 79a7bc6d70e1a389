using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// A timed store promotion that the segmentation service pushed: the promo, its pricing group, bundle and subtitle. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumPromoStoreData
	{
		public string promoId;
		public int pricingId;
		public string bundleId;
		public string subtitle;
	}
}
