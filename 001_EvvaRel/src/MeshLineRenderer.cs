using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws a line through control points as a flat strip mesh of the set width, turned to face
/// facingCamera (the view's forward axis when none is set). Each point gives two vertices, one
/// on each side of the line.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshLineRenderer : MonoBehaviour
{
	public Camera facingCamera;

	protected List<Vector3> controlPoints = new List<Vector3>();
	protected Mesh mesh;
	protected float lineWidth = 1f;

	public void SetMaterial(Material material)
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer == null)
		{
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		meshRenderer.material = material;
	}

	public void SetLineWidth(float width)
	{
		lineWidth = width;
	}

	public virtual void DrawLine(List<Vector3> pts, bool shouldTrace = false)
	{
		controlPoints = pts;
		if (mesh == null)
		{
			mesh = new Mesh();
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			if (meshFilter == null)
			{
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
			meshFilter.mesh = mesh;
		}

		mesh.Clear();
		if (controlPoints == null || controlPoints.Count < 2)
		{
			return;
		}
		mesh.vertices = CalculateVerts();
		mesh.uv = CalculateUV(mesh.vertices);
		mesh.normals = CalculateNormals(mesh.vertices);
		mesh.triangles = CalculateTriangles(mesh.vertices);
	}

	/// <summary>
	/// Two vertices a point, half the width to each side of the line, in this object's space.
	/// </summary>
	protected Vector3[] CalculateVerts()
	{
		Vector3 viewDir = facingCamera != null ? facingCamera.transform.forward : Vector3.forward;
		Vector3[] verts = new Vector3[controlPoints.Count * 2];
		for (int i = 0; i < controlPoints.Count; i++)
		{
			Vector3 prev = controlPoints[Mathf.Max(0, i - 1)];
			Vector3 next = controlPoints[Mathf.Min(controlPoints.Count - 1, i + 1)];
			Vector3 side = Vector3.Cross(next - prev, viewDir).normalized * (lineWidth * 0.5f);
			verts[i * 2] = transform.InverseTransformPoint(controlPoints[i] + side);
			verts[i * 2 + 1] = transform.InverseTransformPoint(controlPoints[i] - side);
		}
		return verts;
	}

	/// <summary>
	/// U runs along the line from 0 to 1; V is 0 on one side and 1 on the other.
	/// </summary>
	protected Vector2[] CalculateUV(Vector3[] verts)
	{
		Vector2[] uv = new Vector2[verts.Length];
		int pairs = verts.Length / 2;
		for (int i = 0; i < pairs; i++)
		{
			float u = pairs > 1 ? (float)i / (pairs - 1) : 0f;
			uv[i * 2] = new Vector2(u, 0f);
			uv[i * 2 + 1] = new Vector2(u, 1f);
		}
		return uv;
	}

	protected Vector3[] CalculateNormals(Vector3[] verts)
	{
		Vector3 normal = facingCamera != null ? -facingCamera.transform.forward : Vector3.back;
		Vector3[] normals = new Vector3[verts.Length];
		for (int i = 0; i < normals.Length; i++)
		{
			normals[i] = normal;
		}
		return normals;
	}

	/// <summary>
	/// Two triangles for each segment between neighbouring point pairs.
	/// </summary>
	protected int[] CalculateTriangles(Vector3[] verts)
	{
		int segments = verts.Length / 2 - 1;
		if (segments < 1)
		{
			return new int[0];
		}
		int[] tris = new int[segments * 6];
		for (int s = 0; s < segments; s++)
		{
			int v = s * 2;
			tris[s * 6] = v;
			tris[s * 6 + 1] = v + 2;
			tris[s * 6 + 2] = v + 1;
			tris[s * 6 + 3] = v + 1;
			tris[s * 6 + 4] = v + 2;
			tris[s * 6 + 5] = v + 3;
		}
		return tris;
	}
}
