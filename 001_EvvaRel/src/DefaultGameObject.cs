/*
 * Groups visibility, an instantiated game object, position, rotation and scale; with no
 * constructors, its fields start null.
 */
using System;

[Serializable]
public class DefaultGameObject : CustomUIBase
{
    public CustomUI Visibility;
    
    public CustomUIGameObject GO;
    
    public CustomUIPosition Position;
    
    public CustomUIRotation Rotation;
    
    public CustomUIScale Scale;
    
}
