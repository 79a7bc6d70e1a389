/*
 * Abstract base for quest doober animations. Subclasses move a prefab from a position to a
 * destination as a coroutine, using a duration, a start delay and a quest adapter.
 */
using System.Collections;
using GameEngine2;
using static GameEngine2.GameEvents;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class AQuestDooberStrategy : AViewStrategy
	{
		public virtual float Duration { get; set; }
		public virtual float StartDelay { get; set; }
		public virtual QuestAdapterStrategy QuestAdapter { get; set; }
		
		/// <summary>
		/// Passed into ExecuteDoober so that a subclass can tell the caller when its animation
		/// ends.
		/// </summary>
		public delegate void AnimationCompleteCallback();
		public abstract IEnumerator ExecuteDoober(Vector3 position, Vector3 destination, 
			GameObject dooberPrefab, GameObject meterBurstPrefab, AnimationCompleteCallback animationCompleteCallback);
		
		protected AQuestDooberStrategy()
		{
		}
	}
}
