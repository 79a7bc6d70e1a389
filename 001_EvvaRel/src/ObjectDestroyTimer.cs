/*
 * Destroys its own GameObject once LifeTime seconds have passed, timed on TimeManager's RealTime
 * when an UnpausableEffect is attached and on Time.time otherwise. Disabling the object also
 * destroys it.
 */
using UnityEngine;

public class ObjectDestroyTimer : MonoBehaviour
{
	public float LifeTime = 15f;

	protected float startTime;

	private void Start()
	{
		if (base.gameObject.GetComponent<UnpausableEffect>() != null)
		{
			startTime = TimeManager.GetInstance().RealTime;
		}
		else
		{
			startTime = Time.time;
		}
	}

	private void Update()
	{
		controllerUpdate();
	}

	/// <summary>
	/// Virtual so subclasses can replace the check. A LifeTime of zero or less turns timed
	/// destruction off.
	/// </summary>
	protected virtual void controllerUpdate()
	{
		if (base.gameObject.GetComponent<UnpausableEffect>() != null)
		{
			if (!(LifeTime <= 0f) && TimeManager.GetInstance().RealTime - startTime > LifeTime)
			{
				Object.Destroy(base.gameObject);
			}
		}
		else if (!(LifeTime <= 0f) && Time.time - startTime > LifeTime)
		{
			Object.Destroy(base.gameObject);
		}
	}

	public void OnDisable()
	{
		Object.Destroy(base.gameObject);
	}
}
