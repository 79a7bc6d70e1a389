/*
 * Base for state evaluators run as coroutines. Evaluate takes the target state and a trigger name
 * from its parameters. When the subclass's EvaluateInternal returns true, it dispatches
 * CHANGE_STATE with that target.
 */
using System.Collections;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public abstract class AStateEvaluation : AViewStrategy
	{
		protected string StateTo = string.Empty;
		protected string TriggerObject = string.Empty;

		protected AStateEvaluation()
		{
		}

		public virtual IEnumerator Evaluate(string[] stringParams)
		{
			if (stringParams.Length > 0)
			{
				StateTo = stringParams[0];
			}
			if (stringParams.Length > 1)
			{
				TriggerObject = stringParams[1];
			}
			if (EvaluateInternal())
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_STATE, StateTo);
			}
			yield return null;
		}
		public virtual IEnumerator CleanUp()
		{
			yield return null;
		}

		public abstract bool EvaluateInternal();
	}
}
