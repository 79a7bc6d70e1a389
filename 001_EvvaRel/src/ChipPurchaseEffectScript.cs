/*
 * Moves the emitter along a sine path spanning ±300 by ±200 and flips its z between -7 and 7 with
 * the sign of cos(t). Here t is real time times four.
 */
using UnityEngine;

public class ChipPurchaseEffectScript : MonoBehaviour
{
	public GameObject emitter;

	void Update()
	{
		float t = TimeManager.GetInstance().RealTime * 4.0f;
		float x = (float)System.Math.Sin(t + 0.1f) * 300.0f;
		float y = (float)System.Math.Sin(t - 0.1f) * 200.0f;
		float z = (float)System.Math.Cos(t);
		if (z > 0)
		{
			z = -7.0f;
		}
		else
		{
			z = 7.0f;
		}

		if (emitter != null)
		{
			emitter.transform.localPosition = new Vector3(x, y, z);
		}
	}
}
