/*
 * Drives a tray-style accumulation display made of a roundel with an optional icon, a bar of count
 * icons and an arc meter whose wedge angle shows the filled fraction. Initialize caches child
 * objects by name, records their open and closed scales and positions, and leaves the bar
 * collapsed. SetCountIcon must run before any call that touches countIcons or countIconContainer.
 * Accumulate and AccumulateAll raise CurrentAccumulation, then accumulateAnimations opens the bar,
 * fills icons, sweeps the meter and closes the bar again. The accumulateAnimRunning flag makes
 * later Accumulate and reset coroutines wait until that sequence ends, and a button press opens
 * the bar, with a second press after the open transition closing it.
 */
using UnityEngine;
using System;
using System.Collections;

public class AccumulatorIcon : MonoBehaviour {
	
	#region old stuff
	/// <summary>
	/// Shared duration for the open and close tweens and for the waits that line up with them.
	/// </summary>
	private const float transitionTime = .25f;
	/// <summary>
	/// Serves as both AccumulationTotal and the number of count icons, so the meter fraction is
	/// CurrentAccumulation / 5; for example, 3 gives 0.6.
	/// </summary>
	private const int iconCount = 5;
	private const float meterFillRate = .5f; // per second
	public int AccumulationTotal {get; private set;}
	public int CurrentAccumulation {get; private set;}
	public Camera ActiveCamera;
	public GameObject CountIconPrefab;
	private GameObject meterEffectPrefab;
	private GameObject accumIconInstance;
	private GameObject roundel;
	private GameObject bar;
	private GameObject meter;
	private GameObject barFill;
	private GameObject barHighlight;
	private GameObject meterFill;
	private WheelWedge meterWedge;
	private bool barIsOpen;
	private bool accumulateAnimRunning; // so we don't have conflicting accumulates... don't even ask me how that would happen
	/// <summary>
	/// Last fraction passed to setMeterFill; meterFillTo lerps from it.
	/// </summary>
	private float currentMeterFill;
	/// <summary>
	/// Open values are read from the editor layout in Initialize, and closed values are derived
	/// from them there.
	/// </summary>
	private Vector3 openMeterPos, closedMeterPos;
	private Vector3 openBarScale, closedBarScale;
	private Vector3 closedBarFillScale, openBarFillScale;
	private Vector2 closedBarHighlightDimensions, openBarHighlightDimensions;
	/// <summary>
	/// Added to the icon's local position after its z is forced to -3.
	/// </summary>
	private Vector3 _offset = new Vector3(0,0,0);


	private GameObject[] countIcons = null;
	private GameObject countIconContainer = null;



	/// <summary>
	/// Requires children named AccumRoundel, AccumBar and AccumMeter plus their named sub-objects.
	/// transform.Find returns null for a missing name, so the following .gameObject access throws.
	/// </summary>
	public void Initialize(GameObject accumIconPrefab = null, GameObject meterEffectPrefab = null){//since this accumIcon will be shared with others accumulations, keep the prefab null by default
		AccumulationTotal = iconCount;
		CurrentAccumulation = 0;
		// Paired with the removal in OnDestroy so the static event does not keep calling a
		// destroyed component.
		EventManager.WagerStart += OnWagerStart;
		this.meterEffectPrefab = meterEffectPrefab;
		// get all the transforms
		roundel = gameObject.transform.Find("AccumRoundel").gameObject;
		bar = gameObject.transform.Find("AccumBar").gameObject;
		meter = gameObject.transform.Find("AccumMeter").gameObject;
		
		barFill = bar.transform.Find("Accum_frame_fill").gameObject;
		barHighlight = bar.transform.Find("Accum_frame_highlight").gameObject;
		meterFill = meter.transform.Find("AccumMeterFill").gameObject;
		meterWedge = meterFill.GetComponent<WheelWedge>();
		
		// assign an accum icon if there is one
		if(accumIconPrefab != null){
			accumIconInstance = GameObjectUtils.AddAndPosition(accumIconPrefab, roundel);
			// add an extra depth just to be safe
			accumIconInstance.transform.localPosition = new Vector3(accumIconInstance.transform.localPosition.x, accumIconInstance.transform.localPosition.y, -3f) + _offset;
		}
		
		tk2dSlicedSprite barSprite = bar.GetComponent<tk2dSlicedSprite>();
		tk2dSlicedSprite barFillSprite = barFill.GetComponent<tk2dSlicedSprite>();
		openBarScale = barSprite.scale;
		openBarFillScale = barFillSprite.scale;
		// A zero x scale with y and z kept at 1 collapses the bar horizontally only.
		closedBarScale = new Vector3(0,1,1);
		closedBarFillScale = new Vector3(0,1,1);
		barSprite.scale = closedBarScale;
		barFillSprite.scale = closedBarFillScale;
		Debug.Log("barFillSprite : "+barFillSprite.scale);
		tk2dTiledSprite barHighlightTiled = barHighlight.GetComponent<tk2dTiledSprite>();
		openBarHighlightDimensions = barHighlightTiled.dimensions;
		closedBarHighlightDimensions = new Vector2(0, barHighlightTiled.dimensions.y);
		barHighlightTiled.dimensions = closedBarHighlightDimensions;
		
		openMeterPos = meter.transform.localPosition;
		// The closed meter sits 485 local units left of where it was placed in the editor.
		closedMeterPos = new Vector3(meter.transform.localPosition.x - 485, meter.transform.localPosition.y, meter.transform.localPosition.z);
		meter.transform.localPosition = closedMeterPos;		
		
		ScalingButton button = gameObject.GetComponent<ScalingButton>();
		if(button){
			button.viewCamera = CameraManager.GetInstance().ActiveCamera();
			button.ButtonPressedEvent += delegate(BaseButton src)
			{
				// A press while the bar is open is ignored here. Closing is handled by
				// closingClick, which showBar(true) attaches.
				if(barIsOpen) return;
				showBar(true);
	        };
		}
	}
	
