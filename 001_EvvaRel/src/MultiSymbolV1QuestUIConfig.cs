/*
 * Holds the serialized styling for the multi-symbol quest dialog and its milestone frames.
 * MilestoneConfigV1 describes one frame's colours, symbol, chip stack count and effects.
 * MultiSymbolV1QuestUIConfig adds the dialog-wide art on top of the base QuestUIConfig. Init fills
 * one config from another by building new member objects from the source's members.
 */
using System;
using UnityEngine;

[Serializable]
public class MilestoneConfigV1
{
    public CustomUIColor ActiveFrame;
    public CustomUIColor ActiveInsetFrame;
    public CustomUIColor InactiveFrame;
    public CustomUIColor InactiveInsetFrame;

	public ColorlessSprite Symbol;

	public int NumberOfChipStacks = 0;

	public DefaultSprite Rays;
	public DefaultSprite Glow;
	public EffectGO ParticleGlow;
	public DefaultText SubHeader;

	/// <summary>
	/// Gives each listed member a fresh default object so the data starts non-null. Glow and
	/// ParticleGlow keep their field defaults.
	/// </summary>
	public MilestoneConfigV1() 
	{ 
		ActiveFrame = new CustomUIColor();
		ActiveInsetFrame = new CustomUIColor();
		InactiveFrame = new CustomUIColor();
		InactiveInsetFrame = new CustomUIColor();
		Symbol = new ColorlessSprite();
		NumberOfChipStacks = 0;
		Rays = new DefaultSprite ();
		SubHeader = new DefaultText();
	}

	/// <summary>
	/// Builds each member from the source's matching member through that member's constructor, so
	/// milestone must be non-null.
	/// </summary>
	public MilestoneConfigV1(MilestoneConfigV1 milestone)
	{
		ActiveFrame = new CustomUIColor(milestone.ActiveFrame);
        ActiveInsetFrame = new CustomUIColor(milestone.ActiveInsetFrame);
		InactiveFrame = new CustomUIColor(milestone.InactiveFrame);
        InactiveInsetFrame = new CustomUIColor(milestone.InactiveInsetFrame);
		Symbol = new ColorlessSprite(milestone.Symbol);
		NumberOfChipStacks = milestone.NumberOfChipStacks;
		Rays = new DefaultSprite (milestone.Rays);
		SubHeader = new DefaultText (milestone.SubHeader);
	}

}

[Serializable]
public class MultiSymbolV1QuestUIConfig : QuestUIConfig
{
	public DefaultText SubHeaderText;
	public ColorlessSprite BackgroundImage;
	public RequiredObject DefaultCharacters;
	public ColorlessSprite Character;
	public ColorlessSprite ReverseCharacter;
	public CustomUIColor TopHalfDialogGradient;
	public CustomUIColor BottomHalfDialogGradient;
	public MilestoneConfigV1[] DialogMilestoneConfigs;

	private bool[] changedActiveColors;
	private bool[] changedInactiveColors;
	private bool colors = true;

	/// <summary>
	/// config.MilestoneConfig must be non-null because its Length is read without a check. A null
	/// DialogMilestoneConfigs leaves this object's own array as it was.
	/// </summary>
	public void Init(MultiSymbolV1QuestUIConfig config)
	{
		SubHeaderText = new DefaultText (config.SubHeaderText);
		BackgroundImage = new ColorlessSprite (config.BackgroundImage);
		Character = new ColorlessSprite (config.Character);
		ReverseCharacter = new ColorlessSprite (config.ReverseCharacter);
		TopHalfDialogGradient = new CustomUIColor (config.TopHalfDialogGradient);
		BottomHalfDialogGradient = new CustomUIColor (config.BottomHalfDialogGradient);

		if (config.DialogMilestoneConfigs != null)
		{
			DialogMilestoneConfigs = new MilestoneConfigV1[config.DialogMilestoneConfigs.Length];
		}

		for (int i = 0; config.DialogMilestoneConfigs != null && i < config.DialogMilestoneConfigs.Length; i++)
		{
			DialogMilestoneConfigs [i] = new MilestoneConfigV1 (config.DialogMilestoneConfigs[i]);
		}

		MilestoneConfig = new QuestMilestoneConfig[config.MilestoneConfig.Length];
		
		for (int i = 0; i < config.MilestoneConfig.Length; i++)
		{
			MilestoneConfig [i] = new QuestMilestoneConfig (config.MilestoneConfig[i]);
		}

		QuestTitle = config.QuestTitle;
		
		AccumulatorConfig = new QuestAccumulatorConfig (config.AccumulatorConfig);
	}

	public bool getColors()
	{
		// Returns the colors flag, which starts as true.
		return colors;
	}
	
}
