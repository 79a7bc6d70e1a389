// Stands in for 2D Toolkit's sprite collection (tk2dSpriteCollectionData), sprite definition,
// collection size and tk2dUtil.SetCollectionAndSprite. The collections' art is not in the repo: a
// collection names its sprites, and a name or id it has not seen gets a blank definition on first lookup,
// as a placeholder for the missing atlas.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;

	/// <summary>The sprite's size in units before scaling; blank sprites have none.</summary>
	public Vector2 size;

	/// <summary>World units per texel.</summary>
	public Vector2 texelSize = Vector2.one;

	/// <summary>Where the sprite's anchor sits, from its lower-left corner, in units.</summary>
	public Vector2 anchor;

	public Texture2D texture;

	/// <summary>The material the sprite is drawn with.</summary>
	public Material materialInst;

	/// <summary>Texture coordinates of the sprite's corners; a blank sprite covers its whole texture.</summary>
	public Vector2[] uvs = { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };

	/// <summary>The sprite's local bounds around its anchor, before any scaling or trimming.</summary>
	public Bounds GetUntrimmedBounds()
	{
		return new Bounds(new Vector3(size.x * 0.5f - anchor.x, size.y * 0.5f - anchor.y, 0f), new Vector3(size.x, size.y, 0f));
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	/// <summary>The collection's sprites; one asked by an id it has not seen is blank, as one of the missing atlas.</summary>
	public class Definitions : List<tk2dSpriteDefinition>
	{
		public new tk2dSpriteDefinition this[int id]
		{
			get { while (Count <= id) Add(new tk2dSpriteDefinition { name = "" }); return base[id]; }
			set { base[id] = value; }
		}
	}

	public Definitions spriteDefinitions = new Definitions();

	private static tk2dSpriteCollectionData blank;

	/// <summary>The shared collection that sprites with none of their own name their sprites in.</summary>
	internal static tk2dSpriteCollectionData Blank
	{
		get
		{
			if (blank == null)
			{
				GameObject holder = new GameObject("tk2dBlankSpriteCollection");
				DontDestroyOnLoad(holder);
				blank = holder.AddComponent<tk2dSpriteCollectionData>();
			}
			return blank;
		}
	}

	/// <summary>The id of the sprite with this name; a name not seen before gets a blank sprite.</summary>
	public int Count { get { return spriteDefinitions.Count; } }

	/// <summary>The loaded collection whose object has this name; a blank one of that name when none is loaded.</summary>
	internal static tk2dSpriteCollectionData Named(string name)
	{
		foreach (tk2dSpriteCollectionData loaded in FindObjectsOfType<tk2dSpriteCollectionData>())
		{
			if (loaded.name == name)
				return loaded;
		}
		GameObject holder = new GameObject(name);
		DontDestroyOnLoad(holder);
		return holder.AddComponent<tk2dSpriteCollectionData>();
	}

	public int GetSpriteIdByName(string name)
	{
		int id = spriteDefinitions.FindIndex(d => d.name == name);
		if (id >= 0)
			return id;
		spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
		return spriteDefinitions.Count - 1;
	}

	public tk2dSpriteDefinition GetSpriteDefinition(int id)
	{
		return id >= 0 && id < spriteDefinitions.Count ? spriteDefinitions[id] : null;
	}
}

/// <summary>How texels map to world units for a collection made at run time.</summary>
public class tk2dSpriteCollectionSize
{
	public float pixelsPerUnit = 1f;

	/// <summary>One texel per unit, as a tk2dCamera at its native resolution shows it.</summary>
	public static tk2dSpriteCollectionSize ForTk2dCamera()
	{
		return new tk2dSpriteCollectionSize();
	}
}

public static class tk2dUtil
{
	/// <summary>Points the sprite at the loaded collection of that name and shows the named sprite.</summary>
	public static void SetCollectionAndSprite(tk2dBaseSprite sprite, string collectionName, string spriteName)
	{
		sprite.SetSprite(tk2dSpriteCollectionData.Named(collectionName), spriteName);
	}
}
