/*
 * Optionally waits startDelay with the Animator disabled. It then loops forever: it plays
 * nameOfAnim with a random effect sound, waits delayBetweenAnims, switches to IdleState with a
 * random idle sound, and waits one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;

public class EffectsAnimationController : MonoBehaviour {

	public string nameOfAnim;
	public float startDelay;
	public float delayBetweenAnims;
	
	public string sfxBundle;
	public List<string> sfxToPlayEffect;
	public List<string> sfxToPlayIdle;

	// Use this for initialization
	void Start () {
		StartCoroutine(animationRepeat());
	}

	IEnumerator animationRepeat()
	{
		Animator anim = gameObject.GetComponent<Animator>();
		
		if(startDelay > 0)
		{
			anim.enabled = false;
			yield return new WaitForSeconds(startDelay);
			anim.enabled = true;
		}	
		else
		{
			anim.enabled = true;
		}
		
		while(true)
		{
			if (sfxBundle != null && sfxToPlayEffect.Count > 0)
			{
				// Scales Random.value by the count and truncates it to pick an index; for example,
				// 0.7 with 3 sounds gives index 2.
				int rand = (int)(Random.value * sfxToPlayEffect.Count);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(sfxBundle), sfxToPlayEffect[rand], 0.5f);
			}
			anim.Play(nameOfAnim);
			yield return new WaitForSeconds(delayBetweenAnims);
			// Each list is checked on its own, so either kind of sound can be left empty.
			if (sfxBundle != null && sfxToPlayIdle.Count > 0)
			{
				int rand = (int)(Random.value * sfxToPlayIdle.Count);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(sfxBundle), sfxToPlayIdle[rand], 0.5f);
			}
			anim.Play("IdleState");
			yield return new WaitForSeconds(1.0f);
		}
	}
}
