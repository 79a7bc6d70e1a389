using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// A number label that eases displayedValue from currentValue to rollUpTarget over lerpTargetTime
/// seconds. Pending claims can be added and redeemed into the target.
/// </summary>
public class RollUpTextField: MonoBehaviour
{
	private bool _debugRollUp;

	protected decimal _currentValue;
	protected decimal _displayedValue;
	
	public decimal currentValue
	{
        get { return _currentValue; }
        set { _currentValue = value; }
	}
	
	public decimal displayedValue
	{
		get { return _displayedValue; }
		set 
		{
			// Clip off lerped values to be whole numbers
			_displayedValue = Math.Floor(value);
			if (gameObject.activeSelf && textmesh != null)
			{
				if (isPercentage)
				{
					tk2dTextMeshUtils.SetText(textmesh, NumberFormatter.FormatNumber((long)_displayedValue, FormattingOptions, 0) + "%");
				}
				else
				{
					tk2dTextMeshUtils.SetText(textmesh, NumberFormatter.FormatNumber((long)_displayedValue, FormattingOptions, Decimals));
				}
			}
		}
	}
	
	//Target the number counter will stop at. Counter will reach this number within LerpTargetTime.
	protected decimal rollUpTarget;
	//Id of the next potential claim. Potentials are active rollups that haven't been redeemed yet.
	protected long accumulatingClaimId;
	
	//Dictionary of active potentials. Key: claim id, Value: claim amount
	protected Dictionary<long, long> potentials = new Dictionary<long, long>();
	
	public tk2dTextMesh textmesh;
	
	public bool IsRollingChips 
	{
		get 
		{
			return isLerpingFieldValue;
		}
	}
	
	public NumberFormatter.FORMATTING FormattingOptions = NumberFormatter.FORMATTING.COMMAS_ONLY;
	public int Decimals = 2;

	protected decimal lerpTime = 0;
	
	//Time in seconds that is allotted for the number to transition from curr -> next.  counter eases up within this time.
	protected decimal lerpTargetTime = 0.18m;
	protected bool isLerpingFieldValue = false;
	public bool Paused = false;
	
	protected bool isPercentage = false;
	
	void Awake()
	{
        if (gameObject.activeSelf)
        {
            textmesh = gameObject.GetComponent<tk2dTextMesh>();
        }
	}
	
	protected virtual void Update()
	{
		if (currentValue != rollUpTarget && !Paused)
		{
			if (_debugRollUp)
			{
				Trace.TraceInformation("Going into Update loop on RollUpTextField");
				Trace.TraceInformation("Has begun lerping");
			}
			lerpTime += Convert.ToDecimal(TimeManager.GetInstance().DeltaTime);
			
			// Decimals is set to 0 only while the interim value is displayed, so rolling numbers
			// show no decimals.
			int d = Decimals;
			Decimals = 0;
			// The linear progress is clamped at the target, up or down. For example, going from 100
			// to 200 with 0.09 s of 0.18 s elapsed shows 150.
			displayedValue = currentValue + (rollUpTarget - currentValue) * Math.Min(1m, lerpTime / lerpTargetTime);
			Decimals = d;
			
			if (displayedValue == rollUpTarget)
			{
				displayedValue = rollUpTarget;				
			}
			
			if (_debugRollUp)
			{
				Trace.TraceInformation("DISPLAYED VALUE : {0} ROLLUPTARGET : {1}", displayedValue, rollUpTarget);
			}
			// The distance left to the target, for a roll up or down.
			decimal diff = Math.Abs(rollUpTarget - displayedValue);
			
			if (_debugRollUp)
			{
				Trace.TraceInformation("DIFF {0}", diff);
			}
			
			// Within 1 of the target the roll is done. currentValue snaps to the target and the
			// chip count loop sound stops.
			if (diff < 1)
			{
				if (_debugRollUp)
				{
					Trace.TraceInformation("CURRENT VALUE EQUIVALENT TO ROLL UP TARGET");
				}
				currentValue = rollUpTarget;
				
				// Lerping is finished
				if (isLerpingFieldValue)
				{
					isLerpingFieldValue = false;
					if (_debugRollUp)
					{
						Trace.TraceInformation("Has completed lerping");
					}
				}
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
			}
		}
		else
		{
			if (isLerpingFieldValue && currentValue == rollUpTarget)
			{
				if (_debugRollUp)
				{
					Trace.TraceInformation("Is Lerping ? {0} Current Value equivalent to Target ? {1}", isLerpingFieldValue, currentValue == rollUpTarget);
				}
				displayedValue = rollUpTarget;
				isLerpingFieldValue = false;
				if (_debugRollUp)
				{
					Trace.TraceInformation("Values are not lerping, safe to set lerping to false");
				}
			}
		}
	}
	
