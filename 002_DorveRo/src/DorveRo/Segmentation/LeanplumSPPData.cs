using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// A single-purchase-pack offer: its background and texts. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumSPPData
	{
		public string backgroundImage;
		public string titleText;
		public string subtitleText;
		public string actionText;
	}
}
