/*
 * Replaces this object's local rotation with a CustomUIRotation's Euler angles. Bundle, path and
 * callback arguments are ignored, and a null or mismatched obj throws.
 */
using UnityEngine;

public class CustomUIRotationController : CustomUIBaseController 
{
    public override void SetupController(CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<UnityEngine.GameObject> completionCallback = null)
    {
        CustomUIRotation posObj = obj as CustomUIRotation;
        gameObject.transform.localEulerAngles = posObj.Rotation;
    }
}
