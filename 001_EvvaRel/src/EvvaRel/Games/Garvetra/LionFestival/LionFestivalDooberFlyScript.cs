/*
 * Animates a doober sprite flying to a target object. After a 0.75 s pause it moves toward a point
 * offset from the target while turning one full spin over 0.2 s. It then plays a gong, shakes the
 * target, spawns a meter-burst effect parented to the target, and drifts down, rotates and fades
 * out. InitParams starts the flight and sets waitForSpin on any Popsicle it is given; CleanUp
 * destroys the spawned burst.
 */
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalDooberFlyScript : MonoBehaviour
	{
		protected Popsicle CurrentPopsicle;

		protected GameObject MeterBurstPrefab;

		protected GameObject MeterBurstPrefabInstant;

		public Vector3 Destination = Vector3.zero;

		public void InitParams(GameObject target, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle = null)
		{
			if (popsicle != null)
			{
				CurrentPopsicle = popsicle;
				CurrentPopsicle.waitForSpin = true;
			}
			MeterBurstPrefab = meterBurstPrefab;
			Destination = target.transform.position;
			StartCoroutine(MoveToPosition(target, Destination, 0.2f, meterBurstPrefab));
		}

		public virtual IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
		{
			float elapsedTime = 0f;
			Vector3 startingPos = base.transform.position;
			// The landing point is the target position shifted 105 right and 25 down, keeping the
			// target's z; a target at (0, 0, 5) gives (105, -25, 5).
			newPosition = new Vector3(newPosition.x + 105f, newPosition.y - 25f, target.transform.position.z);
			yield return new WaitForSeconds(0.75f);
			float angleZ = 0f;
			float deltaT = 0f;
			while (elapsedTime < time)
			{
				// deltaT stays below 1 inside the loop, so the last frame falls short of the
				// landing point; the assignment after the following frame snaps it there.
				deltaT = elapsedTime / time;
				base.transform.position = Vector3.Lerp(startingPos, newPosition, deltaT);
				angleZ = Mathf.Lerp(0f, 360f, deltaT);
				base.transform.rotation = Quaternion.Euler(0f, 0f, angleZ);
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_Gong, 0.5f);
			StartCoroutine(GongShakeFX(target));
			MeterBurstPrefabInstant = UnityEngine.Object.Instantiate(meterBurstPrefab);
			MeterBurstPrefabInstant.transform.parent = target.transform;
			MeterBurstPrefabInstant.transform.localPosition = Vector3.zero;
			yield return null;
			base.transform.position = newPosition;
			base.transform.rotation = Quaternion.Euler(0f, 0f, 360f);
			base.transform.localPositionTo(1f, base.transform.localPosition + Vector3.down * 165f);
			StartCoroutine(RotateFinal(1f));
			StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(GetComponent<tk2dSprite>(), 0f, 1f));
		}

		public void CleanUp()
		{
			if ((bool)MeterBurstPrefab)
			{
				UnityEngine.Object.Destroy(MeterBurstPrefabInstant);
			}
		}

		private IEnumerator RotateFinal(float time)
		{
			float angleZ = 0f;
			float deltaT = 0f;
			float elapsedTime = 0f;
			while (elapsedTime < time)
			{
				deltaT = elapsedTime / time;
				angleZ = Mathf.Lerp(350f, -120f, deltaT);
				base.transform.rotation = Quaternion.Euler(0f, 0f, angleZ);
				elapsedTime += Time.deltaTime;
				yield return null;
			}
		}

		private IEnumerator GongShakeFX(GameObject target)
		{
			int i = 0;
			while (i < 6)
			{
				// Scales alternate between 1.06 - 0.01i and 0.94 + 0.01i and damp toward 1, each
				// tween lasting 0.05 s: i=0 gives 1.06, i=1 gives 0.95, and i=5 gives 0.99.
				target.transform.scaleTo(0.05f, (i % 2 == 0) ? (1.06f - 0.01f * i) : (0.94f + 0.01f * i));
				yield return new WaitForSeconds(0.05f);
				i++;
			}
			target.transform.localScale = Vector3.one;
			yield return null;
		}
	}
}
