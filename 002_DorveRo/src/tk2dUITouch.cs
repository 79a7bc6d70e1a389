using UnityEngine;

/// <summary>
/// A structure containing touch information.
/// We can convert a Unity Touch struct (tk2dUITouch.FromTouch) to this structure so we 
/// can return a touch event from a non-physical source. 
/// </summary>
/// 
/// <remarks>
/// This class is really just an equivalent of UnityEngine.Touch,
/// but the field for fingerId is settable, allowing us to override the fingerId.
/// UnityEngine.Touch does not expose the setter for fingerId, so it cannot be overridden
/// without this class. This is needed for us to simulate fingers - see tk2dUIMouseSimulator.cs.
/// Why is fingerId important? This is necessary for MultiTouch applications, allowing us to 
/// determine which finger up/down/moved the current point. When we make a UIItem Press event call we can 
/// include the fingerId which signifies which finger pressed/released the UIItem. 
/// </remarks>
public struct tk2dUITouch {
   
    /// <summary>
    /// The call to this() assigns the auto-property backing fields, which a struct constructor must
    /// do before its setters can run.
    /// </summary>
    public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this()
	{
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}
	
	/// <summary>
	/// Convert a UnityEngine.Touch to a tk2dUITouch.
	/// </summary>
	public tk2dUITouch(Touch touch) : this() {
		this.phase = touch.phase;
		this.fingerId = touch.fingerId;
		this.position = touch.position;
		this.deltaPosition = touch.deltaPosition;
		this.deltaTime = touch.deltaTime;
	}
	
	/// <summary>
	/// The setters are private, so a touch cannot change after it is built.
	/// </summary>
	public TouchPhase phase {get; private set;}
	
	public int fingerId {get; private set;}
	
	public Vector2 position {get; private set;}

	public Vector2 deltaPosition {get; private set;}

	public float deltaTime {get; private set;}
    
	/// <summary>
	/// Comma-separated phase, finger, position, delta and delta time, for logging.
	/// </summary>
	public override string ToString()
	{
		return phase.ToString() + "," +fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
	
	/// <summary>
	/// Fixed fingerId for the mouse pointer, carried in press events like a touch finger's id.
	/// </summary>
	public const int MOUSE_POINTER_FINGER_ID = 9999;
}
