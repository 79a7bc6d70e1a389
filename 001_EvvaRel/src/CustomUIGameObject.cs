/*
 * Setting that holds a GameObject reference; the copy constructor shares that reference.
 */
using UnityEngine;

[System.Serializable]
public class CustomUIGameObject : CustomUIBase
{
    public GameObject go;

    public CustomUIGameObject ()
    {
    }

    public CustomUIGameObject (CustomUIGameObject gameObject)
    {
        go = gameObject.go;
    }
}
