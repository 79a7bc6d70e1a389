/*
 * Requests the state change while the AutoSpinsRemaining integer in the writable model is
 * positive; a zero or negative count returns false.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class AutoSpinStateEvaluation : AStateEvaluation
	{
		public AutoSpinStateEvaluation()
		{
		}

		public override bool EvaluateInternal()
		{
			int autoSpinsRemaining = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining",0);
			if (autoSpinsRemaining > 0)
			{
				return true;
			}
			return false;
		}
	}
}
