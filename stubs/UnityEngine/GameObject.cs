// Stands in for the Unity engine's GameObject: name, tag, layer, active state, its components (added, got
// and removed by type) and the scene lookups. A placeholder (a prefab or asset whose art is not in the
// repo) makes a component asked of it on demand.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true, m_Placeholder, m_IsAsset, m_DontDestroyOnLoad;
		internal string m_Tag = "Untagged";
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var type in components) AddComponent(type);
		}
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (inScene) EngineLoop.s_Scene.Add(this);
		}

		// A blank GameObject standing for a prefab or asset that is not in the repo.
		internal static GameObject Placeholder(string name)
		{
			var go = new GameObject(name, false);
			go.m_Placeholder = go.m_IsAsset = true;
			return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		internal bool InScene { get { return !m_IsAsset && !m_Destroyed; } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			var subtree = GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
			var before = subtree.Select(g => g.activeInHierarchy).ToArray();
			m_Active = value;
			EngineLoop.ActiveChanged(subtree, before);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (var t in GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			var c = (Component)NewInstance(componentType);
			c.m_GameObject = this;
			m_Components.Add(c);
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && !t.IsAbstract && GetComponent(t, false) == null) AddComponent(t);
			if (InScene && activeInHierarchy) EngineLoop.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return GetComponent(type, true); }
		public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => c.GetType().Name == type); }
		internal Component GetComponent(Type type, bool onDemand)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			if (onDemand && m_Placeholder && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
				return AddComponent(type);
			return null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var found = FindInChildren(type, includeInactive).FirstOrDefault();
			return found ?? (m_Placeholder ? GetComponent(type, true) : null);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return FindInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return FindInChildren(type, includeInactive).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

		IEnumerable<Component> FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in GetComponents(type)) yield return c;
			foreach (var child in m_Transform.m_Children.ToArray())
				foreach (var c in child.gameObject.FindInChildren(type, includeInactive)) yield return c;
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				var c = t.gameObject.GetComponent(type, false);
				if (c != null) return c;
			}
			return m_Placeholder ? GetComponent(type, true) : null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in m_Components.OfType<MonoBehaviour>().ToArray()) received |= EngineLoop.Send(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (var t in GetComponentsInChildren<Transform>()) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		// Finds an active GameObject by name, or by path ("/Root/Child" from a root, "A/B" from any A).
		public static GameObject Find(string name)
		{
			var rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split(new[] { '/' }, 2);
			foreach (var go in EngineLoop.s_Scene.ToArray())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (rooted && go.transform.parent != null)) continue;
				if (parts.Length == 1) return go;
				var child = go.transform.Find(parts[1]);
				if (child != null && child.gameObject.activeInHierarchy) return child.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.s_Scene.Where(go => go.m_Tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
