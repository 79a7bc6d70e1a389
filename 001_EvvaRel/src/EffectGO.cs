/*
 * Configures an effect object only by its visibility, instantiated object and position.
 */
using System;

[Serializable]
public class EffectGO : CustomUIBase
{
    public CustomUI Visibility;
    
    public CustomUIGameObject GO;
    
    public CustomUIPosition Position;
    
}