	// disable interaction touches while wagering
	private void OnWagerStart()
	{
		// Detaches a pending close-on-press so the button cannot close the bar again during the
		// wager. The bar is still closed here if it is open.
		GetComponent<BaseButton>().ButtonPressedEvent -= closingClick;
		if(barIsOpen) {
			StartCoroutine(waitThenCloseBar());
		}
	}
	
	private void OnDestroy() {
		EventManager.WagerStart -= OnWagerStart;
	}
	
	public void SetOffset(Vector3 offset){
		_offset = offset;
		if(accumIconInstance!=null){
			// Resetting z to -3 before adding the offset means repeated calls replace the offset
			// instead of stacking it.
			accumIconInstance.transform.localPosition = new Vector3(accumIconInstance.transform.localPosition.x, accumIconInstance.transform.localPosition.y, -3f) + _offset;
		}
	}

	public void SetIconScale(Vector3 newScale){
		if(accumIconInstance!=null){
		    tk2dSprite iconsp = accumIconInstance.GetComponent<tk2dSprite>();
			iconsp.scale = newScale;
		}
	}



	public void SetCountIcon(
						GameObject ctIconPrefab, 
						GameObject ctIconEmptyPrefab, 
						GameObject ctIconSparkleBurstPrefab){

		// Icons are built from the CountIconPrefab field, and the three parameters are passed to
		// each CountIcon.Initialize. The container sits at (-255, -60) under the bar, icons are
		// spaced 90 units apart along x and start hidden.
		countIcons = new GameObject[iconCount];

		countIconContainer = GameObjectUtils.AddNewObjectAndPosition(bar);
		countIconContainer.transform.localPosition = new Vector3(-255f, -60f, 0f);

		for(int i=0; i< iconCount; i++){
			countIcons[i] = GameObjectUtils.AddAndPosition(CountIconPrefab, countIconContainer);
			countIcons[i].GetComponent<CountIcon>().Initialize(
				ctIconPrefab,
				ctIconEmptyPrefab,
				ctIconSparkleBurstPrefab
				);
			countIcons[i].transform.Translate(new Vector3(i*90,0,0));
			countIcons[i].GetComponent<CountIcon>().SetVisible(false);
		}



	}

	IEnumerator fadeIcons(bool fadeIn, float delay = 0){
		//delay 
		yield return new WaitForSeconds(delay);
		// All icons fade together over 0.15 s once the delay has passed.
		float fadeTime = .15f;

		foreach(GameObject countObject in countIcons){
			countObject.GetComponent<CountIcon>().Fade(fadeIn , fadeTime );
		}
	}
	
	// probably just for load
	public void SetAccumulation(int accumulation)
	{
		// Caps the value at the total, but negative values pass through. With 7, the count becomes
		// 5, the meter snaps to 1.0 without animation and all five icons are set.
		CurrentAccumulation = accumulation > AccumulationTotal ? AccumulationTotal : accumulation;
		setMeterFill((float)CurrentAccumulation / AccumulationTotal);
		for(int i = 0; i < CurrentAccumulation; i++)
		{
			countIcons[i].GetComponent<CountIcon>().SetIcon( true);
		}
	}
	
