/*
 * A roll-up counter that also animates downward: unlike the base class, it reaches a lower target
 * over the lerp time instead of jumping to it.
 */
using UnityEngine;


public class RollUpDownTextField : RollUpTextField
{
	public RollUpDownTextField()
		: base()
	{
	}

	public decimal LerpValue(decimal t, decimal a, decimal b)
	{
		return (b - a) * t + a;
	}
	
	public override void SetRollUpTarget(decimal target, bool jumpToValueIfZero = false)
	{
		ClearAllClaims();
		if (jumpToValueIfZero && currentValue == 0)
		{
			ForceJumpToValue(target);
		}
		else if (rollUpTarget != target)
		{
			lerpTime = 0;
			currentValue = rollUpTarget;
			rollUpTarget = target;
		}
	}
}
