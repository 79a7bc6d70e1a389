/*
 * Plays the reel anticipation cue: a sound at once, then an effect prefab chosen by win or loss
 * and by game, shown for 2.5 seconds and then destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Framework
{
	/// <summary>
	/// Slots small effects controller.
	/// this gets all the effects which are small things off to each side of the slot machine.
	/// </summary>
	public class SlotsSmallEffectsController : SmallEffectsController
	{
		#region Anticipation Effect
		public void CreateAnticipation(bool win, string gameName, Vector3 pos)
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_reels_anticipation, 0.5f, 0f, false, true);
			StartCoroutine(coCreateAnticipationRoutine(win, gameName, pos));
		}
		
		private IEnumerator coCreateAnticipationRoutine(bool win, string gameName, Vector3 pos)
		{
			// The match ignores case, so "Excalibur" or "EXCALIBUR" picks the orange variant; a
			// null gameName throws here.
			bool orange = gameName.ToLower() == "excalibur";

		    GameObject anticipation = null;

			// Example: a win in the excalibur game loads prefabs/reels/AnticipationWinEffect
			// Orange, and a loss in any other game loads AnticipationLoseEffect White.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/reels/Anticipation" + (win ? "Win" : "Lose") + "Effect " + (orange ? "Orange" : "White"), (prefab) =>
            {   
				anticipation = GameObject.Instantiate(prefab);
				anticipation.transform.parent = ScreenUtils.GetSubview();
				anticipation.transform.position = new Vector3(pos.x, pos.y, 430f);
			});

			yield return new WaitForSeconds(2.5f);
		
			GameObject.Destroy(anticipation);
		}
		#endregion
	}
}
