/*
 * Destroys its object once LifeTime seconds have passed. Time is measured with TimeManager real
 * time when an UnpausableEffect is attached, otherwise with Time.time. A LifeTime of zero or less
 * keeps the object alive.
 */
using UnityEngine;

public class EffectsControllerScriptBase : MonoBehaviour {

	public float LifeTime = 15.0f;
	
	protected float startTime;
	
	void Start ()
	{
		if ( gameObject.GetComponent<UnpausableEffect>() != null)
		{
			startTime = TimeManager.GetInstance().RealTime;
		} else {
			startTime = Time.time;
		}
	}
	
	void Update ()
	{
		controllerUpdate();
	}
	
	/// <summary>
	/// Virtual, so subclasses can replace or extend the per-frame check.
	/// </summary>
	protected virtual void controllerUpdate()
	{
		if ( gameObject.GetComponent<UnpausableEffect>() != null)
		{
			if ( LifeTime > 0 )
			{
				if ( TimeManager.GetInstance().RealTime - startTime > LifeTime )
				{
					Destroy(gameObject);
				}
			}
		} else {
			if ( LifeTime > 0 )
			{
				if ( Time.time - startTime > LifeTime )
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
