using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

/// <summary>
/// ON TAP PLAY EFFECT
/// - this script will play an effect on tap with delay
/// </summary>
public class OnTapPlayEffect : MonoBehaviour
{

	public GameObject particleEffectToPlay;                             // effect to play (make sure has delay if needed)
	public Vector3 positionOffset;                                      // position offset from this object

	public float particleEffectSpawnDelay;                              // how much time from on Tap until particle effect appears

	public bool playSoundEffect = false;                                // whether or not it should play a sound effect upon tapping
	public string soundEffectBundleName;                                 // the asset bundle the sound effect is in
	public string nameOfSoundEffectToPlay;                              // name of sound effect of the asset bundle above to play
	public float soundVolume = 0.5f;                                    // volume of sound effect

	/// <summary>
	/// This field is shared by every running PlayEffects. A second tap resets it while an earlier
	/// wait is still running.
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
			// A new instance is made on every allowed tap, and nothing here destroys it. It stays
			// inactive until the delay in PlayEffects has passed.
			GameObject gameObjectInstance = GameObject.Instantiate( particleEffectToPlay );
			gameObjectInstance.SetActive( false );
			gameObjectInstance.transform.parent = transform;                            // set the particle effect into this parent's transform
			// The world position is reset before the offset is applied, so the offset is relative
			// to this object's transform.
			gameObjectInstance.transform.position = new Vector3( 0, 0, 0 );             // set defaults
			gameObjectInstance.transform.localPosition = positionOffset;                // set the particleeffect transform's local position to the defined offset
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
			// The delay is measured with TimeManager's DeltaTime, while the tap cooldown uses
			// WaitForSeconds; the two clocks can drift apart.
			timeIncrement += TimeManager.GetInstance().DeltaTime;
			// A delay of zero or less passes on the first pass, so the effect shows in the same
			// frame as the tap.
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
