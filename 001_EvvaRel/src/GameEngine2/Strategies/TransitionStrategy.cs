/*
 * Handles the return to the previous transition by calling EventManager.OnTransitionToPrevious
 * once, then yielding a single time.
 */
namespace GameEngine2.Strategies 
{
	using System.Collections;
	using UnityEngine;

	public class TransitionStrategy : ATransitionStrategy
	{
		public TransitionStrategy()
			: base()
		{

		}
		
		#region ATransitionStrategy implementation
		public override IEnumerator TransitionToPrevious () 
		{
			EventManager.OnTransitionToPrevious ();
			yield return null;
		}
		#endregion
	}
}
