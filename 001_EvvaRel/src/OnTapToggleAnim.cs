using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

/// <summary>
/// ON TAP TOGGLE ANIM
/// - this script will play an animation on tap/click/rightClick and can toggle between two animations
/// - if the animations in question are animator states via the animator parameter, this will result in the following:
/// - if the object has a rigidbody and is NOT kinematic, apply the first frame of the animation state to the object at runtime
/// - if the object is kinematic, the object will animate the way it appears in the animator state.
/// </summary>
public class OnTapToggleAnim : MonoBehaviour
{
	public string defaultStateName;                                     // Name of the animator state to play on default
	public string toggledStateName;                                     // Name of the animator state to play on activation
	public float crossfadeTimeIntoTappedState = 0.5f;                   // Seconds before finished transitioning from default to activated state
	public float crossfadeTimeIntoDefaultState = 0.5f;                   // Seconds before finished transitioning frm activated to default state

	public bool playSoundEffect = false;                                // whether or not it should play a sound effect upon tapping
	public string soundEffectBundleName;                                 // the asset bundle the sound effect is in
	public string nameOfSoundEffectToPlay;                              // name of sound effect of the asset bundle above to play
	public float soundVolume = 0.5f;                                    // volume of sound effect

	public float timeBetweenAllowableTaps = 1f;

	private Animator objAnimator;                                       // the animator that determines the animation
	/// <summary>
	/// Nothing shown here sets this, so Update does nothing unless another caller sets it.
	/// </summary>
	private bool mouseOver = false;
	bool unTapped = true;
	/// <summary>
	/// Starts true, so the first tap goes to the toggled state, since Start has already played the
	/// default.
	/// </summary>
	bool toggledState = true;


	void Start()
	{
		objAnimator = transform.GetComponent<Animator>();
		// The default state is played at once so the first toggle fades out of a known state.
		objAnimator.Play( defaultStateName );
	}

	void Update()
	{
		if( mouseOver && unTapped && Input.GetMouseButtonUp( 0 ) )
		{
			// transition into to this state
			StartCoroutine( PlayAnim() );
			StartCoroutine( TapToggle() );
		}
	}

	// PURPOSE: To play animations on tap
	protected IEnumerator PlayAnim()
	{
		if( toggledState )
		{
			// This only checks for null; an empty name still reaches CrossFade.
			if( toggledStateName != null )
				objAnimator.CrossFade( toggledStateName, crossfadeTimeIntoTappedState );
			else Debug.Log( "WARNING: MISSING THE TOGGLED ANIMATION STATE NAME" );

			if( playSoundEffect )
				SoundManager.GetInstance().PlaySoundEffect( soundEffectBundleName, "Audio/" + nameOfSoundEffectToPlay, soundVolume, 0f, true, true );
		}
		else

		{
			if( defaultStateName != null )
				objAnimator.CrossFade( defaultStateName, crossfadeTimeIntoDefaultState );
			else Debug.Log( "WARNING: MISSING THE DEFAULT ANIMATION STATE NAME" );

			// stops the last effect
			if( playSoundEffect )
				SoundManager.GetInstance().StopAllLoopingSoundEffects();
		}

		// The state is flipped even when the state name was missing, so the next tap always
		// alternates.
		StateToggle();
		yield return null;
	}
	
	// PURPOSE: Create wait time between one tap/click and the next tap/click
	protected IEnumerator TapToggle()
	{
		unTapped = false;
		yield return new WaitForSeconds( timeBetweenAllowableTaps );
		unTapped = true;
	}

	// PURPOSE: Toggles between animation states
	private void StateToggle()
	{
		toggledState = !toggledState;
	}
}
