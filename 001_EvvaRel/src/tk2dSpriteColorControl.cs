/*
 * On each enable, picks one random object from imagesToAnimate and tints it in two steps. After
 * startDelay it lerps from its current color to targetColor1 over animDuration1. It then waits
 * timeBetweenAnims and lerps to targetColor2 over animDuration2. The SetColor delegate, chosen in
 * OnEnable, lets the same path drive either a tk2dSprite or a SpriteRenderer. Disabling stops the
 * coroutines, zeroes the timers and can restore the first start color.
 */
using UnityEngine;
using System;
using System.Collections;

public class tk2dSpriteColorControl : MonoBehaviour
{
	public GameObject[] imagesToAnimate;
	public float startDelay;

	public Color targetColor1 = Color.white;
	public Color targetColor2 = Color.white;
	public float animDuration1 = 1.0F;
	public float animDuration2 = 1.0F;
	public float timeBetweenAnims;
	public bool resetImageColorAfterwards = true;
	public bool ignorePause = false;

	private Color startColor1;
	private Color startColor2;

	private float accumilatedTime;
	private float deltaTime;

	private float timeRatio;
	private int imageIndex;

	private float timeIncrement;
	private bool disabled = true;

	private tk2dSprite sprite;
	private SpriteRenderer spriteRen;
	
	private Action<Color> SetColor;
	
	void OnEnable()
	{
		// Random.Range with int bounds excludes the maximum, so any index is valid. The array
		// needs at least one entry.
		this.imageIndex = UnityEngine.Random.Range(0, this.imagesToAnimate.Length);
		var image = this.imagesToAnimate[imageIndex];

		sprite = image.GetComponent<tk2dSprite>();

		// Without a tk2dSprite the SpriteRenderer path is chosen; if that is missing too,
		// startColor1 falls back to white.
		if (sprite == null)
		{
			spriteRen = image.GetComponent<SpriteRenderer>();
			SetColor = SetSpriteRendererColor;
		}
		else
		{
			SetColor = Settk2dColor;
		}

		if (sprite != null)
		  {
			this.startColor1 = this.sprite.color;
		  }
		else if (spriteRen != null)
		{
			startColor1 = spriteRen.color;
		}
		else
		  {
			this.startColor1 = Color.white;
		  }

		// disabled starts true, so the first enable and each enable after OnDisable start a fresh
		// sequence.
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
		
		if (this.resetImageColorAfterwards)
		{
			this.SetColor(startColor1);
		}
	}
	
	private IEnumerator spawnTimer()
	{
		while (true)
		{
			this.timeIncrement += TimeManager.GetInstance().DeltaTime;
			
			if (this.timeIncrement >= this.startDelay)
			{
				// The leftover time is kept, but spriteColorChange zeroes timeIncrement straight
				// after.
				this.timeIncrement -= this.startDelay;
				break;
			}
			yield return null;
		}
		yield return base.StartCoroutine(this.spriteColorChange(this.animDuration1, this.startColor1, this.targetColor1));
		// The second step starts from the color actually reached, which is targetColor1 after the
		// snap.
		this.startColor2 = (this.sprite != null) ? this.sprite.color : this.spriteRen.color;
		// This wait uses scaled time whatever ignorePause says.
		yield return new WaitForSeconds(this.timeBetweenAnims);
		yield return base.StartCoroutine(this.spriteColorChange(this.animDuration2, this.startColor2, this.targetColor2));
	}
	
	private IEnumerator spriteColorChange(float animDuration, Color startColor, Color targetColor)
	{
		this.timeIncrement = 0f;

		this.accumilatedTime = 0f;

		do
		{
			this.timeRatio = this.accumilatedTime / animDuration;
			this.SetColor(Color.Lerp(startColor, targetColor, this.timeRatio));
			this.deltaTime = this.ignorePause ? TimeManager.GetInstance().DeltaTime : Time.deltaTime;
			this.accumilatedTime += this.deltaTime;

			yield return null;

		} while (this.accumilatedTime <= animDuration);

		this.SetColor(targetColor);
	}

	void Settk2dColor(Color color)
	{
		sprite.color = color;
	}

	void SetSpriteRendererColor(Color color)
	{
		spriteRen.color = color;
	}
}
