/*
 * Drives one clickable gift box through its life: idle motion, a move and rumble before opening,
 * then the hand-off to the GiftBoxReward objects it holds. Pressing OpenButton only raises
 * GiftBoxClicked; other code then calls SetBoxToOpen and FinishOpeningBox, or OpenBox for both at
 * once, or RevealBox for a fake reward. The two opening phases meet through two flags. readyToOpen
 * is set by the set-to-open phase, and rewardReady is public and must be set true from outside,
 * because this class only ever clears it. The idle rotation and the idle shake each guard against
 * the other through IsRotating and IsShaking. Reset restores the transforms captured by
 * SetStartValues and clears every flag, so the box can be used again.
 */
using System.Collections;
using System;
using System.Diagnostics;
using UnityEngine;
using EvvaRel.Audio;

public class GiftBox : MonoBehaviour {
	public delegate void GiftBoxClickedHandler(GiftBox box);
	/// <summary>
	/// Starts with an empty delegate, so OpenBoxButtonPressed can raise it even when nothing is
	/// subscribed.
	/// </summary>
	public event GiftBoxClickedHandler GiftBoxClicked = delegate {};

	public enum GiftBoxTypes {
		BlackRibbon,
		PurpleRibbon,
		GoldRibbon,
	}

	/// <summary>
	/// Degrees per second that coResetRotationTo uses to turn an angle gap into a duration.
	/// </summary>
	protected const float ROTATION_RESET_SPEED = 540f;
	
	public GameObject Box;
	public tk2dSprite Alpha;
	
	[HideInInspector]
	public bool CanOpenGiftBox = true;
	
	[HideInInspector]
	GiftBoxReward _reward;
	public GiftBoxReward Reward {
		get {
			return _reward;
		} set {
			_reward = value;
		}
	}
	
	[HideInInspector]
	GiftBoxReward _fakeReward1;
	public GiftBoxReward FakeReward1 {
		get {
			return _fakeReward1;
		} set {
			_fakeReward1 = value;
		}
	}
	
	[HideInInspector]
	GiftBoxReward _fakeReward2;
	public GiftBoxReward FakeReward2 {
		get {
			return _fakeReward2;
		} set {
			_fakeReward2 = value;
		}
	}
	
	// ROTATE
	[TooltipAttribute("AutoRotate on Start, mutually exclusive with ShakePeriodicallyIfIdle")]
	[HeaderAttribute("Rotate Settings")]
	public bool AutoRotate = false;
	public Vector3 RotationAxis = Vector3.zero;
	
	protected Vector3 StartingRotation;
	protected Vector3 StartingScale;
	protected Vector3 StartingPosition;
	
	// SHAKE 
	[HeaderAttribute("Shake Settings")]
	[TooltipAttribute("Periodically Shake on Start, mutually exclusive with Autorotate")]
	public bool ShakePeriodicallyIfIdle =false;
	public int ShakesPerInterval = 7; 
	public float ShakeFrequency = 8f;
	public float ShakeRestPeriod = 2f;
	public float InitialShakeStartDelay = 0.0f;
	
	[TooltipAttribute("Use the objects starting rotation as the rotation to start shaking at")]
	public bool UseStartingPositionForShakeStartPosition = true;
	[TooltipAttribute("if UseStartingPositionForShakeStartPosition is false, use this one")]
	public Vector3 OverrideStartingShakeRotation = Vector3.zero;
	
	[TooltipAttribute("Please note that multiple axis is not supported, and only 1 axis will be chosen based on simple XYZ priority.")]
	public bool XAxisShake = false;
	public bool YAxisShake = true;
	public bool ZAxisShake = false;
	public float ShakeRangeInDegrees = 15f;
	
	protected bool IsShaking = false;
	protected bool IsRotating = false;
	
	//EFFECTS 
	
	[HeaderAttribute("Effects")]
	public GameObject OpenSpecialEffect = null;
	public GameObject RevealSpecialEffect = null;
	
	public GameObject IdleEffect;
	
	//OPENING
	[HeaderAttribute("Open Box Settings")]
	public bool ShakeBeforeOpening = false;
	public float OpenShakeIntervalTime = 0.025f;
	public float OpenShakeDegreeChange = 20;
	public float OpenShakeCount = 5;
	
