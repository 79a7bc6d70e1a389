using UnityEngine;

/// <summary>
/// Settings for chip fly effects. Times are in seconds and sizes are fractions of the screen.
/// </summary>
public abstract class DooberFlyAnimationScriptBase : MonoBehaviour 
{
	public Vector3 Destination = Vector3.zero;
	
	public abstract void setClaimId(long id);
	public float TournadoWidth = 0.2f; //ratio to screen
	public float TournadoHeight = 0.6f; //ratio to screen
	public float TimeWaitOnStart = 3.0f;
	
	/// <summary>
	/// Values above 1 make particles grow instead.
	/// </summary>
	public float ShrinkFactor = 0.7f; //shrink to what percentage
	
	public float EmitTime = 1.0f;
	
	public float LifeTime = 15.0f;
	
	public abstract void SetNumberOfParticles(float number);
	
}
