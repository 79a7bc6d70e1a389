using UnityEngine;

/// <summary>
/// A card part that moves with the card slider's drag: DoParallax follows the drag offset,
/// DoJiggleParallax shakes the card when it snaps to a page, and UndoParallax brings it back to
/// rest over the given time.
/// </summary>
public abstract class Parallaxer : MonoBehaviour
{
	public abstract void DoParallax(Vector2 dragOffset);

	public abstract void DoJiggleParallax(float direction, float durationFactor = 1f);

	public abstract void UndoParallax(float duration);
}
