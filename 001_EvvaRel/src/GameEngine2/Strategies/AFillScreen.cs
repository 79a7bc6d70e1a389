/*
 * Declares a view strategy that prepares, shows and hides a list of scaled assets as coroutines,
 * with separate show and hide durations that callers can configure.
 */
namespace GameEngine2.Strategies 
{
	using System.Collections;
	using UnityEngine;
	using System.Collections.Generic;

	public abstract class AFillScreen : AViewStrategy
	{
		protected AFillScreen()
			: base()
		{

		}

		public abstract List<GameObject> ScaleAssets { get; set; }

		public abstract float ShowDuration { get; set; }

		public abstract float HideDuration { get; set; }

		public abstract IEnumerator Init();

		public abstract IEnumerator Show();

		public abstract IEnumerator Hide();
	}
}
