using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// An in-app message: its ids, the content and its size, the texts, the close button and the action its button runs. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumIMData
	{
		public string messageId;
		public string nextMessageId;
		public int contentWidth;
		public int contentHeight;
		public string imagePathOrData;
		public string titleText;
		public string messageText;
		public string actionText;
		public string actionType;
		public string actionData;
		public bool hasCloseButton;
	}
}
