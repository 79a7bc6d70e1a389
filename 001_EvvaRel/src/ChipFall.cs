/*
 * Moves its object from where it starts to targetPosition over half a second of TimeManager time,
 * then plays the chip-fall sound when it lands.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class ChipFall : MonoBehaviour
{
	private const float FALL_INTERVAL = 0.5f;
	public Vector3 targetPosition = Vector3.zero;

	void Start ()
	{
		this.StartCoroutine("coFall");
	}

	private IEnumerator coFall()
	{			
		var startPos = this.transform.localPosition;
		
		var timeAccum = 0f;
		
		while(timeAccum < FALL_INTERVAL)	
		{
			timeAccum = Mathf.Min(timeAccum + TimeManager.GetInstance().DeltaTime, FALL_INTERVAL);
			
			// The fourth-power curve speeds up toward the end: halfway through the time, the chip
			// has covered 0.0625 of the distance.
			this.transform.localPosition = Vector3.Lerp(startPos, targetPosition, Mathf.Pow(timeAccum / FALL_INTERVAL, 4f));
			
			yield return new WaitForEndOfFrame();
		}

		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_chip_fall);

		yield break;
	}
}
