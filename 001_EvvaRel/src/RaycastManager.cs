using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network;

public class RaycastManager : Manager
{
    private static RaycastManager instance;

	/// <summary>
	/// A stack of ray lengths. Reset and PopRayLimit always leave at least one entry, so Peek never
	/// runs on an empty stack.
	/// </summary>
	private Stack<float> rayLimits = new Stack<float>();

    public static RaycastManager GetInstance()
    {
        if (instance == null)
        {
            GetInstance(ref instance);
            instance.Reset();
        }
        return instance;
    }

	// Puts the raycast limit back to the original value.
	public void Reset()
	{
		rayLimits.Clear();
		PushRayLimit(500);
	}

	// Allows the raycast position to be temporarily changed. Without a length it takes the 100
	// that popsicles limit rays to while their slider is dragged.
	public void PushRayLimit(float maxRayLength = 100f)
	{
		// The camera's z is subtracted from the stored length. For example, with the camera at z =
		// -10, a limit of 500 is stored as 510.
		rayLimits.Push(maxRayLength - CameraManager.GetInstance().GetMainCamera().transform.position.z);
	}

	// Allows the raycast position to be restored to its last value.
	public void PopRayLimit()
	{
		if (rayLimits.Count > 1)
		{
			rayLimits.Pop();
		}
	}
	//This is the recommended function for raycasting against GUI, because it'll look at the local layer
	public bool Raycast3D(Collider collider, Vector3 inputPos, Camera castCamera, bool blockedByUI = true)
	{
		RaycastHit hit;
		// A hit on any physics collider along the ray counts as blocking. That ray has no length
		// limit, so anything in the scene can block.
		if (blockedByUI && Raycast(inputPos, out hit))
			return false;	
		return collider.Raycast(castCamera.ScreenPointToRay(new Vector2(inputPos.x, inputPos.y))	, out hit, 30000.0f);		
	}

	public bool Raycast(Collider collider, Vector2 inputPos, out RaycastHit hit)
	{
		Camera camera = CameraManager.GetInstance().ActiveCamera();
		return collider.Raycast(camera.ScreenPointToRay(inputPos), out hit, rayLimits.Peek());
	}

	/// <summary>
	/// A depth of 0 means "use the current pushed limit"; any other value is used as the ray length
	/// directly.
	/// </summary>
	public bool Raycast(Collider collider, Vector2 inputPos, Camera castCamera, out RaycastHit hit, float depth = 0)
	{
		if (depth == 0)
		{
			return collider.Raycast(castCamera.ScreenPointToRay(inputPos), out hit, rayLimits.Peek());
		}
		return collider.Raycast(castCamera.ScreenPointToRay(inputPos), out hit, depth);
	}

	/// <summary>
	/// This ray is unlimited and ignores rayLimits.
	/// </summary>
	public bool Raycast(Vector2 inputPos, out RaycastHit hit)
	{
		Camera camera = CameraManager.GetInstance().ActiveCamera();
		return Physics.Raycast(camera.ScreenPointToRay(inputPos), out hit);
	}
}
