/*
 * Sets the object's local Euler angles to Rotation.
 */
using UnityEngine;

public class CompUIRotate : CompUIBase
{
    public Vector3 Rotation = Vector3.one;

    public override void Apply (GameObject go)
    {
        go.transform.localEulerAngles = Rotation;
    }
}
