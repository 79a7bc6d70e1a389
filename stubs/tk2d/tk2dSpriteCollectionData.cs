// Stands in for 2D Toolkit's sprite collection (tk2dSpriteCollectionData) and sprite definition.
// The collections' art is not in the repo: a collection names its sprites, and a name it has not
// seen gets a blank definition on first lookup, as a placeholder for the missing atlas.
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
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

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