	public bool MoveToScreenCenterBeforeOpening = true;
	public float ScaleMultiplierAfterMove = 1.0f;
	
	public bool MoveToPointBeforeOpening = false;
	public Vector3 OpenLocation;
	
	public AudioClip OpenSound;
	public AudioClip RumbleBeforeOpenSound;
	public AudioClip RevealSound;
	
	public Material BlackRibbonTexture;
	public Material GoldRibbonTexture;
	public Material PurpleRibbonTexture;
	
	public bool IsBoxHighlighted {get; protected set;}
	
	[HideInInspector]
	public bool rewardReady = true; // A change to the controller
	protected bool readyToOpen = false; // A state for the GiftBox
	
	public ScalingButton OpenButton;
	
	
	private GoTween scaleTween;
	private GoTween moveTween;

	void Start() {
		if(OpenSpecialEffect != null) {
			OpenSpecialEffect.SetActive(false);
		}
		
		if(IdleEffect != null) {
			IdleEffect.SetActive(false);
		}
		
		IsBoxHighlighted = false;
		// The Alpha overlay starts hidden at alpha 0; coSetBoxToOpen fades it in, and the finish
		// coroutines fade it out again.
		Alpha.gameObject.SetActive(false);
		Alpha.AlphaTo(0);
		rewardReady = false;
		readyToOpen = false;
		
		SetStartValues();
		
		if(OpenButton != null) {
			OpenButton.ButtonPressedEvent += OpenBoxButtonPressed;
		}
		
	}
	
	/// <summary>
	/// Reset restores exactly these values, so call this again if the box is placed somewhere new
	/// after Start.
	/// </summary>
	public void SetStartValues() {
		StartingRotation = Box.transform.localEulerAngles;
		StartingScale = Box.transform.localScale;
		StartingPosition = gameObject.transform.localPosition;
	}
	
	public void SetBoxType(GiftBoxTypes gbType) {
		// The ribbon material goes on the renderer of the child named "default", the same child
		// that coFadeBox fades.
		GameObject defaultGo = Box.transform.FindChild("default").gameObject;
		
		Material mat = null;
		
		switch(gbType) {
		
			case GiftBoxTypes.BlackRibbon:
				mat = BlackRibbonTexture;
				break;
			case GiftBoxTypes.GoldRibbon:
				mat = GoldRibbonTexture;
				break;
			case GiftBoxTypes.PurpleRibbon:
				mat = PurpleRibbonTexture;
				break;
		}
		
		
		defaultGo.GetComponent<Renderer>().material = mat;
	}
	
	public RewardFactory GetRewardFactory() {
		RewardFactory rewardFactory = null;
		
		rewardFactory = GetComponent<RewardFactory>();
		
		return rewardFactory;
	}
	
	/// <summary>
	/// When enabled, the idle effect and motion begin after a 0.1 s delay in coSetBoxActive. When
	/// disabled, they stop at once.
	/// </summary>
	public void SetBoxActive(bool active) {
		IsBoxHighlighted = active;
		
		if(OpenButton != null) {
			OpenButton.SetButtonEnabled(active);
		}
		
		
		if(active) {
			Box.gameObject.SetActive(true);
			StartCoroutine(coSetBoxActive());
		}
		else {
			StopRotation();
			StopShaking();
			
			if(IdleEffect != null) {
				IdleEffect.SetActive(false);
			}			
		}
	}
	
	
	protected IEnumerator coSetBoxActive() {
		yield return new WaitForSeconds(0.1f);
		
		if(IdleEffect != null) {
			IdleEffect.SetActive(true);
		}	
		
		// AutoRotate wins over ShakePeriodicallyIfIdle when both are set; the shake waits
		// InitialShakeStartDelay on top of the 0.1 s delay.
		if(AutoRotate) {
			StartRotation();
			
		}
		else if (ShakePeriodicallyIfIdle){
			yield return new WaitForSeconds(InitialShakeStartDelay);
			StartShaking();
		}
	}

	public void SetOpeningPoint(Vector3 openPoint) {
		MoveToPointBeforeOpening = true;
		OpenLocation = openPoint;
	}
	
