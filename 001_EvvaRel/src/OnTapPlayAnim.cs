using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

/// <summary>
/// ON TAP PLAY ANIM
/// - this script will play an animation on tap/click/rightClick and can toggle between two animations
/// - if the animations in question are animator states via the animator parameter, this will result in the following:
/// - if the object has a rigidbody and is NOT kinematic, apply the first frame of the animation state to the object at runtime
/// - if the object is kinematic, the object will animate the way it appears in the animator state.
/// </summary>
public class OnTapPlayAnim : MonoBehaviour
{
	public string defaultStateName;                                     // Name of the animator state to play on default. CASE SENSITIVE
	public string tappedStateName;                                      // Name of the animator state to play on tap. CASE SENSITIVE
	public float crossfadeTimeIntoTappedState = 0.5f;                   // Seconds before finished transitioning from default to tapped state

	public bool playSoundEffect = false;                                // whether or not it should play a sound effect upon tapping
	public string soundEffectBundleName;                                 // the asset bundle the sound effect is in
	public string nameOfSoundEffectToPlay;                              // name of sound effect of the asset bundle above to play
	public float soundVolume = 0.5f;                                    // volume of sound effect

	/// <summary>
	/// Given in seconds of scaled time, since WaitForSeconds follows Time.timeScale.
	/// </summary>
	public float timeBetweenAllowableTaps = 1f; 
	private Animator objAnimator;                                       // the animator that determines the animation
	/// <summary>
	/// Nothing shown here sets this, so Update does nothing unless another caller sets it.
	/// </summary>
	private bool mouseOver = false;
	bool unTapped = true;

	void Start()
	{
		objAnimator = transform.GetComponent<Animator>();
	}

	void Update()
	{
		// Fires on button release, not press. unTapped blocks further taps until TapToggle's wait
		// has ended.
		if( mouseOver && unTapped && Input.GetMouseButtonUp( 0 ) )
		{
			// transition into to this state
			StartCoroutine( PlayAnim() );
			// Both coroutines start in the same frame, so the cooldown begins when the crossfade
			// starts, not when it ends.
			StartCoroutine( TapToggle() );
		}
	}

	// PURPOSE: To play animations on Tap
	IEnumerator PlayAnim()
	{
		if( playSoundEffect )
			SoundManager.GetInstance().PlaySoundEffect( soundEffectBundleName, "Audio/" + nameOfSoundEffectToPlay, soundVolume );

		// This only checks for null. An empty or misspelled state name still reaches CrossFade.
		if( tappedStateName != null && defaultStateName != null )
		{
			// The crossfade only targets the tapped state; nothing here ever fades back to the
			// default state.
			objAnimator.CrossFade( tappedStateName, crossfadeTimeIntoTappedState );
			yield return null;
		}
		else
			Debug.Log( "WARNING: MISSING THE DEFAULT ANIMATION STATE NAME AND/OR ACTIVATED ANIMATION STATE NAME" );
	}

	// PURPOSE: Create wait time between one tap/click and the next tap/click
	protected IEnumerator TapToggle()
	{
		unTapped = false;
		yield return new WaitForSeconds( timeBetweenAllowableTaps );
		unTapped = true;
	}
}
