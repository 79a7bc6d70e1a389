/*
 * Makes a tappable object that, once pressed, grows briefly and then shrinks away and destroys
 * itself. Start enlarges its tap area and hooks the press event to the BounceAndDie coroutine.
 */
using System.Collections;
using UnityEngine;

namespace EvvaRel.Games.Atw{
/// A button that can be tapped
[RequireComponent(typeof(BoxCollider))]
public class TapableButton : BaseButton {

    /// Animates the button's appearance
    protected virtual IEnumerator coAnimateOut() {
        GoTween tween = gameObject.transform.scaleTo(1,Vector3.zero);
        tween.easeType = GoEaseType.BackOut;
        yield return StartCoroutine(tween.waitForCompletion());

        // destroy ourselves
        GameObject.Destroy(gameObject);
    }

    protected override void Start() {
        base.Start();
        // Doubling the collider's size enlarges the touch area without changing how the object
        // looks.
        gameObject.GetComponent<BoxCollider>().size *= 2;
        BaseButton bb = gameObject.GetComponent<BaseButton>();
        ButtonPressedEvent += delegate(BaseButton bt)
		{
				StartCoroutine(BounceAndDie());
        };
    }
	IEnumerator BounceAndDie()
	{
		gameObject.transform.scaleTo(.3f,1.2f);
		// The 0.3 second wait matches the tween's length, so shrinking starts only after the grow
		// finishes.
		yield return new WaitForSeconds(.3f);
		gameObject.transform.scaleTo(.3f,0f);
		yield return new WaitForSeconds(.3f);
		GameObject.Destroy(gameObject);
	}
}
}
