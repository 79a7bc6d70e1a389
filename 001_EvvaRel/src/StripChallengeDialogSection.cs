/*
 * Abstract base for dialog sections; each subclass reports its height.
 */
using UnityEngine;

public abstract class StripChallengeDialogSection : MonoBehaviour
{
	public abstract float GetSectionHeight();
}
