/*
 * Sets the object's local position to Position.
 */
using UnityEngine;

[System.Serializable]
public class CompUIPosition : CompUIBase
{
    public Vector3 Position = Vector3.zero;

    public override void Apply (GameObject go)
    {
        go.transform.localPosition = Position;
    }
}
