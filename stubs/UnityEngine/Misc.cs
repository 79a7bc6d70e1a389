// Stands in for the Unity engine's small helpers: LayerMask (the layer names), RenderSettings, Gizmos and
// the immediate-mode GUI (nothing is drawn, no button is ever pressed), and Physics2D's ray test.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// The engine's built-in layers, and the project's own as its LayerOverride.ObjectLayer lists their indices
		// (the project's layer settings are not in the repo).
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Main", 8 }, { "SubView", 9 }, { "Menu", 10 }, { "Menu_Tables", 11 }, { "Slider", 12 }, { "Dialog", 13 },
			{ "Dialog_Mask", 14 }, { "Effects", 15 }, { "TopUI", 16 }, { "ReelsBG", 17 }, { "Strip", 18 }, { "World3d", 20 },
			{ "UI-Dialog", 21 }, { "Progressive", 25 }
		};
		public int value;
		public static int NameToLayer(string layerName) { int layer; return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, Texture image) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, Texture image) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		// The nearest enabled 2D box collider (its XY rectangle in world space, at its z) that the ray passes through.
		public static RaycastHit2D GetRayIntersection(Ray ray) { return GetRayIntersection(ray, float.PositiveInfinity); }
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask = Physics.DefaultRaycastLayers)
		{
			var best = new RaycastHit2D();
			foreach (BoxCollider2D box in Object.FindObjectsOfType(typeof(BoxCollider2D)))
			{
				if (!box.isActiveAndEnabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				var t = box.transform;
				float d = Mathf.Abs(ray.direction.z) < 1E-6f ? 0f : (t.position.z - ray.origin.z) / ray.direction.z;
				if (d < 0f || d > distance || (best.collider != null && d >= best.distance)) continue;
				var local = t.InverseTransformPoint(ray.GetPoint(d)) - (Vector3)box.offset;
				if (Mathf.Abs(local.x) <= box.size.x / 2f && Mathf.Abs(local.y) <= box.size.y / 2f)
					best = new RaycastHit2D { collider = box, point = ray.GetPoint(d), distance = d };
			}
			return best;
		}
	}
}
