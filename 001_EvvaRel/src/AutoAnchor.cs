/*
 * In Awake, points the tk2dCameraAnchor on this object at one of two scene cameras, found by
 * hierarchy path and picked by cameraChoice.
 */
using UnityEngine;

public class AutoAnchor : MonoBehaviour {

	public enum CameraChoice {Main, SubView};

	public CameraChoice cameraChoice = CameraChoice.Main;

	// Use this for initialization
	void Awake () {

		tk2dCamera mainCamera = GameObject.Find ("Viewport/MainCamera").GetComponent <tk2dCamera>();
		tk2dCameraAnchor anchor = gameObject.GetComponent <tk2dCameraAnchor>();

		// assign camera anchor

		GameObject subViewObj = GameObject.Find("Viewport/SubViewCamera");
		tk2dCamera subCamera = null;
		// The sub view camera may be absent, so subCamera stays null and a SubView choice leaves
		// the anchor without a camera.
		if (subViewObj != null) {
			subCamera = subViewObj.GetComponent <tk2dCamera>();
		}

		if (anchor != null) {
			switch(cameraChoice) {
			case CameraChoice.Main:
				anchor.tk2dCamera = mainCamera;
				break;
			case CameraChoice.SubView:
				anchor.tk2dCamera = subCamera;
				break;
			}
		}


	}
}
