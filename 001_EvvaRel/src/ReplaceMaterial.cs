/*
 * Swaps this object's renderer material for the assigned one on start.
 */
using UnityEngine;

public class ReplaceMaterial : MonoBehaviour {
	
	public Material replaceWith;
	
	// Use this for initialization
	void Start () {
		this.gameObject.GetComponent<Renderer>().material = replaceWith;
	}
	
}
