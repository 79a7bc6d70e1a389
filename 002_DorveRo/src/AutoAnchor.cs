/*
 * On Awake, points this object's tk2dCameraAnchor at the main or sub-view tk2dCamera under
 * "Viewport", as cameraChoice selects.
 */
using UnityEngine;

public class AutoAnchor : MonoBehaviour
{
	public enum CameraChoice
	{
		Main,
		SubView,
	}

	public CameraChoice cameraChoice;
	
	void Awake ()
	{
		tk2dCamera mainTk2dCamera = GameObject.Find ("Viewport/MainCamera").GetComponent<tk2dCamera> ();
		tk2dCameraAnchor tk2dc = gameObject.GetComponent<tk2dCameraAnchor> ();
		
		//it may not be available
		GameObject subView = GameObject.Find ("Viewport/SubViewCamera");
		tk2dCamera subTk2dc = null;
		if (subView != null) {
			subTk2dc = subView.GetComponent<tk2dCamera> ();
		}

		// Objects without an anchor component are left unchanged.
		if (tk2dc != null)
		{
			switch (cameraChoice)
			{
			case CameraChoice.Main:
				tk2dc.tk2dCamera = mainTk2dCamera;
				break;
			case CameraChoice.SubView:
				// If "Viewport/SubViewCamera" is absent, subTk2dc stays null and the anchor gets
				// null.
				tk2dc.tk2dCamera = subTk2dc;
				break;
			}
		}
	}
}
