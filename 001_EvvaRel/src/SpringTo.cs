/*
 * Base for components that move a Vector3 toward a target with a damped spring; subclasses supply
 * how the value is read and written. Each Spring or Toggle call stores the target, starting
 * velocity, stiffness, drag and callback, then restarts the one named coroutine. That coroutine
 * steps the spring once per frame until a stop condition holds. StopSpring then snaps the value
 * exactly to the target, zeroes the velocity, and runs OnSpringStop and the callback. Toggle calls
 * spring toward the values from SetToggleValues, which are zero until it is called.
 */
using UnityEngine;
using System;
using System.Collections;

public abstract class SpringTo : MonoBehaviour
{
	private const float MAX_SPRING_TIME = 10.0f;
    private const float VELOCITY_ACCUM_THRESHOLD = 0.0005f;
    private const int VELOCITY_ACCUM_FRAMES = 10;
	
	private bool isSpringing = false;
	
	private Action completionCallback = null;
	
	public Vector3 initValue = Vector3.zero;
	public Vector3 targetValue = Vector3.zero;
	public Vector3 velocity = Vector3.zero;

	public float springK = 60.0f;
	public float drag = 8.0f;
	
	/// <summary>
	/// A value of -1 turns off the time limit.
	/// </summary>
	public float maxSpringTime = MAX_SPRING_TIME;
    public float minVelocityThreshold = VELOCITY_ACCUM_THRESHOLD;
    public int velocityFrames = VELOCITY_ACCUM_FRAMES;
	
	private Vector3 toggleOnValue;
	private Vector3 toggleOffValue;
	
    public bool initOnAwake = false;
    public bool springOnAwake = false;

	private void StartSpring()
	{
		// Stopping by name first keeps a single spring running when Spring is called
		// mid-animation. This works only because the coroutine is also started by name.
		StopCoroutine("SpringCoroutine");
		StartCoroutine("SpringCoroutine");
		OnSpringStart();
	}
	
	private void StopSpring()
	{
		isSpringing = false;
		velocity = Vector3.zero;
		SetCurrentValue(targetValue);
		OnSpringStop();
		if(completionCallback != null)
		{
			completionCallback();
		}
	}

	private IEnumerator SpringCoroutine()
	{
		float timeAccum = 0;
		int frameCount = 0;
        // Ring buffer of the last velocityFrames velocity-change magnitudes, used for the settle
        // test.
        float[] velocityDeltas = new float[velocityFrames];
        for (int i = 0; i < velocityDeltas.Length; i++)
        {
            velocityDeltas[i] = 0;
        }
		
		isSpringing = true;
		while(isSpringing)
		{
			float deltaTime = Time.deltaTime;
			timeAccum += deltaTime;
			
			Vector3 current = GetCurrentValue();
			// The value moves with last frame's velocity before the spring force is applied.
			// Example: with k 60, drag 8, dt 0.016, value 0, target 1 and velocity 0, the value
			// stays at 0 and velocity becomes 0.96 × 0.872 ≈ 0.837, so the next frame moves the
			// value by about 0.013.
			current += velocity * deltaTime;
			SetCurrentValue(current);

			Vector3 lastVelocity = velocity;
			velocity += (targetValue - current) * springK * deltaTime;
			velocity *= 1.0f - drag * deltaTime;
            Vector3 velocityDelta = velocity - lastVelocity;
            velocityDeltas[frameCount % velocityDeltas.Length] = velocityDelta.magnitude;

            float velocityAccum = 0;

            for (int i = 0; i < velocityDeltas.Length; i++)
            {
                velocityAccum += velocityDeltas[i];
            }

			// The settle test runs only once the buffer has filled, so a spring that starts at
			// rest is not stopped in its first frames. It stops when the summed change over the
			// window drops below minVelocityThreshold.
			if((maxSpringTime != -1 && timeAccum > maxSpringTime) ||
               (frameCount >= velocityDeltas.Length && velocityAccum < minVelocityThreshold) ||
			   ShouldStopSpring())
			{
			    StopSpring();
			}
			else
			{
				yield return null;
			}
			
			frameCount++;
		}
	}
	
	protected virtual void OnSpringStart()
	{
		
	}
	
	protected virtual void OnSpringStop()
	{
		
	}
	
	protected virtual bool ShouldStopSpring()
	{
		return false;
	}
	
	protected abstract Vector3 GetCurrentValue();
	protected abstract void SetCurrentValue(Vector3 v);
	
	#region Interface
	protected virtual void Awake()
	{
        
	}
		
	/// <summary>
	/// initOnAwake and springOnAwake are applied here in Start, after every Awake has run.
	/// </summary>
	protected virtual void Start()
	{
        if (initOnAwake)
            SetCurrentValue(initValue); 
		if (springOnAwake)
            StartSpring();
	}
	
	public void SetToggleValues(Vector3 onValue, Vector3 offValue)
	{
		toggleOnValue = onValue;
		toggleOffValue = offValue;
	}
	
	public void Spring(Vector3 target, Vector3 startVelocity, float springK, float drag, Action completionCallback = null)
	{
		targetValue = target;
		velocity = startVelocity;
		this.springK = springK;
		this.drag = drag;
		this.completionCallback = completionCallback;
		StartSpring();
	}
	
	public void Spring(Action completionCallback = null)
	{
		Spring(targetValue, Vector3.zero, springK, drag, completionCallback);
	}
	
	public void Spring(Vector3 target, Action completionCallback = null)
	{
		Spring(target, Vector3.zero, springK, drag, completionCallback);
	}
	
	public void Spring(Vector3 target, Vector3 startVelocity, Action completionCallback = null)
	{
		Spring(target, startVelocity, springK, drag, completionCallback);
	}
	
	public void Spring(Vector3 target, Vector3 startVelocity, float springK, Action completionCallback = null)
	{
		Spring(target, startVelocity, springK, drag, completionCallback);
	}
	
	public void ToggleOn(Action completionCallback = null)
	{
		Spring(toggleOnValue, Vector3.zero, springK, drag, completionCallback);
	}
	
	public void ToggleOn(Vector3 startVelocity, Action completionCallback = null)
	{
		Spring(toggleOnValue, startVelocity, springK, drag, completionCallback);
	}
	
	public void ToggleOn(Vector3 startVelocity, float springK, Action completionCallback = null)
	{
		Spring(toggleOnValue, startVelocity, springK, drag, completionCallback);
	}
	
	public void ToggleOn(Vector3 startVelocity, float springK, float drag, Action completionCallback = null)
	{
		Spring(toggleOnValue, startVelocity, springK, drag, completionCallback);
	}
	
	/// <summary>
	/// Unlike ToggleOn, this keeps the current velocity, so reversing mid-motion carries the
	/// momentum toward the new target.
	/// </summary>
	public void ToggleOff(Action completionCallback = null)
	{
		Spring(toggleOffValue, velocity, springK, drag, completionCallback);
	}
	
	public void ToggleOff(Vector3 startVelocity, Action completionCallback = null)
	{
		Spring(toggleOffValue, startVelocity, springK, drag, completionCallback);
	}
	
	public void ToggleOff(Vector3 startVelocity, float springK, Action completionCallback = null)
	{
		Spring(toggleOffValue, startVelocity, springK, drag, completionCallback);
	}
	
	public void ToggleOff(Vector3 startVelocity, float springK, float drag, Action completionCallback = null)
	{
		Spring(toggleOffValue, startVelocity, springK, drag, completionCallback);
	}
	#endregion
}
