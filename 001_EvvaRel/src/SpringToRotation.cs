using UnityEngine;

public class SpringToRotation : SpringTo 
{
	protected override Vector3 GetCurrentValue()
	{
		return transform.localRotation.eulerAngles;
	}
	
	protected override void SetCurrentValue(Vector3 v)
	{
        // Sets the value as an absolute local rotation in Euler angles.
        transform.localRotation = Quaternion.Euler(v);
	}
}
