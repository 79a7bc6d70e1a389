/*
 * Start and LateUpdate do nothing, and InitParams only waits one frame and returns.
 */
using System.Collections;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	internal class LionFestivalFreeSpinsDoober : MonoBehaviour
	{
		public void Start()
		{
		}

		public IEnumerator InitParams(Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, string _gameName = null, Popsicle popsicle = null)
		{
			yield return null;
		}

		private void LateUpdate()
		{
		}
	}
}
