using System;
using System.Collections;
using UnityEngine;

namespace DorveRo.Meta.DoubleXP
{
	/// <summary>
	/// Plays the double-XP reward effect on its object: the effect runs for its animator's clip
	/// length (at least EffectSeconds), then the object is removed and onComplete runs.
	/// </summary>
	public class DoubleXPEffectController : MonoBehaviour
	{
		private const float EffectSeconds = 2f;

		public IEnumerator coShowReward(Action onComplete)
		{
			float duration = EffectSeconds;
			Animator animator = GetComponentInChildren<Animator>();
			if (animator != null)
			{
				duration = Mathf.Max(duration, animator.GetCurrentAnimatorStateInfo(0).length);
			}
			yield return new WaitForSeconds(duration);
			Destroy(gameObject);
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
