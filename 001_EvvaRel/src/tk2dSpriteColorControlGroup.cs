/*
 * After startDelay, starts one coroutine per object in imagesToAnimate that drives its color
 * through the colorOverTime gradient over colorChangeDuration. tk2dSprite is used when present,
 * otherwise SpriteRenderer. All objects start on the same frame and read the same gradient, so
 * they change in step. Disabling stops every coroutine and clears the delay timer, and re-enabling
 * restarts from the delay. Colors are not restored.
 */
using UnityEngine;
using System.Collections;

public class tk2dSpriteColorControlGroup : MonoBehaviour
{
	[Space(10)]
	public GameObject[] imagesToAnimate;

	[Space(10)]
	public float startDelay;
	public bool ignorePause = false;

	public Gradient colorOverTime = new Gradient ();

	[Space(10)]
	public float colorChangeDuration = 1.0f;
	/// <summary>
	/// Shared by all the coroutines, each of which overwrites it with the same gradient end value.
	/// </summary>
	private Color targetColor = Color.white;

	private float timeIncrement;
	private bool disabled = true;
	
	void OnEnable ()
	{
		if (this.disabled)
		  {
			base.StartCoroutine (spawnTimer ());
		  }
		
		this.disabled = false;
		
	}
	
	void OnDisable ()
	{
		this.disabled = true;
		base.StopAllCoroutines();
		this.timeIncrement = 0f;
	}
	
	private IEnumerator spawnTimer ()
	{
		while (true)
		{
			this.timeIncrement += TimeManager.GetInstance ().DeltaTime;
			
			// The delay counts TimeManager DeltaTime even when ignorePause is false.
			if (this.timeIncrement >= this.startDelay)
			  {
				this.timeIncrement -= this.startDelay;
				break;
			  }
			yield return null;
		}


		foreach (GameObject go in imagesToAnimate) 
		{
			tk2dSprite sprite = go.GetComponent<tk2dSprite>();
			if (sprite != null)
			{
				base.StartCoroutine(spriteColorChange(sprite));
			}
			else
			{
				SpriteRenderer spriteRen = go.GetComponent<SpriteRenderer>();
				base.StartCoroutine(spriteRendererColorChange(spriteRen));
			}
		}
	}

	
	private IEnumerator spriteColorChange (tk2dSprite sprite)
	{
		targetColor = colorOverTime.Evaluate (1f);
		Color tempColor = colorOverTime.Evaluate (0f);
		float timeRatio = 0f;
		float accumulatedTime = 0f;
		float deltaTime = 0f;
		
		do {
			// Sampled before adding this frame's delta, so the first frame shows the gradient's
			// start. The loop runs at least once and ends once the accumulated time passes the
			// duration.
			timeRatio = accumulatedTime / colorChangeDuration;
			tempColor = colorOverTime.Evaluate (timeRatio);
			sprite.color = tempColor;
			deltaTime = ignorePause ? TimeManager.GetInstance ().DeltaTime : Time.deltaTime;
			accumulatedTime += deltaTime;
			yield return null;
			
		} while (accumulatedTime <= colorChangeDuration);
		
		// Forces the exact end color, since the last sampled ratio is usually just under 1.
		sprite.color = targetColor;
		
		yield return null;
	}

	/// <summary>
	/// Mirrors spriteColorChange for SpriteRenderer; keep both loops in step when changing either.
	/// </summary>
	private IEnumerator spriteRendererColorChange(SpriteRenderer sprite)
	{
		targetColor = colorOverTime.Evaluate(1f);
		Color tempColor = colorOverTime.Evaluate(0f);
		float timeRatio = 0f;
		float accumulatedTime = 0f;
		float deltaTime = 0f;

		do
		{
			timeRatio = accumulatedTime / colorChangeDuration;
			tempColor = colorOverTime.Evaluate(timeRatio);
			sprite.color = tempColor;
			deltaTime = ignorePause ? TimeManager.GetInstance().DeltaTime : Time.deltaTime;
			accumulatedTime += deltaTime;
			yield return null;

		} while (accumulatedTime <= colorChangeDuration);

		sprite.color = targetColor;

		yield return null;
	}
}
