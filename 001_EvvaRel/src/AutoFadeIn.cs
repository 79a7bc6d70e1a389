/*
 * Fades the object's SpriteRenderer and/or tk2d sprite in when it starts. Start finds whichever of
 * the two sprite components exist, then runs a coroutine that waits out Delay and starts an alpha
 * tween to 1 on each.
 */
using System.Collections;
using UnityEngine;
public class AutoFadeIn : MonoBehaviour
{
	public float Delay;
	private tk2dBaseSprite tk2dTarget;
	private SpriteRenderer spriteTarget;
	public float TimeToFade = 1f;
	protected void Start()
	{
		this.spriteTarget = base.gameObject.GetComponent<SpriteRenderer>();
		this.tk2dTarget = base.gameObject.GetComponent<tk2dBaseSprite>();
		base.StartCoroutine(this.coFadeIn());
	}
	protected IEnumerator coFadeIn()
	{
		// Yielding once pushes the fade to the frame after Start, so Delay counts from there.
		yield return null;
		if (this.Delay > 0f)
		{
			yield return new WaitForSeconds(this.Delay);
		}
		if (this.spriteTarget != null)
		{
			base.StartCoroutine(SpriteUtils.AlphaTweenTo(this.spriteTarget, 1f, this.TimeToFade));
		}
		// Checked separately from spriteTarget, so an object with both components tweens both at
		// once.
		if (this.tk2dTarget != null)
		{
			base.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(this.tk2dTarget, 1f, this.TimeToFade));
		}
		yield break;
	}
}
