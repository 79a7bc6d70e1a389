/*
 * Wraps one star GameObject: the background sprite takes the tint, a clipped foreground sprite
 * shows the fill height, a pinwheel child marks the active star, and a particle child flashes on
 * progress.
 */
using UnityEngine;

class StarController
{
	public tk2dClippedSprite starFg;
	private tk2dSprite starBg;
	private GameObject activeEffect;
	private GameObject progressEffect;

	public decimal CurrentProgress { get; private set; }

	public StarController(GameObject star)
	{
		starBg = star.GetComponent<tk2dSprite>();
		starFg = GameObjectUtils.GetChildGameObjectByName(star, "foreground").GetComponent<tk2dClippedSprite>();
		activeEffect = GameObjectUtils.GetChildGameObjectByName(star, "ChallengeAccumPinwheel");
		progressEffect = GameObjectUtils.GetChildGameObjectByName(star, "ChallengeAccumStarProgressEffect");
	}

	public void ShowActiveEffect(bool active)
	{
		activeEffect.SetActive(active);
	}

	public void SetStarProgress(decimal percentProgress)
	{
		// Progress is additive and capped at 1, so 0.7 followed by 0.5 gives 1. Negative amounts
		// are ignored, and the clip rect's height equals the progress.
		if(CurrentProgress + percentProgress > 1)
		{
			CurrentProgress = 1;
		}
		else if(percentProgress >= 0)
		{
			CurrentProgress += percentProgress;
		}

		if (starFg != null)
			starFg.ClipRect = new Rect(0, 0, 1, (float)CurrentProgress);
	}

	public void ResetStarProgress()
	{
		CurrentProgress = 0;
		if (starFg != null)
			starFg.ClipRect = new Rect(0, 0, 1, (float)CurrentProgress);
	}

	public void FlashStar()
	{
		progressEffect.SetActive(true);
		var part = progressEffect.GetComponent<ParticleSystem>();
		part.Play();
	}

	public void DeactivateEffect()
	{
		progressEffect.SetActive(false);
	}

	public void SetColor(Color newColor)
	{
		starBg.color = newColor;
	}
}
