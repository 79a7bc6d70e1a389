using UnityEngine;

/// <summary>
/// Layout of a menu card's art, loaded from the card's bundle: background and foreground
/// textures, each with its position and scale under the card's top transform.
/// </summary>
public class MenuCardData : ScriptableObject
{
    public Texture2D backgroundTexture;
    public Vector3 backgroundPosition = Vector3.zero;
    public Vector3 backgroundScale = Vector3.one;

    public Texture2D foregroundTexture;
    public Vector3 foregroundPosition = Vector3.zero;
    public Vector3 foregroundScale = Vector3.one;
}
