/*
 * Overwrites this object's local scale with a CustomUIScale's value. The extra arguments go
 * unused, and a null or mismatched obj throws.
 */
using UnityEngine;

public class CustomUIScaleController : CustomUIBaseController 
{
    public override void SetupController(CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<UnityEngine.GameObject> completionCallback = null)
    {
        CustomUIScale posObj = obj as CustomUIScale;
        gameObject.transform.localScale = posObj.Scale;
    }
}
