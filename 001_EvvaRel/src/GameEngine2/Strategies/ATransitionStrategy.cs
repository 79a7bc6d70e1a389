/*
 * Declares a view strategy whose single coroutine moves back to the previous transition state.
 */
namespace GameEngine2.Strategies 
{
	using System.Collections;
	using UnityEngine;

	public abstract class ATransitionStrategy : AViewStrategy
	{
		protected ATransitionStrategy()
			: base()
		{

		}

		public abstract IEnumerator TransitionToPrevious();
	}
}
