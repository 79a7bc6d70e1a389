/*
 * Shows or hides this object from the Show flag of the CustomUI it is given; obj must be a
 * CustomUI.
 */
using UnityEngine;

public class CustomUIController : CustomUIBaseController
{
    public override void SetupController (CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<GameObject> completionCallback = null)
    {        
        gameObject.SetActive((obj as CustomUI).Show);
    }
}
