// Stands in for 2D Toolkit's camera (tk2dCamera) and camera anchor (tk2dCameraAnchor). The camera
// keeps its target resolution and reports the extents it shows; an anchor keeps its camera, anchor
// point and pixel offset, and ForceUpdateTransform places it at that point of the camera's extents. As tk2d's
// does, the camera shows the target resolution one unit a pixel (an orthographic projection), so a view's
// screen-space checks (ProgressiveCounterView's) see the layout's pixels.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	[SerializeField] private Vector2 targetResolution = new Vector2(Screen.width, Screen.height);

	/// <summary>The resolution the views are laid out for.</summary>
	public Vector2 TargetResolution
	{
		get { return targetResolution; }
		set { targetResolution = value; }
	}

	void Awake()
	{
		var cam = GetComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = targetResolution.y * 0.5f;
	}

	/// <summary>What the camera shows, in units around its centre: the target resolution, one unit a pixel.</summary>
	public Rect ScreenExtents
	{
		get { return new Rect(-targetResolution.x * 0.5f, -targetResolution.y * 0.5f, targetResolution.x, targetResolution.y); }
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	/// <summary>The camera whose extents the anchor follows; the main camera's tk2dCamera when unset.</summary>
	public tk2dCamera tk2dCamera;

	[SerializeField] private TextAnchor anchorPoint = TextAnchor.MiddleCenter;
	[SerializeField] private Vector2 anchorOffsetPixels;

	public TextAnchor AnchorPoint { get { return anchorPoint; } set { anchorPoint = value; } }
	public Vector2 AnchorOffsetPixels { get { return anchorOffsetPixels; } set { anchorOffsetPixels = value; } }

	public void ForceUpdateTransform()
	{
		tk2dCamera camera = tk2dCamera;
		if (camera == null && Camera.main != null)
			camera = Camera.main.GetComponent<tk2dCamera>();
		if (camera == null)
			return;
		Rect extents = camera.ScreenExtents;
		int column = (int)anchorPoint % 3;
		int row = (int)anchorPoint / 3;
		float x = column == 0 ? extents.xMin : column == 1 ? extents.center.x : extents.xMax;
		float y = row == 0 ? extents.yMax : row == 1 ? extents.center.y : extents.yMin;
		transform.localPosition = new Vector3(x + anchorOffsetPixels.x, y + anchorOffsetPixels.y, transform.localPosition.z);
	}
}
