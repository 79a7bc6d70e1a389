/*
 * Holds the background, foreground and midground sprites of a stage.
 */
using UnityEngine;
using System;

[Serializable]
public class StageUIConfig
{
	public ColorlessSprite Background;
	public ColorlessSprite Foreground;
	public ColorlessSprite[] Midground;

	public StageUIConfig()
	{
		Background = new ColorlessSprite();
		// Background and foreground start at unit scale; Midground starts empty, so ApplyStage
		// skips midground until a sprite is added.
		Background.Scale.Scale = Vector3.one;
		Foreground = new ColorlessSprite();
		Foreground.Scale.Scale = Vector3.one;
		Midground = new ColorlessSprite[0];
	}

	public StageUIConfig(StageUIConfig stageConfig)
	{
		Background = stageConfig.Background;
		Foreground = stageConfig.Foreground;
		Midground = stageConfig.Midground;
	}
}
