/*
 * Writes the sorting layer name and order to MyRenderer every frame, in edit mode too, falling
 * back to this object's own Renderer when none is assigned.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SetSortingLayer : MonoBehaviour
{
	public Renderer MyRenderer = null;
	public string MySortingLayer;
	public int MySortingOrderInLayer = 0;
	
	void Start ()
	{
		if(!MyRenderer)
		{
			MyRenderer = GetComponent<Renderer>();
		}
	}
	
	void Update ()
	{
		if(!MyRenderer)
		{
			MyRenderer = GetComponent<Renderer>();
		}
		MyRenderer.sortingLayerName = MySortingLayer;
		MyRenderer.sortingOrder = MySortingOrderInLayer;
	}
}
