/*
 * Static helpers for building, searching and measuring Unity scene hierarchies. Creation helpers
 * instantiate or construct objects, then route them through AddExistingChild, which parents them
 * and sets local position and scale. Bundle loaders fetch a prefab from AssetBundleManager, either
 * at once or through a callback, and can attach a component to the copy with GetOrAddComponent.
 * Lookup helpers search by path or by name, either among direct children (with an "NP-" prefix
 * fallback) or depth-first through all descendants. The rest measures renderer bounds in world or
 * screen space, chooses a camera, and assigns tk2d sorting orders from z positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using UnityEngine;

public static class GameObjectUtils
{
	/// <summary>
	/// Picks the camera FindViewCamera returns: the first three ask CameraManager for a fixed
	/// camera, and DontAutoSet searches the object's own ancestors for one.
	/// </summary>
	public enum CameraChoiceEnum
	{
		DontAutoSet = 0,
		Main = 1,
		SubView = 2,
		Strip = 3
	}

	/// <summary>
	/// Format string for GetObjectInHierarchy, where {0} receives the caller-supplied parent name
	/// and {1} the hierarchy path that was not found.
	/// </summary>
	private const string nullComponentError = "GameObject {0} couldn't find component at name: {1}, please check that it's correct!";

	
    
    /// <summary>
    /// Makes an empty GameObject and parents it through AddExistingChild, so an omitted offset
    /// becomes local position zero and an omitted scale becomes one.
    /// </summary>
    public static GameObject AddNewChild(GameObject parent, string gameObjectName, Vector3? offset = null, Vector3? scale = null)
    {
        GameObject go = new GameObject(gameObjectName);
        return AddExistingChild(parent, go, offset, scale);
    }
    public static GameObject AddNewChild(GameObject parent, GameObject prefab, Vector3? offset = null, Vector3? scale = null)
    {
		// The copy is made at the world origin with no rotation, so once AddExistingChild parents
		// it, its local values come from the offset and scale arguments rather than from the
		// prefab.
		GameObject go = MonoBehaviour.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        return AddExistingChild(parent, go, offset, scale);
    }
    /// <summary>
    /// Unlike AddNewChild, this keeps the prefab's own local position, rotation and scale under the
    /// new parent.
    /// </summary>
    public static GameObject AddNewChildAndPositionRelative(GameObject parent, GameObject prefab)
    {
        //Go ahead and hold onto the locals of this guy.
        Vector3 pos = prefab.transform.localPosition;
        // These values are read before parenting because assigning transform.parent keeps world
        // values and rewrites the locals, so they must be reapplied afterwards.
        Quaternion rot = prefab.transform.localRotation;
        Vector3 scale = prefab.transform.localScale;

        //Create the game object.
        GameObject go = MonoBehaviour.Instantiate(prefab);

        //Not all game objects will have a RectTransform
        RectTransform rt = go.GetComponent<RectTransform>();
        if (rt == null)
        {
            go.transform.parent = parent.transform;
        }
        else
        {
            // Passing false for worldPositionStays keeps a UI element's local layout values
            // instead of converting them to keep its world position.
            rt.SetParent(parent.transform, false);
        }

        //Grab the game object and set its position.
        go.transform.localPosition = pos;
        go.transform.localRotation = rot;
        go.transform.localScale = scale;
        
        return go;
    }

    /// <summary>
    /// The component is added before the object is parented, so the component exists on the object
    /// by the time it joins the hierarchy.
    /// </summary>
    public static T AddNewChildWithComponent<T>(GameObject parent, string objectName, Vector3? offset = null, Vector3? scale = null) where T:MonoBehaviour
    {
        GameObject go = new GameObject(objectName);
        T t = go.AddComponent<T>();
        AddExistingChild(parent, go, offset, scale);
        return t;
    }

    /// <summary>
    /// Loads a prefab synchronously from a named resource bundle and returns a copy of it, or null
    /// after logging an error if the prefab is missing or cannot be copied.
    /// </summary>
    public static GameObject InstantiateFromResourceBundle(string resourceBundleName, string assetPath)
    {
        GameObject result = null;
        GameObject go = AssetBundleManager.GetAssetFromResourceBundle<GameObject>(resourceBundleName, assetPath);
        if (go == null)
        {
            Trace.TraceError("[GameObjectUtils] InstantiateFromResourceBundle: Prefab assetPath[" + assetPath + "] in bundle[" + resourceBundleName + "] does not exist!");
        }
        else
        {
            result = MonoBehaviour.Instantiate(go);
            if (result == null)
            {
                Trace.TraceError("[GameObjectUtils] InstantiateFromResourceBundle: Unable to instantiate prefab[" + assetPath + "]");
            }
        }
        return result;
    }

    public static GameObject InstantiateFromResourceBundle(string assetPath)
    {
        // The bundle name "main" here matches the bundle these lookups name in their logs for a
        // null bundle name.
        return InstantiateFromResourceBundle("main", assetPath);
    }

    /// <summary>
    /// Returns default(T), which is null for a component type, when loading fails; otherwise it
    /// returns the existing component on the copy or adds one.
    /// </summary>
    public static T InstantiateFromResourceBundleWithComponent<T>(string resourceBundleName, string assetPath) where T : Component
    {
        GameObject go = InstantiateFromResourceBundle(resourceBundleName, assetPath);
        if (go != null)
        {
            return GetOrAddComponent<T>(go);
        }
        return default(T);
    }

    public static T InstantiateFromResourceBundleWithComponent<T>(string assetPath) where T : Component
    {
        return InstantiateFromResourceBundleWithComponent<T>("main", assetPath);
    }

    public static void InstantiateFromBundle(string bundleName, string assetPath, Action<GameObject> callback)
    {
        // The load finishes asynchronously, and the callback runs inside the loader's completion
        // handler with the new copy or with null on failure, so callers must handle a null
        // argument.
        AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName, assetPath, (prefab) =>
        {
            GameObject result = null;
            if (prefab == null)
            {
                // A null bundleName is reported as the main resource bundle.
                Trace.TraceError("[GameObjectUtils] InstantiateFromBundle: Prefab assetPath[" + assetPath + "] in " + (bundleName == null ? "resourceBundle[main]" : "bundle[" + bundleName + "]") + " does not exist!");
            }
            else
            {
                result = MonoBehaviour.Instantiate(prefab);
                if (result == null)
                {
                    Trace.TraceError("[GameObjectUtils] InstantiateFromBundle: Unable to instantiate prefab[" + assetPath + "] in " + (bundleName == null ? "resourceBundle[main]" : "bundle[" + bundleName + "]"));
                }
            }
            callback(result);
        },
        false, false, false, true);
    }

	/// <summary>
	/// Chains onto InstantiateFromBundle and passes null through unchanged when no object was
	/// created, so the callback receives either the component or null, never a missing call.
	/// </summary>
	public static void InstantiateFromBundleWithComponent<T>(string bundleName, string assetPath, Action<T> callback) where T : Component
    {
        InstantiateFromBundle(bundleName, assetPath, (go) =>
        {
            T result = null;
            if (go != null)
            {
                result = GetOrAddComponent<T>(go);
            }
            callback(result);
        });
    }

    /// <summary>
    /// Shared parenting step for the creation helpers. It returns go even when it only logs an
    /// error, so a caller can get back an unparented object or null.
    /// </summary>
    public static GameObject AddExistingChild(GameObject parent, GameObject go, Vector3? offset = null, Vector3? scale = null)
    {
        if(go == null)
        {
            Trace.TraceError("[GameObjectUtils] AddExistingObjectAndPosition: Attempt to add null GameObject!");
        }
        else if(parent == null)
        {
            Trace.TraceError("[GameObjectUtils] AddExistingObjectAndPosition: Attempt to add gameObject[" + go + "] to null parent!");
        }
        else
        {
            //Not all game objects will have a RectTransform
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt == null)
            {
                // Assigning transform.parent keeps the world transform, so rotation relative to
                // the parent changes, but position and scale are overwritten just below.
                go.transform.parent = parent.transform;
            }
            else
            {
                rt.SetParent(parent.transform, false);
            }
            // Example: AddExistingChild(p, g) with no optional arguments puts g at local (0,0,0)
            // with local scale (1,1,1).
            go.transform.localPosition = (offset.HasValue ? offset.Value : Vector3.zero);
            go.transform.localScale = (scale.HasValue ? scale.Value : Vector3.one);
        }
        return go;
    }

    /// <summary>
    /// Returns null without logging when the path does not resolve, and logs only when the parent
    /// is null.
    /// </summary>
    public static GameObject GetChild(GameObject parent, string childPath)
    {
        GameObject result = null;
        if (parent == null)
        {
            Trace.TraceError("[GameObjectUtils] GetChild: Can't get child GameObject at path[" + childPath + "] because provided parent GameObject is NULL!");
        }
        else
        {
            // FindChild takes a name or a slash-separated path relative to parent, so only that
            // exact route is searched and the name is not looked for elsewhere in the tree.
            Transform tran = parent.transform.FindChild(childPath);
            if (tran != null)
            {
                result = tran.gameObject;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Builds a pre-order, depth-first list that starts with tran itself. Example: A with children
    /// B (holding C) and D gives [A, B, C, D].
    /// </summary>
    public static List<Transform> FetchAllTransformChildren(Transform tran) 
    {
        List<Transform> retVal = new List<Transform>();
        retVal.Add(tran);
        foreach( Transform child in tran) 
        {
            retVal.AddRange(FetchAllTransformChildren(child));
        }
        return retVal;
    }
    
    /// <summary>
    /// Depth-first search that tests each child's name before searching inside it, so a match in an
    /// earlier sibling's subtree wins over a later sibling. The parent itself is never tested.
    /// </summary>
    public static GameObject FindChildRecursive(GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject located = FindChildRecursive(child.gameObject, name);
            if (located != null)
            {
                return located;
            }
        }

        return null;
    }

    /// <summary>
    /// Reuses an existing component of type T, so calling this twice never stacks a second copy.
    /// </summary>
    public static T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        T result = go.GetComponent<T>();
        if (result == null)
        {
            result = go.AddComponent<T>();
        }
        return result;
    }

    /// <summary>
    /// Logs one error and returns null whether the child is missing or present without T. A null
    /// parent yields two log lines: one from GetChild and this one.
    /// </summary>
    public static T GetChildComponent<T>(GameObject parent, string childPath) where T : Component
    {
        T result = null;
        GameObject go = GetChild(parent, childPath);
        if (go != null)
        {
            result = go.GetComponent<T>();
            if (result != null)
            {
                return result;
            }
        }
        Trace.TraceError("[GameObjectUtils] GetComponentInHierarchy: Failed to retrieve component of type[" + typeof(T) + "] from child at path[" + childPath + "] under parent gameObject[" + parent + "]");
        return null;
    }

    /// <summary>
    /// Collects T from target first, then from each child subtree in transform order. Inactive
    /// children are included because the transform enumeration visits every child.
    /// </summary>
    public static List<T> GetAllComponentsInChildren<T>(GameObject target) where T : Component
    {
        List<T> results = new List<T>();

        //Get my component
        T[] t = target.GetComponents<T>();
        if (t != null && t.Length > 0) 
        {
            results.AddRange(t);
        }

        //Search all children.
        foreach(Transform tran in target.transform)
        {
            results.AddRange(GetAllComponentsInChildren<T>(tran.gameObject));
        }

        //Give it back
        return results;
    }

    /// <summary>
    /// Puts the transform back to local zero position, unit scale and no rotation, leaving its
    /// parent unchanged.
    /// </summary>
    public static void ResetGameObject(GameObject go)
    {
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;
    }
    
    /// <summary>
    /// Each node, tran itself included, gets SetActive individually, so the activeSelf flags of all
    /// descendants change, not only the root's.
    /// </summary>
    public static void SetActiveRecursively(Transform t, bool active)
    {
        List<Transform> children = FetchAllTransformChildren(t);
        foreach (Transform child in children)
        {
            child.gameObject.SetActive(active);
        }
    }
    public static void SetActiveRecursively(GameObject go, bool active)
    {
        SetActiveRecursively(go.transform, active);
    }
    public static void SetActiveRecursively(Component c, bool active)
    {
        SetActiveRecursively(c.gameObject.transform, active);
    }

    /// <summary>
    /// Extension method. A null object is a silent no-op, and each child transform is visited
    /// before its subtree is recursed into.
    /// </summary>
    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        if( go == null ) 
        {
        	return;
        }
        
        go.layer = layer;
        
        foreach(Transform child in go.transform)
        {
        	if( child == null )
        	{
        		continue;
        	}
        	else
        	{
				SetLayerRecursively(child.gameObject, layer);
			}
        }
    }
    
    /// <summary>
    /// Returns a camera according to the requested choice. For DontAutoSet it uses the nearest
    /// camera on the object or one of its ancestors, falling back to the main camera.
    /// </summary>
    public static Camera FindViewCamera(GameObject gameObj, CameraChoiceEnum cameraChoiceEnum)
    {
        Camera resultCamera = null;
        switch (cameraChoiceEnum)
        {
            case CameraChoiceEnum.Main:
                resultCamera = CameraManager.GetInstance().GetMainCamera();
                break;
            
            case CameraChoiceEnum.SubView:
                resultCamera = CameraManager.GetInstance().GetSubViewCamera();
                break;
            
            case CameraChoiceEnum.Strip:
                resultCamera = CameraManager.GetInstance().GetStripCamera();
                break;
            
            case CameraChoiceEnum.DontAutoSet:
                Transform traverseXform = gameObj.transform;
                // Unity's implicit bool on Transform ends the walk once the root's null parent is
                // reached, or stops earlier at the first transform carrying a Camera.
                while (traverseXform && traverseXform.GetComponent<Camera>() == null)
                {
                    traverseXform = traverseXform.parent;
                }
                
                if (traverseXform && traverseXform.GetComponent<Camera>() != null)
                {
                    resultCamera = traverseXform.GetComponent<Camera>();
                }
                
                if (resultCamera == null)
                {
                    // DontAutoSet returns early here; the other cases return whatever
                    // CameraManager gave, even null.
                    return CameraManager.GetInstance().GetMainCamera();
                }

                break;
        }

        return resultCamera;
    }
    
    /// <summary>
    /// Sizes the new BoxCollider from GetGameObjectBounds, which gives a local-space center and 2D
    /// extents with z set to zero.
    /// </summary>
    public static void AddBoxCollider(GameObject objectToAddTo)
    {	
        BoxCollider collider = objectToAddTo.AddComponent<BoxCollider>();
        Bounds colliderBounds = GameObjectUtils.GetGameObjectBounds(objectToAddTo);
        collider.center = colliderBounds.center;
        collider.size = colliderBounds.size;	
    }

    /// <summary>
    /// Returns the screen rectangle covered by every renderer under the object, in a
    /// top-left-origin Rect as used by GUI code. Only x and y of the world bounds are used, and the
    /// corners are projected with Camera.main.
    /// </summary>
    public static Rect GetScreenRenderRect(GameObject objectToSize)
    {
        // Min starts at int.MaxValue and max at its negative so that the first measured renderer
        // replaces both.
        Vector3 renderBoundsMin = new Vector3(int.MaxValue, int.MaxValue, 0);
        Vector3 renderBoundsMax = new Vector3(-int.MaxValue, -int.MaxValue, 0);

        Renderer[] allRenderers = objectToSize.GetComponentsInChildren<Renderer>();

        if(allRenderers.Length == 0)
        {
            Trace.TraceWarning("GameObjectUtils::GetScreenRenderRect() - Trying to get the render rect of a game object with no Renderer components! Object name is \"" + objectToSize.name + "\".");
            // An object with no renderers gives an empty Rect at the origin, after a warning.
            return new Rect();
        }

        foreach(Renderer thisRenderer in allRenderers)
        {
            Bounds bounds = thisRenderer.bounds;

            //Editor Bounds may give us some zero-sized (but not zero centered) renders that aren't visible. Make sure they aren't included in our results.
            if( bounds.size == Vector3.zero )
            {
                continue;
            }
         
            if(bounds.center.x - bounds.size.x / 2 < renderBoundsMin.x)
            {
                renderBoundsMin.x = bounds.center.x - bounds.size.x / 2;
            }

            if(bounds.center.x + bounds.size.x / 2 > renderBoundsMax.x)
            {
                renderBoundsMax.x = bounds.center.x + bounds.size.x / 2;
            }

            if(bounds.center.y - bounds.size.y / 2 < renderBoundsMin.y)
            {
                renderBoundsMin.y = bounds.center.y - bounds.size.y / 2;
            }

            if (bounds.center.y + bounds.size.y / 2 > renderBoundsMax.y)
            {
                renderBoundsMax.y = bounds.center.y + bounds.size.y / 2;
            }
        }

        // Only the two corner points are projected, so the result is the box between the projected
        // min and max corners.
        renderBoundsMin = Camera.main.WorldToScreenPoint(renderBoundsMin);
        renderBoundsMax = Camera.main.WorldToScreenPoint(renderBoundsMax);
        float height = renderBoundsMax.y - renderBoundsMin.y;

        // Flips y from bottom-origin screen space. Example: projected min y 100 and max y 300 on a
        // 1080-pixel screen give height 200 and top y 1080 - 100 - 200 = 780.
        return new Rect(renderBoundsMin.x, Screen.height - renderBoundsMin.y - height, renderBoundsMax.x - renderBoundsMin.x, height);
    }

    /// <summary>
    /// Converts the rect into a Bounds with the same center and size, with z zero, so
    /// Bounds.Intersects can test it.
    /// </summary>
    public static Bounds GetObjectScreenRenderBounds(GameObject objectToSize)
    {
        Rect renderRect = GameObjectUtils.GetScreenRenderRect(objectToSize);
        float xSize = renderRect.xMax - renderRect.xMin;
        float ySize = renderRect.yMax - renderRect.yMin;
        float xHalf = xSize / 2;
        float yHalf = ySize / 2;
        return new Bounds(new Vector3(renderRect.xMin + xHalf, renderRect.yMin + yHalf), new Vector3(xSize, ySize));
    }

    /// <summary>
    /// Builds a box covering the whole screen in pixels, from (0,0) to (Screen.width,
    /// Screen.height), and tests it for overlap with the given bounds.
    /// </summary>
    public static bool ScreenOverlapsBox(Bounds bounds)
    {
        float halfHeight = Screen.width / 2.0f;
        float halfWidth = Screen.height / 2.0f;
        Bounds screenBounds = new Bounds(new Vector3(halfHeight, halfWidth), new Vector3(Screen.width, Screen.height));
        return screenBounds.Intersects(bounds);
    }

    /// <summary>
    /// Counts the object as visible when any part of its projected renderer rectangle overlaps the
    /// screen; it does not test occlusion or camera depth.
    /// </summary>
    public static bool IsVisible(GameObject objectToCheck)
    {
        Bounds screenRenderBounds = GameObjectUtils.GetObjectScreenRenderBounds(objectToCheck);
        return GameObjectUtils.ScreenOverlapsBox(screenRenderBounds);
    }

    /// <summary>
    /// Combines the x and y extents of every renderer under the object into one box, then expresses
    /// it in the object's local space for 2D use. Renderers under children named in ignoreList are
    /// left out.
    /// </summary>
    public static Bounds GetGameObjectBounds(GameObject objectToSize, List<string> ignoreList = null)
    {
        Bounds result = new Bounds();

        Vector2 renderBoundsMin = new Vector2(int.MaxValue, int.MaxValue);
        Vector2 renderBoundsMax = new Vector2(-int.MaxValue, -int.MaxValue);

        List<Renderer> allRenderers = new List<Renderer>(objectToSize.GetComponentsInChildren<Renderer>());

        if (ignoreList != null)
        {
            foreach(string ignoreString in ignoreList)
            {
                // Names are resolved as direct child paths, with the "NP-" fallback, not by
                // searching deeper; a name that is not found is simply skipped.
                GameObject child =  GameObjectUtils.GetChildGameObjectByName(objectToSize, ignoreString);
                if( null != child )
                {
                    Renderer[] r = child.GetComponentsInChildren<Renderer>();
                    foreach (Renderer render in r)
                    {
                        allRenderers.Remove(render);
                    }
                }
            }
        }

        if (allRenderers.Count == 0)
        {
            Trace.TraceError("GameObjectUtils::GetGameObjectBounds() - Trying to get the bounds of a game object with no Renderer components!");
            // Returns a default Bounds (zero center and size) after logging when every renderer
            // was filtered out or none existed.
            return result;
        }

        for (int i= 0; i < allRenderers.Count; ++i)
        {          
            Bounds bounds = allRenderers[i].bounds;

            if (bounds.center.x - bounds.size.x / 2 < renderBoundsMin.x)
            {
                renderBoundsMin.x = bounds.center.x - bounds.size.x / 2;
            }

            if (bounds.center.x + bounds.size.x / 2 > renderBoundsMax.x)
            {
                renderBoundsMax.x = bounds.center.x + bounds.size.x / 2;
            }

            if (bounds.center.y - bounds.size.y / 2 < renderBoundsMin.y)
            {
                renderBoundsMin.y = bounds.center.y - bounds.size.y / 2;
            }

            if (bounds.center.y + bounds.size.y / 2 > renderBoundsMax.y)
            {
                renderBoundsMax.y = bounds.center.y + bounds.size.y / 2;
            }
        }

        // size holds half-widths, since it is later assigned to extents. Example: renderers
        // spanning x from -2 to 4 give size.x 3 and center.x 1.
        Vector3 size = new Vector3(0.0f, 0.0f, 0.0f);
        size.x = (renderBoundsMax.x - renderBoundsMin.x) / 2;
        size.y = (renderBoundsMax.y - renderBoundsMin.y) / 2;

        Vector3 center = new Vector3(0.0f, 0.0f, 0.0f);
        center.x = renderBoundsMin.x + size.x;
        center.y = renderBoundsMin.y + size.y;

        // The center is built as a world point at z 0 and then converted into the object's local
        // space.
        center = objectToSize.transform.InverseTransformPoint(center);
        
        //Need to get rid of Z so we don't have to deal with it in 2D.
        center.z = 0;        
        // Extents are divided by the object's local scale to turn world lengths into local ones; a
        // local scale of 2 on x turns extents 3 into 1.5.
        size.x *= 1.0f / objectToSize.transform.localScale.x;
        size.y *= 1.0f / objectToSize.transform.localScale.y;

        result.center = center;
        result.extents = size;
        return result;
    }
    
    /// <summary>
    /// Looks up a direct child path (with the "NP-" fallback) and logs the formatted error, using
    /// the caller's name for the parent, when it is missing.
    /// </summary>
    public static GameObject GetObjectInHierarchy(GameObject parentObj, string parentName, string hierarchyPath)
    {
		GameObject childGameObject = null;
		childGameObject = GetChildGameObjectByName(parentObj, hierarchyPath);
		
		if( childGameObject == null )
		{
			Trace.TraceError(string.Format(nullComponentError, parentName, hierarchyPath));
		}
		
        return childGameObject;
    }
    
    /// <summary>
    /// Missing children produce two log lines. A child that exists but lacks T returns null without
    /// any log.
    /// </summary>
    public static T GetComponentInHierarchy<T>(GameObject parentObj, string parentName, string hierarchyPath) where T : MonoBehaviour
    {
        GameObject childGameObject = GetObjectInHierarchy(parentObj, parentName, hierarchyPath);
		if (childGameObject != null)
		{
			return childGameObject.GetComponent<T>();
		}
		
        Trace.TraceError("Failed to retrieve component of type: " + typeof(T) + " from object: " + parentName);
        return null;
    }
    
    /// <summary>
    /// Extension method. It first tries childName as given and then with an "NP-" prefix, so
    /// "Panel" also matches a direct child named "NP-Panel".
    /// </summary>
    public static GameObject GetChildGameObjectByName(this GameObject objectToSearch, string childName)
    {
        if (objectToSearch == null)
        {
            Trace.TraceError("Can't get child gameobject, parent object is NULL!");
            return null;
        }
        
        GameObject gameObjectFound = null;
        Transform tf = objectToSearch.transform.FindChild(childName);
        if (tf != null)
        {
            gameObjectFound = tf.gameObject;
        }
        
        if (gameObjectFound == null)
        {
            tf = objectToSearch.transform.FindChild("NP-" + childName);
            if (tf != null)
            {
                gameObjectFound = tf.gameObject;
            }
        }

        return gameObjectFound;
    }

    /// <summary>
    /// With recursive true it searches all descendants by exact name and ignores the "NP-" prefix.
    /// With recursive false it uses a direct path lookup with the prefix fallback.
    /// </summary>
    public static T GetChildComponentByName<T>(GameObject objectToSearch, string childName, bool recursive = true) where T : Component
    {
        T resultComponent = null;

        GameObject childGameObject = null;
        if (recursive)
        {
            childGameObject = FindChildRecursive(objectToSearch, childName);
        }
        else
        {
            childGameObject = GetChildGameObjectByName(objectToSearch, childName);
        }

        if (childGameObject != null)
        {
            resultComponent = childGameObject.GetComponent<T>();
            if (resultComponent != null)
            {
                return resultComponent;
            }
        }
        Trace.TraceError("[GameObjectUtils] GetChildComponentByName: Failed to retrieve component of type[" + typeof(T) + "] from child[" + childName + "] under parent gameObject[" + objectToSearch + "]");
        return null;
    }

    //adds a game object to target and returns it
	public static GameObject AddAndPosition(this GameObject prefab, GameObject target)
	{
		return AddAndPosition(prefab, target, Vector3.zero);
	}
	
    //adds a game object to target including an offset for positioning
	public static GameObject AddAndPosition(this GameObject prefab, GameObject target, Vector3 offset)
	{
		if(prefab == null)
		{
			return null;
		}
		
		GameObject go = MonoBehaviour.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		// Parenting through transform.parent keeps the copy's world rotation (identity) and scale,
		// so only localPosition is set explicitly.
		go.transform.parent = target.gameObject.transform;
		go.transform.localPosition = offset;

        return go;
	}
    /// <summary>
    /// Moves an existing object under target and places it at offset in local space; rotation and
    /// scale keep their world values.
    /// </summary>
    public static GameObject AddExistingObjectAndPosition(GameObject go, GameObject target, Vector3 offset)
    {
        go.transform.parent = target.gameObject.transform;
        go.transform.localPosition = offset;

        return go;
    }
    
    /// <summary>
    /// Setting parent before position in the initializer puts the new object at target's world
    /// position, which is local position zero.
    /// </summary>
    public static GameObject AddNewObjectAndPosition(this GameObject target)
    {
        return new GameObject
        {
            transform = { parent = target.gameObject.transform, position = target.gameObject.transform.position }
        };
    }
    
    /// <summary>
    /// Walks the sprite hierarchy and assigns tk2d sorting orders based on each child's z relative
    /// to its parent. Children without a tk2dBaseSprite are skipped, and so are their descendants.
    /// </summary>
    public static void TransformZLayerSort(Transform tran, int layer)
    {
        //Grab my z pos as a starting point since everything is relative to my Z.
        float revZ = tran.position.z;

        //Subtransforms will be inspected from the perspective of their contemporaries, building an appropriate z layer for each.
        foreach(Transform child in tran)
        {
            //Skip any iteration where we don't have a sprite
            if(child.GetComponent<tk2dBaseSprite>() == null)
            {
                continue;
            }

            //The local layer starts with the tran's layer.
            int localLayer = layer;

            //If my Z is greater than the child's z, the child layer must be lower than me.
            if (revZ < child.position.z)
            {
                // Example: parent z 0 and layer 5 give localLayer 6 for a child at z 1 and 4 for a
                // child at z -1.
                localLayer++;
            }
            else if (revZ > child.position.z)
            {
                localLayer--;
            }

            // The sprite's own order is set to layer + 1 of its parent call, while localLayer is
            // what its own children start from in the recursive call.
            child.GetComponent<tk2dBaseSprite>().SortingOrder = layer + 1;

            TransformZLayerSort(child, localLayer);
        }
    }
    
    /// <summary>
    /// Flattens tran and all its descendants, sorts them by world z, and gives sprites and text
    /// meshes sorting orders that rise as z falls.
    /// </summary>
    public static void TransformZLayerExpensive(Transform tran, int layer)
	{
        //Get sorted list of all children, sorted by Z pos.
        List<Transform> children = GameObjectUtils.FetchAllTransformChildren(tran);
        // Ascending z sort; the loop below walks from the end, so the object with the highest z
        // comes first and gets order 0.
        children.Sort((x, y) => x.position.z.CompareTo(y.position.z));

        //Allow for a string to be built for log purposes.
        string rLog = string.Empty;

        //Start at 0 and bump the order each time the Z changes.
        int sortingOrder = 0;
        
        //Track previous z so we can dictate layer.
        float prevLayerZ = children[children.Count - 1].position.z;

        //Iterate everything.
        for(int i = children.Count - 1; i > -1; i--)
        {
            //Increment layer if we are at a new Z
            if (prevLayerZ > children[i].position.z)
            {
                // Order rises only when z drops, so equal z values share an order. Example: z 5,
                // 5, 2, 0 get orders 0, 0, 1, 2.
                sortingOrder++;
            }

            //Check for Sprites.
            tk2dBaseSprite tb = children[i].GetComponent<tk2dBaseSprite>();
            // When an object has both a sprite and a text mesh, only the sprite's order is set.
            if (null != tb)
            {
                //Set layering through sorting order for sprites
                tb.SortingOrder = sortingOrder;
            }
            else
            {
                //Check for text.
                tk2dTextMesh tm = children[i].GetComponent<tk2dTextMesh>();
                if (null != tm)
                {
                    //Set layering through sorting order for text.
                    tm.SortingOrder = sortingOrder;
                }
            }

            //set our previous z position for the next iteration.
            prevLayerZ = children[i].position.z;

            //log
            rLog += "ZPos: " + children[i].position.z + " , Order: " + sortingOrder + "\n";
        }
    }
    
    //Recursivly searches the transform.
    public static Transform FindRecursive(Transform tran, string name)
    {
        foreach(Transform child in tran)
        {
            //See if the current transform is it.
            if(child.name == name)
            {
                return child;
            }

            //Go check on this child and see if it or any of its children have a transform with our name.s
            Transform test = FindRecursive(child, name);
            if( test != null )
            {
                //return instantly
                return test;
            }
                
        }

        //Return null.
        return null;
    }
    
    /// <summary>
    /// Unlike AddNewChildWithComponent, a null parent is allowed and leaves the object at the scene
    /// root, and no position or scale is set.
    /// </summary>
    public static MonoType CreateChildObjectWithComponent<MonoType>(GameObject parent, string objectName) where MonoType : MonoBehaviour
    {
        GameObject retGo = new GameObject(objectName);
        MonoType retMono = retGo.AddComponent<MonoType>();

        if (parent != null)
        {
            retGo.transform.parent = parent.transform;
        }

        return retMono;
    }

    /// <summary>
    /// Loads the shader through an asynchronous callback. Reading Renderer.material there gives the
    /// renderer its own material instance, so the shader change does not reach the shared material.
    /// </summary>
    public static void SetShader(GameObject go, string bundle, string shaderPath)
    {
        if (go.GetComponent<Renderer>() != null)
        {
            AssetBundleManager.GetAssetFromBundle<Shader>(bundle, shaderPath, (shader) =>
            {
                go.GetComponent<Renderer>().material.shader = shader;
            });
        }
    }

    /// <summary>
    /// Issues a separate shader request for every object in the tree; only objects that have a
    /// Renderer are changed.
    /// </summary>
    public static void SetShaderRecursivly(GameObject go, string bundle, string shaderPath)
    {
        SetShader(go, bundle, shaderPath);

        for (int i = 0; i < go.transform.childCount; ++i)
        {
            SetShaderRecursivly(go.transform.GetChild(i).gameObject, bundle, shaderPath);
        }
    }

    /// <summary>
    /// Extension method that copies a GameObject or Component so that beforeAwake runs on the copy
    /// before its Awake. The source's GameObject is made inactive first, so the copy is created
    /// inactive.
    /// </summary>
    public static T BeforeAwakeInstantiate<T>(this T unityObject, Action<T> beforeAwake = null) where T : UnityEngine.Object
    {
        GameObject asGameObject = unityObject as GameObject;
        Component asComponent = unityObject as Component;

        if (asGameObject == null && asComponent != null)
        {
            asGameObject = asComponent.gameObject;
        }

        bool asGameObjectActive = false;

        if (asGameObject != null)
        {
            asGameObjectActive = asGameObject.activeSelf;
            // activeSelf is saved before deactivating so that both the source and the copy can be
            // given the same state afterwards.
            asGameObject.SetActive(false);
        }
        // Because the source is inactive at this point, components on the copy do not get Awake
        // until it is activated below.
        T result = MonoBehaviour.Instantiate(unityObject);
        
        if (result == null)
        {
            throw new Exception("Failed to instantiate Object " + unityObject);
        }

        if (beforeAwake != null)
        {
            beforeAwake(result);
        }

        if (asGameObject != null)
        {
            // Restores the source before the copy is activated, so the source ends up in its
            // original state whatever the callback did.
            asGameObject.SetActive(asGameObjectActive);
        }


        asGameObject = result as GameObject;
        asComponent = result as Component;

        if (asGameObject == null && asComponent != null)
        {
            asGameObject = asComponent.gameObject;
        }

        if (asGameObject != null)
        {
            // Activating the copy here runs Awake on its components, after beforeAwake has already
            // run; if the source was inactive, the copy stays inactive.
            asGameObject.SetActive(asGameObjectActive);
        }

        return result;
    }
}
