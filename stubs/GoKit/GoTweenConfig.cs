// Stands in for GoKit's GoTweenConfig and its tween properties: what a tween changes on its target
// (a named property or field of Vector3, Vector2, float, int, long or Color, the position, rotation
// or scale of a Transform, or a position along a GoSpline), and how it runs (ease, delay,
// iterations, update type).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTweenConfig
{
	private readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();

	public GoEaseType easeType = GoEaseType.Linear;
	public float delay;
	public int iterations = 1;
	public GoLoopType loopType = GoLoopType.RestartFromBeginning;
	public GoUpdateType propertyUpdateType = GoUpdateType.Update;

	public List<AbstractTweenProperty> tweenProperties { get { return properties; } }

	public GoTweenConfig addTweenProperty(AbstractTweenProperty property)
	{
		properties.Add(property);
		return this;
	}

	public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new NamedTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
	{
		return addTweenProperty(new NamedTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		return addTweenProperty(new NamedTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
	{
		return addTweenProperty(new NamedTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig longProp(string propertyName, long endValue, bool isRelative = false)
	{
		return addTweenProperty(new NamedTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		return addTweenProperty(new NamedTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new PositionTweenProperty(endValue, isRelative, false));
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new PositionTweenProperty(endValue, isRelative, true));
	}

	public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new RotationTweenProperty(endValue, isRelative, false));
	}

	public GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new RotationTweenProperty(endValue, isRelative, true));
	}

	/// <summary>Tweens a Transform's localScale.</summary>
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
	}

	/// <summary>The uniform form: the same scale on every axis.</summary>
	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	/// <summary>Moves a Transform along the path; the path is offset by the start position when relative.</summary>
	public GoTweenConfig positionPath(GoSpline path, bool isRelative = false, GoLookAtType lookAtType = GoLookAtType.None, Transform lookTarget = null)
	{
		return addTweenProperty(new PositionPathTweenProperty(path, isRelative, lookAtType, lookTarget));
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	/// <summary>Runs the tween this many times (-1: forever).</summary>
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig setUpdateType(GoUpdateType updateType)
	{
		propertyUpdateType = updateType;
		return this;
	}
}

/// <summary>One value a tween changes: it takes its start when the tween begins and is set along the way.</summary>
public abstract class AbstractTweenProperty
{
	protected readonly bool isRelative;

	/// <summary>
	/// GoKit's tween properties are bound to their owning tween and turn its elapsed time into an
	/// eased value themselves. These properties instead take the target and the already eased
	/// fraction as arguments.
	/// </summary>
	protected AbstractTweenProperty(bool isRelative)
	{
		this.isRelative = isRelative;
	}

	/// <summary>Reads the start value from the target.</summary>
	public abstract void prepareForUse(object target);

	/// <summary>Sets the value a fraction of the way (the eased fraction; it may overshoot) from start to end.</summary>
	public abstract void tick(object target, float fraction);
}

/// <summary>A named property or field of the target, of any of the tweenable value types.</summary>
public class NamedTweenProperty : AbstractTweenProperty
{
	private readonly string propertyName;
	private readonly object endValue;
	private object startValue;
	private object targetValue;
	private Func<object, object> getter;
	private Action<object, object> setter;

	public NamedTweenProperty(string propertyName, object endValue, bool isRelative) : base(isRelative)
	{
		this.propertyName = propertyName;
		this.endValue = endValue;
	}

	public override void prepareForUse(object target)
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
		Type type = target.GetType();
		PropertyInfo property = type.GetProperty(propertyName, Flags);
		if (property != null)
		{
			getter = t => property.GetValue(t, null);
			setter = (t, v) => property.SetValue(t, v, null);
		}
		else
		{
			FieldInfo field = type.GetField(propertyName, Flags);
			if (field == null)
				throw new MissingMemberException(type.FullName, propertyName);
			getter = field.GetValue;
			setter = field.SetValue;
		}
		startValue = getter(target);
		targetValue = isRelative ? TweenValues.Add(startValue, endValue) : endValue;
	}

	public override void tick(object target, float fraction)
	{
		setter(target, TweenValues.Lerp(startValue, targetValue, fraction));
	}
}

public class PositionTweenProperty : AbstractTweenProperty
{
	private readonly Vector3 endValue;
	private readonly bool useLocalPosition;
	private Vector3 start, end;

