using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swaps the placeholder sprite collections and fonts that prefabs are saved with for the real
/// ones of the same name.
/// </summary>
public static class SpriteCollectionRefUtil
{
    /// <summary>Resources path of the PlaceholderGroup that lists the local real collections.</summary>
    public const string LOCAL_PLACEHOLDERS_PATH = "Placeholders/LocalPlaceholders";

    /// <summary>
    /// Yields the local SpriteDataReferences (empty lists when the group is not shipped).
    /// </summary>
    public static IEnumerator LoadLocalPlaceholders()
    {
        ResourceRequest request = Resources.LoadAsync(LOCAL_PLACEHOLDERS_PATH, typeof(PlaceholderGroup));
        yield return request;

        PlaceholderGroup group = request.asset as PlaceholderGroup;
        if (group == null)
        {
            yield return new SpriteDataReferences(null, null, null);
            yield break;
        }
        group.OnEnable();
        yield return new SpriteDataReferences(new List<SpriteCollectionReference>(group.SpriteCollections),
                                              new List<FontDataReference>(group.FontDatas),
                                              new List<SpriteFromTextureReference>(group.SpriteTextures));
    }

    /// <summary>
    /// Points every sprite and text mesh under root (inactive ones too) whose collection or font
    /// is named in refs at the real one.
    /// </summary>
    public static void InitializePlaceholders(SpriteDataReferences refs, GameObject root)
    {
        if (refs == null || root == null)
            return;

        foreach (tk2dBaseSprite sprite in root.GetComponentsInChildren<tk2dBaseSprite>(true))
        {
            if (sprite.Collection == null)
                continue;
            tk2dSpriteCollectionData real = refs.FindCollection(sprite.Collection.name);
            if (real != null && real != sprite.Collection)
                sprite.SetSprite(real, sprite.spriteId);
        }

        foreach (tk2dTextMesh textMesh in root.GetComponentsInChildren<tk2dTextMesh>(true))
        {
            if (textMesh.font == null)
                continue;
            tk2dFontData real = refs.FindFont(textMesh.font.name);
            if (real != null && real != textMesh.font)
            {
                textMesh.font = real;
                textMesh.Commit();
            }
        }
    }

    public static GameObject InstantiateWithPlaceholders(GameObject prefab, SpriteDataReferences refs)
    {
        GameObject instance = Object.Instantiate(prefab);
        InitializePlaceholders(refs, instance);
        return instance;
    }
}
