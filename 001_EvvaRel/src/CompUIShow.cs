/*
 * Only ever hides: when Show is true, the object's active state is left unchanged.
 */
using UnityEngine;

[System.Serializable]
public class CompUIShow : CompUIBase
{
    public bool Show = true;

    public override void Apply (GameObject go)
    {
        if (!Show) {
            go.SetActive (false);
        }
    }
}
