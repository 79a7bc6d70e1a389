using System;
using UnityEngine;

/// <summary>
/// Names the real texture that stands in for the placeholder texture of the same name that
/// texture-made sprites in prefabs draw.
/// </summary>
[Serializable]
public class SpriteFromTextureReference : ScriptableObject
{
    [SerializeField]
    public Texture2D Texture;
}
