using UnityEngine;

public class CameraFacingObject : MonoBehaviour {


	private Camera cam;
	// Use this for initialization
	void Start () {
		cam = CameraManager.GetInstance().GetMainCamera();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(cam != null){
		// Aligns this object's forward and up with the camera's rotation, so it faces the view
		// plane rather than the camera's position.
		transform.LookAt(transform.position + cam.transform.rotation * Vector3.forward,cam.transform.rotation * Vector3.up);
		}
	}

}
