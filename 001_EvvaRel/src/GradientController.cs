using UnityEngine;

/// <summary>
/// Colours the mesh of its object with a two-colour gradient: the vertices at the start edge
/// take startColor, those at the far edge endColor, and the ones between a blend by position.
/// </summary>
public class GradientController : MonoBehaviour
{
	public enum Direction
	{
		TopToBottom,
		BottomToTop,
		LeftToRight,
		RightToLeft
	}

	public Direction direction = Direction.TopToBottom;
	public Color startColor = Color.white;
	public Color endColor = Color.white;

	void Start()
	{
		RefreshGradient();
	}

	public void SetGradient(Direction newDirection, Color newStartColor, Color newEndColor, bool refresh = true)
	{
		direction = newDirection;
		startColor = newStartColor;
		endColor = newEndColor;
		if (refresh)
		{
			RefreshGradient();
		}
	}

	/// <summary>
	/// Writes the gradient into the vertex colours of the object's mesh; an object without a
	/// mesh keeps the colours for the next refresh.
	/// </summary>
	public void RefreshGradient()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		Mesh mesh = meshFilter != null ? meshFilter.sharedMesh : null;
		if (mesh == null)
		{
			return;
		}

		Vector3[] vertices = mesh.vertices;
		if (vertices == null || vertices.Length == 0)
		{
			return;
		}

		bool vertical = direction == Direction.TopToBottom || direction == Direction.BottomToTop;
		float min = float.MaxValue;
		float max = float.MinValue;
		foreach (Vector3 v in vertices)
		{
			float p = vertical ? v.y : v.x;
			min = Mathf.Min(min, p);
			max = Mathf.Max(max, p);
		}

		Color[] colors = new Color[vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			float p = vertical ? vertices[i].y : vertices[i].x;
			float t = max > min ? (p - min) / (max - min) : 0f;
			// t runs from the bottom (or left) edge; the start colour sits on the edge named first.
			if (direction == Direction.TopToBottom || direction == Direction.RightToLeft)
			{
				t = 1f - t;
			}
			colors[i] = Color.Lerp(startColor, endColor, t);
		}
		mesh.colors = colors;
	}
}
