using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Analytics;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Base for wheel bonus screens. Subclasses supply the game name, the largest-value wedge index and
/// the server spin request.
/// </summary>
public abstract class WheelBonusSubView : SubViewController
{
	private const float OFFSET_X = -140f;
	private const float OFFSET_Y = 110f;
	private	const float MIN_SPIN_TIME = 2.0f;
	private const int WHEEL_SPIN_TRACKING_EVENT = 379;
	
	protected bool isReadyToSpin          = true;
	protected bool isWheelUpdateRequired;

	protected SpinButtonBase spinButton;		

	protected float spinStartTime;
	
	protected bool isReadyToExit;
	
	public WheelBonusCore wheelCore;
		
	protected abstract int GetLargestValueIndex();

	protected abstract string GameName();

	protected abstract void SendSpinRequestToServer();
	
	// Prepares Main VIew for display
	// For base, this will simply add the content to the views objects. Specializations
	// Should override this with their own implementations, typically setting up
	// any "dynamic" asset and custom visuals.		
	public IEnumerator Base_WheelBonusSubView_PrepareView()
	{
		// The wheel must be fully built before it is reparented and added to viewObjects.
		// BuildGameView then runs with the wheel in place, and the base view preparation runs
		// last.
		yield return StartCoroutine(wheelCore.BuildWheel());

		wheelCore.transform.parent = transform;
		viewObjects.Add(wheelCore.gameObject);
							
		yield return StartCoroutine(BuildGameView());
		yield return StartCoroutine(Base_ViewController_PrepareView());
	}
	
	public override IEnumerator PrepareView()
	{
		yield return StartCoroutine(Base_WheelBonusSubView_PrepareView());
	}
	
	public override void OnViewWillAppear()
	{
		// Locks the view and suppresses popups before the wheel appears.
		EventManager.OnLockView(true);
		EventManager.OnSuppressPopup(true);
	}
	
	public IEnumerator Base_WheelBonusSubView_PlayOpeningAnimation()
	{		
		// Not yielded, so the HUD items animate in parallel with the base opening animation.
		StartCoroutine(ShowSubViewHUDItems());
		
		// Run any base class animation first		
		yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
						
		// The button stays disabled from creation until the opening animation has finished.
		EnableSpinButton(true);
	}	
		
	// Opens the Main View	
	public override IEnumerator PlayOpeningAnimation()
	{ 				
		// Insert any specialized opening animations here and just call
		// the Base_PlayOpeningAnimation to handle the randomized visibility
		// of the HUD items.
		// The access point to creating randomly timed animations for the HUD
		// items is by configuring SubViewHUDItems in the Unity Editor for
		// sub views.  @see SubViewController::AnimateInHUD();
		
		yield return StartCoroutine(Base_WheelBonusSubView_PlayOpeningAnimation());
	}
	
	public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
	{
		// Only the header bar, chips, loyalty and level items stay visible; every other type is
		// hidden.
		bool bVisible = false;
		
		switch (type)
		{			
			case MainViewHUDItem.Type.HEADERBAR:
			case MainViewHUDItem.Type.CHIPS:
			case MainViewHUDItem.Type.LOYALTY:
			case MainViewHUDItem.Type.LEVEL:								 								
			{
				bVisible = true;
				break;
			}
		}
		
		return bVisible;
	}	
	
	// Called by PrepareView VIRTUALLY so that inherited classes
	// can do whatever prep they need to do before building game.
	// By default, does nothing.
	protected IEnumerator Base_WheelBonusSubView_BuildGameView()
	{
		yield return null;
	}
	
	protected virtual IEnumerator BuildGameView()
	{
		yield return StartCoroutine(Base_WheelBonusSubView_BuildGameView());
	}
	

	/// <summary>
	/// The default offsets equal OFFSET_X and OFFSET_Y. The button starts disabled.
	/// </summary>
	protected GameObject CreateSpinButton(GameObject prefab, NinePointAnchor.Location location = NinePointAnchor.Location.LowerCenter, float xOffset=OFFSET_X, float yOffset=OFFSET_Y)
	{
		GameObject spinBtn = InstantiateAndAnchorPrefab(prefab, location, new Vector3(xOffset, yOffset, -150f));
		spinButton = spinBtn.GetComponent<SpinButtonBase>();
		spinButton.ButtonPressedEvent += delegate{ SpinButtonPressed(); };
		viewObjects.Add(spinBtn);		
		EnableSpinButton(false);
		return spinBtn;
	}
	
	protected virtual void callAddGlowEffect(GameObject spinGO)
	{
		EffectsManager.GetInstance().AddGlowEffectToButton(spinGO, "main",
			"prefabs/widgets/SpinButtonIdleEffect");
	}
	
	public virtual void SpinButtonPressed()
	{
		// Disabled first so repeated presses cannot start another spin. One analytics event is
		// sent per accepted press.
		EnableSpinButton(false);
		EffectsManager.GetInstance().ClearWheelEffects();

		SoundManager.GetInstance().PlaySoundEffect("main", 
			SoundList.SFX_bonuswheel_spin_buttonclick,0.5f,0f,false);
		SendBISpinEvent();
	}
	
	protected void EnableSpinButton(bool isEnabled)
	{
		if (spinButton != null)
		{
			spinButton.SetButtonEnabled(isEnabled);
		}
	}

	protected virtual IEnumerator StopWheelAtIndex(int wheelIndex, Action completionCallback)
	{				
		// Wait at least two seconds if needed
		float spinTimeToElapsed = Time.time - spinStartTime;		
		// Measured from spinStartTime. If the spin started 0.8s ago, this waits 1.2s; past 2s,
		// there is no wait.
		if (spinTimeToElapsed < MIN_SPIN_TIME)
		{
			yield return new WaitForSeconds(MIN_SPIN_TIME - spinTimeToElapsed);
		}
		
		yield return StartCoroutine(wheelCore.StopSpinAtWedgeIndex(wheelIndex));
		// Wheel has stopped now, wait a bit before continuing
		yield return new WaitForSeconds(0.5f);
		
		// Marked stopped only after the 0.5s pause, and the optional callback runs after that.
		wheelCore.SetStatusStopped();
		
		if (completionCallback != null)
		{
			completionCallback();
		}
	}	
	
	public override void Update()
	{
		base.Update();
		
		// Once exit is allowed, any left click or tap anywhere exits.
		if (isReadyToExit && Input.GetMouseButtonDown(0))
		{
			Exit();
			
			// Extra push at the end to make sure that nothing is still floating around.
			StartCoroutine(EffectsManager.GetInstance().coClearAllEffects());
		}
	}
	
	/// <summary>
	/// Does nothing here; subclasses override it to leave the screen.
	/// </summary>
	protected virtual void Exit()
	{		
	}
	
	protected override bool OnBackButtonPressed()
	{
		return true;
	}

	protected void SendBISpinEvent()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// st2 carries the game name and st3 marks the source as the wheel.
		parameters.Add("st2", GameName());
		parameters.Add("st3", "Wheel");
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent((TrackingCommon)WHEEL_SPIN_TRACKING_EVENT),
			parameters, null);
	}
}
