/*
 * Serialized artwork and text for the single-symbol progress dialog, passed by SetupDialogForQuest
 * to its controllers; the two inset gradients have defaults.
 */
using UnityEngine;

[System.Serializable]
public class SingleSymbolQuestUIConfig : QuestUIConfig
{
	public ColorlessSprite DialogBG;
	public CustomUIText SubHeaderText; //Text displayed just under the main text on the dialog
	public DefaultSprite DialogRays;
	public DefaultSprite DialogGlow;
	public EffectGO DialogParticleGlow;
	
	/// <summary>
	/// Channels are 0–255 values divided by 255. The bottom gradient is the top one with its two
	/// colours swapped.
	/// </summary>
	public CustomUIColor DialogTopInsetGradient = new CustomUIColor(new Color(64f / 255f, 166f / 255f, 212f / 255f, 1), new Color(25f / 255f, 116f / 255f, 160f / 255f, 1));
	public CustomUIColor DialogBottomInsetGradient = new CustomUIColor(new Color(25f / 255f, 116f / 255f, 160f / 255f, 1), new Color(64f / 255f, 166f / 255f, 212f / 255f, 1));

	public ColorlessSprite MainDialogTexture;
}
