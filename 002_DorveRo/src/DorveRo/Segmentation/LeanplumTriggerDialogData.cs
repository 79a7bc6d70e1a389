using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// Asks the game to open one of its own dialogs, named by dialogName. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumTriggerDialogData
	{
		public string dialogName;
	}
}
