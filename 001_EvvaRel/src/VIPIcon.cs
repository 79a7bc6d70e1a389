using UnityEngine;

/// <summary>
/// A VIP badge that shows a player level in the text mesh under it.
/// </summary>
public class VIPIcon : MonoBehaviour
{
	public tk2dTextMesh levelText;

	public int Level { get; private set; }

	public void SetLevel(int level)
	{
		Level = level;
		if (levelText == null)
		{
			levelText = GetComponentInChildren<tk2dTextMesh>();
		}
		if (levelText != null)
		{
			levelText.text = level.ToString();
			levelText.Commit();
		}
	}
}
