/*
 * Generalizes the accumulator tray to a configurable total, 10 by default, with a description text
 * and extra bar layers in place of count icons. Initialize caches named children, records open and
 * closed layouts, collapses the tray, and wires the button to toggle it. Opening and closing are
 * coroutines guarded by barIsOpen, barInTransition and barLocked, so an overlapping request is
 * dropped rather than queued. Accumulate raises the count and runs accumulateAnimations, which
 * opens the tray, spawns an optional meter effect, sweeps the meter and closes the tray, while
 * accumulateAnimRunning makes later Accumulate and reset coroutines wait. Meter fractions other
 * than zero are clamped to 0.08–0.93.
 */
using UnityEngine;
using System;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class BaseAccumulator : MonoBehaviour {

	/// <summary>
	/// Used by every open and close tween and by the waits that match them.
	/// </summary>
	protected const float transitionTime = .25f;
	private const float meterFillRate = .5f; // per second
	
	public int AccumulationTotal {get; protected set;}
	public int CurrentAccumulation {get; protected set;}
	public Camera ActiveCamera;
	
	protected GameObject meterEffectPrefab;
	protected GameObject accumIconInstance;
	protected GameObject roundel;
	protected GameObject bar;
	
	protected GameObject meter;
	protected GameObject barFill;
	protected GameObject barCountFill;
	protected GameObject barShadow;
	protected GameObject meterFill;
	protected WheelWedge meterWedge;
	protected GameObject descriptionText;

	protected bool barIsOpen;
	/// <summary>
	/// True for the whole span of an open or close, so toggles and new open or close requests
	/// return early.
	/// </summary>
	protected bool barInTransition;
	/// <summary>
	/// Blocks only opening. waitThenCloseBar does not check it.
	/// </summary>
	protected bool barLocked;
	protected bool accumulateAnimRunning; // so we don't have conflicting accumulates... don't even ask me how that would happen
	/// <summary>
	/// Last fraction applied by setMeterFill, after clamping, which meterFillTo lerps from.
	/// </summary>
	protected float currentMeterFill;

	/// <summary>
	/// Open values come from the editor layout in Initialize. Closed scales zero the x axis, and
	/// closed positions are shifted left.
	/// </summary>
	protected Vector3 openMeterPos, closedMeterPos, 
		openDescTextPos, closedDescTextPos,
		openBarScale, closedBarScale,
		openBarFillScale, closedBarFillScale,
		openBarCountFillScale, closedBarCountFillScale,
		openBarShadowScale, closedBarShadowScale;
		
	protected Vector3 _offset = new Vector3(0,0,0);
	
	/// <summary>
	/// The total stays 10 until SetAccumulationTotal is called. Every named child must exist,
	/// because the .gameObject access after a failed transform.Find throws.
	/// </summary>
	public virtual void Initialize(GameObject accumIconPrefab = null, GameObject meterEffectPrefab = null){
		AccumulationTotal = 10;
		CurrentAccumulation = 0;
		EventManager.WagerStart += OnWagerStart;
		this.meterEffectPrefab = meterEffectPrefab;
		// get all the transforms
		roundel = gameObject.transform.Find("AccumRoundel").gameObject;
		bar = gameObject.transform.Find("AccumBar").gameObject;
		meter = gameObject.transform.Find("AccumMeter").gameObject;
		
		barFill = bar.transform.Find("Accum_frame_fill").gameObject;
		barCountFill = bar.transform.Find("Accum_frame_countbar").gameObject;
		barShadow = bar.transform.Find("Accum_frame_shadow").gameObject;
		meterFill = meter.transform.Find("AccumMeterFill").gameObject;
		meterWedge = meterFill.GetComponent<WheelWedge>();
		descriptionText = bar.transform.Find("Accum_desc_text").gameObject;
		
		// assign an accum icon if there is one
		if(accumIconPrefab != null){
			accumIconInstance = GameObjectUtils.AddAndPosition(accumIconPrefab, roundel);
			// add an extra depth just to be safe
			accumIconInstance.transform.localPosition = new Vector3(accumIconInstance.transform.localPosition.x, accumIconInstance.transform.localPosition.y, -10f) + _offset;
		}
		
		tk2dSlicedSprite barSprite = bar.GetComponent<tk2dSlicedSprite>();
		tk2dSlicedSprite barFillSprite = barFill.GetComponent<tk2dSlicedSprite>();
		tk2dSlicedSprite barCountFillSprite = barCountFill.GetComponent<tk2dSlicedSprite>();
		tk2dSlicedSprite barShadowSprite = barShadow.GetComponent<tk2dSlicedSprite>();
		openBarScale = barSprite.scale;
		openBarFillScale = barFillSprite.scale;
		openBarCountFillScale = barCountFillSprite.scale;
		openBarShadowScale = barShadowSprite.scale;
		closedBarScale = new Vector3(0f,1f,1f);
		closedBarFillScale = new Vector3(0f,1f,1f);
		closedBarCountFillScale = new Vector3(0f,1f,1f);
		closedBarShadowScale = new Vector3(0f,1f,1f);
		barSprite.scale = closedBarScale;
		barFillSprite.scale = closedBarFillScale;
		barCountFillSprite.scale = closedBarCountFillScale;
		barShadowSprite.scale = closedBarShadowScale;
		
		openMeterPos = meter.transform.localPosition;
		// The meter hides 498 local units left, and the description text hides 370 units left at
		// zero alpha.
		closedMeterPos = new Vector3(meter.transform.localPosition.x - 498, meter.transform.localPosition.y, meter.transform.localPosition.z);
		meter.transform.localPosition = closedMeterPos;
		
		openDescTextPos = descriptionText.transform.localPosition;
		closedDescTextPos = new Vector3(descriptionText.transform.localPosition.x - 370, descriptionText.transform.localPosition.y, descriptionText.transform.localPosition.z);
		descriptionText.transform.localPosition = closedDescTextPos;
		setTextAlpha(descriptionText.GetComponent<tk2dTextMesh>(), 0f);
		
		ScalingButton button = gameObject.GetComponent<ScalingButton>();
		if(button){
			button.viewCamera = CameraManager.GetInstance().ActiveCamera();
			button.ButtonPressedEvent += delegate(BaseButton src)
			{
				// Presses during a transition are ignored. Opening still returns early inside
				// showBar if the tray is locked.
				if(!barInTransition)
				{
					if(barIsOpen) {
						StartCoroutine(waitThenCloseBar());
					} else {
						StartCoroutine(showBar());
					}
				}
	        };
		}
	}
	
	// disable interaction touches while wagering
	protected void OnWagerStart()
	{
		// Closes the tray if it is open.
		if(barIsOpen) {
			StartCoroutine(waitThenCloseBar());
		}
	}
	
	private void OnDestroy() {
		EventManager.WagerStart -= OnWagerStart;
	}
	
	public virtual void SetOffset(Vector3 offset){
		_offset = offset;
		if(accumIconInstance!=null){
			// Resetting z to -10 before adding the offset keeps repeated calls from stacking
			// offsets.
			accumIconInstance.transform.localPosition = new Vector3(accumIconInstance.transform.localPosition.x, accumIconInstance.transform.localPosition.y, -10f) + _offset;
		}
	}

	public virtual void SetIconScale(Vector3 newScale){
		if(accumIconInstance!=null){
		    tk2dSprite iconsp = accumIconInstance.GetComponent<tk2dSprite>();
			iconsp.scale = newScale;
		}
	}
	
	public virtual void SetDescriptionText(string desc){
		descriptionText.GetComponent<tk2dTextMesh>().SetText(desc);
	}
	
	public virtual void SetAccumulationTotal(int total){
		// The meter is not redrawn here; the new total applies at the next fill.
		AccumulationTotal = total;
	}
	// probably just for load
	public virtual void SetAccumulation(int accumulation)
	{
		// Caps the value at the total and snaps the meter through setMeterFill without animation.
		// With a total of 10, a value of 3 gives 0.3.
		CurrentAccumulation = accumulation > AccumulationTotal ? AccumulationTotal : accumulation;
		setMeterFill((float)CurrentAccumulation / AccumulationTotal);
	}
	
	public virtual void ResetAccumulation()
	{
		StartCoroutine(coResetAccumulation());
	}
	
	public bool IsAccumulationAnimationRunning()
	{
		// Lets callers poll whether the accumulate sequence is still running.
		return accumulateAnimRunning;
	}
	
	protected virtual IEnumerator coResetAccumulation()
	{
		while(accumulateAnimRunning) yield return null;
		CurrentAccumulation = 0;
		// Zero is exempt from the clamp, so the meter sweeps fully empty.
		StartCoroutine(meterFillTo(0f)); // reset that meter!
	}
	
	public virtual IEnumerator Accumulate()
	{
		while(accumulateAnimRunning) yield return null;
		// Once full, further calls change nothing.
		if(CurrentAccumulation < AccumulationTotal){
			CurrentAccumulation += 1;
			yield return StartCoroutine(accumulateAnimations(1));
		}
	}
	
	// IconsAccumulated is required so that for carousels accumulation messages I can add 1 icon from the
	// previous selection as well as the addition of the current selection at once.
	protected virtual IEnumerator accumulateAnimations(int IconsAccumulated)
	{
		// Set first so that concurrent Accumulate and reset coroutines spin until this sequence
		// finishes.
		accumulateAnimRunning = true;
		// If the tray is already open, moving or locked, showBar returns at once and the sequence
		// carries on.
		yield return StartCoroutine(showBar());
		
		// add meter story bug
		yield return new WaitForSeconds(.3f);
		if(null != meterEffectPrefab){
			GameObject meterEffect = GameObjectUtils.AddAndPosition(meterEffectPrefab, meter);
			meterEffect.transform.Translate(new Vector3(-103f, 0, -100f));
		}
		
		yield return new WaitForSeconds(.4f);
		yield return StartCoroutine(meterFillTo((float)CurrentAccumulation / AccumulationTotal));
		// If another close is already in progress, or the tray is closed, this returns at once.
		// The flag clears only after the close.
		yield return StartCoroutine(waitThenCloseBar(.2f));
		accumulateAnimRunning = false;
	}
		
	// we don't need to tween the actual icons, just show/hide
	protected IEnumerator Base_BaseAccumulator_showBar()
	{
		// Drops the request when the tray is open, opening, closing or locked.
		if(barIsOpen || barInTransition || barLocked) yield break;
		barInTransition = true;
		
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, .5f);
	
		// move the meter back into position
		meter.transform.localPositionTo(transitionTime, openMeterPos);
		
		// scale the bar x size and its fill
		Go.to(bar.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", openBarScale));
		Go.to(barFill.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", openBarFillScale));
		Go.to(barCountFill.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", openBarCountFillScale));
		Go.to(barShadow.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", openBarShadowScale));
		
		descriptionText.transform.localPositionTo(transitionTime, openDescTextPos);
		
		descriptionText.transform.localPositionTo(transitionTime, openDescTextPos);
		
		// The text starts fading in after 0.1 s and takes 0.15 s, so it finishes with the 0.25 s
		// tween.
		StartCoroutine(alphaToWithDelay(descriptionText.GetComponent<tk2dTextMesh>(), 1f, .1f, .15f));
		descriptionText.GetComponent<tk2dTextMesh>().Commit();
		yield return new WaitForSeconds(transitionTime);
		// The flags change only after the tweens have had transitionTime to finish.
		barIsOpen = true;
		barInTransition = false;
	}
	
	protected virtual IEnumerator showBar()
	{
		yield return StartCoroutine(Base_BaseAccumulator_showBar());
	}

	
	/// <summary>
	/// Does not touch the flags. waitThenCloseBar wraps it and manages barIsOpen and
	/// barInTransition.
	/// </summary>
	protected virtual void hideBar()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, .5f);
		meter.transform.localPositionTo(transitionTime - .0125f, closedMeterPos);
		
		Go.to(bar.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", closedBarScale));
		Go.to(barFill.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", closedBarFillScale));
		Go.to(barCountFill.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", closedBarCountFillScale));
		Go.to(barShadow.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", closedBarShadowScale));
		
		descriptionText.transform.localPositionTo(transitionTime, closedDescTextPos);
		
		// The text fades out after 0.025 s over 0.15 s.
		StartCoroutine(alphaToWithDelay(descriptionText.GetComponent<tk2dTextMesh>(), 0f, .025f, .15f));
	}

	protected IEnumerator waitThenCloseBar(float waitTime = 0)
	{
		// Returns immediately if the tray is already moving or closed. Otherwise the close takes
		// waitTime plus 0.25 s.
		if(barInTransition || !barIsOpen) yield break;
		barInTransition = true;

		yield return new WaitForSeconds(waitTime);
		hideBar();
		yield return new WaitForSeconds(transitionTime);

		barIsOpen = false;
		barInTransition = false;
	}
		
	protected IEnumerator alphaToWithDelay(tk2dTextMesh target, float alpha, float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine(alphaTo(target, alpha, duration));
	}
	
	protected IEnumerator alphaTo(tk2dTextMesh target, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = target.color.a;
		// Unity's overloaded null check stops the fade if the text object is destroyed mid-fade.
		while(timer < duration && null != target)
		{
			target.color = new Color(target.color.r, target.color.g, target.color.b, Mathf.Lerp(startAlpha, alpha, timer/duration));
			target.Commit();
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		if(null != target)
		{
			// Sets the exact target alpha, which the last lerp step falls short of.
			setTextAlpha(target, alpha);
		}
	}
	
	protected void setTextAlpha(tk2dTextMesh target, float alpha)
	{
		target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
		target.Commit();
	}
	
	public void SetColor(Color color)
	{
		barFill.GetComponent<tk2dSlicedSprite>().color = color;
		barFill.GetComponent<tk2dSlicedSprite>().Build();
		meterWedge.color = color;
		meterWedge.Build();
	}
	
	/// <summary>
	/// Lets the bar fill and the meter wedge take different colours, unlike the one-colour
	/// overload.
	/// </summary>
	public void SetColor(Color barColor, Color wedgeColor)
	{
		barFill.GetComponent<tk2dSlicedSprite>().color = barColor;
		barFill.GetComponent<tk2dSlicedSprite>().Build();
		meterWedge.color = wedgeColor;
		meterWedge.Build();
	}
	
	protected IEnumerator meterFillTo(float fillAmount)
	{
		// With a total of 20, one accumulation gives 0.05, which is raised to 0.08. A full tray
		// gives 1.0, which is lowered to 0.93.
		if(0f != fillAmount)
		{
			if(fillAmount < 0.08f){
				fillAmount = .08f;
			} else if (fillAmount > 0.93f) {
				fillAmount = .93f;
			}
		}
	
		float fillDiff = Math.Abs(fillAmount - currentMeterFill);
		float currentLerp = 0f;
		float newFill = 0f;
		while(currentLerp < 1f){
			newFill = Mathf.Lerp(currentMeterFill, fillAmount, currentLerp);
			// currentLerp reaches 1 after fillDiff / 0.5 seconds, so a 0.3 change takes 0.6 s.
			// Each step is stored in currentMeterFill, so the lerp start moves every frame.
			currentLerp += Time.deltaTime * meterFillRate / (fillDiff);
			setMeterFill(newFill);
			yield return null;
		}
		setMeterFill(fillAmount);
	}
	
	protected void setMeterFill(float fillAmount)
	{
		// The clamp is repeated here so SetAccumulation snaps into the same range. At 0.93, the
		// wedge is 78.12° and the z rotation is 228 + 39.06 = 267.06°.
		if(0f != fillAmount)
		{
			if(fillAmount < 0.08f){
				fillAmount = .08f;
			} else if (fillAmount > 0.93f) {
				fillAmount = .93f;
			}
		}
		
		const float maxAngle = 84f;
		const float startAngle = 228f;
		float wedgeAngle = fillAmount * (maxAngle);
		meterWedge.angle = wedgeAngle;
		meterFill.transform.eulerAngles = new Vector3(0f, 0f, startAngle + wedgeAngle / 2f);
		meterWedge.Build();
		currentMeterFill = fillAmount;
	}
	
	/// <summary>
	/// Closes the tray only if it is open and not already moving.
	/// </summary>
	public void CloseTray()
	{
		StartCoroutine(waitThenCloseBar());
	}
	
	public void DisableInteraction(bool toggle)
	{
		// Closes the tray whatever the toggle is, then sets the lock. The lock stops all later
		// opens, including the one inside accumulateAnimations.
		CloseTray();
		barLocked = toggle;
	}
	
	public bool IsTrayOpen()
	{
		// Stays true until the close transition has finished.
		return barIsOpen;
	}
	
	/// <summary>
	/// Runs the callback once after the delay on this component's coroutine scheduler.
	/// </summary>
	protected IEnumerator waitThenCall(float waitTime, Action callback)
	{
		yield return new WaitForSeconds(waitTime);
		callback();
	}
	
}