	public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(isRelative)
	{
		this.endValue = endValue;
		this.useLocalPosition = useLocalPosition;
	}

	public override void prepareForUse(object target)
	{
		// The cast is unchecked, so a target that isn't a Transform throws InvalidCastException
		// here. In GoKit, a Transform property's validateTarget rejects such a target, and the
		// tween leaves that property out.
		Transform t = (Transform)target;
		start = useLocalPosition ? t.localPosition : t.position;
		end = isRelative ? start + endValue : endValue;
	}

	public override void tick(object target, float fraction)
	{
		Vector3 value = Vector3.LerpUnclamped(start, end, fraction);
		if (useLocalPosition)
			((Transform)target).localPosition = value;
		else
			((Transform)target).position = value;
	}
}

public class RotationTweenProperty : AbstractTweenProperty
{
	private readonly Vector3 endValue;
	private readonly bool useLocalEulers;
	private Vector3 start, end;

	public RotationTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalEulers = false) : base(isRelative)
	{
		this.endValue = endValue;
		this.useLocalEulers = useLocalEulers;
	}

	public override void prepareForUse(object target)
	{
		Transform t = (Transform)target;
		start = useLocalEulers ? t.localEulerAngles : t.eulerAngles;
		end = isRelative ? start + endValue : endValue;
	}

	public override void tick(object target, float fraction)
	{
		Vector3 value = Vector3.LerpUnclamped(start, end, fraction);
		if (useLocalEulers)
			((Transform)target).localEulerAngles = value;
		else
			((Transform)target).eulerAngles = value;
	}
}

public class ScaleTweenProperty : AbstractTweenProperty
{
	private readonly Vector3 endValue;
	private Vector3 start, end;

	public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(isRelative)
	{
		this.endValue = endValue;
	}

	public override void prepareForUse(object target)
	{
		start = ((Transform)target).localScale;
		end = isRelative ? start + endValue : endValue;
	}

	public override void tick(object target, float fraction)
	{
		((Transform)target).localScale = Vector3.LerpUnclamped(start, end, fraction);
	}
}

public class PositionPathTweenProperty : AbstractTweenProperty
{
	private readonly GoSpline path;
	private readonly GoLookAtType lookAtType;
	private readonly Transform lookTarget;
	private Vector3 offset;

	public PositionPathTweenProperty(GoSpline path, bool isRelative = false, GoLookAtType lookAtType = GoLookAtType.None, Transform lookTarget = null) : base(isRelative)
	{
		this.path = path;
		this.lookAtType = lookAtType;
		this.lookTarget = lookTarget;
	}

	public override void prepareForUse(object target)
	{
		offset = isRelative ? ((Transform)target).position : Vector3.zero;
	}

	public override void tick(object target, float fraction)
	{
		Transform t = (Transform)target;
		t.position = path.getPointOnPath(fraction) + offset;
		if (lookAtType == GoLookAtType.NextPathNode)
			t.LookAt(path.getPointOnPath(Mathf.Min(fraction + 0.01f, 1f)) + offset);
		else if (lookAtType == GoLookAtType.TargetTransform && lookTarget != null)
			t.LookAt(lookTarget);
	}
}

internal static class TweenValues
{
	public static object Add(object a, object b)
	{
		if (a is Vector3) return (Vector3)a + (Vector3)b;
		if (a is Vector2) return (Vector2)a + (Vector2)b;
		if (a is Color) return (Color)a + (Color)b;
		if (a is int) return (int)a + (int)b;
		if (a is long) return (long)a + (long)b;
		return Convert.ToSingle(a) + Convert.ToSingle(b);
	}

	public static object Lerp(object a, object b, float f)
	{
		if (a is Vector3) return Vector3.LerpUnclamped((Vector3)a, (Vector3)b, f);
		if (a is Vector2) { Vector2 va = (Vector2)a, vb = (Vector2)b; return va + (vb - va) * f; }
		if (a is Color) return Color.LerpUnclamped((Color)a, (Color)b, f);
		if (a is int) return (int)Math.Round((int)a + ((int)b - (int)a) * (double)f);
		if (a is long) return (long)Math.Round((long)a + ((long)b - (long)a) * (double)f);
		float fa = Convert.ToSingle(a);
		return fa + (Convert.ToSingle(b) - fa) * f;
	}
}
