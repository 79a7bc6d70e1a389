using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom curve through the positions of its control point objects (set on the prefab;
/// empty slots are skipped). GetSplinePointList samples it for a GoSpline path.
/// </summary>
public class SplineCurveCatmullRom : MonoBehaviour
{
	public GameObject[] controlPoints = new GameObject[0];
	public int samplesPerSegment = 10;

	public List<Vector3> GetSplinePointList()
	{
		List<Vector3> points = new List<Vector3>();
		foreach (GameObject point in controlPoints)
		{
			if (point != null)
			{
				points.Add(point.transform.position);
			}
		}
		if (points.Count < 3)
		{
			return points;
		}

		List<Vector3> curve = new List<Vector3>();
		int steps = Mathf.Max(1, samplesPerSegment);
		for (int i = 0; i < points.Count - 1; i++)
		{
			Vector3 p0 = points[Mathf.Max(0, i - 1)];
			Vector3 p1 = points[i];
			Vector3 p2 = points[i + 1];
			Vector3 p3 = points[Mathf.Min(points.Count - 1, i + 2)];
			for (int s = 0; s < steps; s++)
			{
				curve.Add(CatmullRom(p0, p1, p2, p3, (float)s / steps));
			}
		}
		curve.Add(points[points.Count - 1]);
		return curve;
	}

	private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * ((2f * p1) + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (-p0 + 3f * p1 - 3f * p2 + p3) * t3);
	}
}
