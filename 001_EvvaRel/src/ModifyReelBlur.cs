/*
 * Sets the renderer material's _blurX shader float once in Awake: 1 when blurX is on, else 0.
 */
using UnityEngine;

public class ModifyReelBlur : MonoBehaviour
{
	public bool blurX = true;
	
	private void Awake()
	{
		if(blurX)
		{
			GetComponent<Renderer>().material.SetFloat("_blurX", 1.0f);
		}
		else
		{
			GetComponent<Renderer>().material.SetFloat("_blurX", 0.0f);
		}
	}
}
