/*
 * Sets the material's _fakeTime shader float to unscaled time times 0.05 every frame.
 */
using UnityEngine;

public class fakeTime : MonoBehaviour
{
	private Material mat;

	void Start () 
	{
		mat = GetComponent<Renderer>().material;
	
	}
	
	void Update () 
	{
		mat.SetFloat("_fakeTime", Time.unscaledTime * 0.05f);
	}
}
