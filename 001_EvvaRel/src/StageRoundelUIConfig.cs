/*
 * Holds the roundel character sprite, the dialog text, and the intro, node and outro strings for a
 * stage. BuildFromRoundel reads a scene roundel into a sprite. Apply hands this config and a text
 * to the roundel component.
 */
using UnityEngine;
using System;

[Serializable]
public class StageRoundelUIConfig
{
	public ColorlessSprite RoundelCharacter;
	public CustomUIGameObject BaseRoundel;
	public CustomUIText DialogText;
	public string IntroText;
	public string OutroText;
	public string[] NodeTexts;
	public int EffectIndex;

	public StageRoundelUIConfig()
	{
		RoundelCharacter = new ColorlessSprite();
		BaseRoundel = new CustomUIGameObject();
		DialogText = new CustomUIText();
		IntroText = string.Empty;
		OutroText = string.Empty;
		NodeTexts = new string[0];
		EffectIndex = 0;
	}

	/// <summary>
	/// Shallow copy; NodeTexts and the other reference fields are shared with the source.
	/// </summary>
	public StageRoundelUIConfig(StageRoundelUIConfig roundelConfig)
	{
		RoundelCharacter = roundelConfig.RoundelCharacter;
		BaseRoundel = roundelConfig.BaseRoundel;
		DialogText = roundelConfig.DialogText;
		IntroText = roundelConfig.IntroText;
		OutroText = roundelConfig.OutroText;
		NodeTexts = roundelConfig.NodeTexts;
		EffectIndex = roundelConfig.EffectIndex;
	}

	/// <summary>
	/// Unlike the stage's BuildImage, visibility is not read; only the sprite and local pose are
	/// copied.
	/// </summary>
	public void BuildFromRoundel(GameObject roundelContainer, ColorlessSprite sprite)
	{
		CustomUIObjectController roundelController = roundelContainer.GetComponent<CustomUIObjectController>();
		SpriteRenderer renderer = roundelController.gameObject.GetComponent<SpriteRenderer>();

		sprite.Image.Image = renderer.sprite;
		sprite.Position.Offset = roundelController.transform.localPosition;
		sprite.Rotation.Rotation = roundelController.transform.localRotation.eulerAngles;
		sprite.Scale.Scale = roundelController.transform.localScale;
	}

	public bool Apply(GameObject roundelContainer, string textToDisplay)
	{
		// Nothing happens unless a character image is set and the object has an
		// AdventureQuestCharacterRoundel; the result is always true.
		if(roundelContainer != null && RoundelCharacter != null && RoundelCharacter.Image.Image != null)
		{
			AdventureQuestCharacterRoundel roundel = roundelContainer.GetComponent<AdventureQuestCharacterRoundel>();

			if(roundel != null)
			{
				roundel.SetUpRoundel(this);
				roundel.SetText(textToDisplay);
			}
		}

		return true;
	}
	
	public void ImportText(string intro, string[] nodes, string outro)
	{
		// The nodes array is stored, not copied.
		IntroText = intro;
		OutroText = outro;
		NodeTexts = nodes;
	}
}
