using UnityEngine;

/// <summary>
/// The paytable dialog of a slots game: pages of the game's symbols and rules. The prefab is
/// shared, so SetSpriteCollection points its sprites at the game's own sprite collection.
/// </summary>
public class PaytableDialog : SliderDialog
{
	public string gameName;

	/// <summary>
	/// Shows each sprite of the dialog from the collection named after the game, keeping its
	/// sprite name; owner is the game view that opened the dialog.
	/// </summary>
	public void SetSpriteCollection(string gameName, MonoBehaviour owner)
	{
		this.gameName = gameName;
		foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			tk2dSpriteDefinition current = sprite.CurrentSprite;
			if (current != null && !string.IsNullOrEmpty(current.name))
			{
				tk2dUtil.SetCollectionAndSprite(sprite, gameName, current.name);
			}
		}
	}
}
