using UnityEngine;

/// <summary>
/// Marks an effect that keeps running on real time while the game is paused (the effect
/// controllers check for it).
/// </summary>
public class UnpausableEffect : MonoBehaviour
{
	/// <summary>
	/// Marks every object under this one too.
	/// </summary>
	public void AppendToChildren()
	{
		foreach (Transform child in transform)
		{
			UnpausableEffect mark = child.GetComponent<UnpausableEffect>();
			if (mark == null)
			{
				mark = child.gameObject.AddComponent<UnpausableEffect>();
			}
			mark.AppendToChildren();
		}
	}
}
