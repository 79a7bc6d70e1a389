// Stands in for GoKit's GoSpline: a path through a list of nodes that a tween can follow. Two nodes
// (or useStraightLines) make straight segments, three a quadratic bezier, four a cubic bezier, more
// a Catmull-Rom curve through every node. Points along it are found by arc length, so a tween
// moves along it at an even speed.
using System.Collections.Generic;
using UnityEngine;

public class GoSpline
{
	private const int SamplesPerSegment = 20;
	private readonly List<Vector3> nodes;
	private readonly GoSplineType type;
	private readonly List<Vector3> samples = new List<Vector3>();
	private readonly List<float> lengths = new List<float>();

	public GoSpline(List<Vector3> nodes, bool useStraightLines = false)
	{
		this.nodes = new List<Vector3>(nodes);
		if (useStraightLines || this.nodes.Count < 3)
			type = GoSplineType.StraightLine;
		else if (this.nodes.Count == 3)
			type = GoSplineType.QuadraticBezier;
		else if (this.nodes.Count == 4)
			type = GoSplineType.CubicBezier;
		else
			type = GoSplineType.CatmullRom;
		Sample();
	}

	public GoSplineType splineType { get { return type; } }


	/// <summary>Measures the path again from its nodes.</summary>
	public void buildPath()
	{
		samples.Clear();
		lengths.Clear();
		Sample();
	}

	/// <summary>Total length of the path.</summary>
	public float pathLength { get { return lengths.Count == 0 ? 0f : lengths[lengths.Count - 1]; } }

	/// <summary>The point a fraction t (0 to 1) of the way along the path, by length.</summary>
	public Vector3 getPointOnPath(float t)
	{
		if (samples.Count == 0)
			return Vector3.zero;
		if (samples.Count == 1 || pathLength <= 0f)
			return samples[0];
		float target = Mathf.Clamp01(t) * pathLength;
		int i = lengths.BinarySearch(target);
		if (i >= 0)
			return samples[i];
		i = ~i;
		if (i >= samples.Count)
			return samples[samples.Count - 1];
		float span = lengths[i] - lengths[i - 1];
		return Vector3.LerpUnclamped(samples[i - 1], samples[i], span > 0f ? (target - lengths[i - 1]) / span : 0f);
	}

	private void Sample()
	{
		int segments = type == GoSplineType.StraightLine ? Mathf.Max(nodes.Count - 1, 0) : type == GoSplineType.CatmullRom ? nodes.Count - 1 : 1;
		int steps = type == GoSplineType.StraightLine ? 1 : SamplesPerSegment;
		if (nodes.Count > 0)
			Add(nodes[0]);
		for (int s = 0; s < segments; s++)
		{
			for (int k = 1; k <= steps; k++)
				Add(PointOnSegment(s, (float)k / steps));
		}
	}

	private void Add(Vector3 point)
	{
		lengths.Add(samples.Count == 0 ? 0f : lengths[lengths.Count - 1] + Vector3.Distance(samples[samples.Count - 1], point));
		samples.Add(point);
	}

	private Vector3 PointOnSegment(int segment, float t)
	{
		switch (type)
		{
			case GoSplineType.QuadraticBezier:
			{
				float u = 1f - t;
				return u * u * nodes[0] + 2f * u * t * nodes[1] + t * t * nodes[2];
			}
			case GoSplineType.CubicBezier:
			{
				float u = 1f - t;
				return u * u * u * nodes[0] + 3f * u * u * t * nodes[1] + 3f * u * t * t * nodes[2] + t * t * t * nodes[3];
			}
			case GoSplineType.CatmullRom:
			{
				Vector3 p0 = nodes[Mathf.Max(segment - 1, 0)];
				Vector3 p1 = nodes[segment];
				Vector3 p2 = nodes[segment + 1];
				Vector3 p3 = nodes[Mathf.Min(segment + 2, nodes.Count - 1)];
				float t2 = t * t, t3 = t2 * t;
				return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
			default:
				return Vector3.LerpUnclamped(nodes[segment], nodes[segment + 1], t);
		}
	}
}
