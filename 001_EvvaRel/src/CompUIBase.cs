/*
 * A settings piece that writes one property onto the GameObject it is given.
 */
using UnityEngine;

public abstract class CompUIBase
{
    public abstract void Apply (GameObject go);
}
