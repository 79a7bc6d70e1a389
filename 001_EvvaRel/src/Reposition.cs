/*
 * Restores the local position recorded at Start each time the component is disabled.
 */
using UnityEngine;

public class Reposition : MonoBehaviour
{

    public Vector3 OriginalPosition { get; set; }
    // Use this for initialization
    void Start()
    {
        OriginalPosition = transform.localPosition;
    }

    void OnDisable()
    {
        transform.localPosition = OriginalPosition;
    }
}
