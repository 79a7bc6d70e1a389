using UnityEngine;

public class ImageAttachedToText : MonoBehaviour
{
	public float xOffset = 0;
	public bool onRight = true;

	/// <summary>
	/// Runs once; the parent must carry a tk2dTextMesh. Places this at half the text width plus
	/// xOffset, mirrored when onRight is false, and forces z to 0. E.g. width 200 and xOffset 10
	/// give x = 110 or -110.
	/// </summary>
	void Start()
	{
		// Get the parent object with the text attached to it
		GameObject parentTextObject = transform.parent.gameObject;
		tk2dTextMesh theText = parentTextObject.GetComponent<tk2dTextMesh>();
		float parentTextWidth = GetTextWidth(theText);

		// Attach to the edge of the text object every time it is created
		transform.localPosition = new Vector3(((parentTextWidth/2.0f) + xOffset) * (onRight ? 1:-1), transform.localPosition.y, 0);
	}

	private float GetTextWidth(tk2dTextMesh text)
	{
		Bounds textBounds = text.GetEstimatedMeshBoundsForString(text.text);
		return textBounds.max.x - textBounds.min.x;
	}
}
