/*
 * Two state evaluators that each read a component model and dispatch CHANGE_STATE to the state
 * named by the first parameter when their test passes.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class PossibleColumnLockStateEvaluation : AStateEvaluation
	{
		public PossibleColumnLockStateEvaluation()
		{
			
		}

		/// <summary>
		/// Reads only the target state; TriggerObject is left as it is and any second parameter is
		/// ignored.
		/// </summary>
		public override IEnumerator Evaluate(string[] stringParams)
		{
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

		/// <summary>
		/// True when any possible column lock list has an entry: {[], [2]} gives true, while {[],
		/// []} or a missing model gives false.
		/// </summary>
		public override bool EvaluateInternal()
		{
			ReelColumnLockModelStrategy overlayModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true) as ReelColumnLockModelStrategy;
			if(overlayModel != null && overlayModel.PossibleColumnLocks != null)
			{
				foreach(int[] posCols in overlayModel.PossibleColumnLocks)
				{
					if(posCols.Length > 0)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	public class RevealOutcomeStateEvaluation : AStateEvaluation
	{
		/// <summary>
		/// Name matched against reveal aux values; OverlayStateEvaluation reuses it to pick which
		/// overlay list to test.
		/// </summary>
		protected string AuxObject = string.Empty;

		public RevealOutcomeStateEvaluation()
		{

		}

		/// <summary>
		/// Stores the second parameter as AuxObject rather than TriggerObject as the base does.
		/// When fewer parameters are given, earlier values persist.
		/// </summary>
		public override IEnumerator Evaluate(string[] stringParams)
		{
			if (stringParams.Length > 0)
			{
				StateTo = stringParams[0];
			}
			if (stringParams.Length > 1)
			{
				AuxObject = stringParams[1];
			}
			if (EvaluateInternal())
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_STATE, StateTo);
			}
			yield return null;
		}

		public override bool EvaluateInternal()
		{
			RevealOutcomesModelStrategy reelSetModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true) as RevealOutcomesModelStrategy;
			bool matchesReveal = false;
			if (AuxObject != string.Empty)
			{
				if (reelSetModel != null && reelSetModel.PossibleWildFeature != null && reelSetModel.PossibleWildFeature.Length > 0)
				{
					// Only the first possible wild feature is scanned, and the match is an exact
					// string comparison.
					foreach (string aux in reelSetModel.PossibleWildFeature[0].Aux)
					{
						if (aux == AuxObject)
						{
							matchesReveal = true;
							break;
						}
					}
				}
			}
			else
			{
				Trace.TraceError("BaseStateEvaluation Evaluate Requires Aux name to operate");
			}
			return matchesReveal;
		}
	}
}
