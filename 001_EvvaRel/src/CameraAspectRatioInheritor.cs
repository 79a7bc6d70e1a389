using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraAspectRatioInheritor : MonoBehaviour {
	private float mainHeight;
	private float mainWidth;
	private float ratio = 1;
	private Camera mainCam;

	void OnEnable() 
	{
		mainCam = CameraManager.GetInstance().GetMainCamera();
		
		//Gets the ratio 
		mainHeight = mainCam.transform.GetComponent<tk2dCamera>().TargetResolution.y;
		mainWidth = mainCam.transform.GetComponent<tk2dCamera>().TargetResolution.x;
		ratio = (mainWidth / mainHeight); 
		
		//Changes the field of view based on the ratio.
		float adjustedWidth = (60*ratio) - 60;
		float arbitraryNum = ((ratio*ratio)+ratio)/2;
		float extraAngle = adjustedWidth/arbitraryNum;
		float adjustedAngle = 60 - extraAngle;
		GetComponent<Camera>().fieldOfView = adjustedAngle;
		
		//Changes the position of the camera based on the new FOV 
		float adjustedPos = transform.localPosition.z - ((extraAngle*extraAngle)/1.65f);
		Vector3 newPos = new Vector3(transform.localPosition.x,transform.localPosition.y,adjustedPos);
		transform.localPosition = newPos;
	}
}
