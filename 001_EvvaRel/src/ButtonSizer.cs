using UnityEngine;

/// <summary>
/// Resizes a button drawn with sliced sprites: every tk2dSlicedSprite on and under the button takes
/// the new size, and so does the box collider that catches its touches.
/// </summary>
public class ButtonSizer : MonoBehaviour
{
	public void SetButtonSize(float width, float height)
	{
		foreach (tk2dSlicedSprite sprite in GetComponentsInChildren<tk2dSlicedSprite>(true))
		{
			sprite.dimensions = new Vector2(width, height);
		}
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.size = new Vector3(width, height, box.size.z);
		}
	}
}
