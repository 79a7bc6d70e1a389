/*
 * Declares an internal view strategy that pairs a list of objects to move with a list of target
 * locations; Set and Do take string parameters and run as coroutines.
 */
namespace GameEngine2.Strategies 
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	internal abstract class AMoveAssetStrategy : AViewStrategy 
	{
		protected AMoveAssetStrategy()
			: base()
		{
		}

		public abstract List<GameObject> MoveAssets {get;set;}

		public abstract List<GameObject> MoveToLocations {get;set;}


		public abstract IEnumerator Set(string[] stringParams);

		public abstract IEnumerator Do(string[] stringParams);
	}
}
