using System.Collections;
using UnityEngine;

/// <summary>
/// Helpers the effect modules share for the objects they build.
/// </summary>
public static class CommonDataManager
{
	/// <summary>
	/// Puts go and everything under it on layer, then waits a frame so the change is in place
	/// before the caller goes on. position is where the caller's effect stands; the object keeps
	/// its own place.
	/// </summary>
	public static IEnumerator SetGameObjectLayer(GameObject go, Vector3 position, int layer)
	{
		if (go != null)
		{
			CameraUtils.SetLayerRecursively(go, layer);
		}
		yield return null;
	}
}
