/*
 * Drives a slide-out accumulator panel: a meter and a bar that tween between a closed and an open
 * layout when the panel's button is pressed, plus a radial meter fill that animates toward clamped
 * fill amounts. Init needs accumulatorObject to already point at the built prefab; it caches the
 * child objects, snaps everything to the closed layout and hooks the button press. Presses go
 * through HandleAccumulatorPressed to ShowBar or WaitThenCloseBar, which share the barIsOpen and
 * barInTransition flags so only one transition runs at a time. Both directions end in
 * TweenMeterToOpenPosition, which moves and scales the parts and fades the description text, and
 * Clear destroys whatever was registered in objectsToClear.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using static GameEngine2.GameEvents;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class BaseAccumulatorStrategy : AAccumulatorStrategy
	{
		#region Protected Variables
		protected GameObject accumulatorObject;
		protected GameObject meterObject;
		protected GameObject barObject;
		protected GameObject roundelObject;
		protected GameObject barFillObject;
		protected GameObject barCountFillObject;
		protected GameObject barShadowObject;
		protected GameObject meterFillObject;
		protected WheelWedge meterWedgeObject;
		protected GameObject descriptionTextObject;
		protected int currentAccumulation = 0;
		/// <summary>
		/// Last fill drawn by SetMeterFillAmount, already clamped; SetMeterFillToAmount starts its
		/// animation from this value.
		/// </summary>
		protected float currentMeterFill = 0.0f;
		/// <summary>
		/// While true, ShowBar returns without opening the bar.
		/// </summary>
		protected bool barLocked = false;
		protected bool barIsOpen = false;
		/// <summary>
		/// Raised for the whole length of a show or hide so that presses arriving mid-animation are
		/// ignored.
		/// </summary>
		protected bool barInTransition = false;
		/// <summary>
		/// Set by Lock and cleared by Unlock; while set, button presses are dropped before any bar
		/// logic runs.
		/// </summary>
		protected bool accumulatorLocked = false;
		/// <summary>
		/// Open-state sprite scales, which Init fixes at Vector3.one.
		/// </summary>
		protected Vector3 openBarScale;
		protected Vector3 openBarFillScale;
		protected Vector3 openBarCountFillScale;
		protected Vector3 openBarShadowScale;
		/// <summary>
		/// Meter and description text positions for each state, computed once in Init as the prefab
		/// position plus the matching offset.
		/// </summary>
		protected Vector3 openMeterPosition;
		protected Vector3 closedMeterPosition;
		protected Vector3 openDescriptionTextPosition;
		protected Vector3 closedDescriptionTextPosition;
		/// <summary>
		/// Objects that Clear destroys; subclasses such as ChallengeAccumulatorStrategy add the
		/// prefabs they build here.
		/// </summary>
		protected List<GameObject> objectsToClear = new List<GameObject>();
		//effect handling
		protected List<ParticleSystem> effects = new List<ParticleSystem>();
		//Positioning
		protected AttachToAnchorStrategy attachToAnchorStrategy;
		#endregion
		
		#region Public Accessors
		// Bundle name for content management
		protected string bundleName = "main";
		public override string BundleName
		{
			get{ return bundleName; }
			set{ bundleName = value; }
		}
		protected String hideBarSoundName = "SFX_settings_button_toggle";
		public override string HideBarSoundName
		{
			get{ return hideBarSoundName; }
			set{ hideBarSoundName = value; }
		}
		protected float transitionTime = 0.25f;
		public override float TransitionTime
		{
			get{ return transitionTime; }
			set{ transitionTime = value; }
		}
		
		// Positional offsets to account for various screen sizes.
		protected Vector3 openMeterPositionOffset = Vector3.zero;
		public override Vector3 OpenMeterPositionOffset
		{
			get{ return openMeterPositionOffset; }
			set{ openMeterPositionOffset = value; }
		}
		/// <summary>
		/// When closed, the meter sits 498 units left of its prefab position and the text 370 units
		/// left; the open offsets default to zero, so the open layout is the prefab layout.
		/// </summary>
		protected Vector3 closedMeterPositionOffset = new Vector3( -498.0f , 0.0f , 0.0f );
		public override Vector3 ClosedMeterPositionOffset
		{
			get{ return closedMeterPositionOffset; }
			set{ closedMeterPositionOffset = value; }
		}
		protected Vector3 openDescriptionTextPositionOffset = Vector3.zero;
		public override Vector3 OpenDescriptionTextPositionOffset
		{
			get{ return openDescriptionTextPositionOffset; }
			set{ openDescriptionTextPositionOffset = value; }
		}
		protected Vector3 closedDescriptionTextPositionOffset = new Vector3( -370.0f , 0.0f , 0.0f );
		public override Vector3 ClosedDescriptionTextPositionOffset
		{
			get{ return closedDescriptionTextPositionOffset; }
			set{ closedDescriptionTextPositionOffset = value; }
		}
		
		// Various closed scales for the different aspects of the bar.
		protected Vector3 closedBarScale = new Vector3( 0.0f , 1 , 1 );
		public override Vector3 ClosedBarScale
		{
			get{ return closedBarScale; }
			set{ closedBarScale = value; }
		}
		protected Vector3 closedBarFillScale = new Vector3( 0.0f , 1 , 1 );
		public override Vector3 ClosedBarFillScale
		{
			get{ return closedBarFillScale; }
			set{ closedBarFillScale = value; }
		}
		protected Vector3 closedBarCountFillScale = new Vector3( 0.0f , 1 , 1 );
		public override Vector3 ClosedBarCountFillScale
		{
			get{ return closedBarCountFillScale; }
			set{ closedBarCountFillScale = value; }
		}
		protected Vector3 closedBarShadowScale = new Vector3( 0.0f , 1 , 1 );
		public override Vector3 ClosedBarShadowScale
		{
			get{ return closedBarShadowScale; }
			set{ closedBarShadowScale = value; }
		}
		
		// Final piece of panel animation.
		protected Vector3  accumulationIconOffSet = new Vector3( - 11.8f , 19.5f , -8.0f );
		public override Vector3 AccumulationIconOffSet
		{
			get{ return accumulationIconOffSet; }
			set{ accumulationIconOffSet = value; }
		}

		protected int accumulationTotal = 10;
		public override int AccumulationTotal
		{
			get{ return accumulationTotal; }
			set{ accumulationTotal = value; }
		}
		
		// The rate at which the meter fills when the accumulator progresses.
		protected float meterFillRate = 0.5f;
		public override float MeterFillRate
		{
			get{ return meterFillRate; }
			set{ meterFillRate = value; }
		}

		//Used to position on screen
		public override AttachToAnchorStrategy AttachToAnchorStrategy
		{
			get{ return attachToAnchorStrategy; }
			set{ attachToAnchorStrategy = value; }
		}
		
		#endregion
		
		#region Public Methods
		public BaseAccumulatorStrategy()
		{
			
		}
		// Implementation of AAccumulatorStrategy
		
		/// <summary>
		/// Initializes the accumulator strategy
		/// </summary>
		/// <returns>null.</returns>
		public override IEnumerator Init()
		{
			currentAccumulation = 0;
			SetAccumulatorObjectReferences();
			// Get the original scales of the following game objects as they are set in the prefab.  We will use them later on.
			tk2dSlicedSprite barSprite = barObject.GetComponent<tk2dSlicedSprite>();
			tk2dSlicedSprite barFillSprite = barFillObject.GetComponent<tk2dSlicedSprite>();
			tk2dSlicedSprite barCountFillSprite = barCountFillObject.GetComponent<tk2dSlicedSprite>();
			tk2dSlicedSprite barShadowSprite = barShadowObject.GetComponent<tk2dSlicedSprite>();
			// The open scales are set to unit scale rather than taken from the sprites, so opening
			// always tweens every bar sprite to scale one.
			openBarScale = Vector3.one;
			openBarFillScale = Vector3.one;
			openBarCountFillScale = Vector3.one;
			openBarShadowScale = Vector3.one;
			
			// Now we need to set the game objects to their pristine closed state.
			barSprite.scale = ClosedBarScale;
			barFillSprite.scale = ClosedBarFillScale;
			barCountFillSprite.scale = ClosedBarCountFillScale;
			barShadowSprite.scale = ClosedBarShadowScale;
			// Positions derive from the prefab's current local position, so Init should run once;
			// a second call would add the offsets to the already closed position.
			openMeterPosition = meterObject.transform.localPosition + OpenMeterPositionOffset;
			closedMeterPosition = meterObject.transform.localPosition + ClosedMeterPositionOffset;
			meterObject.transform.localPosition = closedMeterPosition;
			openDescriptionTextPosition = descriptionTextObject.transform.localPosition + OpenDescriptionTextPositionOffset;
			closedDescriptionTextPosition = descriptionTextObject.transform.localPosition + ClosedDescriptionTextPositionOffset;
			descriptionTextObject.transform.localPosition = closedDescriptionTextPosition;
			// The text starts fully transparent and only becomes visible when ShowBar fades it in.
			SetTextAlpha( descriptionTextObject.GetComponent<tk2dTextMesh>() , 0.0f );
			
			// The press is hooked only after the references and closed layout are in place.
			RegisteredAccumulatorPressed();
			
			yield return null;
		}
		
		protected virtual IEnumerator ShowBar()
		{
			// Ignored while open, mid-transition or locked, so repeated presses cannot stack
			// tweens.
			if( ( barIsOpen ) || ( barInTransition ) || ( barLocked ) )
			{
				yield break;
			}
			barInTransition = true;
			
			// The vector is (target alpha, fade duration, fade delay): with the default 0.25 s the
			// text fades to 1 over 0.1 s, starting 0.15 s into the slide.
			TweenMeterToOpenPosition( TransitionTime , new Vector3( 1 , TransitionTime * 0.4f , TransitionTime * 0.6f ) , true );
			
			// The flags change only after the full transition time, so the bar counts as open once
			// the tweens have had time to finish.
			yield return new WaitForSeconds( TransitionTime );
			barIsOpen = true;
			barInTransition = false;
		}
		
		protected virtual void HideBar()
		{
			// The meter tweens over 0.95 of the transition, and the text fades to 0 over 0.1 of it
			// after a 0.6 delay (0.025 s after 0.15 s by default); the caller owns barInTransition
			// and barIsOpen.
			TweenMeterToOpenPosition( TransitionTime * 0.95f , new Vector3( 0.0f , TransitionTime * 0.1f , TransitionTime * 0.6f ) , false );
		}

		public virtual void Lock()
		{
			accumulatorLocked = true;
		}
		
		public virtual void Unlock()
		{
			accumulatorLocked = false;
		}
		
		protected virtual void SetAccumulatorObjectReferences()
		{
			// Children are found by fixed names; Transform.Find returns null for a missing child
			// and the .gameObject access then throws, so the prefab must contain each of them.
			barObject = accumulatorObject.transform.Find ("AccumBar").gameObject;
			meterObject = accumulatorObject.transform.Find("AccumMeter").gameObject;
			
			barFillObject = barObject.transform.Find("Accum_frame_fill").gameObject;
			barCountFillObject = barObject.transform.Find("Accum_frame_countbar").gameObject;
			barShadowObject = barObject.transform.Find("Accum_frame_shadow").gameObject;
			meterFillObject = meterObject.transform.Find("AccumMeterFill").gameObject;
			meterWedgeObject = meterFillObject.GetComponent<WheelWedge>();
			// The description text lives under the bar, not the meter.
			descriptionTextObject = barObject.transform.Find("Accum_desc_text").gameObject;
		}
		
		/// <summary>
		/// Opens the bar when closed and closes it at once when open; does nothing mid-transition
		/// or when locked.
		/// </summary>
		protected virtual void HandleAccumulatorPressed( BaseButton button )
		{
			if( accumulatorLocked )
			{
				return;
			}
			
			if( false == barInTransition )
			{
				if( true == barIsOpen )
				{
					StartCoroutine( WaitThenCloseBar( 0.0f ) );
				}
				else
				{
					StartCoroutine( ShowBar() );
				}
			}
		}
		
		protected IEnumerator WaitThenCloseBar( float waitTime = 0.0f )
		{
			// barInTransition is raised before the wait so a press during the delay is ignored,
			// and both flags clear only after HideBar's tweens have had transitionTime to run.
			if( ( barInTransition ) || ( false == barIsOpen ) )
			{
				yield break;
			}
			barInTransition = true;
			yield return new WaitForSeconds( waitTime );
			
			HideBar();
			
			yield return new WaitForSeconds( transitionTime );
			barIsOpen = false;
			barInTransition = false;
		}
		
		protected void SetMeterFillAmount( float fillAmount )
		{
			fillAmount = ClampFillAmount( fillAmount );
			// The wedge spans 84 degrees at full fill and is rotated to 228 plus half its angle,
			// e.g. 0.5 gives a 42 degree wedge rotated to 249.
			float fillAngle = 84.0f * fillAmount;
			meterWedgeObject.angle = fillAngle;
			meterFillObject.transform.eulerAngles = new Vector3( 0.0f , 0.0f , 228.0f + fillAngle / 2.0f );
			meterWedgeObject.Build();
			currentMeterFill = fillAmount;
		}
		
		/// <summary>
		/// Always call this function to ensure meter max and min aren't broken.
		/// </summary>
		protected IEnumerator SetMeterFillToAmount( float fillAmount )
		{
			fillAmount = ClampFillAmount( fillAmount );
			// fillDiff sets the speed so any distance takes fillDiff / MeterFillRate seconds; when
			// it is zero the step is infinite and the loop ends after one frame.
			float fillDiff = Math.Abs( fillAmount - currentMeterFill );
			float currentLerp = 0.0f;
			float newFill = 0.0f;
			while( currentLerp < 1  )
			{
				// Each frame lerps from currentMeterFill, which SetMeterFillAmount has just
				// updated, so the start point moves with the meter rather than staying at the
				// original fill.
				newFill = Mathf.Lerp( currentMeterFill , fillAmount , currentLerp );
				currentLerp += ( Time.deltaTime * MeterFillRate / fillDiff );
				SetMeterFillAmount( newFill );
				yield return null;
			}
			// The last value drawn in the loop was computed before currentLerp reached 1, so the
			// exact target is set here.
			SetMeterFillAmount( fillAmount );
		}
		
		protected void SetColor(Color barColor, Color wedgeColor)
		{
			barFillObject.GetComponent<tk2dSlicedSprite>().color = barColor;
			barFillObject.GetComponent<tk2dSlicedSprite>().Build();
			meterWedgeObject.color = wedgeColor;
			meterWedgeObject.Build();
		}
		
		
		protected void SetDescriptionText( string description )
		{
			// Does nothing if the text object or its tk2dTextMesh is absent.
			if( ( descriptionTextObject != null ) && (bool)( descriptionTextObject.GetComponent<tk2dTextMesh>() ) )
			{
				tk2dTextMeshUtils.SetText( descriptionTextObject.GetComponent<tk2dTextMesh>() , description );
			}
		}
		
		
		protected void SetTextAlpha( tk2dTextMesh target , float alpha )
		{
			// Keeps the RGB channels and replaces only alpha; Commit pushes the change to the
			// mesh.
			target.color = new Color( target.color.r , target.color.g , target.color.b , alpha );
			target.Commit();
		}
		
		protected void ToggleBarEffects( bool activate )
		{
			// Turns emission on or off for every registered particle system; an empty list does
			// nothing.
			effects.ForEach( delegate( ParticleSystem e ) 
			                {
				ParticleSystem.EmissionModule e_module = e.emission;
				e_module.enabled = activate;
			} 
			               );
		}
		
		protected IEnumerator AlphaToValue( tk2dTextMesh target , float alpha , float duration , float delay = 0.0f )
		{
			float timer = 0;
			// The fade starts from the alpha the text has when the coroutine begins, before the
			// delay; a zero duration skips the loop and sets the final alpha directly.
			float startAlpha = target.color.a;
			
			yield return new WaitForSeconds( delay );
			
			// The null checks end the fade quietly if the text object is destroyed meanwhile.
			while( ( timer < duration ) && ( null != target ) )
			{
				
				target.color = new Color( target.color.r , target.color.g , target.color.b , Mathf.Lerp( startAlpha , alpha , ( timer / duration ) ) );
				target.Commit();
				
				timer += Time.deltaTime;
				
				yield return new WaitForEndOfFrame();
			}
			if( null != target )
			{
				SetTextAlpha( target , alpha );
			}
			
			yield break;
		}
		
		protected void TweenMeterToOpenPosition( float meterTweenDuration , Vector3 textAlphaDelay , bool isOpen )
		{
			// The toggle sound is sent as a sound event for both directions; a null name silences
			// it.
			if (HideBarSoundName != null)
				{
					var soundEventData = new SoundEventData();
					soundEventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
					soundEventData.SoundName = HideBarSoundName;
					GE2GameManager.GetInstance().Events.DispatchEvent( CoreEvents.SOUND_EVENT , soundEventData );
				}
			// isOpen picks every target; the meter and bar sprites use meterTweenDuration while
			// the text moves over TransitionTime.
			meterObject.transform.localPositionTo( meterTweenDuration , isOpen ? openMeterPosition : closedMeterPosition , false );
			Go.to( barObject.GetComponent<tk2dSlicedSprite>() , meterTweenDuration , new GoTweenConfig().vector3Prop( "scale" , isOpen ? openBarScale : ClosedBarScale ) );
			Go.to( barFillObject.GetComponent<tk2dSlicedSprite>() , meterTweenDuration , new GoTweenConfig().vector3Prop( "scale" , isOpen ? openBarFillScale : ClosedBarFillScale ) );
			Go.to( barCountFillObject.GetComponent<tk2dSlicedSprite>() , meterTweenDuration , new GoTweenConfig().vector3Prop("scale" , isOpen ? openBarCountFillScale : ClosedBarCountFillScale ) );
			Go.to( barShadowObject.GetComponent<tk2dSlicedSprite>() , meterTweenDuration , new GoTweenConfig().vector3Prop("scale" , isOpen ? openBarShadowScale : ClosedBarShadowScale ) );
			descriptionTextObject.transform.localPositionTo( TransitionTime , isOpen ? openDescriptionTextPosition : closedDescriptionTextPosition , false );
			StartCoroutine( AlphaToValue( descriptionTextObject.GetComponent<tk2dTextMesh>() , textAlphaDelay.x , textAlphaDelay.y , textAlphaDelay.z  ) );
			descriptionTextObject.GetComponent<tk2dTextMesh>().Commit();
			
		}
		
		protected void RegisteredAccumulatorPressed()
		{
			// Hooks the press only if the accumulator object already has a ScalingButton, after
			// pointing the button at the active camera.
			ScalingButton scalingButton = accumulatorObject.GetComponent<ScalingButton>();
			if( scalingButton )
			{
				scalingButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
				scalingButton.ButtonPressedEvent += HandleAccumulatorPressed;
			}
		}
		
		protected float ClampFillAmount( float fillAmount )
		{
			// Exactly zero passes through so the meter can be emptied; any other value is held in
			// 0.08 to 0.93, so a negative input becomes 0.08 and 1.0 becomes 0.93.
			if( 0f != fillAmount )
			{
				if( fillAmount < 0.08f )
				{
					return 0.08f;
				}
				if( fillAmount > 0.93f )
				{
					return 0.93f;
				}
				
			}
			return fillAmount;
		}
		#endregion
		
		/// <summary>
		/// This version does no accumulation; it only yields one frame.
		/// </summary>
		public override IEnumerator Accumulate()
		{
			yield return null;
		}
		
		/// <summary>
		/// Waits one frame, then zeroes the count and animates the meter down to empty, which the
		/// clamp leaves at zero.
		/// </summary>
		protected virtual IEnumerator ResetAccumulator()
		{
			yield return null;
			currentAccumulation = 0;
			yield return StartCoroutine( SetMeterFillToAmount( 0.0f ) );
		}
		
		/// <summary>
		/// Finishes after the close transition, or at once if the bar is already closed or moving.
		/// </summary>
		public override IEnumerator CloseTray()
		{
			yield return StartCoroutine( WaitThenCloseBar( 0.0f ) );
		}
		
		/// <summary>
		/// Drops the particle systems from the list without destroying them, destroys each tracked
		/// object still alive and starts a fresh tracking list.
		/// </summary>
		public override IEnumerator Clear()
		{
			effects.Clear();
			if( null != objectsToClear )
			{
				foreach( GameObject obj in objectsToClear )
				{
					if( null != obj )
					{
						UnityEngine.Object.Destroy( obj );
					}
				}
				objectsToClear = new List<GameObject>();
			}
			yield return null;
		}
	}
}
