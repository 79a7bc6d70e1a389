// Stands in for GoKit's Transform extensions (scaleTo, positionTo, localPositionTo, eularAnglesTo,
// localEularAnglesTo): each starts a tween of the transform through Go.to.
using UnityEngine;

public static class GoKitTweenExtensions
{
	public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false)
	{
		return self.scaleTo(duration, new Vector3(endValue, endValue, endValue), isRelative);
	}

	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().position(endValue, isRelative));
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween eularAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().eulerAngles(endValue, isRelative));
	}

	public static GoTween localEularAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localEulerAngles(endValue, isRelative));
	}
}
