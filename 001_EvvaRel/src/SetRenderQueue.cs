using UnityEngine;

/// <summary>
/// Set render queues for the object's materials
/// You would want to do this to control the order the background and UI
/// transparent objects get rendered according to depth / distance from the cameras
/// </summary>
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	/// <summary>
	/// Each entry sets the material at the same index; extra entries or extra materials are left
	/// unchanged.
	/// </summary>
	[SerializeField]
	public int[] queues = new int[]{3000};

	protected void OnEnable()
	{
		SetQueue();
	}

	public void SetQueue()
	{
		// Reading materials creates per-renderer instances, so shared materials are not changed.
		Material[] mats = GetComponent<Renderer>().materials;
		
		for(int i=0; i < mats.Length && i < queues.Length; i++)
		{
			mats[i].renderQueue = queues[i];
		}
	}
}
