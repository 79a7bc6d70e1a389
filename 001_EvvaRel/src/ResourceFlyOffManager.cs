/*
 * Spawns resource fly-off icons for chips or loyalty points. CreateResourceFlyOff finds the main
 * view, reads the matching Bezier target's parent and local position, then loads the fly-off
 * prefab from the "main" asset bundle. The load callback instantiates the prefab at the start
 * transform, reparents it under the target's parent and attaches ResourceFlyOffAnimation to carry
 * it there. ResourceFlyoffMultiples staggers several of these spawns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;

public class ResourceFlyOffManager : Manager
{
    public enum ResourceFlyOffType
    {
        Chip,
        Loyalty
    }

    private static ResourceFlyOffManager instance;

    public static ResourceFlyOffManager GetInstance()
    {
        return GetInstance<ResourceFlyOffManager>(ref instance);
    }

    /// <summary>
    /// Must be run through StartCoroutine; it spawns one fly-off every 0.05 s, so a count of 10
    /// spans about 0.45 s from first to last, and a count of zero or less spawns nothing.
    /// </summary>
    public IEnumerator ResourceFlyoffMultiples(Transform startingTransform, ResourceFlyOffType resourceType, int flyoffCount)
    {
        for (int i = 0; i < flyoffCount; ++i)
        {
            CreateResourceFlyOff(startingTransform, resourceType);

            yield return new WaitForSeconds(0.05f);
        }
    }

    public void CreateResourceFlyOff(Transform startingTransform, ResourceFlyOffType resourceType)
    {
		GameObject mainViewGo = ViewManager.GetInstance().GetViewGameObjectNamed("Main");
        MainViewBase mainView = mainViewGo.GetComponent<MainViewBase>();
        
        if (mainView == null)
        {
            PSLog.LogError(this, "The view controller on [MainView] could not be found.");
            return;
        }
        
        Transform parentTransform = null;

        Vector3 targetPosition = Vector3.zero;

        // The lambda captures parentTransform and targetPosition as variables, not values; the
        // switch assigns both before the load starts, so the callback sees the target's parent and
        // position even if it runs later.
        Action<GameObject> loadedDelegate = (flyOffPrefab) =>
        {
            if (flyOffPrefab != null)
            {
		            // Setting transform.parent keeps the world position, so the icon appears at
		            // the start transform and its local position becomes relative to the target's
		            // parent; only local z is then forced to -1.
		            GameObject flyOff = Instantiate(flyOffPrefab, startingTransform.position, Quaternion.identity);

                    flyOff.transform.parent = parentTransform;

                    flyOff.transform.localPosition = new Vector3(flyOff.transform.localPosition.x, flyOff.transform.localPosition.y, -1);

                    ResourceFlyOffAnimation flyOffAnimation = flyOff.AddComponent<ResourceFlyOffAnimation>();
                    // These fields are set in the same frame as AddComponent, before the
                    // animation's Start runs, so the coroutine sees them.
                    flyOffAnimation.targetPosition = targetPosition;
                    flyOffAnimation.flyOffType = resourceType;
            }
        };
        

        switch (resourceType)
        {
            case ResourceFlyOffType.Chip:

                Transform chipRectGo = mainView.GetChipsBezierTarget().transform;
                    parentTransform = chipRectGo.parent;
                    targetPosition = chipRectGo.localPosition;

                AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Widgets/ChipFlyoff",
                    (flyOffPrefab) =>
                    {
                        loadedDelegate(flyOffPrefab);
                    }, false, false);
                break;

            case ResourceFlyOffType.Loyalty:

                // Reuses the chipRectGo variable for the loyalty target.
                chipRectGo = mainView.GetLoyaltyBezierTarget().transform;
                    parentTransform = chipRectGo.parent;
                    targetPosition = chipRectGo.localPosition;

                AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Widgets/LoyaltyFlyoff",
                    (flyOffPrefab) =>
                    {
                        loadedDelegate(flyOffPrefab);
                    }, false, false);
                break;

            // Only reached for enum values other than Chip and Loyalty, for example an integer
            // cast to the enum; nothing is loaded.
            default:
                PSLog.LogError(this, "Resource type[" + resourceType + "] not handled in ResourceFlyOffManager");
                break;
        }
    }

}
