/*
 * Fades the object's SpriteRenderer and/or tk2d sprite out after a delay, optionally destroying
 * the object afterwards. Start caches whichever components exist and starts a coroutine that waits
 * Delay, starts an alpha tween to 0 on each, then may schedule destruction.
 */
using System;
using System.Collections;
using UnityEngine;
public class AutoFadeOut : MonoBehaviour
{
	public bool DestroyWhenFinished;
	private tk2dBaseSprite tk2dTarget;
	private SpriteRenderer spriteTarget;
	public float TimeToFade = 1f;
	/// <summary>
	/// Defaults to one second, so without changes the fade begins about a second after Start.
	/// </summary>
	public float Delay = 1f;
	private void Start()
	{
		this.spriteTarget = base.gameObject.GetComponent<SpriteRenderer>();
		this.tk2dTarget = base.gameObject.GetComponent<tk2dBaseSprite>();
		base.StartCoroutine(this.coFadeOut());
	}
	protected IEnumerator coFadeOut()
	{
		yield return null;
		if (this.Delay > 0f)
		{
			yield return new WaitForSeconds(this.Delay);
		}
		if (this.spriteTarget != null)
		{
			base.StartCoroutine(SpriteUtils.AlphaTweenTo(this.spriteTarget, 0f, this.TimeToFade));
		}
		if (this.tk2dTarget != null)
		{
			base.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(this.tk2dTarget, 0f, this.TimeToFade));
		}
		if (this.DestroyWhenFinished)
		{
			// Scheduled from the moment the tweens start, not when they finish. With TimeToFade 1,
			// the object is destroyed 1.05 s later, just after the fade's duration.
			UnityEngine.Object.Destroy(base.gameObject, this.TimeToFade + 0.05f);
		}
		yield break;
	}
}
