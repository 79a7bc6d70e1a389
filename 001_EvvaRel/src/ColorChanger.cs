/*
 * Applies each listed name/color pair to this object's renderer material on every enable, so the
 * colors are set again each time it is re-enabled.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Renderer))]
public class ColorChanger : MonoBehaviour {

	public List<ColorChangerData> colorsToChange = new List<ColorChangerData>();


	void OnEnable () {
		Renderer rend = GetComponent<Renderer>();
		foreach (ColorChangerData colorsChanging in colorsToChange )
		{
			rend.material.SetColor(colorsChanging.name, colorsChanging.color);
		}
	}

	[System.Serializable]
	public struct ColorChangerData 
	{ 
		public string name; 
		public Color color; 
	}; 
}
