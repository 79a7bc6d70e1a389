/*
 * Briefly pops an object forward. It moves the object to another layer, shifts it by an offset,
 * tweens its scale up and back over 0.2 s each, holds, then restores the layer and position.
 */
using UnityEngine;
using System.Collections;

public class BounceScript : MonoBehaviour
{	
	private float lastTime = 0;
	private Vector3 originalScale = Vector3.zero;
	private int activeBounces = 0;
	private int defaultLayer;
	public void Bounce(int newLayer, float scale, Vector3 offset, float shownTime)
	{
		StartCoroutine(CoBounce(newLayer, scale, offset, shownTime));
	}

	private IEnumerator CoBounce(int newLayer, float scale, Vector3 offset, float shownTime)
	{
		// Zero marks "not captured yet". The scale is recorded only on the first call.
		if (originalScale == Vector3.zero)
			originalScale = transform.localScale;

		// A call within 0.5 s of the last accepted bounce skips the animation and only resets the
		// scale. activeBounces lets overlapping bounces restore the layer saved by the first one.
		if (Time.time - lastTime > 0.5)
		{
			if (activeBounces == 0)
				defaultLayer = gameObject.layer;
			activeBounces++;
			CameraUtils.SetLayerRecursively(gameObject, newLayer);
			transform.Translate(offset);

			lastTime = Time.time;

			var scaleTween=transform.scaleTo(0.2f, originalScale * scale);
			scaleTween.easeType = GoEaseType.Linear;

			yield return new WaitForSeconds(0.2f);

			var scale1=transform.scaleTo(0.2f, originalScale);
			scale1.easeType = GoEaseType.Linear;
			
			yield return new WaitForSeconds(shownTime + 0.2f);

			CameraUtils.SetLayerRecursively(gameObject, defaultLayer);
			transform.Translate(-offset);
			activeBounces--;
		}
		transform.localScale = originalScale;
	}
}
