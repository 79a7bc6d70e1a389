/*
 * Groups visibility, position, rotation and scale, with no sprite, text or object of its own.
 */
using System;

[Serializable]
public class RequiredObject : CustomUIBase
{
    public CustomUI Visibility;
    
    public CustomUIPosition Position;
    
    public CustomUIRotation Rotation;
    
    public CustomUIScale Scale;
}
