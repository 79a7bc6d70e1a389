using UnityEngine;

/// <summary>
/// Bounce and jiggle moves built from GoKit tweens, run one after another through their delays.
/// The tween handed back is the last one, which ends when the whole move ends.
/// </summary>
public static class GoTweenEffects
{
	/// <summary>
	/// Moves the transform to restPosition over moveTime (moveEase), then out by offset and back
	/// again over bounceTime (outEase, backEase).
	/// </summary>
	public static AbstractGoTween BounceTransform(Transform transform, Vector3 restPosition, Vector3 offset, float moveTime, float bounceTime,
		GoEaseType moveEase = GoEaseType.QuadIn, GoEaseType outEase = GoEaseType.QuadOut, GoEaseType backEase = GoEaseType.QuadIn)
	{
		return Bounce(transform, restPosition, offset, moveTime, bounceTime, moveEase, outEase, backEase, GoUpdateType.Update);
	}

	/// <summary>
	/// BounceTransform on real time, so it also plays while the game's time scale is zero.
	/// </summary>
	public static AbstractGoTween BounceTransformRealTime(Transform transform, Vector3 restPosition, Vector3 offset, float moveTime, float bounceTime,
		GoEaseType moveEase = GoEaseType.QuadIn, GoEaseType outEase = GoEaseType.QuadOut, GoEaseType backEase = GoEaseType.QuadIn)
	{
		return Bounce(transform, restPosition, offset, moveTime, bounceTime, moveEase, outEase, backEase, GoUpdateType.TimeScaleIndependentUpdate);
	}

	/// <summary>
	/// After delay, moves the transform out by offset from restPosition and back, over duration.
	/// </summary>
	public static AbstractGoTween JiggleTransform(Transform transform, Vector3 restPosition, Vector3 offset, float duration, GoEaseType ease, float delay = 0f)
	{
		float half = duration * 0.5f;
		Step(transform, restPosition + offset, half, delay, ease, GoUpdateType.Update);
		return Step(transform, restPosition, half, delay + half, ease, GoUpdateType.Update);
	}

	private static AbstractGoTween Bounce(Transform transform, Vector3 restPosition, Vector3 offset, float moveTime, float bounceTime,
		GoEaseType moveEase, GoEaseType outEase, GoEaseType backEase, GoUpdateType updateType)
	{
		float half = bounceTime * 0.5f;
		Step(transform, restPosition, moveTime, 0f, moveEase, updateType);
		Step(transform, restPosition + offset, half, moveTime, outEase, updateType);
		return Step(transform, restPosition, half, moveTime + half, backEase, updateType);
	}

	private static GoTween Step(Transform transform, Vector3 position, float duration, float delay, GoEaseType ease, GoUpdateType updateType)
	{
		return Go.to(transform, duration, new GoTweenConfig()
			.localPosition(position)
			.setDelay(delay)
			.setEaseType(ease)
			.setUpdateType(updateType));
	}
}