	public void ResetAccumulation()
	{
		// Runs as a coroutine so it can wait for any running accumulate animation.
		StartCoroutine(coResetAccumulation());
	}
	
	IEnumerator coResetAccumulation()
	{
		while(accumulateAnimRunning) yield return null;
		CurrentAccumulation = 0;
		foreach(GameObject countObj in countIcons){
			countObj.GetComponent<CountIcon>().SetIcon( false);
		}
		// The meter sweeps back to zero instead of snapping.
		StartCoroutine(meterFillTo(0f)); // reset that meter!
	}
	
	public IEnumerator Accumulate()
	{
		while(accumulateAnimRunning) yield return null;
		// Once the count reaches the total, further calls do nothing.
		if(CurrentAccumulation < AccumulationTotal){
			CurrentAccumulation += 1;
			yield return StartCoroutine(accumulateAnimations(1));
		}
	}
	
	public IEnumerator AccumulateAll()
	{
		// With 2 already collected, this animates 3 icons. When the count is already full, nothing
		// is animated.
		int iconsAccumulated = AccumulationTotal - CurrentAccumulation;
		CurrentAccumulation = AccumulationTotal;
		// this is primarily for free spins where there won't be any wagers,
		// thus no accumulate calls
		if(iconsAccumulated > 0) yield return StartCoroutine(accumulateAnimations(iconsAccumulated));
	}
	
