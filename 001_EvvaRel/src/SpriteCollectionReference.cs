using System;
using UnityEngine;

/// <summary>
/// Names the real sprite collection that stands in for the placeholder collection of the same
/// name in prefabs.
/// </summary>
[Serializable]
public class SpriteCollectionReference : ScriptableObject
{
    [SerializeField]
    public tk2dSpriteCollectionData SpriteCollection;
}
