/*
 * Draws a horizontal tk2d progress bar made of a background, a highlight, a fill built from a left
 * cap, a stretched middle and a right cap, and a duplicate set of flash sprites. Setup, run from
 * Awake, finds the child sprites and reads the background's base size. SetMeterWidth then fixes
 * the bar length, and SetProgressMeter maps a 0–1 value onto which fill pieces are active, how far
 * the caps are clipped and how wide the middle is. The color, gradient and alpha setters work on
 * the same cached sprites. The two coroutines animate progress over time or switch the flash group
 * on and off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ProgressBarController : MonoBehaviour
{
	private tk2dSlicedSprite progressBG;
	private tk2dClippedSprite rightEndCap;
	private tk2dClippedSprite leftEndCap;
	private tk2dSlicedSprite mainProgressMeter;
	private tk2dClippedSprite rightEndCapFlash;
	private tk2dClippedSprite leftEndCapFlash;
	private tk2dSlicedSprite mainProgressMeterFlash;
	private tk2dSlicedSprite fillHilight;

	/// <summary>
	/// Last value drawn by SetProgressMeter, already clamped to 0–1; TweenMeterProgress starts its
	/// interpolation from it.
	/// </summary>
	private float percentProgress = 0;

	/// <summary>
	/// Setting this only stores the value and redraws nothing, but it does change where the next
	/// TweenMeterProgress starts.
	/// </summary>
	public float PercentProgress
	{
		get { return percentProgress; }
		set { percentProgress = value; }
	}
	/// <summary>
	/// Untrimmed size of the background sprite, read in Setup; SetProgressMeter treats half of its
	/// x as the width of each end cap, and SetMeterWidth uses its x as the minimum bar length.
	/// </summary>
	public Vector2 BaseSpriteSize;
	/// <summary>
	/// Bar length in pixels, normally set through SetMeterWidth; SetProgressMeter divides by it, so
	/// it needs a nonzero value before the first progress update.
	/// </summary>
	public float MeterPixelWidth;

	public float MeterScaleHeight = 1;

	void Awake()
	{
		Setup();
	}

	/// <summary>
	/// Resets the stored progress and caches the sprites by child path under ProgressFill and
	/// ProgressFlash. The flash group is hidden here, so only coFlashMeter shows it. The visible
	/// fill pieces are not touched until SetProgressMeter runs.
	/// </summary>
	public void Setup()
	{
		percentProgress = 0;

		progressBG = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressBarBG").GetComponent<tk2dSlicedSprite>();
		fillHilight = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressHilite").GetComponent<tk2dSlicedSprite>();
		mainProgressMeter = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressFill/MainFill").GetComponent<tk2dSlicedSprite>();
		leftEndCap = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressFill/LeftEndCap").GetComponent<tk2dClippedSprite>();
		rightEndCap = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressFill/RightEndCap").GetComponent<tk2dClippedSprite>();

		mainProgressMeterFlash = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressFlash/MainFill").GetComponent<tk2dSlicedSprite>();
		leftEndCapFlash = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressFlash/LeftEndCap").GetComponent<tk2dClippedSprite>();
		rightEndCapFlash = GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressFlash/RightEndCap").GetComponent<tk2dClippedSprite>();
		GameObjectUtils.GetChildGameObjectByName(gameObject, "ProgressFlash").SetActive(false);

		// The size comes from the sprite definition's untrimmed bounds rather than from the sliced
		// dimensions set later by SetMeterWidth.
		Bounds baseSpriteBounds = progressBG.GetCurrentSpriteDef().GetUntrimmedBounds();
		BaseSpriteSize = new Vector2(baseSpriteBounds.size.x, baseSpriteBounds.size.y);
	}

	/// <summary>
	/// Tints the main fill and both caps, and gives any GradientController on them the same color
	/// at both ends, so the gradient matches the flat tint. The flash sprites keep their own color,
	/// which only SetMeterFlashColor sets.
	/// </summary>
	public void SetMeterColor(Color newColor)
	{
		mainProgressMeter.color = newColor;
		leftEndCap.color = newColor;
		rightEndCap.color = newColor;

		GradientController gradient = mainProgressMeter.gameObject.GetComponent<GradientController>();
		if (gradient != null)
		{
			gradient.SetGradient(GradientController.Direction.TopToBottom, newColor, newColor);
		}

		gradient = leftEndCap.gameObject.GetComponent<GradientController>();
		if (gradient != null)
		{
			gradient.SetGradient(GradientController.Direction.TopToBottom, newColor, newColor);
		}

		gradient = rightEndCap.gameObject.GetComponent<GradientController>();
		if (gradient != null)
		{
			gradient.SetGradient(GradientController.Direction.TopToBottom, newColor, newColor);
		}
	}

	/// <summary>
	/// The sprite tint takes the top color, while each gradient carries both colors.
	/// </summary>
	public void SetMeterColorGradient(Color newColorTop, Color newColorBottom)
	{
		mainProgressMeter.color = newColorTop;
		leftEndCap.color = newColorTop;
		rightEndCap.color = newColorTop;

		GradientController gradient = mainProgressMeter.gameObject.GetComponent<GradientController>();
		if (gradient != null)
		{
			// If the piece is inactive, for example because SetProgressMeter hid it for the
			// current band, it is switched on just for SetGradient and switched off right after.
			if(gradient.gameObject.activeInHierarchy == true)
			{
				gradient.SetGradient(GradientController.Direction.TopToBottom, newColorTop, newColorBottom);
			}
			else
            {
                gradient.gameObject.SetActive(true);
                gradient.SetGradient(GradientController.Direction.TopToBottom, newColorTop, newColorBottom);
                gradient.gameObject.SetActive(false);
            }
		}

		gradient = leftEndCap.gameObject.GetComponent<GradientController>();
		if (gradient != null)
		{
			if(gradient.gameObject.activeInHierarchy == true)
			{
				gradient.SetGradient(GradientController.Direction.TopToBottom, newColorTop, newColorBottom);
			}
			else
            {
                gradient.gameObject.SetActive(true);
                gradient.SetGradient(GradientController.Direction.TopToBottom, newColorTop, newColorBottom);
                gradient.gameObject.SetActive(false);
            }
		}

		gradient = rightEndCap.gameObject.GetComponent<GradientController>();
		if (gradient != null)
		{
			if(gradient.gameObject.activeInHierarchy == true)
			{
				gradient.SetGradient(GradientController.Direction.TopToBottom, newColorTop, newColorBottom);
			}
			else
            {
                gradient.gameObject.SetActive(true);
                gradient.SetGradient(GradientController.Direction.TopToBottom, newColorTop, newColorBottom);
                gradient.gameObject.SetActive(false);
            }
		}
	}

	public void SetMeterFlashColor(Color newColor)
	{
		mainProgressMeterFlash.color = newColor;
		leftEndCapFlash.color = newColor;
		rightEndCapFlash.color = newColor;
	}

	/// <summary>
	/// Widths below BaseSpriteSize.x are raised to it. This keeps the cap share 0.5 *
	/// BaseSpriteSize.x / MeterPixelWidth at or below 0.5 in SetProgressMeter.
	/// </summary>
	public void SetMeterWidth(float pixels)
	{
		if (pixels < BaseSpriteSize.x)
		{
			pixels = BaseSpriteSize.x;
		}
		MeterPixelWidth = pixels;

		// The highlight takes the background's height, not its own. The fill is not resized here;
		// the next SetProgressMeter call uses the new width.
		progressBG.dimensions = new Vector2(this.MeterPixelWidth, progressBG.dimensions.y);
		fillHilight.dimensions = new Vector2(this.MeterPixelWidth, progressBG.dimensions.y);

		// Both right caps are placed at an x equal to the bar length in their parent's local
		// space.
		rightEndCap.transform.localPosition = new Vector3(this.MeterPixelWidth, rightEndCap.transform.localPosition.y,rightEndCap.transform.localPosition.z);
		rightEndCapFlash.transform.localPosition = new Vector3(this.MeterPixelWidth, rightEndCapFlash.transform.localPosition.y,rightEndCapFlash.transform.localPosition.z);
	}

	/// <summary>
	/// Scales the whole bar object, with z kept at 1.
	/// </summary>
	public void SetMeterScale(Vector2 meterScale)
	{
		Vector3 scale = new Vector3(meterScale.x,meterScale.y,1);

		gameObject.transform.localScale = scale;
	}

	/// <summary>
	/// Splits 0–1 into three bands sized by the caps. Example with BaseSpriteSize.x 20 and
	/// MeterPixelWidth 200: leftEdgeDropOffAmount = 10 / 200 = 0.05 and rightEdgeStartPoint = 0.95.
	/// Values up to 0.05 draw only the left cap, values up to 0.95 stretch the middle, and anything
	/// above that adds the right cap.
	/// </summary>
	public void SetProgressMeter(float progress)
	{
		// Out-of-range input is clamped first, so 1.3 draws as 1 and -0.2 draws as 0.
		if (progress > 1.0f)
		{
			progress = 1.0f;
		}
		else if (progress < 0)
		{
			progress = 0;
		}

		float leftEdgeDropOffAmount = (0.5f * BaseSpriteSize.x)/MeterPixelWidth;
		float rightEdgeStartPoint = 1.0f - leftEdgeDropOffAmount;

		// Progress 0 falls in this band with a zero clip width. When MeterPixelWidth equals
		// BaseSpriteSize.x, both limits are 0.5, the middle band is empty, and values go from this
		// band straight to the right-cap band.
		if (progress <= leftEdgeDropOffAmount)
		{
			rightEndCap.gameObject.SetActive(false);
			mainProgressMeter.gameObject.SetActive(false);
			leftEndCap.gameObject.SetActive(true);

			rightEndCapFlash.gameObject.SetActive(false);
			mainProgressMeterFlash.gameObject.SetActive(false);
			leftEndCapFlash.gameObject.SetActive(true);

			// The left cap's clip grows from 0 to half its texture across the band. With the
			// example numbers, 0.025 gives (0.025 / 0.05) * 0.5 = 0.25.
			float leftClipAmount = (progress / leftEdgeDropOffAmount) * 0.5f;

			// The flash cap gets the same clip, so a flash matches the current fill shape.
			leftEndCap.ClipRect = new Rect(0, 0, leftClipAmount, 1);
			leftEndCapFlash.ClipRect = new Rect(0, 0, leftClipAmount, 1);

			GradientController leftGradient = leftEndCap.gameObject.GetComponent<GradientController>();
			if (leftGradient != null)
			{
				leftGradient.RefreshGradient();
			}
		}
		else if (progress > leftEdgeDropOffAmount && progress <= rightEdgeStartPoint)
		{
			rightEndCap.gameObject.SetActive(false);
			mainProgressMeter.gameObject.SetActive(true);
			leftEndCap.gameObject.SetActive(false);

			rightEndCapFlash.gameObject.SetActive(false);
			mainProgressMeterFlash.gameObject.SetActive(true);
			leftEndCapFlash.gameObject.SetActive(false);

			//convert progress from 0 to 1 to progress from left edge to right edge of bar (bar is flat between these points)
			float normalizedProgressBetweenEdges = (progress - leftEdgeDropOffAmount) / (rightEdgeStartPoint - leftEdgeDropOffAmount);

			// The middle width runs from BaseSpriteSize.x up to MeterPixelWidth. With the example
			// numbers, 0.5 normalizes to 0.45 / 0.9 = 0.5, which gives a width of 180 * 0.5 + 20 =
			// 110.
			float width = ((MeterPixelWidth - BaseSpriteSize.x) * (normalizedProgressBetweenEdges)) + BaseSpriteSize.x;

			mainProgressMeter.dimensions = new Vector2(width, mainProgressMeter.dimensions.y);
			mainProgressMeterFlash.dimensions = new Vector2(width, mainProgressMeterFlash.dimensions.y);
			// The mesh is rebuilt with the new dimensions before its gradient is refreshed; the
			// flash copy is rebuilt afterwards.
			mainProgressMeter.Build();

			GradientController gradient = mainProgressMeter.gameObject.GetComponent<GradientController>();
			if (gradient != null)
			{
				gradient.RefreshGradient();
			}

			mainProgressMeterFlash.Build();
		}
		else if (progress > rightEdgeStartPoint)
		{
			// In the last band the main fill runs the full length and the right cap is shown at
			// the end position set by SetMeterWidth.
			rightEndCap.gameObject.SetActive(true);
			mainProgressMeter.gameObject.SetActive(true);
			leftEndCap.gameObject.SetActive(false);

			rightEndCapFlash.gameObject.SetActive(true);
			mainProgressMeterFlash.gameObject.SetActive(true);
			leftEndCapFlash.gameObject.SetActive(false);

			//add an extra to the mainProgressMeter width so it covers the differenece in x-axis. Hackish, I know
			mainProgressMeter.dimensions = new Vector2(MeterPixelWidth + 1, mainProgressMeter.dimensions.y);
			// The flash fill stays exactly MeterPixelWidth wide, one pixel shorter than the main
			// fill.
			mainProgressMeterFlash.dimensions = new Vector2(MeterPixelWidth, mainProgressMeterFlash.dimensions.y);
			mainProgressMeter.Build();
			mainProgressMeterFlash.Build();

			GradientController meterGradient = mainProgressMeter.gameObject.GetComponent<GradientController>();
			if (meterGradient != null)
			{
				meterGradient.RefreshGradient();
			}

			// The clip starts halfway across the right cap, and its width goes from 0 to -0.5 as
			// progress reaches 1. With the example numbers, 0.975 gives (0.025 / 0.05) * -0.5 =
			// -0.25.
			float rightClipAmount = ((progress - rightEdgeStartPoint) / leftEdgeDropOffAmount) * -0.5f;

			rightEndCap.ClipRect = new Rect(0.5f, 0, rightClipAmount, 1);
			rightEndCapFlash.ClipRect = new Rect(0.5f, 0, rightClipAmount, 1);

			GradientController rightGradient = rightEndCap.gameObject.GetComponent<GradientController>();
			if (rightGradient != null)
			{
				rightGradient.RefreshGradient();
			}
		}

		// Stored after drawing, so after this call PercentProgress reports the clamped value.
		percentProgress = progress;
	}

	/// <summary>
	/// Applies the alpha at once to all eight sprites, including the hidden flash set.
	/// </summary>
	public void SetProgressBarAlpha(float alpha)
	{
		tk2dSpriteUtils.AlphaTo(progressBG, alpha);
		tk2dSpriteUtils.AlphaTo(mainProgressMeter, alpha);
		tk2dSpriteUtils.AlphaTo(fillHilight, alpha);
		tk2dSpriteUtils.AlphaTo(rightEndCap, alpha);
		tk2dSpriteUtils.AlphaTo(leftEndCap, alpha);

		tk2dSpriteUtils.AlphaTo(mainProgressMeterFlash, alpha);
		tk2dSpriteUtils.AlphaTo(rightEndCapFlash, alpha);
		tk2dSpriteUtils.AlphaTo(leftEndCapFlash, alpha);
	}

	/// <summary>
	/// Starts eight independent alpha coroutines on this component and returns at once. They run in
	/// parallel and stop if this object is deactivated or destroyed.
	/// </summary>
	public void TweenProgressBarAlpha(float alpha, float time)
	{
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(progressBG, alpha, time));
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(fillHilight, alpha, time));
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(mainProgressMeter, alpha, time));
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(rightEndCap, alpha, time));
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(leftEndCap, alpha, time));

		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(mainProgressMeterFlash, alpha, time));
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(rightEndCapFlash, alpha, time));
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(leftEndCapFlash, alpha, time));
	}

	/// <summary>
	/// The caller must start this as a coroutine. It interpolates linearly from the stored progress
	/// using scaled Time.time and redraws once per frame. For example, going from 0.2 to 0.8 over 2
	/// seconds, at 0.5 seconds it draws 0.2 + 0.6 * 0.25 = 0.35.
	/// </summary>
	public IEnumerator TweenMeterProgress(float endProgress, float duration)
	{
		float startTime = Time.time;
		float startProgress = percentProgress;

		while (Time.time < startTime + duration)
		{
			float currentTime = Time.time;
			float timeElapsed = currentTime - startTime;
			
			float normalTime = Math.Abs(timeElapsed / duration);
			SetProgressMeter(Mathf.Lerp(startProgress, endProgress, normalTime));
			
			yield return null;
		}

		// The final call lands exactly on endProgress. It also covers a duration of zero or less,
		// where the loop never runs.
		SetProgressMeter(endProgress);
		yield return null;
	}

	/// <summary>
	/// Flashes the meter
	/// </summary>
	/// <param name="flashes">The number of times to flash the meter</param>
	/// <param name="duration">The total amount of time the meter flashing should load for</param>
	public void FlashMeter(int flashes, float duration)
	{
		StartCoroutine(coFlashMeter(flashes, duration));
	}

	/// <summary>
	/// Waits one frame, then toggles the flash group (the parent of the flash sprites,
	/// ProgressFlash in Setup) flashes * 2 times with equal waits. With the defaults 3 and 0.5,
	/// that is 6 steps of about 0.083 seconds each: on, off, on, off, on, off.
	/// </summary>
	public IEnumerator coFlashMeter(int flashes = 3, float duration = 0.5f)
	{
		yield return null;
		// Zero or negative flashes give no steps, so the loop is skipped and the group just stays
		// hidden.
		int intervalCount = flashes * 2;
		float interval = duration / intervalCount;

		GameObject flashMeter = leftEndCapFlash.gameObject.transform.parent.gameObject;
		bool meterFlash = false;

		while (intervalCount > 0)
		{
			intervalCount--;

			meterFlash = !meterFlash;
			flashMeter.SetActive(meterFlash);

			// WaitForSeconds follows scaled time, so the flashing slows or stops with
			// Time.timeScale.
			yield return new WaitForSeconds(interval);
		}

		// Leaves the flash group hidden whatever the count was.
		flashMeter.SetActive(false);
	}
}
