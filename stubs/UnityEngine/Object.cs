// Stands in for the Unity engine's UnityEngine.Object: names, ids, Instantiate (a copy of the object and
// its hierarchy with the serialized fields, references inside the copy pointing into the copy), Destroy at
// the end of the frame, Find, DontDestroyOnLoad, and `== null` true for a destroyed object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_NextId;
		readonly int m_InstanceId = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed, m_DestroyPending;

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && this == null; }
		public override int GetHashCode() { return m_InstanceId; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj) || obj.m_DestroyPending) return;
			obj.m_DestroyPending = t <= 0f;
			EngineLoop.s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in EngineLoop.s_Scene.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		// Instantiate: a copy of a GameObject's hierarchy (or of a plain object), then Awake/OnEnable in the copy.
		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			var map = new Dictionary<Object, Object>();
			if (sourceGo == null)
			{
				var copy = (Object)NewInstance(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var created = new List<GameObject>();
			var root = CloneTree(sourceGo, map, created);
			root.name = sourceGo.name + "(Clone)";
			foreach (var pair in map) if (!(pair.Key is GameObject) && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (parent != null) root.transform.SetParent(parent, worldStays);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			foreach (var go in created) EngineLoop.s_Scene.Add(go);
			foreach (var go in created) if (go.activeInHierarchy) { go.m_Woke = go.m_Placeholder; foreach (var c in go.m_Components.ToArray()) EngineLoop.Wake(c); }
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
		{
			var go = new GameObject(source.name, false);
			created.Add(go);
			map[source] = go;
			go.m_Active = source.m_Active;
			go.m_Tag = source.m_Tag;
			go.layer = source.layer;
			go.m_Placeholder = source.m_Placeholder;
			go.m_Part = source.m_Part;
			var t = go.transform;
			map[source.transform] = t;
			t.m_LocalPosition = source.transform.m_LocalPosition;
			t.m_LocalRotation = source.transform.m_LocalRotation;
			t.m_LocalScale = source.transform.m_LocalScale;
			foreach (var c in source.m_Components)
			{
				if (c is Transform) continue;
				var copy = (Component)NewInstance(c.GetType());
				copy.m_GameObject = go;
				if (c is Behaviour) ((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform.m_Children)
				CloneTree(child.gameObject, map, created).transform.SetParent(t, false);
			return go;
		}

		internal static object NewInstance(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
		}

		static readonly object Skip = new object();

		// The engine copies the serialized fields: the stand-in's own classes keep all their state, the
		// project's classes their public and [SerializeField] fields.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			bool own = from.GetType().Assembly == typeof(Object).Assembly;
			for (var type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
			{
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!own && !IsSerialized(f)) continue;
					var value = own ? CopyOwn(f.GetValue(from), map) : CopyValue(f.GetValue(from), f.FieldType, map, 0);
					if (value != Skip) f.SetValue(to, value);
				}
			}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// The stand-in's own state: collections and plain state objects are copied, not shared with the original.
		static object CopyOwn(object value, Dictionary<Object, Object> map)
		{
			var array = value as Array;
			if (array != null)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyOwn(copy.GetValue(i), map), i);
				return copy;
			}
			var list = value as IList;
			if (list != null)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(CopyOwn(item, map));
				return copy;
			}
			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry e in dictionary) copy[e.Key] = CopyOwn(e.Value, map);
				return copy;
			}
			if (value != null && !(value is Object) && value.GetType().IsClass && value.GetType().Assembly == typeof(Object).Assembly)
				return s_MemberwiseClone.Invoke(value, null);
			return Remap(value, map);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			return value is Object && map.TryGetValue((Object)value, out mapped) ? mapped : value;
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type)) return Remap(value, map);
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return value;
			// A null value, or one nested past depth 7, is skipped, so the copy's field keeps what
			// its constructor set, and a null list item stays null; Unity's serializer gives a
			// field of a serializable class a new instance instead of null.
			if (value == null || depth > 7) return Skip;
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				var source = (Array)value;
				var array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					var item = CopyValue(source.GetValue(i), type.GetElementType(), map, depth + 1);
					if (item != Skip) array.SetValue(item, i);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
				{
					var copy = CopyValue(item, type.GetGenericArguments()[0], map, depth + 1);
					list.Add(copy == Skip ? null : copy);
				}
				return list;
			}
			// Only an object of exactly the field's declared type is copied, and a subclass
			// instance is skipped; Unity's serializer without SerializeReference stores such a
			// value as the declared type.
			if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type)
				&& type.Assembly != typeof(object).Assembly && value.GetType() == type)
			{
				var copy = NewInstance(type);
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!IsSerialized(f)) continue;
						var v = CopyValue(f.GetValue(value), f.FieldType, map, depth + 1);
						if (v != Skip) f.SetValue(copy, v);
					}
				return copy;
			}
			return Skip;
		}
	}
}
