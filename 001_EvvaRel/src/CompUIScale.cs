/*
 * Sets the object's local scale to Scale.
 */
using UnityEngine;

[System.Serializable]
public class CompUIScale : CompUIBase
{
    public Vector3 Scale = Vector3.one;

    public override void Apply (GameObject go)
    {
        go.transform.localScale = Scale;
    }
}
