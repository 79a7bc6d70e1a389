/*
 * Applies a CustomUIPosition's Offset as this object's local position, relative to its parent. The
 * other arguments go unused, and a null or mismatched obj throws.
 */
using UnityEngine;

public class CustomUIPositionController : CustomUIBaseController 
{
    public override void SetupController(CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<UnityEngine.GameObject> completionCallback = null)
    {
        CustomUIPosition posObj = obj as CustomUIPosition;
        gameObject.transform.localPosition = posObj.Offset;
    }
}
