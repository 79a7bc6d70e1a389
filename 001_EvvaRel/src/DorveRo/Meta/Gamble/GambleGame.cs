/*
 * Base lifecycle for a gamble game object. Starting renames it after the trigger's game, waits a
 * frame and calls GambleManager.OnGambleGameStart. Ending waits a frame, calls OnGambleGameEnd and
 * destroys the object. Subclasses override the public coroutines and reuse the Base_ routines.
 */
using UnityEngine;
using System.Collections;
using DorveRo.Network.Models.Gamble;

namespace DorveRo.Meta.Gamble
{
	public abstract class GambleGame : MonoBehaviour
	{
		protected virtual IEnumerator Base_GambleGame_coStartGambleGame(GambleTrigger trigger)
		{
			gameObject.name = trigger.GambleGameName + "GambleGame";
			yield return null;
			GambleManager.OnGambleGameStart();
		}

		protected virtual IEnumerator Base_GambleGame_coEndGambleGame()
		{
			yield return null;
			GambleManager.OnGambleGameEnd();
			Destroy(gameObject);
		}

		public virtual IEnumerator coStartGambleGame(GambleTrigger trigger)
		{
			yield return StartCoroutine(Base_GambleGame_coStartGambleGame(trigger));
		}

		public virtual IEnumerator coEndGambleGame()
		{
			yield return StartCoroutine(Base_GambleGame_coEndGambleGame());
		}
	}
}
