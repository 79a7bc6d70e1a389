/*
 * Instantiates a prefab as a child of this object. The prefab comes from the config object itself
 * or, failing that, is loaded by path from an asset bundle. The instance is then reported through
 * an optional callback.
 */
using UnityEngine;

public class CustomUIGameObjectController : CustomUIBaseController 
{
    /// <summary>
    /// Stays null until a prefab has been instantiated. On the bundle path, that happens in the
    /// load callback rather than directly inside SetupController.
    /// </summary>
    GameObject instantiatedGO;

    public override void SetupController(CustomUIBase obj, string bundleName = "main", string defaultResourcePath = null, System.Action<UnityEngine.GameObject> completionCallback = null)
    {
        var customUIGameObject = obj as CustomUIGameObject;

        // Both prefab sources below use this. Assigning transform.parent keeps the world
        // transform, so local scale and position are reset afterwards to sit the instance at the
        // parent's origin. completionCallback is called even when the instance is null.
        var postLoadAction = new System.Action<GameObject>( (prefab) => 
            {
                instantiatedGO = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                if (instantiatedGO != null)
                {
                    instantiatedGO.transform.parent = this.gameObject.transform;
                    instantiatedGO.transform.localScale = Vector3.one;
                    instantiatedGO.transform.localPosition = Vector3.zero;

                    instantiatedGO.AddComponent<UnpausableEffect>();
                    CameraUtils.SetLayerRecursively(instantiatedGO, this.gameObject.layer);
                }

                if (completionCallback != null)
                {
                    completionCallback(instantiatedGO);
                }
            }
        );

        if (customUIGameObject != null && customUIGameObject.go != null)
        {
            postLoadAction(customUIGameObject.go);
        }
        else if (!string.IsNullOrEmpty(defaultResourcePath))
        {
            // The prefab loaded from bundleName at defaultResourcePath is handed to the same
            // post-load step as a prefab supplied directly.
            AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName, defaultResourcePath, (GameObject prefab) => postLoadAction(prefab), false, false, false, true);
        }
        else
        {
            // With neither a prefab nor a path, nothing is instantiated and completionCallback is
            // never called.
            PSLog.LogError(this, "defaultResourcePath parameter was null or empty string!", true, false);
        }
    }

    public GameObject GetInstantiatedGameObject()
    {
        return instantiatedGO;
    }

}
