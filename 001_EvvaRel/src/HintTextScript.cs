/*
 * Slides the object 350 units down, tweens it back up over one second with a bounce, waits 2.4 s,
 * and if goAway is set tweens it down again over half a second.
 */
using System.Collections;

using UnityEngine;

public class HintTextScript : MonoBehaviour
{
	public void StartAnimation(bool goAway)
	{
		this.StartCoroutine(COHintText(goAway));
	}

	private IEnumerator COHintText(bool goAway)
	{
		//  Start off the bottom
		this.transform.Translate(Vector3.down * 350);

		//  Slide in
        GoTween move = GoKitTweenExtensions.positionTo(this.transform, 1.0f, Vector3.up * 350, true);
		move.easeType = GoEaseType.BounceInOut;
        
		//  Wait till its done
		yield return new WaitForSeconds(2.4f);

		if(goAway)
		{
			//  Slide back out
			move = GoKitTweenExtensions.positionTo(this.transform, 0.5f, Vector3.down * 350, true);
			move.easeType = GoEaseType.BackIn;
		}

		yield return null;
	}
}
