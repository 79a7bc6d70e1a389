using UnityEngine;
using System.Collections.Generic;

/**
 * This script will position objects higher in the scene in front of objects lower in the scene when the Tk2D sort 
 * method is set to orthographic.
 * 
 * Combined with an orthographic camera in a skewed coordinate system this will provide an approximation of a perspective sort.
 * This allows objects to upscale and downscale as they move about the depthly axis on the perspective rendering layer,
 * while also retaining the ability to layer with UI elements in the normal layer.
 */

public class tk2dPerspectiveSortOrderAlt : MonoBehaviour {
    
	private List<Transform> tk2dchildren;
	
	
	void Start() {
		// Children are gathered once, so tk2d objects added later are not sorted.
		tk2dchildren = Fetchtk2dTransformChildren(transform);
		Sort();
	}
	
	public void Sort() {
		foreach(Transform t in tk2dchildren) {
			// Sort order is the negated z times 10, truncated: z = -2.34 gives 23.
			t.GetComponent<Renderer>().sortingOrder = -(int)(t.position.z * 10);
		}
	}
	
	void Update () {
		Sort();
	}
	
	private List<Transform> Fetchtk2dTransformChildren(Transform tran) {
		List<Transform> result = new List<Transform>();
		
		// The root itself is included when it holds a tk2d sprite or text mesh.
		if(tran.GetComponent<tk2dBaseSprite>() != null || tran.GetComponent<tk2dTextMesh>() != null) {
			result.Add(tran);
		}
		
		foreach(Transform child in tran) {
			result.AddRange(Fetchtk2dTransformChildren(child));
		}

		return result;
	}
}
