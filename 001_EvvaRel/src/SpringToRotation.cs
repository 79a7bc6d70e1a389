using UnityEngine;

public class SpringToRotation : SpringTo 
{
	protected override Vector3 GetCurrentValue()
	{
		return transform.localRotation.eulerAngles;
	}
	
	protected override void SetCurrentValue(Vector3 v)
	{
        // Treats the value as an angular rate per second rather than setting an absolute rotation.
        transform.Rotate(v * Time.deltaTime);
	}
}
