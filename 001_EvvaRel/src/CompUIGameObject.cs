/*
 * Places an effect object under a target. When a prefab is assigned, Apply makes a new instance
 * and keeps it in ReturnGameObject, replacing any earlier one. The kept instance is then
 * reparented to the target at the local origin with unit scale, gets UnpausableEffect and takes
 * the target's layer. With no prefab, an instance from an earlier Apply is moved to the new target
 * instead.
 */
using UnityEngine;

[System.Serializable]
public class CompUIGameObject : CompUIBase
{

    public GameObject Gameobject;

    [HideInInspector]
    public string DefaultResourcePath;

    [HideInInspector]
    public GameObject ReturnGameObject;


    public override void Apply (GameObject go)
    {
        if (Gameobject != null) {
            ReturnGameObject = Object.Instantiate (Gameobject, Vector3.zero, Quaternion.identity);
        }

        if (ReturnGameObject != null) {
            ReturnGameObject.transform.parent = go.transform;
            ReturnGameObject.transform.localScale = Vector3.one;
            ReturnGameObject.transform.localPosition = Vector3.zero;
            ReturnGameObject.AddComponent<UnpausableEffect>();
            CameraUtils.SetLayerRecursively(ReturnGameObject, go.layer);
        }
    }
}
