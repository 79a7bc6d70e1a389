/*
 * Switches every object in ActivateAssets on or off in one pass; each coroutine finishes its work
 * before a single yield.
 */
namespace GameEngine2.Strategies 
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class ActivateAssetStrategy : AActivateAssetStrategy
	{
		protected List<GameObject> activateAssets;

		public ActivateAssetStrategy()
			: base()
		{

		}


		public override List<GameObject> ActivateAssets
		{
			get {
				return this.activateAssets;
			}
			set {
				this.activateAssets = value;
			}
		}

		#region AActivateAssetStrategy implementation

		public override IEnumerator Activate ()
		{
			// Requires ActivateAssets to be assigned, with non-null entries, before either
			// coroutine runs.
			foreach (var element in this.activateAssets)
			{
				element.SetActive(true);

			}

			yield return null;
		}

		public override IEnumerator Deactivate ()
		{
			foreach (var element in this.activateAssets)
			{
				element.SetActive(false);
			}

			yield return null;
		}
		#endregion


	}
}
