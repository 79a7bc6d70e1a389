/*
 * Shows or hides named children of the animator's GameObject when an Animator state is entered or
 * exited, driven by four name arrays filled in the inspector. On each event the enable list runs
 * before the disable list, so a name that appears in both ends up inactive. Each name is resolved
 * with Transform.Find relative to the animator's transform, so a slash-separated path can reach
 * deeper descendants.
 */
using UnityEngine;
using System.Diagnostics;


public class SetPrefabsActiveStateSMB : StateMachineBehaviour
{
	public string[] ChildrenToEnableOnEnter;
	public string[] ChildrentToEnableOnExit;
	public string[] ChildrenToDisableOnEnter;
	public string[] ChildrenToDisableOnExit;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		foreach (string child in ChildrenToEnableOnEnter)
		{
			Transform childObj = animator.transform.Find(child);

			// Find returns null when nothing matches; the name is logged and skipped, and the loop
			// goes on with the rest of the list.
			if (childObj == null)
				Trace.TraceError("No child obj with name: [" + child + "]");
			else
				childObj.gameObject.SetActive(true);
		}

		foreach (string child in ChildrenToDisableOnEnter)
		{
			Transform childObj = animator.transform.Find(child);

			if (childObj == null)
				Trace.TraceError("No child obj with name: [" + child + "]");
			else
				childObj.gameObject.SetActive(false);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		foreach (string child in ChildrentToEnableOnExit)
		{
			Transform childObj = animator.transform.Find(child);

			if (childObj == null)
				Trace.TraceError("No child obj with name: [" + child + "]");
			else
				childObj.gameObject.SetActive(true);
		}

		foreach (string child in ChildrenToDisableOnExit)
		{
			Transform childObj = animator.transform.Find(child);

			if (childObj == null)
				Trace.TraceError("No child obj with name: [" + child + "]");
			else
				childObj.gameObject.SetActive(false);
		}
	}
}
