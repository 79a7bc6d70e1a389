/*
 * Drives the VIP level display. SetLevel writes the level text, tints the icon and bar with the
 * player level color and caches the current level's experience range. SetExperience and
 * RollUpExperience turn that range into a 0–100 percentage target for a roll-up text field. The
 * bar width follows the roll-up's displayed value and is redrawn each frame in Update until that
 * value reaches its target. SetLevel must therefore run before the experience calls, as
 * JumpToValues does.
 */
using System;
using UnityEngine;

public class VIPMeter : MonoBehaviour 
{
	private const float PROGRESS_EMPTY_WIDTH = 20f;
	/// <summary>
	/// The bar is drawn between these widths: UpdateBarFill maps a fraction of 0 to 20 and 1 to
	/// 323, so 0.5 gives 171.5.
	/// </summary>
	private const float PROGRESS_FULL_WIDTH = 323f;
	
	private decimal currentLevelExp;
	private decimal nextLevelExp;

	public tk2dSprite vipIcon;
	public tk2dTextMesh levelMesh;
	public RollUpTextField experienceRollUp;
	public tk2dSlicedSprite progressFill;
	public MeterBuffController MeterBuff;

	public void Start()
	{
		experienceRollUp.setIsPercentage(true);
	}
	
	public void SetExperience(decimal exp)
	{
		if(experienceRollUp != null)
		{
			// The fraction from Util.getXpPercentage is scaled to percent and floored, so 0.456
			// becomes 45, then clamped to the range 0–100.
			decimal floatingProgress = Math.Floor(Util.getXpPercentage(exp, currentLevelExp, nextLevelExp) * 100);
			
			if(floatingProgress > 100)
			{
				floatingProgress = 100;
			}
            if(floatingProgress < 0)
            {
                floatingProgress = 0;
            }
			
			experienceRollUp.SetRollUpTarget(floatingProgress);
			
			// Seems a little funny, but need to check the rollup value, as there is a discrepancy there
			UpdateBarFill(experienceRollUp.displayedValue / (decimal)100f);
		}
	}
	
	public void RollUpExperience(decimal exp)
	{
		if(experienceRollUp != null)
		{
			// Works like SetExperience, but the floored percentage is clamped only at the upper
			// bound of 100.
			decimal floatingProgress = Math.Floor(Util.getXpPercentage(exp, currentLevelExp, nextLevelExp) * 100);
			
			if(floatingProgress > 100)
			{
				floatingProgress = 100;
			}
			
			experienceRollUp.SetRollUpTarget(floatingProgress);

			// Seems a little funny, but need to check the rollup value, as there is a discrepancy there
			UpdateBarFill(experienceRollUp.displayedValue / (decimal)100f);
		}
	}
	
	public void JumpToValues(int level, decimal exp)
	{
		SetLevel(level);
		SetExperience(exp);
	}
	
	public void SetLevel(int level)
	{
		if(levelMesh != null)
		{
			tk2dTextMeshUtils.SetText(levelMesh, (level + ""));
			
			tk2dSlicedSprite sliced = progressFill;
			
			// Set the VIP and Bar colors here instead of the inspector
			Color c = VIPColors.GetPlayerLevelColor();
			vipIcon.color = c;
			sliced.color = c;
			
			
			if (PlayerProgressManager.GetInstance().levelInfo != null)
            {
				currentLevelExp = PlayerProgressManager.GetInstance().levelInfo.ExperienceBegin;
				nextLevelExp = PlayerProgressManager.GetInstance().levelInfo.ExperienceEnd;
            }
            else
            {
				// Without level info, both cached bounds fall back to 0.
				currentLevelExp = 0;
				nextLevelExp = 0;
            }
		}
	}
	
	#region unity_built_ins
    void Update()
    {
        if(experienceRollUp.displayedValue != experienceRollUp.GetRollupTarget())
		{
			UpdateBarFill(experienceRollUp.displayedValue / (decimal)100f);
		}
    }
	#endregion unity_built_ins
	
	private void UpdateBarFill(decimal displayedXPValue)
	{
		progressFill.dimensions = new Vector2(Mathf.Lerp(PROGRESS_EMPTY_WIDTH, PROGRESS_FULL_WIDTH, Mathf.Clamp01((float) displayedXPValue)), progressFill.dimensions.y);
	}

	public void CutOff()
	{
		experienceRollUp.CutOff();
	}

	public void LevelUpEventTriggered(int level)
	{
		EffectsManager.GetInstance().CreateVIPMeterLevelUpEffect(level, this);
	}
}
