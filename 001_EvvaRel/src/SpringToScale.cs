/*
 * Springs the local scale. When the target is zero, the spring stops as soon as any axis
 * overshoots below zero, and StopSpring then snaps the scale to zero.
 */
using UnityEngine;

public class SpringToScale : SpringTo 
{
	#region Overrides
	
	protected override bool ShouldStopSpring()
	{
		bool retVal = false;
		if(targetValue == Vector3.zero &&
		   (transform.localScale.x < 0 || transform.localScale.y < 0 || transform.localScale.z < 0))
		{
			retVal = true;
		}
		return retVal;
	}
	
	protected override Vector3 GetCurrentValue()
	{
		return transform.localScale;
	}
	
	protected override void SetCurrentValue(Vector3 v)
	{
		transform.localScale = v;
	}
	
	#endregion
}