	public void Reset() {
		StopShaking();
		StopRotation();
		
		// Runs after StopShaking, so the rotation reset that StopShaking starts is cancelled as
		// well; the rotation is then snapped directly to StartingRotation below.
		StopAllCoroutines();
		
		if(moveTween != null) {
			moveTween.destroy();
		}
		
		if(scaleTween != null) {
			scaleTween.destroy();
		}
		
		
		gameObject.transform.localPosition = StartingPosition;
		Box.transform.localEulerAngles = StartingRotation;
		Box.transform.localScale = StartingScale;
		// Only the real reward is cleared; FakeReward1 and FakeReward2 keep their references.
		Reward = null;
		
		Alpha.gameObject.SetActive(false);
		Alpha.AlphaTo(0);		
		
		if(IdleEffect != null) {
			IdleEffect.SetActive(false);
		}
		
		if(OpenSpecialEffect != null) {
			OpenSpecialEffect.SetActive(false);
		}
		
		IsBoxHighlighted = false;
		
		if(OpenButton != null) {
			OpenButton.SetButtonEnabled(false);
		}
		
		rewardReady = false;
		readyToOpen = false;
	}
	
	public void InitializeWithReward(GiftBoxReward reward) {
		Reward = reward;
		// The reward is parked inactive as a child, 240 units toward the camera on local z, until
		// ShowReward turns it on.
		Reward.transform.parent = transform;
		Reward.transform.localPosition = new Vector3(0, 0, -240f);
		Reward.transform.localScale = Vector3.one;
		Reward.gameObject.SetActive(false);
		
		// OpenButton becomes whatever ScalingButton sits on this same object, or null if there is
		// none.
		OpenButton = GetComponent<ScalingButton>();
	}
	
	public void AddFakeReward(GiftBoxReward reward) {
		reward.transform.parent = transform;
		reward.transform.localPosition = new Vector3(0, 0, -240f);
		reward.transform.localScale = Vector3.one* 1f;
		reward.gameObject.SetActive(false);
		
		// The first fake reward fills FakeReward1; every later call overwrites FakeReward2.
		if(FakeReward1 == null) {
			FakeReward1 = reward;
		}
		else {
			FakeReward2 = reward;
		}
	}
	
	#region general_actions
	
	[ContextMenu("StartRotation")]
	public void StartRotation() {
		if(IsShaking || IsRotating) {
			return;
		}
		
		IsRotating = true;	
		
		// Each rotation axis value is a spin speed, one per axis. The AutoRotate component lives
		// on Box, so StopRotation finds it there.
		AutoRotate rotation = Box.AddComponent<AutoRotate>();
		rotation.RotateSpeedX = RotationAxis.x;
		rotation.RotateSpeedY = RotationAxis.y;
		rotation.RotateSpeedZ = RotationAxis.z;
		
	}
	
	[ContextMenu("StopRotation")]
	public void StopRotation() {
		if(!IsRotating) {
			return;
		}
		
		AutoRotate rotation = Box.GetComponent<AutoRotate>();
		IsRotating = false;
	
		if(rotation != null)
			DestroyImmediate(rotation);
	}
	
	[ContextMenu("ResetRotationToStart")]
	public void ResetRotationToStart() {
		StartCoroutine(coResetRotationTo(this.StartingRotation));	
	}
	
	
	
	/// <summary>
	/// The duration comes from the largest single-axis gap. For example, going from (0, 90, 0) to
	/// (0, 0, 0) gives 90 / 540 ≈ 0.167 s. A zero gap returns at once without touching the
	/// rotation.
	/// </summary>
	protected IEnumerator coResetRotationTo(Vector3 EndRotation, GoEaseType easeType = GoEaseType.QuadOut) {
		Vector3 currentRot = Box.transform.localEulerAngles;
		Vector3 distance = currentRot - EndRotation;
		float maxDirection = Math.Abs(distance.x);
		if(maxDirection <  Math.Abs(distance.y)) {
			maxDirection = Math.Abs(distance.y);
		}
		
		if(maxDirection <  Math.Abs(distance.z)) {
			maxDirection = Math.Abs(distance.z);
		}
		
		float time = maxDirection/ROTATION_RESET_SPEED;
		
		if(time <= 0){
			yield break;
		}
		
		float deltaTime = 0f;
		while(deltaTime < time) {
		
			Box.transform.localRotation = Quaternion.Slerp(Quaternion.Euler(currentRot), Quaternion.Euler(EndRotation), deltaTime/time);			
			yield return null;
			deltaTime += Time.deltaTime;
		}	
		
		// Snaps to the exact target, because the last loop step stops short of a fraction of 1.
		Box.transform.localRotation = Quaternion.Euler(EndRotation);			
		
	}

