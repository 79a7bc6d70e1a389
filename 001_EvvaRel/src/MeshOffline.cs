/*
 * On Awake, hides the parent's MeshRenderer if it has one. The object needs a parent.
 */
using UnityEngine;

public class MeshOffline : MonoBehaviour
{
    void Awake()
    {
        MeshRenderer myRenderer = transform.parent.gameObject.GetComponent<MeshRenderer>();

        if (myRenderer != null)
        {
            myRenderer.enabled = false;
        }
    }
}
