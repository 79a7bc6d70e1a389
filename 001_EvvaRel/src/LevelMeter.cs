/*
 * Drives a level bar made of a level number, an experience readout that rolls toward a target, and
 * a sliced fill sprite stretched between two widths. SetLevel caches the level's experience bounds
 * from the progress manager. SetExperience and RollUpExperience use those bounds to turn
 * experience into a whole percentage, and Update keeps the fill following the readout while it
 * animates. Experience set before any SetLevel call uses whatever bounds were last cached, which
 * start at zero.
 */
using System;
using UnityEngine;

public class LevelMeter : MonoBehaviour
{
    private const float PROGRESS_EMPTY_WIDTH = 20f;
    private const float PROGRESS_FULL_WIDTH = 323f;
	
	private decimal currentLevelExp = 0;
	private decimal nextLevelExp = 0;

	private bool showAsPercentage = false;

    public tk2dSprite vipIcon;
	public tk2dTextMesh levelMesh;
	public RollUpTextField experienceRollUp;
	public tk2dSlicedSprite progressFill;
	public MeterBuffController MeterBuff; // right of the Level Bar
    public GameObject DoubleXPMeterPlaceHolder; // notifies the user that they are buff'ed
    
	// Use this for initialization
	public void Start()
	{
		showAsPercentage = true;
		experienceRollUp.setIsPercentage(showAsPercentage);
	}
	
	public void SetPercentageDisplay(bool showPercent)
	{
		showAsPercentage = showPercent;
		if (experienceRollUp != null)
		{
			experienceRollUp.setIsPercentage(showAsPercentage);

			PlayerProgressManager mgr = PlayerProgressManager.GetInstance();
			// Re-applies the current balance so the readout switches format at once rather than on
			// the next experience change.
			SetExperience(mgr.experienceBalance);
		}
	}
	
	public void TogglePercentageDisplay()
	{
		SetPercentageDisplay(!showAsPercentage);
	}

    /// <summary>
    /// Floors and clamps to the range 0 to 100. If Util.getXpPercentage returns 0.456 the result is
    /// 45, and a return of 1.2 becomes 100.
    /// </summary>
    private decimal GetBoundedPercentage(decimal exp)
    {
        decimal expPer = Math.Floor(Util.getXpPercentage(exp, currentLevelExp, nextLevelExp) * 100);
        if (expPer > 100)
        {
            expPer = 100;
        }
        else if (expPer < 0)
        {
            expPer = 0;
        }
        return expPer;
    }
	
	public void SetExperience(decimal exp)
	{
		if (experienceRollUp != null)
		{
			decimal expper = GetBoundedPercentage(exp);

			if(showAsPercentage)
			{
				experienceRollUp.SetRollUpTarget(expper, true);
			}
			else
			{
                experienceRollUp.SetRollUpTarget(exp, true);
			}

			// The fill always follows the percentage, even when the text shows raw experience; a
			// percentage of 45 becomes a fraction of 0.45.
			UpdateBarFill(expper * new decimal(0.01));
		}
	}

	public void RollUpExperience(decimal exp)
	{
		if (experienceRollUp != null)
		{
			decimal expper = GetBoundedPercentage(exp);

			if (showAsPercentage)
			{
				experienceRollUp.SetRollUpTarget(expper, true);
			}
			else
			{
				experienceRollUp.SetRollUpTarget(exp, false);
			}

			UpdateBarFill(expper * new decimal(0.01));
		}
	}
	
	public void JumpToValues(int level, decimal exp)
	{
		SetLevel(level);
		SetExperience(exp);
	}
	
	public void SetLevel(int level)
	{
		if (levelMesh != null)
		{
			tk2dTextMeshUtils.SetText(levelMesh, "" + level);

            tk2dSlicedSprite Con = progressFill;

            var color = VIPColors.GetPlayerLevelColor();
            vipIcon.color = color;
            Con.color = color;

			if (PlayerProgressManager.GetInstance().levelInfo != null)
			{
				currentLevelExp = PlayerProgressManager.GetInstance().levelInfo.ExperienceBegin;
				nextLevelExp = PlayerProgressManager.GetInstance().levelInfo.ExperienceEnd;
			}
			else
			{
				currentLevelExp = 0;
				nextLevelExp = 0;
			}
		}
	}

	void Update()
	{
		// Runs only while the roll-up is still animating. In percentage mode displayedValue
		// already is a percentage; in raw mode it is first converted through the cached level
		// bounds.
		if (experienceRollUp.displayedValue != experienceRollUp.GetRollupTarget())
		{
			if (showAsPercentage)
			{
				UpdateBarFill(experienceRollUp.displayedValue * new decimal(0.01));
			}
			else
			{
				decimal expper = GetBoundedPercentage(experienceRollUp.displayedValue);
				UpdateBarFill(expper * new decimal(0.01));
			}
		}
	}

    private void UpdateBarFill(decimal displayedXPValue)
    {
        // A fraction of 0.45 gives Lerp(20, 323, 0.45) = 156.35. Clamp01 pins anything outside 0
        // to 1 to the end widths.
        progressFill.dimensions = new Vector2(Mathf.Lerp(PROGRESS_EMPTY_WIDTH, 
                                                         PROGRESS_FULL_WIDTH, 
                                                         Mathf.Clamp01((float)displayedXPValue)), 
                                              progressFill.dimensions.y);
    }
	
	public void CutOff()
	{
	    experienceRollUp.CutOff();
	}
	
	public void LevelUpEventTriggered(int level)
	{		
	    EffectsManager.GetInstance().CreateLevelMeterLevelUpEffect(level, this);
	}
}