	[ContextMenu("StartShaking")]
	public void StartShaking() {
		if(IsRotating || IsShaking) {
			return;
		}
		
		IsShaking = true;	
		// Started by name so that StopShaking can stop it with StopCoroutine("coShake").
		StartCoroutine("coShake");
	}
	
	[ContextMenu("StopShaking")]
	public void StopShaking(){
		//If we are stopping a shake before it completes the force stop, we should still revert to starting 
		if(!IsShaking) {
			return;
		}
		
		IsShaking = false;
		StopCoroutine("coShake");
		
		// If the game object isn't active, don't start a new coroutine since it won't actually run. We're done here!
		if (!gameObject.activeInHierarchy) {
			return;
		}
		
		if(UseStartingPositionForShakeStartPosition) {
			StartCoroutine(coResetRotationTo(StartingRotation));
		}
		else {
			StartCoroutine(coResetRotationTo(OverrideStartingShakeRotation));
		}
	}
	
	/// <summary>
	/// Endless loop that first returns to the shake start rotation. Each round plays the rumble
	/// sound and then ShakesPerInterval wiggles, and rests ShakeRestPeriod seconds between rounds.
	/// Only StopShaking or StopAllCoroutines ends it.
	/// </summary>
	protected virtual IEnumerator coShake() {
		if(UseStartingPositionForShakeStartPosition) {
			yield return StartCoroutine(coResetRotationTo(StartingRotation));				
		}
		else {
			yield return StartCoroutine(coResetRotationTo(OverrideStartingShakeRotation));				
		}
		
		float period = 1/ShakeFrequency;
		
		while(true) {
			// Play Rumble Sound Here
			if(RumbleBeforeOpenSound != null) {
				SoundManager.GetInstance().PlaySoundEffect(RumbleBeforeOpenSound, 0.1f);
			}
			
			
			for(int x = 0; x < ShakesPerInterval; x++) {
				Vector3 axisMask = Vector3.zero;
				// Only one axis is used, picked in X, Y, Z order; with none set the mask is zero
				// and the box does not move.
				if(XAxisShake) {
					axisMask = Vector3.right;
				}
				else if(YAxisShake) {
					axisMask = Vector3.up;
				}
				else if(ZAxisShake) {
					axisMask = Vector3.forward;
				}
				
				// Each wiggle goes +half, back, -half, back, each quarter taking period/4. With
				// ShakeFrequency 8 and a range of 15 degrees, that is ±7.5 degrees in 0.125 s per
				// wiggle, so 7 wiggles take 0.875 s.
				Vector3 distance = (axisMask)*(ShakeRangeInDegrees/2);
				
				float rotationDuration = period/4;
				
				yield return StartCoroutine(coRotateBoxBy(rotationDuration, distance));
				
				distance = (axisMask)*(-ShakeRangeInDegrees/2);
				yield return StartCoroutine(coRotateBoxBy(rotationDuration, distance));
				
				distance = (axisMask)*(-ShakeRangeInDegrees/2);
				yield return StartCoroutine(coRotateBoxBy(rotationDuration, distance));
				
				distance = (axisMask)*(ShakeRangeInDegrees/2);
				yield return StartCoroutine(coRotateBoxBy(rotationDuration, distance));
			}
			
			yield return new WaitForSeconds(ShakeRestPeriod);
		}
		
	}
	
	/// <summary>
	/// Moves linearly from the rotation captured at the start by distance in Euler degrees, then
	/// snaps to currentRot + distance. A zero time skips the loop and just jumps there.
	/// </summary>
	protected IEnumerator coRotateBoxBy(float time, Vector3 distance) {
		Vector3 currentRot = Box.transform.localEulerAngles;
					
		float deltaTime = 0f;
		while(deltaTime < time) {
			Vector3 rotation = Box.transform.localEulerAngles;
			rotation = currentRot + (deltaTime/time) * distance;
			
			Box.transform.localRotation = Quaternion.Euler(rotation);			
			deltaTime += Time.deltaTime;
			
			yield return null;
		}
		
		Box.transform.localRotation = Quaternion.Euler(currentRot + distance);
	}
	
