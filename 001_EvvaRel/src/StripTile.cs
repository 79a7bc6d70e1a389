/*
 * Plain record of one strip tile's position, sprite name, parent and live object.
 */
using UnityEngine;

public class StripTile
{
    public Vector3 tilePosition;
    public string spriteId;
    public Transform parent;
    public GameObject gameObject;
}
