/*
 * Anticipation gating: ValidateReelLockStrategy allows anticipation on a reel only when the column
 * lock model exists and that reel is not an overlay reel.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Decides whether reel anticipation may be activated for a reel.
	/// </summary>
	public abstract class AValidateReelAnticipationStrategy : AViewStrategy
	{
		public abstract bool Activate(int reelIndex);
		
	}

	public class ValidateReelLockStrategy : AValidateReelAnticipationStrategy
	{

		public ValidateReelLockStrategy()
		{}

		public override bool Activate(int reelIndex)
		{
			GameEngine2.ModelStrategies.ReelColumnLockModelStrategy reelLockModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GameEngine2.ModelStrategies.ReelColumnLockModelStrategy>(string.Empty, string.Empty, true);
			
			bool activate = false;
			if(reelLockModel != null)
			{
				if(reelLockModel.PossibleColumnLocks != null)
				{
					// False if the model or PossibleColumnLocks is missing; otherwise true for any
					// reel not returned by GetOverlayReels.
					activate = !reelLockModel.GetOverlayReels().Contains(reelIndex);
				}
			}
			
			return activate;
		}

	}
}