	#endregion
	
	#region ButtonCalls
	
	public Coroutine FadeBox(float time) {
		return StartCoroutine(coFadeBox(time));
	}
	
	public void FadeBox(float time, Action finishedFadeCallback) {
		StartCoroutine(coFadeBox(time, finishedFadeCallback));
	}

	/// <summary>
	/// Lerps the shader's _Alpha from 1 to 0; with timeToFade 0.5, it is at 0.5 after 0.25 s. It
	/// then deactivates the whole gift box before calling the callback.
	/// </summary>
	protected IEnumerator coFadeBox(float timeToFade, Action finishedFadeCallback = null) {
		float deltaTime = 0f;
		GameObject renderObject = Box.transform.FindChild("default").gameObject;
		while(deltaTime < timeToFade) {
			renderObject.GetComponent<Renderer>().material.SetFloat("_Alpha", Mathf.Lerp(1f, 0f, deltaTime / timeToFade));
			yield return null;
			deltaTime += Time.deltaTime;
		}

		renderObject.GetComponent<Renderer>().material.SetFloat("_Alpha", 0f);
		gameObject.SetActive(false);

		if(finishedFadeCallback != null) {
			finishedFadeCallback();
		}
	}
	
	protected void OpenBoxButtonPressed(BaseButton but) {
		GiftBoxClicked(this);
	}
	
	public Coroutine RevealBox(int index) {
		return StartCoroutine(coRevealBox(index));
	}
	
	public Coroutine OpenBox() {
		return StartCoroutine(coOpenBox());
	}
	
	public void OpenBoxWithCallback(Action finishedCallback = null) {
		StartCoroutine(coOpenBox(finishedCallback));
	}
	
	public Coroutine SetBoxToOpen(bool rumbleIndefinitely = true) {
		return StartCoroutine(coSetBoxToOpen(rumbleIndefinitely));
	}
	
	public void SetBoxToOpenWithCallback(bool rumbleIndefinitely = true, Action finishedCallback = null) {
		StartCoroutine(coSetBoxToOpen(rumbleIndefinitely, finishedCallback));
	}
	
	public Coroutine FinishOpeningBox() {
		return StartCoroutine(coFinishOpeningBox());
	}
	
	public void FinishOpeningBoxWithCallback(Action finishedCallback = null){
		StartCoroutine(coFinishOpeningBox(finishedCallback));
	}
	
	/// <summary>
	/// Entry point of the opening sequence. It locks the view, disables the button, stops idle
	/// motion, resets the rotation and fades in Alpha. Unless isReveal is set, it then flies the
	/// box and rumbles. coFinishOpeningBox unlocks the view at its end; coFinishRevealingBox does
	/// not. This method defaults rumbleIndefinitely to false, while the SetBoxToOpen wrappers
	/// default it to true.
	/// </summary>
	public System.Collections.IEnumerator coSetBoxToOpen(bool rumbleIndefinitely = false, Action finishedCallback = null, bool isReveal = false) {
		
		
		
		EventManager.OnLockView(true);
		
		if(OpenButton != null) {
			OpenButton.SetButtonEnabled(false);
		}
		
		// Stop Effects & Sounds
		StopRotation();
		StopShaking();
		
		// Reset Rotation
		if(UseStartingPositionForShakeStartPosition) {
			yield return StartCoroutine(coResetRotationTo(StartingRotation));				
		}
		else {
			yield return StartCoroutine(coResetRotationTo(OverrideStartingShakeRotation));				
		}
		
		
		if(Alpha != null) {
			Alpha.gameObject.SetActive(true);
			// Not awaited, so the 0.3 s overlay fade runs alongside the move below.
			StartCoroutine(Alpha.AlphaTweenTo(1, 0.3f));
		}
		
		
		
		
		// Move Box
		if(!isReveal) {
			if(MoveToScreenCenterBeforeOpening) {
				// The scale is uniform and based on the box's current x scale; with a multiplier
				// of 1.5 and a scale of 2, the box flies to scale 3.
				float scale = ScaleMultiplierAfterMove * Box.transform.localScale.x;	
				yield return FlyBoxToScreenCenter(0.4f, scale);
			}
			else if(MoveToPointBeforeOpening) {
				float scale = ScaleMultiplierAfterMove * Box.transform.localScale.x;		
				yield return FlyBoxToPoint(0.4f, OpenLocation, scale);
			}	
		}
		
		// Rumble
		if(ShakeBeforeOpening && !isReveal) {
			// With rumbleIndefinitely true the shake never ends, so it goes on while the box opens;
			// readyToOpen is set from inside it once a full round has played.
			if(rumbleIndefinitely) {
				StartCoroutine(coOpeningShake(true));
				while(!readyToOpen) {
					yield return null;
				}
			}
			else {
				yield return StartCoroutine(coOpeningShake(false));
				readyToOpen = true;
			}
		}
		else {
			readyToOpen = true;
		}

		if(finishedCallback != null) {
			finishedCallback();
		}
	}
	
