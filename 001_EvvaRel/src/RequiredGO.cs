/*
 * Groups an instantiated game object with its position, rotation and scale, and has no visibility
 * part.
 */
using System;

[Serializable]
public class RequiredGO : CustomUIBase
{
    public CustomUIGameObject GO;
    
    public CustomUIPosition Position;
    
    public CustomUIRotation Rotation;
    
    public CustomUIScale Scale;
    
}
