/*
 * Sets this object's renderer sorting order from sortingLayer once, at Start.
 */
using UnityEngine;

public class EffectsLayering : MonoBehaviour {
	
	private GameObject obj;
	private Renderer r;
	public int sortingLayer;

	// Use this for initialization
	void Start () {
		obj = gameObject;
		r = obj.GetComponent<Renderer>();
		r.sortingOrder = sortingLayer;
	}
}