	/// <summary>
	/// Waits for both readiness flags. Index 1 reveals FakeReward1, and any other index reveals
	/// FakeReward2. It hides the box mesh before the reveal and fades Alpha out over 0.3 s
	/// afterwards.
	/// </summary>
	public System.Collections.IEnumerator coFinishRevealingBox(int index, Action finishedCallback = null) {
		while(!readyToOpen || !rewardReady) {
            yield return null;
        }
		
		// Play Reveal Effects
		if(RevealSpecialEffect != null) {
			RevealSpecialEffect.SetActive(true);
		}
		
		if(IdleEffect != null) {
			IdleEffect.SetActive(false);
		}
		
		
		if(RevealSound != null) {
			SoundManager.GetInstance().PlaySoundEffect(RevealSound);
		}
		
		// Reveal Reward
		this.Box.SetActive(false);
		
		if(index == 1) {
			yield return FakeReward1.Reveal();
		}
		else {
			yield return FakeReward2.Reveal();
		}
		
		if(Alpha != null) {
			yield return StartCoroutine(Alpha.AlphaTweenTo(0, 0.3f));
			Alpha.gameObject.SetActive(false);		
		}
	
		if(finishedCallback != null) {
			finishedCallback();
		}
	}
	
	
	/// <summary>
	/// Waits for both readiness flags, then plays the open sound and effect, hides the box mesh and
	/// waits for the real Reward to show with its doober. It fades the overlay and runs the
	/// callback, then releases the view lock that coSetBoxToOpen took.
	/// </summary>
	public System.Collections.IEnumerator coFinishOpeningBox(Action finishedCallback = null) {
		while(!readyToOpen || !rewardReady) {
            yield return null;
        }
		
		
		if (OpenSound != null) {
			SoundManager.GetInstance().PlaySoundEffect(OpenSound);
		} else {
			Trace.TraceWarning("OpenSound is Missing!");
		}
		
		if(OpenSpecialEffect != null) {
			OpenSpecialEffect.SetActive(true);
		}
		
		if(IdleEffect != null) {
			IdleEffect.SetActive(false);
		}
		
		// Reveal Reward
		this.Box.SetActive(false);
		yield return Reward.ShowReward(true);
		
		if(Alpha != null) {
			yield return StartCoroutine(Alpha.AlphaTweenTo(0, 0.3f));
			Alpha.gameObject.SetActive(false);		
		}
	
		if(finishedCallback != null) {
			finishedCallback();
		}
		
		EventManager.OnUnlockView();
	}
	
	public void StopEffects() {
		// Runs the set-to-open steps with isReveal true, so the box stops, resets its rotation and
		// shows the overlay, but never moves or rumbles.
		StartCoroutine(coSetBoxToOpen(false, null, true));
	}
	
	protected IEnumerator coRevealBox(int index, Action finishedCallback = null)
	{
		// Staggers the reveals: index 1 starts after 0.75 s, and any index above 1 starts after
		// 1.25 s.
		yield return new WaitForSeconds(0.75f);
		
		if(index >1) {
			yield return new WaitForSeconds(0.5f);
		}
		
		yield return StartCoroutine(coFinishRevealingBox(index, finishedCallback));
	}
	
