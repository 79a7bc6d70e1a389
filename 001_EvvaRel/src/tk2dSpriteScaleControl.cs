/*
 * On each enable, picks one random object from imagesToAnimate and scales its tk2dSprite in two
 * steps. After startDelay it lerps the scale to targetScale1 over animDuration1. It then waits
 * timeBetweenAnims and lerps to targetScale2 over animDuration2. Disabling stops the coroutines,
 * zeroes the timers and can restore the first start scale. It uses tk2dSprite.scale rather than
 * the Transform.
 */
using UnityEngine;
using System.Collections;

public class tk2dSpriteScaleControl : MonoBehaviour
{
	public GameObject[] imagesToAnimate;
	public float startDelay;

	/// <summary>
	/// With the default (1,1,1), an unset target leaves a unit-scale sprite unchanged.
	/// </summary>
	public Vector3 targetScale1 = Vector3.one;
	public Vector3 targetScale2 = Vector3.one;
	public float animDuration1 = 1.0F;
	public float animDuration2 = 1.0F;
	public float timeBetweenAnims;
	public bool resetImageScaleAfterwards = true;
	public bool ignorePause = false;

	private Vector3 startScale1;
	private Vector3 startScale2;

	private float accumilatedTime;
	private float deltaTime;

	private float timeRatio;
	private int imageIndex;

	private float timeIncrement;
	private bool disabled = true;

	private tk2dSprite sprite;
	
	void OnEnable()
	{
		this.imageIndex = UnityEngine.Random.Range(0, this.imagesToAnimate.Length);
		var image = this.imagesToAnimate[imageIndex];
		
		sprite = image.GetComponent<tk2dSprite>();
		
		// startScale1 falls back to (1,1,1) when the image has no tk2dSprite.
		if (sprite != null)
		  {
			this.startScale1 = this.sprite.scale;
		  }
		else
		  {
			this.startScale1 = Vector3.one;
		  }
		
		if (this.disabled)
		  {
			base.StartCoroutine(this.spawnTimer());
		  }
		
		this.disabled = false;
		
	}
	
	void OnDisable()
	{
		this.disabled = true;
		base.StopAllCoroutines();
		this.accumilatedTime = 0f;
		this.deltaTime = 0f;
		this.timeRatio = 0f;
		this.timeIncrement = 0f;
		
		if (this.resetImageScaleAfterwards)
		{
			this.sprite.scale = startScale1;
		}
	}
	
	private IEnumerator spawnTimer()
	{
		while (true)
		{
			this.timeIncrement += TimeManager.GetInstance().DeltaTime;
			
			if (this.timeIncrement >= this.startDelay)
			{
				this.timeIncrement -= this.startDelay;
				break;
			}
			yield return null;
		}
		yield return base.StartCoroutine(this.spriteScaleChange(this.animDuration1, this.sprite, this.startScale1, this.targetScale1));
		// The second step starts from the scale reached, which is targetScale1 after the snap.
		this.startScale2 = this.sprite.scale;
		// This wait uses scaled time even with ignorePause set.
		yield return new WaitForSeconds(this.timeBetweenAnims);
		yield return base.StartCoroutine(this.spriteScaleChange(this.animDuration2, this.sprite, this.startScale2, this.targetScale2));
	}
	
	private IEnumerator spriteScaleChange(float animDuration, tk2dSprite sprite, Vector3 startScale, Vector3 targetScale)
	{
		this.timeIncrement = 0f;

		this.accumilatedTime = 0f;

		do
		{
			// Example: duration 0.5 from (1,1,1) to (2,2,2); after 0.25 s the ratio is 0.5 and the
			// scale is (1.5,1.5,1.5). The ratio is read before adding the frame's delta.
			this.timeRatio = this.accumilatedTime / animDuration;
			sprite.scale = Vector3.Lerp(startScale, targetScale, this.timeRatio);
			this.deltaTime = this.ignorePause ? TimeManager.GetInstance().DeltaTime : Time.deltaTime;
			this.accumilatedTime += this.deltaTime;

			yield return null;

		} while (this.accumilatedTime <= animDuration);

		sprite.scale = targetScale;
	}
}
