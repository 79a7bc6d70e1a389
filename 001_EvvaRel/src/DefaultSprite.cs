/*
 * Combines visibility, an override sprite, position, rotation, scale and a color into one
 * configurable sprite element. When CustomUIObjectController expands it, CustomColor is set up
 * before the others.
 */
using System;

[Serializable]
public class DefaultSprite : CustomUIBase
{
    public DefaultSprite()
    {
        Visibility = new CustomUI();
        SpriteOverride = new CustomUISprite();
        Position = new CustomUIPosition();
        Rotation = new CustomUIRotation();
        Scale = new CustomUIScale();
        CustomColor = new CustomUIColor();
    }
    
    /// <summary>
    /// Rebuilds every part through its copy constructor. The override's Sprite asset stays shared
    /// with the source.
    /// </summary>
    public DefaultSprite(DefaultSprite sprite)
    {
        Visibility = new CustomUI(sprite.Visibility);
        SpriteOverride = new CustomUISprite(sprite.SpriteOverride);
        Position = new CustomUIPosition(sprite.Position);
        Rotation = new CustomUIRotation(sprite.Rotation);
        Scale = new CustomUIScale(sprite.Scale);
        CustomColor = new CustomUIColor(sprite.CustomColor);
    }

    public CustomUI Visibility;
    
    public CustomUISprite SpriteOverride;
    
    public CustomUIPosition Position;
    
    public CustomUIRotation Rotation;
    
    public CustomUIScale Scale;
    
    public CustomUIColor CustomColor;
    
}
