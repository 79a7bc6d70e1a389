using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// One message of the segmentation news feed. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumNewsFeedData
	{
		public string messageId;
	}
}
