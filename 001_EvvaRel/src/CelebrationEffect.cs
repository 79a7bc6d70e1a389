/*
 * Base class whose overridable EndEffect coroutine just waits one frame.
 */
using UnityEngine;
using System.Collections;

public class CelebrationEffect : MonoBehaviour
{
	public virtual IEnumerator EndEffect()
	{
		yield return null;
	}
}