	// IconsAccumulated is required so that for carousels accumulation messages I can add 1 icon from the
	// previous selection as well as the addition of the current selection at once.
	IEnumerator accumulateAnimations(int IconsAccumulated)
	{
		// Set first so that concurrent Accumulate and reset coroutines spin until this sequence
		// finishes.
		accumulateAnimRunning = true;
		showBar();
		// Waits for the open tween before filling icons.
		yield return new WaitForSeconds(transitionTime);
		// Walks the icons in order and fills the first unfilled ones until the count runs out.
		// With icons 0 and 1 filled and 2 to add, icons 2 and 3 are filled and the loop breaks at
		// icon 4.
		foreach(GameObject icon in countIcons){
			// fill the icon if applicable
			if(IconsAccumulated > 0){
				if(!icon.GetComponent<CountIcon>().IsFilled){ // don't fill it again obviously
					icon.GetComponent<CountIcon>().FillIcon();
					IconsAccumulated -= 1;
				}
			}
			else{
				break;
			}
		}
		
		// add meter story bug
		yield return new WaitForSeconds(.3f);
		if(null != meterEffectPrefab){
			GameObject meterEffect = GameObjectUtils.AddAndPosition(meterEffectPrefab, meter);
			meterEffect.transform.Translate(new Vector3(-103f, 0, -100f));
		}
		
		yield return new WaitForSeconds(.4f);
		// Targets the new fraction, for example 4 / 5 = 0.8.
		yield return StartCoroutine(meterFillTo((float)CurrentAccumulation / AccumulationTotal));
		// The flag clears only after the close has finished, so queued calls start from a closed
		// bar.
		yield return StartCoroutine(waitThenCloseBar(.2f));
		accumulateAnimRunning = false;
	}
	
	
	// we don't need to tween the actual icons, just show/hide
	void showBar(bool closeOnClick = false)
	{
		// Marked open immediately. Closing clears the flag only after its tween time.
		barIsOpen = true;
		StartCoroutine(fadeIcons(true, .2f));

		// move the bar background back to the right
		countIconContainer.transform.localPositionTo(transitionTime, new Vector3(-255f + 370, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z));
		
		// move the meter back into position
		meter.transform.localPositionTo(transitionTime, openMeterPos);
		
		// scale the bar x size and its fill
		Go.to(bar.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", openBarScale));
		Go.to(barFill.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", openBarFillScale));
		
		//scale the bar highlight
		Go.to(barHighlight.GetComponent<tk2dTiledSprite>(), transitionTime, new GoTweenConfig().vector2Prop("dimensions", openBarHighlightDimensions));
		

		// The handler is attached only after transitionTime, so the press that opened the bar
		// cannot also close it.
		if(closeOnClick)
		{
			StartCoroutine(waitThenCall(transitionTime, delegate() {
				GetComponent<BaseButton>().ButtonPressedEvent += closingClick;
			}));
		}
	}
	
	void closingClick(BaseButton btn)
	{
		// Removes itself so each attachment closes the bar at most once.
		GetComponent<BaseButton>().ButtonPressedEvent -= closingClick;
		if(barIsOpen) StartCoroutine(waitThenCloseBar());
	}
	
	
	/// <summary>
	/// Slides the container 370 units left of wherever it currently is and starts the icon fade-out
	/// immediately.
	/// </summary>
	void hideBar()
	{
		// move the bar background back
		countIconContainer.transform.localPositionTo(transitionTime, new Vector3(countIconContainer.transform.localPosition.x-370, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z));
		
		// hide the count icons starting a bit early so the icons transition

		StartCoroutine(fadeIcons(false, 0));

		// Slightly shorter than the other tweens, so the meter finishes tucking away first.
		meter.transform.localPositionTo(transitionTime - .0125f, closedMeterPos);
		
		Go.to(bar.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", closedBarScale));
		Go.to(barFill.GetComponent<tk2dSlicedSprite>(), transitionTime, new GoTweenConfig().vector3Prop("scale", closedBarFillScale));
		Go.to(barHighlight.GetComponent<tk2dTiledSprite>(), transitionTime, new GoTweenConfig().vector2Prop("dimensions", closedBarHighlightDimensions));
	}
	
	/// <summary>
	/// barIsOpen stays true until the hide tween time has passed after the optional delay.
	/// </summary>
	IEnumerator waitThenCloseBar(float waitTime = 0)
	{
		yield return new WaitForSeconds(waitTime);
		hideBar();
		yield return new WaitForSeconds(transitionTime);
		barIsOpen = false;
	}
		
	/// <summary>
	/// Starts the fade as a separate coroutine and returns without waiting for it to end.
	/// </summary>
	private IEnumerator alphaToWithDelay(tk2dTextMesh target, float alpha, float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine(alphaTo(target, alpha, duration));
	}
	
	/// <summary>
	/// Alpha follows elapsed time / duration. Because the last loop step stays below the target,
	/// setTextAlpha sets it exactly at the end. With a zero duration, the loop is skipped.
	/// </summary>
	private IEnumerator alphaTo(tk2dTextMesh target, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = target.color.a;
		while(timer < duration)
		{
			target.color = new Color(target.color.r, target.color.g, target.color.b, Mathf.Lerp(startAlpha, alpha, timer/duration));
			target.Commit();
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		setTextAlpha(target, alpha);
	}
	
	void setTextAlpha(tk2dTextMesh target, float alpha)
	{
		target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
		target.Commit();
	}
	
	/// <summary>
	/// Build is needed after each colour change so the sprite and wedge meshes use the new colour.
	/// </summary>
	public void SetColor(Color color)
	{
		barFill.GetComponent<tk2dSlicedSprite>().color = color;
		barFill.GetComponent<tk2dSlicedSprite>().Build();
		meterWedge.color = color;
		meterWedge.Build();
	}
	
	/// <summary>
	/// fillDiff is measured once, so currentLerp reaches 1 after fillDiff / 0.5 seconds; a change
	/// from 0.4 to 0.6 takes 0.4 s. setMeterFill stores each step in currentMeterFill, so the lerp
	/// start moves every frame.
	/// </summary>
	IEnumerator meterFillTo(float fillAmount)
	{
		float fillDiff = Math.Abs(fillAmount - currentMeterFill);
		float currentLerp = 0f;
		float newFill = 0f;
		while(currentLerp < 1f){
			newFill = Mathf.Lerp(currentMeterFill, fillAmount, currentLerp);
			currentLerp += Time.deltaTime * meterFillRate / (fillDiff);
			setMeterFill(newFill);
			yield return null;
		}
		// Snaps to the exact target after the loop.
		setMeterFill(fillAmount);
	}
	
	void setMeterFill(float fillAmount)
	{
		// Maps the fraction onto 0–84 degrees and rotates the wedge to 228 plus half its angle. A
		// fill of 0.6 gives 50.4° and a z rotation of 253.2°.
		const float maxAngle = 84f;
		const float startAngle = 228f;
		float wedgeAngle = fillAmount * (maxAngle);
		meterWedge.angle = wedgeAngle;
		meterFill.transform.eulerAngles = new Vector3(0f, 0f, startAngle + wedgeAngle / 2f);
		meterWedge.Build();
		currentMeterFill = fillAmount;
	}
	
	/// <summary>
	/// A plain public method, separate from Unity's OnDestroy, so callers must invoke it explicitly
	/// to detach closingClick.
	/// </summary>
	public void Destroy()
	{
		GetComponent<BaseButton>().ButtonPressedEvent -= closingClick;
	}
	
	/// <summary>
	/// Lets showBar defer attaching closingClick without a dedicated coroutine.
	/// </summary>
	IEnumerator waitThenCall(float waitTime, Action callback)
	{
		yield return new WaitForSeconds(waitTime);
		callback();
	}
	#endregion
	

}
