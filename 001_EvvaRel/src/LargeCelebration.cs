/*
 * Makes the scaling core spring open. The build step shrinks it to zero and attaches a
 * SpringToScale; playing toggles that spring on.
 */
using UnityEngine;
using System.Collections;

public class LargeCelebration : Celebration {

	public GameObject scalingCore;
	private SpringToScale springController;
	
	protected override IEnumerator BuildCelebrationHelper()
	{
		scalingCore.transform.localScale = Vector3.zero;
		springController = scalingCore.AddComponent<SpringToScale>();
		springController.SetToggleValues(Vector3.one, Vector3.zero);
		yield return null;
	}
	protected override IEnumerator AnimateCelebration()
	{
		yield return null;
		// This relies on BuildCelebration having run first, since that is where springController
		// is created.
		springController.ToggleOn();
	}
}
