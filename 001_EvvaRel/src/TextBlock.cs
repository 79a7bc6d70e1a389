/*
 * Wraps a GameObject so a layout can read its height, move it vertically and fill its named child
 * text meshes.
 */
using UnityEngine;

public class TextBlock
{
	protected GameObject gameObject;

	public TextBlock(GameObject gameObject)
	{
		this.gameObject = gameObject;
	}

	/// <summary>
	/// The bounds height is truncated toward zero, so a height of 12.9 returns 12.
	/// </summary>
	public int Height()
	{
		return (int)GameObjectUtils.GetGameObjectBounds(gameObject).size.y;
	}

	public void SetY(int value)
	{
		Vector3 localPos = gameObject.transform.localPosition;
		gameObject.transform.localPosition = new Vector3(localPos.x, value, localPos.z);
	}

	public int GetY()
	{
		return (int)gameObject.transform.localPosition.y;
	}

	public void Set(string textMeshName, string text)
	{
		tk2dTextMesh textMesh = GameObjectUtils.GetChildGameObjectByName(gameObject, textMeshName).GetComponent<tk2dTextMesh>();
        
        // Null text is written as an empty string, which clears the mesh.
        if (text != null)
        {
            tk2dTextMeshUtils.SetText(textMesh, text);
        }
        else
        {
            tk2dTextMeshUtils.SetText(textMesh, string.Empty);
        }
	}
}
