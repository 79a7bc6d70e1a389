/*
 * Declares a view strategy whose coroutine dispatches an event from string parameters.
 */
using UnityEngine;
using static GameEngine2.GameEvents;
using System.Collections;

namespace GameEngine2.Strategies
{
	public abstract class AEventDispatcherStrategy : AViewStrategy
	{
		public abstract IEnumerator DispatchEvent(string[] parameters);
	}
	
}
