// Stands in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite,
// tk2dTiledSprite, tk2dClippedSprite). They keep their state (sprite, color, scale, dimensions,
// clip rectangle, sort order) and draw nothing.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] private tk2dSpriteCollectionData collection;
	[SerializeField] protected int _spriteId;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;
	[SerializeField] private bool _flipX;
	[SerializeField] private bool _flipY;
	[SerializeField] private int _sortingOrder;

	/// <summary>The mesh a sprite with a mesh collider would build for it; none is built here.</summary>
	protected Mesh meshColliderMesh;

	/// <summary>The collection the sprite's name is looked up in; the blank one when it has none.</summary>
	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	/// <summary>The collection names are looked up in: the sprite's own, else the shared blank one.</summary>
	protected tk2dSpriteCollectionData collectionInst { get { return collection != null ? collection : tk2dSpriteCollectionData.Blank; } }

	private tk2dSpriteCollectionData Names { get { return collectionInst; } }

	protected virtual void Awake()
	{
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; Build(); }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; UpdateColors(); }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; UpdateVertices(); }
	}

	public bool FlipX { get { return _flipX; } set { _flipX = value; } }

	public bool FlipY { get { return _flipY; } set { _flipY = value; } }

	public int SortingOrder
	{
		get { return _sortingOrder; }
		set { _sortingOrder = value; Renderer r = GetComponent<Renderer>(); if (r != null) r.sortingOrder = value; }
	}

	public tk2dSpriteDefinition CurrentSprite { get { return Names.GetSpriteDefinition(_spriteId); } }

	public int GetSpriteIdByName(string name)
	{
		return Names.GetSpriteIdByName(name);
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public void SetSprite(string spriteName)
	{
		spriteId = GetSpriteIdByName(spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		SetSprite(spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		SetSprite(newSpriteId);
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return CurrentSprite ?? new tk2dSpriteDefinition();
	}

	/// <summary>The size the sprite covers before scaling, in units.</summary>
	protected virtual Vector2 UnscaledSize { get { return GetCurrentSpriteDef().size; } }

	/// <summary>The local bounds the sprite would cover, around its anchor.</summary>
	public Bounds GetBounds()
	{
		Vector2 size = UnscaledSize;
		Vector2 anchor = GetCurrentSpriteDef().anchor;
		Vector3 extent = new Vector3(size.x * _scale.x, size.y * _scale.y, 0f);
		Vector3 center = new Vector3((size.x * 0.5f - anchor.x) * _scale.x, (size.y * 0.5f - anchor.y) * _scale.y, 0f);
		return new Bounds(center, extent);
	}

	public Bounds GetUntrimmedBounds()
	{
		return GetBounds();
	}

	/// <summary>Fills colors (one per vertex) with the sprite's color.</summary>
	protected void SetColors(Color32[] colors)
	{
		Color32 c = _color;
		for (int i = 0; i < colors.Length; i++)
			colors[i] = c;
	}

	/// <summary>
	/// The mesh steps a sprite class can change: the stand-in builds no mesh, so the base steps do
	/// nothing and a sprite that makes its own mesh overrides them.
	/// </summary>
	protected virtual void UpdateColors() { }
	protected virtual void UpdateVertices() { }
	protected virtual void UpdateGeometry() { }
	protected virtual void UpdateMaterial() { }
	protected virtual int GetNumVertices() { return 0; }
	protected virtual int GetCurrentVertexCount() { return 0; }

	/// <summary>Would rebuild the mesh; nothing is drawn, so the state is all there is.</summary>
	public virtual void Build()
	{
	}

	public void ForceBuild()
	{
		Build();
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	/// <summary>
	/// Makes a sprite on a new GameObject from a region of a texture, with a collection of its own
	/// (on a GameObject of its own) that holds that one sprite.
	/// </summary>
	public static GameObject CreateFromTexture(Texture2D texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		GameObject collectionObject = new GameObject("SpriteCollection");
		tk2dSpriteCollectionData collection = collectionObject.AddComponent<tk2dSpriteCollectionData>();
		float unitsPerTexel = 1f / size.pixelsPerUnit;
		collection.spriteDefinitions.Add(new tk2dSpriteDefinition
		{
			name = texture != null ? texture.name : "Sprite",
			texture = texture,
			size = new Vector2(region.width, region.height) * unitsPerTexel,
			texelSize = new Vector2(unitsPerTexel, unitsPerTexel),
			anchor = anchor * unitsPerTexel
		});
		GameObject spriteObject = new GameObject("Sprite");
		tk2dSprite sprite = spriteObject.AddComponent<tk2dSprite>();
		sprite.Collection = collection;
		sprite.spriteId = 0;
		return spriteObject;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);
	[SerializeField] private bool _borderOnly;

	/// <summary>Whether only the border is drawn, leaving the middle open.</summary>
	public bool BorderOnly
	{
		get { return _borderOnly; }
		set { _borderOnly = value; Build(); }
	}

	/// <summary>The sprite's size in texels.</summary>
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; Build(); }
	}

	protected override Vector2 UnscaledSize
	{
		get { Vector2 texel = GetCurrentSpriteDef().texelSize; return new Vector2(_dimensions.x * texel.x, _dimensions.y * texel.y); }
	}
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);

	/// <summary>The size the tiles fill, in texels.</summary>
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; Build(); }
	}

	protected override Vector2 UnscaledSize
	{
		get { Vector2 texel = GetCurrentSpriteDef().texelSize; return new Vector2(_dimensions.x * texel.x, _dimensions.y * texel.y); }
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] private Rect _clipRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>The part of the sprite shown, as fractions of its width and height.</summary>
	public Rect ClipRect
	{
		get { return _clipRect; }
		set { _clipRect = value; Build(); }
	}

	protected override Vector2 UnscaledSize
	{
		get { Vector2 size = GetCurrentSpriteDef().size; return new Vector2(size.x * _clipRect.width, size.y * _clipRect.height); }
	}
}
