/*
 * Plays a fireball reward sequence on a target symbol. The MoveToPosition coroutine plays the
 * three sound cues in sfxconfig.FullChoreography in index order 0, 1, 2. Between them it grows the
 * symbol and slides the target into place, then spawns a burst and makes the symbol swell, rise
 * and fade. Last it destroys the target and the burst and clears CurrentPopsicle.waitForSpin. The
 * burst is kept in a field so that OnDestroy can remove it if this object goes away mid-sequence.
 * The short version skips the grow and the travel and snaps straight to the end position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;

public class FireballDooberFlyScript : DooberFlyScript
{
	private GameObject burstEffect;

	public IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab, Vector3 offset, bool shortVersion = false, TreasureHuntSFXConfig sfxconfig = null)
	{
		yield return new WaitForSeconds(0.2f);
		float elapsedTime = 0;
		// The target moves from this object's position, not from its own, so at elapsedTime =
		// time/2 it sits halfway between the two.
		Vector3 startingPos = this.transform.position;
		// The target's own z is kept, so the move happens only in x and y.
		newPosition = new Vector3(newPosition.x,newPosition.y,target.transform.position.z);
		bool animationPlayed = false;

		if (SpriteObj != null)
		{
			SpriteObj.SetActive(true);
		}

		if (animatedSprite != null)
		{
			animatedSprite.Play();
			animationPlayed = true;
		}

		GameObject symbol = GameObjectUtils.GetChildGameObjectByName(target, "prePlacedGameObject/symbol");
		GameObject symbolStartEffect = GameObjectUtils.GetChildGameObjectByName(target, "prePlacedGameObject/symbolStartEffect");
		symbolStartEffect.SetActive(true);

		SoundManager.GetInstance().PlaySoundEffect(sfxconfig.FullChoreography[0]);

		if (!shortVersion)
		{
			// Scales by 1.3 on every axis, so a local scale of 1 becomes 1.3.
			Vector3 newScale = new Vector3(1.3f * symbol.transform.localScale.x, 1.3f * symbol.transform.localScale.y, 1.3f * symbol.transform.localScale.z);
			GoTween grow = GoKitTweenExtensions.scaleTo(symbol.transform, 0.25f, newScale);
			grow.easeType = GoEaseType.BackOut;
			grow.play();
			yield return StartCoroutine(grow.waitForCompletion());
			yield return new WaitForSeconds(0.5f);
		}

		if (!shortVersion)
		{
			SoundManager.GetInstance().PlaySoundEffect(sfxconfig.FullChoreography[1]);
			while(elapsedTime < time)
			{
				// animationPlayed is set whenever animatedSprite exists, so each frame advances
				// the lerp and elapsedTime.
				if(animatedSprite == null || animationPlayed)
				{
					target.transform.position = Vector3.Lerp(startingPos, newPosition, (elapsedTime/time));
					elapsedTime += Time.deltaTime;
					yield return new WaitForEndOfFrame();	
				}
			}
		}

		// Snaps to the exact end, because the loop stops before the lerp factor reaches 1. In the
		// short version this snap is the only move.
		target.transform.position = newPosition;
		SoundManager.GetInstance().PlaySoundEffect(sfxconfig.FullChoreography[2]);

		// create burst effect
		if (meterBurstPrefab != null) 
		{
			this.burstEffect = GameObject.Instantiate(meterBurstPrefab);
			if (shortVersion) 
			{
				burstEffect.GetComponent<Animator>().Play("Short");
			}
			this.burstEffect.transform.position = target.transform.position + offset;			
		}
		GameObjectUtils.GetChildGameObjectByName(target, "prePlacedGameObject/GlowSymbol").SetActive(false);
		GameObjectUtils.GetChildGameObjectByName(target, "prePlacedGameObject/StaticShroud").SetActive(false);
      	if (SpriteObj != null)
      	{
         	SpriteObj.SetActive(false);
      	}

		// This is 4x the current scale, so after the earlier 1.3x grow the full version ends at
		// 5.2x the starting scale.
		Vector3 newScale2 = new Vector3(4f * symbol.transform.localScale.x, 4f * symbol.transform.localScale.y, 4f * symbol.transform.localScale.z);
		GoTween grow2 = GoKitTweenExtensions.scaleTo(symbol.transform, 1.65f, newScale2);
		grow2.easeType = GoEaseType.CubicOut;
		grow2.play();
		// This tween is not awaited. It runs alongside the rise and the fade, which together last
		// 0.5 s plus 1.65 s.
		StartCoroutine(grow2.waitForCompletion());
		// symbol jumps up
		Vector3 newPos = new Vector3(symbol.transform.localPosition.x, symbol.transform.localPosition.y+300f, symbol.transform.localPosition.z);
		grow2 = GoKitTweenExtensions.localPositionTo(symbol.transform, 1.65f, newPos);
		grow2.easeType = GoEaseType.CubicOut;
		grow2.play();
		StartCoroutine(grow2.waitForCompletion());
		yield return StartCoroutine(fadeSymbol(symbol, 0f, 1.65f));

		// destroy all
		yield return new WaitForSeconds((shortVersion ? 0.6f : 1.6f) + 0.4f);
		Destroy(target);
      	if (burstEffect != null) 
      	{
			Destroy(burstEffect);
      	}
		if(CurrentPopsicle != null)
		{
			CurrentPopsicle.waitForSpin = false;
		}
	}

	/// <summary>
	/// Waits 0.5 s, then each frame lerps alpha from 1 toward alphaVal, using elapsed seconds as
	/// the clamped factor. A sprite gets this through its colour and a text mesh through its
	/// material's _Alpha. With the default duration of 0 the loop is skipped and alpha is set
	/// directly.
	/// </summary>
	public IEnumerator fadeSymbol(GameObject go, float alphaVal, float duration = 0f)
	{
		float time = 0f;
		yield return new WaitForSeconds(0.5f);

		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();

		while(time < duration)
		{
			time += Time.deltaTime;
			if(sprite != null)
			{
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Lerp(1, alphaVal, time));
			}

			if(text != null)
			{
				go.GetComponent<Renderer>().material.SetFloat("_Alpha", Mathf.Lerp(1, alphaVal, time));
			}
			yield return null;
		}

		if(sprite != null)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alphaVal);
		}

		if(text != null)
		{
			go.GetComponent<Renderer>().material.SetFloat("_Alpha", alphaVal);
		}
		yield break;
	}

	private void OnDestroy()
    {
		// destroy break animation
		if (burstEffect != null) 
		{
			Destroy(burstEffect);
		}
    }
}
