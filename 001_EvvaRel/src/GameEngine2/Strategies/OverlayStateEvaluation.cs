/*
 * Decides whether an overlay-driven state change applies by inspecting the processed overlay in
 * OverlayModelStrategy, picking the expanding or sticky symbol list by the AuxObject name.
 * Evaluate is inherited from RevealOutcomeStateEvaluation: it fills StateTo and AuxObject from its
 * parameters and then calls the EvaluateInternal defined here. CheckState is a parallel entry
 * point that uses the looser CheckStateInternal test.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class OverlayStateEvaluation : RevealOutcomeStateEvaluation
	{
		public const string OVERLAY_CMP_KEY = "OverlayStateComponent";

		public OverlayStateEvaluation()
		{
		}

		/// <summary>
		/// Applicable only when the chosen list exists and has at least one item. A missing model
		/// or processed overlay returns false without logging, while an unrecognised AuxObject logs
		/// an error.
		/// </summary>
		public override bool EvaluateInternal()
		{
			bool isApplicable = false;
			OverlayModelStrategy overlayModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<OverlayModelStrategy>(string.Empty, string.Empty, true) as OverlayModelStrategy;
			if (overlayModel != null && 
				overlayModel.processedOverlay != null)
			{
				if (AuxObject == "ExpandingSymbolOverlay")
				{
					if (overlayModel.processedOverlay.ExpandingSymbolOverlay != null &&
						overlayModel.processedOverlay.ExpandingSymbolOverlay.Count > 0)
					{
						isApplicable = true;
					}
				}
				else if (AuxObject == "StickySymbolOverlay")
				{
					if (overlayModel.processedOverlay.StickySymbolOverlay != null &&
						overlayModel.processedOverlay.StickySymbolOverlay.Count > 0)
					{
						isApplicable = true;
					}
				}
				else
				{
					Trace.TraceError("BaseStateEvaluation Evaluate Requires Aux name to operate");
				}
			}
			return isApplicable;
		}

		public IEnumerator CheckState(string[] stringParams)
		{
			if (stringParams.Length > 0) 
			{
				StateTo = stringParams [0];
			}
			if (stringParams.Length > 1)
			{
				AuxObject = stringParams [1];
			}
			if (CheckStateInternal())
			{
				GE2GameManager.GetInstance ().Events.DispatchEvent (CoreEvents.CHANGE_STATE, StateTo);
			}
			yield return null;
		}

		/// <summary>
		/// Unlike EvaluateInternal, an empty but non-null list counts as a match, and an unknown
		/// AuxObject returns false without logging.
		/// </summary>
		public bool CheckStateInternal()
		{
			OverlayModelStrategy overlayModel = GE2GameManager.GetInstance ().GameModel.ComponentModel.getModel<OverlayModelStrategy> (string.Empty, string.Empty, true) as OverlayModelStrategy;
			if (overlayModel != null && overlayModel.processedOverlay != null)
			{
				if (AuxObject == "ExpandingSymbolOverlay")
				{
					// processedOverlay is null-checked above, as in EvaluateInternal.
					return (overlayModel.processedOverlay.ExpandingSymbolOverlay != null);
				} else if (AuxObject == "StickySymbolOverlay")
				{
					return (overlayModel.processedOverlay.StickySymbolOverlay != null);
				}
			}
			return false;
		}
	}
}
