/*
 * Bundles the visibility, sprite, position, rotation and scale settings of one sprite element. It
 * has no CustomUIColor part, so CustomUIObjectController sets up no color controller for it.
 */
using System;

[Serializable]
public class ColorlessSprite : CustomUIBase
{
    public ColorlessSprite()
    {
        Visibility = new CustomUI();
        Image = new CustomUISprite();
        Position = new CustomUIPosition();
        Rotation = new CustomUIRotation();
        Scale = new CustomUIScale();
    }
    
    /// <summary>
    /// Makes a deep copy: each part is rebuilt through its own copy constructor, so the copy's
    /// parts are new objects rather than shared ones. A null source throws.
    /// </summary>
    public ColorlessSprite(ColorlessSprite sprite)
    {
        Visibility = new CustomUI(sprite.Visibility);
        Image = new CustomUISprite(sprite.Image);
        Position = new CustomUIPosition(sprite.Position);
        Rotation = new CustomUIRotation(sprite.Rotation);
        Scale = new CustomUIScale(sprite.Scale);
    }

    public CustomUI Visibility;
    
    public CustomUISprite Image;
    
    public CustomUIPosition Position;
    
    public CustomUIRotation Rotation;
    
    public CustomUIScale Scale;
}
