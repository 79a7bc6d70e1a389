/*
 * Base component whose SetupController subclasses override to apply a CustomUIBase setting to
 * their object.
 */
using UnityEngine;

public class CustomUIBaseController : MonoBehaviour
{
    public virtual void SetupController (CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<GameObject> completionCallback = null)
    {
    }
}
