// Stands in for the Unity engine's physics (colliders, rigidbodies, raycasts): they keep their state; a raycast
// tests the ray against the enabled colliders' boxes in the scene and simulates nothing else.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>
		/// The base Collider and MeshCollider get a zero-size box at the transform position here;
		/// Unity tests the collider's real shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			var b = bounds;
			float tmin = 0f, tmax = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(ray.direction[i]) < 1E-6f) { if (ray.origin[i] < b.min[i] || ray.origin[i] > b.max[i]) return false; continue; }
				float t1 = (b.min[i] - ray.origin[i]) / ray.direction[i], t2 = (b.max[i] - ray.origin[i]) / ray.direction[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			// The normal stays zero, and a ray starting inside the box hits at distance 0; Unity
			// gives the surface normal and skips colliders the ray starts inside.
			hitInfo = new RaycastHit { m_Collider = this, point = ray.GetPoint(tmin), distance = tmin };
			return true;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>
		/// The box is axis-aligned here and ignores the transform's rotation; Unity's box collider
		/// turns with the object.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}

	public sealed class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
	}

	public sealed class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
		public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Adds force/mass to velocity at once, like an impulse; Unity's default ForceMode.Force
		/// spreads it over the physics step.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force / Mathf.Max(mass, 1E-6f); }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				RaycastHit hit;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(new Ray(origin, direction), maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { RaycastHit hit; return Raycast(ray, out hit, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { RaycastHit hit; return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask); }
	}
}
