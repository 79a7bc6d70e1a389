/*
 * Logs Animator callbacks for entering a sub-state machine and for entering or leaving a state,
 * printing the animator and the state's full-path and short-name hashes. On entry it logs an extra
 * line when the state matches the base layer's Idle or Activate path. On exit it checks one path
 * only.
 */
using UnityEngine;
using System.Diagnostics;

public class SMB_Generic : StateMachineBehaviour
{
	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		Trace.TraceError("SMB_Generic.OnStateMachineEnter: animator[" + animator + "] stateMachinePathHash[" + stateMachinePathHash + "]");
	}

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Trace.TraceError("SMB_Generic.OnStateEnter: animator[" + animator + "] stateFullHashPath[" + stateInfo.fullPathHash + "] stateShortNameHash[" + stateInfo.shortNameHash + "]");

		if (stateInfo.IsName("Base Layer.Idle"))
		{
			Trace.TraceError("OnStateEnter Base Layer.Idle: DING DING DING!");
		}
		else if (stateInfo.IsName("Base Layer.Activate"))
		{
			Trace.TraceError("OnStateEnter Base Layer.Activate: DING DING DING!");
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Trace.TraceError("SMB_Generic.OnStateExit: animator[" + animator + "] stateFullHashPath[" + stateInfo.fullPathHash + "] stateShortNameHash[" + stateInfo.shortNameHash + "]");

		if (stateInfo.IsName("Base.Idle"))
		{
			Trace.TraceError("OnStateExit: DING DING DING!");
		}
	}
}
