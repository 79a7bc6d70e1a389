/*
 * Holds a local scale for CustomUIScaleController, defaulting to one on every axis so an untouched
 * value gives natural size.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomUIScale : CustomUIBase
{
    public Vector3 Scale = Vector3.one;

    public CustomUIScale()
    {
        Scale = Vector3.one;
    }
    
    public CustomUIScale(CustomUIScale scale)
    {
        Scale = new Vector3(scale.Scale.x, scale.Scale.y, scale.Scale.z);
    }
}
