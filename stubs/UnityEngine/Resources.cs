// Stands in for the Unity engine's assets: Resources, AssetBundle, Caching, TextAsset, ScriptableObject and
// JsonUtility. The game's art is not in the repo: a prefab loaded by path is a blank placeholder GameObject
// (its children and components made on demand), a material, texture, sprite or clip a blank one. Text and
// data assets are read from a Resources folder under Application.dataPath or the program's folder when one holds them, else are missing (null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)NewInstance(type);
			EngineLoop.CallMessage(so, "Awake");
			EngineLoop.CallMessage(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			var value = Newtonsoft.Json.JsonConvert.DeserializeObject(json, type);
			var receiver = value as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnAfterDeserialize();
			return value;
		}
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			var receiver = obj as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnBeforeSerialize();
			return Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
		}
	}

	internal static class Assets
	{
		// What the engine would load for a missing asset of this type: a blank of the art kinds, else null. The
		// asset is named as the engine names it: its file name without the extension (a bundle's "X.prefab" is X).
		internal static Object Blank(string path, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			// An untyped load gives whatever the path holds: a text asset where the Resources folder has its file.
			if (type == null || type == typeof(Object)) return (Object)ReadText(path, name) ?? GameObject.Placeholder(name);
			if (type == typeof(GameObject)) return GameObject.Placeholder(name);
			if (typeof(Component).IsAssignableFrom(type)) return GameObject.Placeholder(name).GetComponent(type);
			if (typeof(TextAsset).IsAssignableFrom(type)) return ReadText(path, name);
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ReadData(path, type);
			Object blank = null;
			if (type == typeof(Material)) blank = new Material((Shader)null);
			else if (type == typeof(Texture) || type == typeof(Texture2D)) blank = new Texture2D(4, 4);
			else if (type == typeof(Sprite)) blank = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f), 100f);
			else if (type == typeof(AudioClip) || type == typeof(AnimationClip) || type == typeof(Mesh) || type == typeof(Font) || type == typeof(Shader))
				blank = (Object)Object.NewInstance(type);
			if (blank != null) blank.name = name;
			return blank;
		}

		static ScriptableObject ReadData(string path, Type type)
		{
			var file = ReadText(path, Path.GetFileNameWithoutExtension(path));
			return file == null ? null : DataAsset.Read(path, type, file);
		}

		static TextAsset ReadText(string path, string name)
		{
			foreach (var root in new[] { Application.dataPath, AppContext.BaseDirectory })
			{
				var dir = Path.Combine(root, "Resources", Path.GetDirectoryName(path) ?? "");
				var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			return null;
		}
	}

	// A data asset's file: a JSON object of its serialized fields. "m_Script" names its class where that is a
	// subclass of the type asked; a field that references another asset names that asset's path from this file's
	// folder; what the file leaves out is there as the engine would deserialize it (see GameObject.FillSerialized).
	static class DataAsset
	{
		internal static ScriptableObject Read(string path, Type type, TextAsset file)
		{
			var json = Newtonsoft.Json.Linq.JObject.Parse(file.text);
			var script = (string)json["m_Script"];
			if (script != null)
				type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
					.FirstOrDefault(t => t.Name == script && type.IsAssignableFrom(t)) ?? type;
			var data = (ScriptableObject)Object.NewInstance(type);
			var serializer = Newtonsoft.Json.JsonSerializer.Create(new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new Fields() });
			serializer.Converters.Add(new Reference(path.Substring(0, Math.Max(0, path.LastIndexOf('/')))));
			json.Remove("m_Script");
			serializer.Populate(json.CreateReader(), data);
			Fill(data, 0);
			data.name = file.name;
			EngineLoop.CallMessage(data, "Awake");
			EngineLoop.CallMessage(data, "OnEnable");
			return data;
		}

		// What the file left out of the asset and of each [Serializable] value it gave (array and list items too).
		static void Fill(object target, int depth)
		{
			if (depth > 6) return;
			GameObject.FillSerialized(target, null, 0);
			for (var t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly).Where(Object.IsSerialized))
				{
					var value = f.GetValue(target);
					var items = value as System.Collections.IList;
					foreach (var item in items != null ? items.Cast<object>() : new[] { value })
						if (item != null && !(item is Object) && !(item is string) && item.GetType().IsDefined(typeof(SerializableAttribute), false) && item.GetType().IsClass) Fill(item, depth + 1);
				}
		}

		// The engine's serialized fields: public or [SerializeField], on the class and its bases.
		sealed class Fields : Newtonsoft.Json.Serialization.DefaultContractResolver
		{
			protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
			{
				var fields = new List<System.Reflection.MemberInfo>();
				for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
					fields.AddRange(t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly).Where(Object.IsSerialized));
				return fields;
			}
			protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}
		}

		// A reference to another asset, by its path from the referencing file's folder.
		sealed class Reference : Newtonsoft.Json.JsonConverter
		{
			readonly string m_Folder;
			public Reference(string folder) { m_Folder = folder; }
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override bool CanWrite { get { return false; } }
			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
			{
				return reader.TokenType == Newtonsoft.Json.JsonToken.String ? Assets.Blank(m_Folder + "/" + (string)reader.Value, objectType) : null;
			}
			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) { throw new NotSupportedException(); }
		}
	}

	public static class Resources
	{
		public static Object Load(string path) { return Assets.Blank(path, null); }
		public static Object Load(string path, Type systemTypeInstance) { return Assets.Blank(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return Assets.Blank(path, typeof(T)) as T; }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { m_Asset = Load(path, type) }; r.Complete(); return r; }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}

	// An asset bundle whose contents the stand-in cannot read: its assets load as Resources' missing ones do.
	public sealed class AssetBundle : Object
	{
		internal static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
		internal static AssetBundle Open(string name) { var b = new AssetBundle { name = name }; s_Loaded.Add(b); return b; }

		public bool Contains(string name) { return true; }
		public Object LoadAsset(string name) { return Assets.Blank(name, null); }
		public Object LoadAsset(string name, Type type) { return Assets.Blank(name, type); }
		public T LoadAsset<T>(string name) where T : Object { return Assets.Blank(name, typeof(T)) as T; }
		public Object[] LoadAllAssets() { return new Object[0]; }
		public T[] LoadAllAssets<T>() where T : Object { return new T[0]; }
		public Object Load(string name) { return LoadAsset(name); }
		public Object Load(string name, Type type) { return LoadAsset(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); m_Destroyed = true; }

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			return Open(Path.GetFileNameWithoutExtension(path));
		}
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { var r = new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) }; r.Complete(); return r; }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return LoadFromFileAsync(path); }
	}

	[Serializable]
	public struct Hash128
	{
		readonly string m_Hex;
		Hash128(string hex) { m_Hex = hex; }
		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_Hex = string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", u32_0, u32_1, u32_2, u32_3); }
		public bool isValid { get { return !string.IsNullOrEmpty(m_Hex) && m_Hex.Trim('0').Length > 0; } }
		public static Hash128 Parse(string hashString) { return new Hash128((hashString ?? "").ToLowerInvariant().PadRight(32, '0').Substring(0, 32)); }
		public override string ToString() { return m_Hex ?? new string('0', 32); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.ToString() == b.ToString(); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Hash128 && this == (Hash128)o; }
		public override int GetHashCode() { return ToString().GetHashCode(); }
	}

	// The download cache: the stand-in keeps the versions it has downloaded this run.
	public static class Caching
	{
		internal static readonly HashSet<string> s_Cached = new HashSet<string>();
		public static bool enabled { get; set; } = true;
		public static bool ready { get { return true; } }
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		public static bool IsVersionCached(string url, int version) { return s_Cached.Contains(url + "#" + version); }
		public static bool IsVersionCached(string url, Hash128 hash) { return s_Cached.Contains(url + "#" + hash); }
		public static bool CleanCache() { s_Cached.Clear(); return true; }
		public static bool CleanCache(bool clearCache) { return CleanCache(); }
	}
}
