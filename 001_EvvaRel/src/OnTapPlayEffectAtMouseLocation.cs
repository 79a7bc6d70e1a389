using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

/// <summary>
/// ON TAP PLAY EFFECT AT MOUSE LOCATION
/// - this script will play an effect at the mouse's click location
/// </summary>
public class OnTapPlayEffectAtMouseLocation : MonoBehaviour
{

	public GameObject particleEffectToPlay;                                // effect to play

	public float particleEffectSpawnDelay;                                  // how much time from on Tap until particle effect appears

	public bool playSoundEffect = false;                                // whether or not it should play a sound effect upon tapping
	public string soundEffectBundleName;                                 // the asset bundle the sound effect is in
	public string nameOfSoundEffectToPlay;                              // name of sound effect of the asset bundle above to play
	public float soundVolume = 0.5f;                                    // volume of sound effect

	/// <summary>
	/// This field is shared by all running PlayEffects, so overlapping taps reset each other's
	/// timers.
	/// </summary>
	private float timeIncrement = 0f;                                   // used to measure time from beginning of particle creation and the end

	public float timeBetweenAllowableTaps = 1f;
	/// <summary>
	/// Nothing shown here sets this, so Update does nothing unless another caller sets it.
	/// </summary>
	private bool mouseOver = false;
	bool unTapped = true;

	void Start()
	{
	}

	void Update()
	{
		if( mouseOver && unTapped && Input.GetMouseButtonUp( 0 ) )
		{
			GameObject gameObjectInstance = GameObject.Instantiate( particleEffectToPlay );
			gameObjectInstance.SetActive( false );
			// ScreenToWorldPoint keeps the camera-space depth of Input.mousePosition, which is
			// usually 0, so the point lies on the camera's near side. The z is fixed further down.
			Vector3 mouseOverPosition = Camera.main.ScreenToWorldPoint( Input.mousePosition );		// returns a position x,y position
			gameObjectInstance.transform.localPosition = mouseOverPosition;                            // place the particle effect at the mouse position
			// Parenting after setting the position keeps the world position and rebases the local
			// position onto this transform.
			gameObjectInstance.transform.parent = transform;                            // set the particle effect into this parent's transform
			// Reading the local position back gives the pointer point in this object's space, so
			// its z can be zeroed there.
			mouseOverPosition = gameObjectInstance.transform.localPosition;
			// Zeroing the local z puts the effect on this object's plane rather than at the camera
			// depth.
			mouseOverPosition.z = 0;
			gameObjectInstance.transform.localPosition = mouseOverPosition;
			StartCoroutine( PlayEffects( gameObjectInstance ) );
			StartCoroutine( TapToggle() );
		}
	}

	// PURPOSE: Create wait time between one tap/click and the next tap/click
	protected IEnumerator TapToggle()
	{
		unTapped = false;
		yield return new WaitForSeconds( timeBetweenAllowableTaps );
		unTapped = true;
	}

	// PURPOSE: Play sound and particle effects after delay time
	protected IEnumerator PlayEffects( GameObject objToSpawn )
	{
		timeIncrement = 0;
		while( true )
		{
			// The wait uses TimeManager's clock, while the cooldown uses scaled Time; pausing one
			// does not pause the other.
			timeIncrement += TimeManager.GetInstance().DeltaTime;
			if( timeIncrement >= particleEffectSpawnDelay )
			{
				timeIncrement -= particleEffectSpawnDelay;
				if( objToSpawn != null )                        // ensures only the prefab is play because the visible scene objects's particle effect(s) would never shut off
					objToSpawn.SetActive( true );

				if( playSoundEffect )
					SoundManager.GetInstance().PlaySoundEffect( soundEffectBundleName, "Audio/" + nameOfSoundEffectToPlay, soundVolume );	// this sound will be tied to the UI loop

				break;
			}
			yield return null;
		}
	}
}
