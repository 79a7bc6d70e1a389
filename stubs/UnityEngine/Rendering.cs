// Stands in for the Unity engine's rendering classes (renderers, meshes, materials, shaders, textures,
// sprites, text meshes, cameras, lights): they keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = { s_Default };
		static readonly Material s_Default = new Material((Shader)null) { name = "Default-Material" };
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Unity's isVisible is true only while some camera sees the renderer; here it just means
		/// enabled and active.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool receiveShadows { get; set; }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		MaterialPropertyBlock m_Block = new MaterialPropertyBlock();
		public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = new MaterialPropertyBlock(); m_Block.CopyFrom(properties); }
		/// <summary>
		/// Unity gives the world-space box around what is drawn; this stub gives a zero-size box at
		/// the transform's position.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		// As the engine's: .material gives this renderer its own copy of the shared material on first use.
		public Material material
		{
			get
			{
				var m = sharedMaterial;
				// Unity names the instance after the shared material with " (Instance)" added;
				// this copy keeps the same name.
				if (m != null && m.m_Owner != this) { m = new Material(m) { m_Owner = this }; m_Materials[0] = m; }
				return m;
			}
			set { m_Materials = new[] { value }; }
		}
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials = new[] { value }; } }
		/// <summary>
		/// Unity's materials getter gives a copy of the array and instances every material; this
		/// stub hands out its own array with the shared materials.
		/// </summary>
		public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
	}

	public class MeshRenderer : Renderer { }

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
		internal void CopyFrom(MaterialPropertyBlock other) { m_Values.Clear(); foreach (var p in other.m_Values) m_Values[p.Key] = p.Value; }
		public bool isEmpty { get { return m_Values.Count == 0; } }
		public void Clear() { m_Values.Clear(); }
		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
		public void SetTexture(string name, Texture value) { m_Values[name] = value; }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		/// <summary>
		/// Unity's mesh getter duplicates the shared mesh on first use; here mesh and sharedMesh
		/// are one object, and a new empty mesh is made only when none is set.
		/// </summary>
		public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public int vertexCount { get { return vertices.Length; } }
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void MarkDynamic() { }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Unity returns null for a shader name it doesn't know; this stub always returns a new
		/// shader with that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
		internal Renderer m_Owner;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value; name = source.name; }
		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		T Get<T>(string key, T fallback) { object v; return m_Properties.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
		/// <summary>
		/// Unity asks whether the shader declares the property; this stub only knows properties
		/// that were set on this material or copied into it.
		/// </summary>
		public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetColor(string name, Color value) { m_Properties[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		public int GetInt(string name) { return Get(name, 0); }
		public void SetInt(string name, int value) { m_Properties[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { m_Properties[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }
		public void SetTextureOffset(string name, Vector2 value) { m_Properties[name + "_Offset"] = value; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
		}
		public TextureFormat format { get; private set; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int w, int h) { width = w; height = h; return true; }
		// No image decoder in the stand-in: the texture keeps the bytes' size only when it is a PNG header.
		public bool LoadImage(byte[] data)
		{
			// Unity also decodes JPEG data, which makes this stub return false.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 0x50) return false;
			Resize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector4 border { get; private set; }
		/// <summary>
		/// Unity gives pivot in pixels, while Create takes it as a fraction of the rect; this stub
		/// stores the value that was passed to Create.
		/// </summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>
		/// This box is always centred at the origin, whereas Unity's sprite bounds move with the
		/// pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class Font : Object
	{
		public Material material { get; set; }
		public int fontSize { get; set; }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float offsetZ { get; set; }
		public TextAnchor anchor { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, value); } }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	// Its keys are set in the inspector (not in the repo); a new gradient runs white to white, as the engine's does.
	[Serializable]
	public class Gradient
	{
		public Color Evaluate(float time) { return Color.white; }
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// Unity picks only an enabled camera tagged MainCamera; this stub doesn't check enabled.
		/// </summary>
		public static Camera main { get { foreach (var c in allCameras) if (c.CompareTag("MainCamera")) return c; return null; } }
		/// <summary>
		/// Unity's current is the camera that is rendering and is null outside rendering; here it
		/// is always main.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public void Render() { }

		// Orthographic projection of the world onto the screen (the stand-in's cameras are orthographic for this math).
		float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * 10f; } }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var v = WorldToViewportPoint(p);
			return new Vector3(pixelRect.x + v.x * pixelWidth, pixelRect.y + v.y * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorldPoint(new Vector3((p.x - pixelRect.x) / Mathf.Max(1, pixelWidth), (p.y - pixelRect.y) / Mathf.Max(1, pixelHeight), p.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var local = transform.InverseTransformPoint(p);
			float h = HalfHeight, w = h * aspect;
			return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float h = HalfHeight, w = h * aspect;
			return transform.TransformPoint(new Vector3((p.x - 0.5f) * 2f * w, (p.y - 0.5f) * 2f * h, p.z));
		}
		public Ray ViewportPointToRay(Vector3 p) { return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward); }
		/// <summary>
		/// Rays here always run parallel to the camera's forward vector, even for a perspective
		/// camera, whose rays in Unity spread out from the camera.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward); }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
