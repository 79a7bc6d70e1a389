/*
 * Lists a sprite, position, rotation and scale with no visibility part; without constructors, its
 * fields start null.
 */
using System;

[Serializable]
public class RequiredColorlessSprite : CustomUIBase
{
    public CustomUISprite Image;
    
    public CustomUIPosition Position;
    
    public CustomUIRotation Rotation;
    
    public CustomUIScale Scale;
    
}
