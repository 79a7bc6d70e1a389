/*
 * Declares a view strategy that switches a configurable list of game objects on through Activate
 * and off through Deactivate, as coroutines.
 */
namespace GameEngine2.Strategies
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public abstract class AActivateAssetStrategy : AViewStrategy
	{
		public abstract List<GameObject> ActivateAssets { get; set; }

		protected AActivateAssetStrategy()
			: base()
		{
		}

		public abstract IEnumerator Activate();

		public abstract IEnumerator Deactivate();
	}
}
