/*
 * Value type describing one touch or mouse pointer sample: phase, finger id, position, movement
 * delta and time delta. It is built either from explicit values or copied from a Unity Touch, and
 * its properties can be set only inside the struct.
 */
using UnityEngine;

public struct tk2dUITouch
{
	/// <summary>
	/// Finger id used for the mouse pointer, kept apart from touch finger ids.
	/// </summary>
	public const int MOUSE_POINTER_FINGER_ID = 9999;

	/// <summary>
	/// Calling this() zero-initialises the struct so that the auto-property setters may be used
	/// inside a struct constructor.
	/// </summary>
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this()
	{
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}

	public tk2dUITouch(Touch touch) : this()
	{
		phase = touch.phase;
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
	}

	public TouchPhase phase { get; private set; }
	public int fingerId { get; private set; }
	public Vector2 position { get; private set; }
	public Vector2 deltaPosition { get; private set; }
	public float deltaTime { get; private set; }

	public override string ToString()
	{
		// Comma-separated output in the order phase, finger id, position, delta and delta time.
		return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
}
