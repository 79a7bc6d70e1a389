/*
 * Option enums for tweens: duplicate-property handling, log level, look-at target, loop mode,
 * material colour, shake channels, smoothing, spline shape, tween state and update timing.
 */
using System;

public enum GoDuplicatePropertyRuleType
{
	None,
	RemoveRunningProperty,
	DontAddCurrentProperty
}

public enum GoLogLevel
{
	None,
	Info,
	Warn,
	Error
}

public enum GoLookAtType
{
	None,
	NextPathNode,
	TargetTransform
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}

public enum GoMaterialColorType
{
	Color,
	SpecColor,
	Emission,
	ReflectColor
}

/// <summary>
/// The values are flags, so they combine bitwise; for example, Position | Eulers equals 5.
/// </summary>
[Flags]
public enum GoShakeType
{
	Position = 1,
	Scale = 2,
	Eulers = 4
}

public enum GoSmoothingType
{
	Lerp,
	Slerp
}

public enum GoSplineType
{
	StraightLine,
	QuadraticBezier,
	CubicBezier,
	CatmullRom
}

public enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed
}

public enum GoUpdateType
{
	Update,
	LateUpdate,
	FixedUpdate,
	TimeScaleIndependentUpdate
}
