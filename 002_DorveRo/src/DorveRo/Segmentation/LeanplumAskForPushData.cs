using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// The dialog that asks the player to allow push notifications. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumAskForPushData
	{
		public string backgroundImage;
		public string titleText;
		public string messageText;
		public string acceptText;
		public string rejectText;
	}
}
