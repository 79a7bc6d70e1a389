/*
 * On every enable, sets the chosen layer recursively on the listed objects, or on this object
 * alone when the list is null or empty.
 */
using UnityEngine;

public class LayerOverride : MonoBehaviour 
{
	public GameObject[] overrideLayerOnTheseObjects = null;
	public ObjectLayer layer;
	
	/// <summary>
	/// Values are cast to int and used directly as layer indices.
	/// </summary>
	public enum ObjectLayer
	{
		Default = 0,
		Transparent = 1,
		Main = 8,
		Subview = 9,
		Menu = 10,
		Menu_Tables = 11,
		Slider = 12,
		Dialog = 13,
		Dialog_Mask = 14,
		Effects = 15,
		TopUI = 16,
		Reels_BG = 17,
		World3d = 20,
		Strip = 18,
		UIDialog = 21,
		Progressive = 25
	}
	
	void OnEnable()
	{
		if (overrideLayerOnTheseObjects == null || overrideLayerOnTheseObjects.Length == 0)
		{
			// assign itself as the obj to set layer to
			overrideLayerOnTheseObjects = new GameObject[] {gameObject};
		}

		foreach (GameObject obj in overrideLayerOnTheseObjects)
		{
			CameraUtils.SetLayerRecursively(obj, (int)layer);
		}
	}
}