	protected IEnumerator coOpenBox(Action finishedCallback = null)
	{
		// Uses the coroutine default rumbleIndefinitely = false, so any rumble here runs to
		// completion before the finish step.
		yield return StartCoroutine(coSetBoxToOpen());
		
		yield return StartCoroutine(coFinishOpeningBox(finishedCallback));
	}
	
	/// <summary>
	/// Each pass rocks the box on a randomly picked axis by ±OpenShakeDegreeChange, using four
	/// steps of OpenShakeIntervalTime each.
	/// </summary>
	protected IEnumerator coOpeningShake(bool shakeIndefinitely = false) {
		if(RumbleBeforeOpenSound != null) {
			SoundManager.GetInstance().PlaySoundEffect(RumbleBeforeOpenSound, 0.1f);
		}
		
		for(int x = 0; x < OpenShakeCount; x++) {
			int lastRandom = -1;
			int random = -1;
			while(random == lastRandom) {
				random = UnityEngine.Random.Range(0, 2);
			}
			
			Vector3 axisMask = Vector3.right;
			switch(random){
				case 0:
					axisMask = Vector3.right;
					break;
				case 1:
					axisMask = Vector3.up;
					break;
				case 2:
					axisMask = Vector3.forward;
					break;	
			}
			
			
			Vector3 distance = (axisMask)*(OpenShakeDegreeChange);
			yield return StartCoroutine(coRotateBoxBy(OpenShakeIntervalTime, distance));
			distance = (axisMask)*(-OpenShakeDegreeChange);
			yield return StartCoroutine(coRotateBoxBy(OpenShakeIntervalTime, distance));
			
			distance = (axisMask)*(-OpenShakeDegreeChange);
			yield return StartCoroutine(coRotateBoxBy(OpenShakeIntervalTime, distance));
			
			distance = (axisMask)*(OpenShakeDegreeChange);
			yield return StartCoroutine(coRotateBoxBy(OpenShakeIntervalTime, distance));
			
			
			// Continue shaking until ready
			if((shakeIndefinitely && x == OpenShakeCount - 1) || !rewardReady) {
				x = 0;
				
				if(shakeIndefinitely) {
					readyToOpen = true;
				}
			}
		}
		
	}
	
	public Coroutine FlyBoxToScreenCenter(float time, float finalScale) {
		return StartCoroutine(coFlyBoxToPoint(time, ScreenUtils.ScreenCenterPosition, finalScale));
	}
	
	public void FlyBoxToScreenCenter(float time, float finalScale, Action finishedCallback) {
		StartCoroutine(coFlyBoxToPoint(time, ScreenUtils.ScreenCenterPosition, finalScale, finishedCallback));
	}
	
	public Coroutine FlyBoxToPoint(float time, Vector3 globalPosition, float finalScale) {
		return StartCoroutine(coFlyBoxToPoint(time, globalPosition, finalScale));
	}
	
	public void FlyBoxToPoint(float time, Vector3 globalPosition, float finalScale, Action finishedCallback) {
		StartCoroutine(coFlyBoxToPoint(time, globalPosition, finalScale, finishedCallback));
	}
	
	/// <summary>
	/// Keeps this object's own z and flies only in x and y. The scale tween acts on Box and the
	/// move tween on this transform, both linear over the same time. Only the move is awaited; the
	/// tween fields are then cleared so that Reset does not destroy finished tweens.
	/// </summary>
	protected virtual IEnumerator coFlyBoxToPoint(float time, Vector3 globalPosition, float finalScale, Action finishedCallback = null) {
		StopShaking();
		StopRotation();
		
		Vector3 newGlobalPosition = new Vector3(globalPosition.x, globalPosition.y, this.transform.position.z);
		this.scaleTween = Box.transform.scaleTo(time, finalScale);
		scaleTween.easeType = GoEaseType.Linear;
		this.moveTween = transform.positionTo(time, newGlobalPosition);
		moveTween.easeType = GoEaseType.Linear;
			
		yield return StartCoroutine(moveTween.waitForCompletion());
		
		moveTween = null;
		scaleTween = null;

		if(finishedCallback != null) {
			finishedCallback();
		}
	}
	#endregion
}
