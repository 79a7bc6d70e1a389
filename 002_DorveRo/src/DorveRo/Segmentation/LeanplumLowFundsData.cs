using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// The texts and background of the low-funds dialog. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumLowFundsData
	{
		public string title;
		public string description;
		public string backgroundImage;
	}
}
