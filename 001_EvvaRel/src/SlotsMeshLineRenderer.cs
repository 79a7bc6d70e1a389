/*
 * Rebuilds the line mesh from the given points, creating the mesh on first use and leaving it
 * untouched when fewer than two points arrive.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class SlotsMeshLineRenderer : MeshLineRenderer
{
	public override void DrawLine(List<Vector3> pts, bool shouldTrace = false)
	{
		controlPoints = pts;
		if (controlPoints.Count < 2)
			return;

		if (mesh == null)
		{
			mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = mesh;
		}
		
		// Vertices are assigned first because each later calculation reads mesh.vertices.
		mesh.Clear();
		mesh.vertices = CalculateVerts();
		mesh.uv = CalculateUV(mesh.vertices);
		mesh.normals = CalculateNormals(mesh.vertices);
		mesh.triangles = CalculateTriangles(mesh.vertices);
	}
}