	protected void ClearAllClaims()
	{
		potentials.Clear();
	}
	
	public decimal GetRollupTarget()
	{
		return rollUpTarget;
	}
	
	public decimal GetLerpTargetTime()
	{
		return lerpTargetTime;
	}
	
	public void SetLerpTargetTime(decimal targetTime)
	{
		lerpTargetTime = targetTime;
	}
	
	public decimal GetCompletionRatio()
	{
		return lerpTime / lerpTargetTime;
	}

	public long AddClaim(long Value)
	{
		accumulatingClaimId += 1;
		// Ids start at 1 and only increase. Id 0 or below is reserved for redeeming every claim in
		// RedeemRollup.
		potentials.Add(accumulatingClaimId, Value);
		Trace.TraceInformation("ADDING CLAIM {0} WITH VALUE {1}", accumulatingClaimId, Value);
		return accumulatingClaimId;
	}

	public void ForceJumpToValue(decimal value)
	{
		currentValue = value;
		rollUpTarget = value;
		displayedValue = value;
	}
	
	public void RedeemRollup(long claimId)
	{
		if (claimId > 0)
		{
			if (potentials.ContainsKey(claimId))
			{
				if (!isLerpingFieldValue)
				{
					// This is a valid change
					Trace.TraceInformation("Start lerping set if Claim ID is valid and greater than 0");
					isLerpingFieldValue = true;
				}

				// The roll restarts from what is shown now, so adding to the target mid-roll
				// doesn't jump the label.
				currentValue = displayedValue;
				rollUpTarget += potentials[claimId];
				potentials.Remove(claimId);
				lerpTime = 0;
			}
			else
			{
				Trace.TraceWarning("Claimed a invalid id: " + claimId);
			}
		}
		else
		{
			// With an id of 0 or below, all pending claims are summed into the target and then
			// cleared.
			decimal sum = 0;
			foreach (KeyValuePair<long, long> kvp in potentials)
			{
				sum += kvp.Value;
			}
			
			Trace.TraceInformation("No claim id or claim id less than zero");
			rollUpTarget += sum;
			currentValue = displayedValue;
			lerpTime = 0;
			
			ClearAllClaims();
		}
	}
	
	public virtual void SetRollUpTarget(decimal target, bool jumpToValueIfZero = false)
	{
		// A new absolute target discards every pending claim.
		ClearAllClaims();
		if (jumpToValueIfZero && currentValue == 0)
		{
			ForceJumpToValue(target);
		}
		else if (rollUpTarget != target)
		{
			//The target went down, jump straight to it
			if (rollUpTarget > target)
			{	
				ForceJumpToValue(target);
				// The lerp is marked complete so GetCompletionRatio reports 1.
				lerpTime = lerpTargetTime;
			}
			//The target went up, roll up to it
			else
			{
				lerpTime = 0;
				currentValue = rollUpTarget;
				rollUpTarget = target;
			}
		}
	}

    /// <summary>
    /// NOTE: Introduced for when the screen paid out a big win while the net was disabled (sliding menus either
    /// open or closed). When the game payout adjusts, the net goes back online and the wallet broadcasts its updated
    /// value, but SetRollUpTarget would ignore it till the next lerping payout passes.
    /// </summary>
    public void UpdateRollUpTarget(decimal target)
    {
        // Unlike SetRollUpTarget, this doesn't clear claims. A higher target keeps the current
        // lerp progress.
        if (rollUpTarget > target)
        {
            this.ForceJumpToValue(target);
            lerpTime = lerpTargetTime;
        }
        else
        {
            rollUpTarget = target;
        }
    }

	public void CutOff()
	{
		// Snaps the label to the target and stops the counting sound.
		displayedValue = currentValue = rollUpTarget;
		SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
	}
		
	public void setIsPercentage(bool isPercentage)
	{
		this.isPercentage = isPercentage;
	}
}
