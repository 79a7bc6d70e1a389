/*
 * Declares coroutine operations on a stack of stages: push, pop, clear, and a pop that announces a
 * transition to a named stage.
 */
namespace GameEngine2.Strategies 
{
	using System.Collections;
	using UnityEngine;

	public abstract class AStageStackStrategy : AViewStrategy
	{
		protected AStageStackStrategy()
			: base()
		{

		}

		public abstract IEnumerator PopStage();

		public abstract IEnumerator Clear();

		public abstract IEnumerator PushStage(string[] stringParams);

		public abstract IEnumerator SendStageTransition(string[] stringParams);

	}
}
