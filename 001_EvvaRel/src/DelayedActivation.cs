/*
 * Adds up scaled time and, once it passes delay, activates the target on every frame and plays one
 * sound.
 */
using UnityEngine;
using EvvaRel.Audio;

public class DelayedActivation : MonoBehaviour {

	public GameObject activateThis;
	
	public float delay = 2.0f;
	private float delaytime = 0;
	
	public string sfxBundle;
	public string sfxToPlayEffect;

	// Update is called once per frame
	void Update () {
		delaytime += Time.deltaTime;
		if (delaytime > delay)
		{
			activateThis.gameObject.SetActive(true);
			
			
			if (sfxBundle != null && sfxBundle != string.Empty)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(sfxBundle), sfxToPlayEffect, 0.5f);
				// Clearing the bundle stops later frames from replaying the sound.
				sfxBundle = null;
			}
		}
	
	}
}
