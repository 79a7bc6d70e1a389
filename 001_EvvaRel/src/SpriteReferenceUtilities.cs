/*
 * Declares ScriptableObject assets holding references to font data, sprite collections and texture
 * sprites, plus a group that passes its three arrays to
 * SpriteCollectionRefUtil.InitializePlaceholders for a given root GameObject.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

[Serializable]
public class FontDataReference : ScriptableObject
{
    [SerializeField]
    public tk2dFontData FontData;
}

[Serializable]
public class PlaceholderGroup : ScriptableObject
{
    [SerializeField]
    public FontDataReference[] FontDatas;
    [SerializeField]
    public SpriteCollectionReference[] SpriteCollections;
    [SerializeField]
    public SpriteFromTextureReference[] SpriteTextures;

    /// <summary>
    /// Replacing null arrays with empty ones lets Apply call ToList on each of them without a null
    /// check.
    /// </summary>
    public void OnEnable()
    {
        if (FontDatas == null)
            FontDatas = new FontDataReference[] { };
        if (SpriteCollections == null)
            SpriteCollections = new SpriteCollectionReference[] { };
        if (SpriteTextures == null)
            SpriteTextures = new SpriteFromTextureReference[] { };
    }

    /// <summary>
    /// A null root is only logged through Trace.TraceError; nothing else happens.
    /// </summary>
    public void Apply(GameObject rootObject)
    {
        if (null != rootObject)
        {
            var referenceProvider = new SpriteDataReferences(SpriteCollections.ToList(),
                                                             FontDatas.ToList(),
                                                             SpriteTextures.ToList());
            SpriteCollectionRefUtil.InitializePlaceholders(referenceProvider, rootObject);
        }
        else
        {
            Trace.TraceError("No root GameObject to Apply!");
        }
    }
}
