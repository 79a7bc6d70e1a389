using UnityEngine;

/// <summary>
/// Spins its object by the given speeds, in degrees a second of game time, about each axis.
/// </summary>
public class Rotation : MonoBehaviour
{
	public float rotationSpeedX = 0f;
	public float rotationSpeedY = 0f;
	public float rotationSpeedZ = 0f;

	void Update()
	{
		float dt = TimeManager.GetInstance().DeltaTime;
		transform.Rotate(rotationSpeedX * dt, rotationSpeedY * dt, rotationSpeedZ * dt);
	}
}
