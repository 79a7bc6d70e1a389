using UnityEngine;

/// <summary>
/// Camera and layer helpers for the UI.
/// </summary>
public static class CameraUtils
{
	/// <summary>
	/// Layers effects move between: the scene behind the interface, or the interface's top layer.
	/// </summary>
	public enum Layers
	{
		Background = CommonConfig.LAYER_INDEX_MAIN,
		UI_3D = CommonConfig.LAYER_INDEX_TOPUI
	}

	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		GameObjectUtils.SetLayerRecursively(obj, layer);
	}

	/// <summary>
	/// The screen's size in the main camera's world units (its orthographic height, and the width
	/// at the screen's aspect); the size in pixels when there is no camera.
	/// </summary>
	public static Vector2 GetScaledResolution()
	{
		Camera cam = Camera.main;
		Vector2 pixels = new Vector2(Screen.width, Screen.height);
		if (cam == null || Screen.height <= 0)
		{
			return pixels;
		}
		return pixels * (cam.orthographicSize * 2f / Screen.height);
	}
}
