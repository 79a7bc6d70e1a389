namespace GameEngine2.Strategies
{
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// AView strategy. Intended to listen for transition state events and send events to controllers for handling
	/// </summary>
	public abstract class ATransitionEventListener : AViewStrategy
	{
		protected ATransitionEventListener()
			: base()
		{

		}

		/// <summary>
		/// Registers the event handlers.
		/// </summary>
		public abstract IEnumerator Init();
	}
}
