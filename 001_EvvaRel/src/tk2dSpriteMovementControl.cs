/*
 * On each enable, picks one random object from imagesToAnimate and moves it in two steps. After
 * startDelay it lerps its localPosition to targetPosition1 over animDuration1. It then waits
 * timeBetweenAnims and lerps to targetPosition2 over animDuration2. Positions are local to the
 * image's parent. Disabling stops the coroutines, zeroes the timers and can put the image back at
 * the first start position.
 */
using UnityEngine;
using System.Collections;

public class tk2dSpriteMovementControl : MonoBehaviour
{
	public GameObject[] imagesToAnimate;
	public float startDelay;

	/// <summary>
	/// The defaults mean a target left unset moves the image to local (1,1,1).
	/// </summary>
	public Vector3 targetPosition1 = Vector3.one;
	public Vector3 targetPosition2 = Vector3.one;
	public float animDuration1 = 1.0F;
	public float animDuration2 = 1.0F;
	public float timeBetweenAnims;
	public bool resetImagePositionAfterwards = true;
	public bool ignorePause = false;

	private Vector3 startPosition1;
	private Vector3 startPosition2;

	private float accumilatedTime;
	private float deltaTime;

	private float timeRatio;
	private int imageIndex;

	private float timeIncrement;
	private bool disabled = true;

	private Transform tk2dTransform;
	
	void OnEnable()
	{
		this.imageIndex = UnityEngine.Random.Range(0, this.imagesToAnimate.Length);
		var image = this.imagesToAnimate[imageIndex];
		
		tk2dTransform = image.transform;
		
		// A live GameObject always has a transform, so startPosition1 comes from its current
		// localPosition.
		if (tk2dTransform != null)
		  {
			this.startPosition1 = this.tk2dTransform.localPosition;
		  }
		else
		  {
			this.startPosition1 = Vector3.one;
		  }
		
		// Starts a new sequence only when coming back from disabled.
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
		
		if (this.resetImagePositionAfterwards)
		{
			this.tk2dTransform.localPosition = startPosition1;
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
		yield return base.StartCoroutine(this.spritePositionChange(this.animDuration1, this.tk2dTransform, this.startPosition1, this.targetPosition1));
		// The second leg starts where the first ended, which is targetPosition1 after the snap.
		this.startPosition2 = this.tk2dTransform.localPosition;
		// This wait uses scaled time even with ignorePause set.
		yield return new WaitForSeconds(this.timeBetweenAnims);
		yield return base.StartCoroutine(this.spritePositionChange(this.animDuration2, this.tk2dTransform, this.startPosition2, this.targetPosition2));
	}
	
	/// <summary>
	/// The tk2dTransform parameter hides the field of the same name.
	/// </summary>
	private IEnumerator spritePositionChange(float animDuration, Transform tk2dTransform, Vector3 startPosition, Vector3 targetPosition)
	{
		this.timeIncrement = 0f;

		this.accumilatedTime = 0f;

		do
		{
			this.timeRatio = this.accumilatedTime / animDuration;
			tk2dTransform.localPosition = Vector3.Lerp(startPosition, targetPosition, this.timeRatio);
			this.deltaTime = this.ignorePause ? TimeManager.GetInstance().DeltaTime : Time.deltaTime;
			this.accumilatedTime += this.deltaTime;

			yield return null;

		} while (this.accumilatedTime <= animDuration);

		tk2dTransform.localPosition = targetPosition;
	}
}
