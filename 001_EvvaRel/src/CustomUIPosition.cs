/*
 * Holds a local-position offset, zero by default, which CustomUIPositionController applies.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomUIPosition : CustomUIBase
{
    public Vector3 Offset =	Vector3.zero;
    
    public CustomUIPosition()
    {
        Offset = Vector3.zero;
    }
    
    /// <summary>
    /// Copies the offset's three components; a null source throws.
    /// </summary>
    public CustomUIPosition(CustomUIPosition position)
    {
        Offset = new Vector3(position.Offset.x, position.Offset.y, position.Offset.z);
    }
}
