/*
 * Sets the alpha of "_TintColor" on every renderer in this object's hierarchy, with BringIn giving
 * 1 and FadeOutForSeconds 0; the change is immediate and also sets the tint's RGB to white.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour {
	
	void Update () {
	
	}

	public void BringIn()
	{
		applyAlphaRecursively(1.0f);
	}

	public void FadeOutForSeconds()
	{
		applyAlphaRecursively(0.0f);
	}

	void applyAlphaRecursively(float alpha)
	{
		applyAlphaRecursively(transform, alpha);
	}

	void applyAlphaRecursively(Transform trans, float alpha)
	{
		if (trans.gameObject.GetComponent<Renderer>() != null)
		{
			trans.gameObject.GetComponent<Renderer>().material.SetColor("_TintColor", new Color (1f, 1f, 1f, alpha));
		}

		for (int i = 0; i < trans.childCount; ++i)
		{
			applyAlphaRecursively(trans.GetChild(i), alpha );
		}
	}
}
