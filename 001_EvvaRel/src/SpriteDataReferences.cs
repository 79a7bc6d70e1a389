/*
 * Holds three lists of references and looks items up by name. A null list given to the constructor
 * becomes an empty one, so the lookups never meet a null list. FindCollection and FindFont walk
 * their list in order, skip null entries and null assets, and return the first asset whose name
 * matches exactly (case-sensitive), or null when none does. SpriteTextures has no lookup here.
 */
using System.Collections.Generic;

/// <summary>
/// The real sprite collections, fonts and textures that replace placeholders of the same name
/// when a prefab is set up.
/// </summary>
public class SpriteDataReferences
{
    public List<SpriteCollectionReference> SpriteCollections { get; private set; }
    public List<FontDataReference> FontDatas { get; private set; }
    public List<SpriteFromTextureReference> SpriteTextures { get; private set; }

    public SpriteDataReferences(List<SpriteCollectionReference> spriteCollections,
                                List<FontDataReference> fontDatas,
                                List<SpriteFromTextureReference> spriteTextures)
    {
        SpriteCollections = spriteCollections ?? new List<SpriteCollectionReference>();
        FontDatas = fontDatas ?? new List<FontDataReference>();
        SpriteTextures = spriteTextures ?? new List<SpriteFromTextureReference>();
    }

    public tk2dSpriteCollectionData FindCollection(string name)
    {
        foreach (SpriteCollectionReference reference in SpriteCollections)
        {
            if (reference != null && reference.SpriteCollection != null && reference.SpriteCollection.name == name)
                return reference.SpriteCollection;
        }
        return null;
    }

    public tk2dFontData FindFont(string name)
    {
        foreach (FontDataReference reference in FontDatas)
        {
            if (reference != null && reference.FontData != null && reference.FontData.name == name)
                return reference.FontData;
        }
        return null;
    }
}
