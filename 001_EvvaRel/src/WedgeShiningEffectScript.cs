/*
 * Pulses the wedge mesh's _TintColor each frame, blue at full strength and red and green at 30%,
 * before the base update.
 */
using System;
using UnityEngine;

public class WedgeShiningEffectScript : EffectsControllerScriptBase
{
	public GameObject WedgeMesh;

	public WedgeShiningEffectScript()
	{
	}

	protected override void controllerUpdate()
	{
		if (this.WedgeMesh != null)
		{
			// Swings between −0.25 and 0.75.
			float sinValue = ((float)Math.Sin((double)(Time.time * 80f)) + 0.5f) * 0.5f;
			this.WedgeMesh.GetComponent<Renderer>().GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.3f * sinValue, 0.3f * sinValue, sinValue, 1f));
		}
		base.controllerUpdate();
	}
}
