using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// A coupon that the segmentation service hands the player, with the texts of the dialog that shows it. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumCouponData
	{
		public string attribution;
		public string couponCode;
		public string titleText;
		public string messageText;
		public string buttonText;
	}
}
