/*
 * Names the sprite to show and whether, and how fast, to spin it. CustomUISpriteController reads
 * all three fields.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomUISprite : CustomUIBase
{
    public CustomUISprite()
    {
        Image = new Sprite();
    }
    
    /// <summary>
    /// The Sprite asset is shared by reference, not duplicated.
    /// </summary>
    public CustomUISprite(CustomUISprite sprite)
    {
        Image = sprite.Image;
        Rotate = sprite.Rotate;
        RotateSpeed = sprite.RotateSpeed;
    }

    public Sprite Image;

    public bool Rotate = false;

    /// <summary>
    /// Passed as the Rotate component's per-second rotation speed when Rotate is true.
    /// </summary>
    public int RotateSpeed = 15;
}
