/*
 * Switches the game state when the free-spin egg model holds at least one egg value.
 */
using System.Collections;
using System.Collections.Generic;

using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class GooseFreeSpinsEggAwardStateEvaluation : AStateEvaluation
	{
		public override IEnumerator Evaluate(string[] stringParams)
		{
			// The first parameter, if given, replaces the target state; otherwise the existing
			// StateTo is used.
			if (stringParams.Length > 0)
			{
				StateTo = stringParams[0];
			}

			if (EvaluateInternal())
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_STATE, StateTo);
			}
			
			yield return null;
		}

		public override bool EvaluateInternal()
		{
			GooseFreeSpinsEggValuesModelStrategy model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GooseFreeSpinsEggValuesModelStrategy>(string.Empty, string.Empty, true);
			// True only when the model exists and its EggMoneyAndCount array is non-empty.
			return ((model != null) && (model.EggMoneyAndCount != null) && (model.EggMoneyAndCount.Length > 0));
		}
	}
}
