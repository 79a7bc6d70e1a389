/*
 * Pulses the object's x and y scale from its Awake-time scale up to targetPulseScale and back,
 * once per Pulse call or repeatedly while runContinuously is set.
 */
using UnityEngine;

public class PulseScale : MonoBehaviour 
{
	public float targetPulseScale = 1.2f;
	public float pulseSpeed = 0.5f;
	
	public bool pulseOnAwake = false;
	public bool runContinuously = false;
	
	private Vector3 pulseStartScale;

	private bool isPulsing = false;
    private float pulseTime = 0;
	
	private void Awake()
	{
		pulseStartScale = transform.localScale;
		
		if(pulseOnAwake)
		{
			Pulse();
		}
	}
	
	void Update()
	{
		if(isPulsing)
		{
            // pulseTime runs from 0 to 2 at pulseSpeed per second, so one pulse lasts 2/pulseSpeed
            // seconds; a pulseSpeed of 0.5 gives 4 seconds.
            if (pulseTime > 2)
            {
                transform.localScale = new Vector3(pulseStartScale.x,pulseStartScale.y,pulseStartScale.z);
				if(!runContinuously)
				{
	                isPulsing = false;
				}
				else
				{
					pulseTime = 0;
				}
                return;
            }
			// PingPong rises from 0 to 1 over the first half and falls back to 0 over the second,
			// and both axes lerp toward the same scalar target.
			float currentScaleValue = Mathf.PingPong(pulseTime, 1);
			transform.localScale = new Vector3(Mathf.Lerp(pulseStartScale.x, targetPulseScale, currentScaleValue),
											   Mathf.Lerp(pulseStartScale.y, targetPulseScale, currentScaleValue),
											   pulseStartScale.z);
			
			pulseTime += Time.deltaTime * pulseSpeed;
		}
	}
	
	public void Pulse()
	{
		isPulsing = true;
		pulseTime = 0;
	}

	public void SetContinuous(bool state)
	{
		runContinuously = state;
	}
	
	public void StopPulse(bool destroy = true)
	{
		transform.localScale = pulseStartScale;
		if (destroy)
		{
		    DestroyObject(this);
		}
		else
		{
			runContinuously = false;
			isPulsing = false;
			pulseTime = 0;
		}
	}
}
