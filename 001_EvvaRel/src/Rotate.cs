using UnityEngine;

/// <summary>
/// Spins its object about z by rotationSpeedPerSecond degrees a second of game time, or of real
/// frame time when AlwaysRotateEvenWhenPaused is set (it then turns on while dialogs pause the game).
/// </summary>
public class Rotate : MonoBehaviour
{
	public float rotationSpeedPerSecond = 15f;
	public bool AlwaysRotateEvenWhenPaused = false;

	void Update()
	{
		float dt = AlwaysRotateEvenWhenPaused ? Time.deltaTime : TimeManager.GetInstance().DeltaTime;
		transform.Rotate(0f, 0f, rotationSpeedPerSecond * dt);
	}
}
