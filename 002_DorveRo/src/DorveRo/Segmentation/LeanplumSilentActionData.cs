using System;

namespace DorveRo.Segmentation
{
	/// <summary>
	/// An action to run without showing anything. Read from the service's JSON by JsonUtility, so the field names are the wire names.
	/// </summary>
	[Serializable]
	public class LeanplumSilentActionData
	{
		public string actionType;
		public string actionData;
	}
}
