/*
 * On Awake, stores whichever creature renderers exist on the object. On every enable, it calls
 * Reset and then InitData on each one it found.
 */
using UnityEngine;

public class EffectsCreaturePlayOnEnable : MonoBehaviour {
	
	CreatureRenderer creatureRenderer;
	CreaturePackRenderer creaturePackRenderer;
	
	/// <summary>
	/// Awake runs before the first OnEnable, so the stored references are ready in time.
	/// </summary>
	void Awake()
	{
		if (gameObject.GetComponent<CreatureRenderer>() != null)
		{
			creatureRenderer = gameObject.GetComponent<CreatureRenderer>();
		}
		if (gameObject.GetComponent<CreaturePackRenderer>() != null)
		{
			creaturePackRenderer = gameObject.GetComponent<CreaturePackRenderer>();
		}
	}
	
	void OnEnable() 
	{
		if(creatureRenderer != null)
		{
			creatureRenderer.Reset();
			creatureRenderer.InitData();
		}
		if(creaturePackRenderer != null)
		{
			creaturePackRenderer.Reset();
			creaturePackRenderer.InitData();
		}
	}
}
