using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// A marketing blocker that the segmentation service pushed: its id and priority, its background and what its accept button does. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumPromoBlockerData
	{
		public string blockerId;
		public double blockerPriority;
		/// <summary>
		/// Hours before the blocker may show again.
		/// </summary>
		public double recurs;
		public string backgroundImage;
		public string acceptButtonText;
		public string acceptButtonAction;
		public string acceptButtonData;
	}
}
