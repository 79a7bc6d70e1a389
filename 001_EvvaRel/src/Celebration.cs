/*
 * Base class for a win celebration. A caller runs BuildCelebration and then PlayCelebration, and
 * can yield on the Coroutine each one returns. Subclasses override the two virtual helpers; the
 * base helpers only wait one frame.
 */
using UnityEngine;
using System.Collections;

public class Celebration : MonoBehaviour 
{
	public enum CelebrationType
	{
		Small,
		Medium,
		Large,
		Super
	}
	
	public CelebrationType celebrationType;
	
	public tk2dTextMesh winMessageMesh;
	public tk2dTextMesh winAmountMesh;

	public Coroutine BuildCelebration()
	{
		return StartCoroutine(BuildCelebrationHelper());
	}
	protected virtual IEnumerator BuildCelebrationHelper()
	{
		yield return null;
	}
	
	
	public Coroutine PlayCelebration()
	{
		return StartCoroutine(AnimateCelebration());
	}
	protected virtual IEnumerator AnimateCelebration()
	{
		yield return null;
	}

	public virtual void CloseCelebration()
	{
		Destroy(gameObject);
	}
	
	public void SetWinAmount(int amount)
	{
		// If no mesh is assigned, nothing happens.
		if(winAmountMesh)
		{
			tk2dTextMeshUtils.SetText(winAmountMesh, NumberFormatter.FormatNumber(amount, NumberFormatter.FORMATTING.SHORT, 2));
		}
	}
}
