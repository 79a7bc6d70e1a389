using UnityEngine;

/// <summary>
/// Art and effects for one stage of a multi-stage mystery box.
/// </summary>
[System.Serializable]
public class MysteryBoxStagesConfig {

	public ColorlessSprite Image;	//The Image we use as the icon for each stage
	public CompUIEffectData TransitionEffect;	//The Transition Effect we play for that stage

	public CompUIEffectData IdleEffect;	//The Idle Effect we play for that stage

	public MysteryBoxStagesConfig()
	{
		Image = new ColorlessSprite();
		TransitionEffect = new CompUIEffectData();
		IdleEffect = new CompUIEffectData();
	}

	/// <summary>
	/// Only the image is rebuilt here; both effect fields are assigned by reference, so the copy
	/// and the source share the same effect data.
	/// </summary>
	public MysteryBoxStagesConfig(MysteryBoxStagesConfig newMysteryBoxes)
	{
		Image = new ColorlessSprite(newMysteryBoxes.Image);
		TransitionEffect = newMysteryBoxes.TransitionEffect;
		IdleEffect = newMysteryBoxes.IdleEffect;
	}
}
