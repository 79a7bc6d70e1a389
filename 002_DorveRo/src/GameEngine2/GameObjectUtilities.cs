/*
 * Builds game objects from prefabs in asset bundles, caches those prefabs, and sets alpha, layers
 * and tweens on objects. Init stores a default parent and a nine-point anchor in static fields.
 * BuildGameObject and BuildAndAnchorGameObject look up PrefabCache under "bundle/asset" and
 * instantiate at once on a hit. On a miss they start a download whose callback caches the prefab
 * and then instantiates it. Instantiation parents the clone or hands it to the anchor, then
 * applies the offset and an optional layer. ClearPrefabCache empties the cache and drops both
 * statics, so Init has to run again afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

namespace GameEngine2
{
  public class GameObjectUtilities
  {
    /// <summary>
    /// Shared white color that SetObjectAlpha reuses; only its alpha changes between calls, so a
    /// material it sets gets white RGB with the requested alpha.
    /// </summary>
    private static Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Parent used when none is passed; set by Init, nulled by ClearPrefabCache.
    /// </summary>
    public static GameObject ParentObject;
    /// <summary>
    /// Must be set by Init before any anchored instantiation; it is null before Init and after
    /// ClearPrefabCache.
    /// </summary>
    public static NinePointAnchor ViewAnchor;
    /// <summary>
    /// Keyed by bundle name, "/", asset path: bundle "ui" and asset "popup" give "ui/popup".
    /// Entries stay until ClearPrefabCache.
    /// </summary>
    public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

    /// <summary>
    /// Names become Unity layers through ToString and LayerMask.NameToLayer, so each name must
    /// match a project layer; the numbers are not used as layer indices. noChange is a sentinel
    /// that keeps the prefab's layers.
    /// </summary>
    public enum LAYER
    {
      Default = 0,
      TopUI = 1,
      Effects = 2,
      noChange = 3,
      UI = 4,
      Payline = 5,
      SORTED = 6,
      SLOT_FX = 7,
      HUD = 8,
      MECHANICAL = 9,
      PLAYER_UI_CAMERA = 10,
      EFFECTS = 11,
      GE = 12,
      SHADOW_BUFFER = 13,
      Paytable = 14,
      Middle = 15,
      GE2_GenericLayer = 16,
      INTERFACE = 17,
      DEFAULT = 18,
      OVERLAY = 19,
      GUI = 20,
      OneAboveStaticText = 21,
    }

    /// <summary>
    /// Changes only this object. tk2d sprites, tk2d text meshes and SpriteRenderers are each
    /// handled when present. Only when none of the three exists does it fall back to the plain
    /// Renderer's material color. A null object is ignored.
    /// </summary>
    protected static void SetObjectAlpha(GameObject gameObject, float alpha)
    {
      if (gameObject != null)
      {
        tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
        tk2dTextMesh textMesh = gameObject.GetComponent<tk2dTextMesh>();
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();

        if (sprite == null && textMesh == null && spriteRenderer == null)
        {
          Renderer renderer = gameObject.GetComponent<Renderer>();
          if (renderer != null)
          {
            // Reading renderer.material gives this renderer its own material instance, so other
            // objects sharing the asset keep their color.
            Material material = renderer.material;
            if (material != null)
            {
              color.a = alpha;
              material.SetColor("_Color", color);
            }
          }
        }

        if (sprite != null)
        {
          tk2dSpriteUtils.AlphaTo((tk2dBaseSprite)sprite, alpha);
        }

        if (textMesh != null)
        {
          tk2dSpriteUtils.AlphaTo(textMesh, alpha);
        }

        if (spriteRenderer != null)
        {
          // Keeps the renderer's RGB and replaces only alpha.
          spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
      }
    }

    /// <summary>
    /// Depth-first walk: each child gets its alpha, then its own children are visited. The root
    /// passed in is not changed here.
    /// </summary>
    protected static void SetObjectChildrenAlpha(GameObject gameObject, float alpha)
    {
      foreach (Transform childTransform in gameObject.transform)
      {
        GameObject childObject = childTransform.gameObject;
        SetObjectAlpha(childObject, alpha);

        if (childTransform.childCount > 0)
        {
          SetObjectChildrenAlpha(childObject, alpha);
        }
      }
    }

    /// <summary>
    /// This is to be called once per scene.
    /// </summary>
    public static void Init(GameObject parentObject, NinePointAnchor viewAnchor)
    {
      ParentObject = parentObject;
      ViewAnchor = viewAnchor;
    }

    /// <summary>
    /// On a cache hit the callback runs synchronously and null is returned. On a miss the download
    /// coroutine is returned, and the callback runs from the download handler once the prefab
    /// arrives.
    /// </summary>
    public static Coroutine BuildGameObject(string bundleName, string assetPath, Action<GameObject> callback, GameObject parent = null, Vector3 offset = new Vector3(), LAYER layerName = LAYER.noChange)
    {
      Coroutine coroutine = null;
      GameObject newGameObject = null;

      string key = bundleName + "/" + assetPath;
      GameObject cachedResult = null;
      if ( PrefabCache.ContainsKey(key) ) 
      {
        cachedResult = PrefabCache[key];
      }

      // Resolved now and captured by the download callback; if ParentObject is still null,
      // InstantiateGameObjectFromPrefab looks it up again when the prefab arrives.
      GameObject parentObject = (parent == null) ? ParentObject : parent;

      // If we already have a prefab, don't bother calling the downloader again.
      if (cachedResult != null)
      {
        newGameObject = InstantiateGameObjectFromPrefab(cachedResult, parentObject, offset, layerName);
        if (newGameObject == null)
        {
          Trace.TraceError("[GameObjectUtilities] BuildGameObject: Unable to instantiate prefab[" + assetPath + "] in bundle[" + bundleName + "]");
        }
        callback(newGameObject);
        // returning here immediately since no further downloading needs
        // to be done and object has been instantiated and returned
        return null;
      }

      coroutine = GE2GameManager.GetInstance().DownloadHandler.downloadAsset<GameObject>(assetPath, bundleName,
                  (prefab) => 
                  {
                    if (prefab == null)
                    {
                      Trace.TraceError("[GameObjectUtilities] BuildGameObject: Prefab assetPath[" + assetPath + "] in bundle[" + bundleName + "] does not exist!");
                    }
                    else
                    {
                      // Two builds of one key started before either download finishes both reach
                      // here; the check keeps Dictionary.Add from throwing on the second.
                      if (!PrefabCache.ContainsKey(key))
                      {
                        PrefabCache.Add(key, prefab);
                      }
                      newGameObject = InstantiateGameObjectFromPrefab(prefab, parentObject, offset, layerName);
                      if (newGameObject == null)
                      {
                        Trace.TraceError("[GameObjectUtilities] BuildGameObject: Unable to instantiate prefab[" + assetPath + "] in bundle[" + bundleName + "]");
                      }
                      callback(newGameObject);
                    }
                  });

      return coroutine;
    }

    /// <summary>
    /// Same cache-then-download flow as BuildGameObject, but the result is placed through the
    /// nine-point anchor at anchorLocation instead of under a parent object.
    /// </summary>
    public static Coroutine BuildAndAnchorGameObject(string bundleName, string assetPath, Action<GameObject> callback, NinePointAnchor.Location anchorLocation, Vector3 offset = new Vector3(), LAYER layerName = LAYER.noChange)
    {
      Coroutine coroutine = null;
      GameObject newGameObject = null;

      string key = bundleName + "/" + assetPath;
      GameObject cachedResult = null;
      if (PrefabCache.ContainsKey(key))
      {
        cachedResult = PrefabCache[key];
      }

      // If we already have a prefab, don't bother calling the downloader again.
      if (cachedResult != null)
      {
        newGameObject = InstantiateAndAnchorGameObjectFromPrefab(cachedResult, anchorLocation, offset, layerName);
        if (newGameObject == null)
        {
          Trace.TraceError("[GameObjectUtilities] BuildAndAnchorGameObject: Unable to instantiate prefab[" + assetPath + "] in bundle[" + bundleName + "]");
        }
        callback(newGameObject);
        // returning here immediately since no further downloading needs
        // to be done and object has been instantiated and returned
        return null;
      }

      coroutine = GE2GameManager.GetInstance().DownloadHandler.downloadAsset<GameObject>(assetPath, bundleName,
                  (prefab) =>
                  {
                    if (prefab == null)
                    {
                      Trace.TraceError("[GameObjectUtilities] BuildAndAnchorGameObject: Prefab assetPath[" + assetPath + "] in bundle[" + bundleName + "] does not exist!");
                    }
                    else
                    {
                      if (!PrefabCache.ContainsKey(key))
                      {
                        PrefabCache.Add(key, prefab);
                      }
                      newGameObject = InstantiateAndAnchorGameObjectFromPrefab(prefab, anchorLocation, offset, layerName);
                      if (newGameObject == null)
                      {
                        Trace.TraceError("[GameObjectUtilities] BuildAndAnchorGameObject: Unable to instantiate prefab[" + assetPath + "] in bundle[" + bundleName + "]");
                      }
                      callback(newGameObject);
                    }
                  }); 

      return coroutine;
    }

    /// <summary>
    /// Clones the prefab and parents it to the explicit parent, else ParentObject, else leaves it
    /// at the scene root. It then sets localPosition to offset and applies the layer unless that is
    /// noChange. Returns null after tracing an error if the prefab is null or cloning fails.
    /// </summary>
    public static GameObject InstantiateGameObjectFromPrefab(GameObject prefab, GameObject parent = null, Vector3 offset = new Vector3(), LAYER layerName = LAYER.noChange)
    {
      GameObject gameObject = null;
      GameObject parentObject = (parent == null) ? ParentObject : parent;

      if (prefab == null)
      {
        Trace.TraceError("[GameObjectUtilities] InstantiateGameObjectFromPrefab: Prefab does not exist!");
        return null;
      }

      gameObject = MonoBehaviour.Instantiate(prefab);

      if (gameObject == null)
      {
        Trace.TraceError("[GameObjectUtilities] InstantiateGameObjectFromPrefab: Unable to instantiate prefab["+prefab.name+"]");
        return null;
      }

      if (parentObject != null)
      {
        // Assigning transform.parent keeps the world position, so localPosition is set right after
        // to put the object at offset from the parent.
        gameObject.transform.parent = parentObject.transform;
      }

      gameObject.transform.localPosition = offset;

      if (layerName != LAYER.noChange)
      {
        // Covers the whole hierarchy; LAYER.UI becomes the index of the layer named "UI".
        SetLayerRecursively(gameObject, LayerMask.NameToLayer(layerName.ToString()));
      }     

      return gameObject;
    }

    /// <summary>
    /// Here layerName defaults to Default, so a direct call without it moves the object to the
    /// Default layer; BuildAndAnchorGameObject passes noChange unless told otherwise.
    /// </summary>
    public static GameObject InstantiateAndAnchorGameObjectFromPrefab(GameObject prefab, NinePointAnchor.Location anchorLocation, Vector3 offset = new Vector3(), LAYER layerName = LAYER.Default)
    {
      GameObject gameObject = null;

      if (prefab == null)
      {
        Trace.TraceError("[GameObjectUtilities] InstantiateAndAnchorGameObjectFromPrefab: Prefab does not exist!");
        return null;
      }

      gameObject = MonoBehaviour.Instantiate(prefab);

      if (gameObject == null)
      {
        Trace.TraceError("[GameObjectUtilities] InstantiateAndAnchorGameObjectFromPrefab: Unable to instantiate prefab[" + prefab.name + "]");
        return null;
      }

      ViewAnchor.SetParent(gameObject, anchorLocation);

      gameObject.transform.localPosition = offset;

      if (layerName != LAYER.noChange)
      {
        SetLayerRecursively(gameObject, LayerMask.NameToLayer(layerName.ToString()));
      }     

      return gameObject;
    }


    /// <summary>
    /// Also forgets the parent and anchor, so Init must be called again before building more
    /// objects.
    /// </summary>
    public static void ClearPrefabCache()
    {
      if (PrefabCache != null)
      {
        PrefabCache.Clear();
      }
      ParentObject = null;
      ViewAnchor = null;
    }

    /// <summary>
    /// A null object does nothing; with setChildrenAlpha false, descendants keep their alpha.
    /// </summary>
    public static void SetAlpha(GameObject gameObject, float alpha, bool setChildrenAlpha = true)
    {
      if (gameObject != null)
      {
        SetObjectAlpha(gameObject, alpha);

        if (gameObject.transform.childCount > 0 && setChildrenAlpha)
        {
          SetObjectChildrenAlpha(gameObject, alpha);
        }
      }
    }

    /// <summary>
    /// Coroutine that lerps alpha once per frame over duration seconds of Time.time. With duration
    /// 2 and alpha going 0 to 1, a frame 0.5 s in gives percent 0.25 and alpha 0.25.
    /// </summary>
    public static IEnumerator Fade(GameObject gameObject, float duration, float startingAlpha, float endingAlpha, bool fadeChildren = true)
    {
      if (gameObject == null)
      {
        yield break;
      }

      float startTime = Time.time;
      float currentTime = startTime;
      float targetTime = startTime + duration;
      float currentAlpha = startingAlpha;

      // With a duration of zero or less the loop never runs, and only the final SetAlpha happens.
      while (currentTime < targetTime)
      {
        float percent = (currentTime - startTime) / duration;
       currentAlpha =  Mathf.Lerp(startingAlpha, endingAlpha, percent);
        SetAlpha(gameObject, currentAlpha, fadeChildren);
        yield return null;
        currentTime = Time.time;
      } 

      // The last frame inside the loop stops short of percent 1, so this sets the exact ending
      // alpha.
      SetAlpha(gameObject, endingAlpha, fadeChildren);
    }

    /// <summary>
    /// Snaps scale to startingScale and plays a tween to endingScale with the given easing. It then
    /// waits duration seconds, so a caller yielding on this resumes when the tween should be done;
    /// the tween itself runs independently.
    /// </summary>
    public static IEnumerator TweenLocalScale(GameObject gameObject, float duration, Vector3 startingScale, Vector3 endingScale, GoEaseType easeType)
    {
      if (gameObject == null)
      {
        yield break;
      }

      gameObject.transform.localScale = startingScale;
      GoTween tween = gameObject.transform.scaleTo(duration, endingScale);
      tween.easeType = easeType;
      tween.play();

      yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Same pattern as TweenLocalScale, applied to localPosition.
    /// </summary>
    public static IEnumerator TweenLocalPosition(GameObject gameObject, float duration, Vector3 startingPosition, Vector3 endingPosition, GoEaseType easeType)
    {
      if (gameObject == null)
      {
        yield break;
      }

      gameObject.transform.localPosition = startingPosition;
      GoTween tween = gameObject.transform.localPositionTo(duration, endingPosition);
      tween.easeType = easeType;
      tween.play();

      yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Sets the layer for a given parent and all children recursively
    /// </summary>
    /// <param name="obj">parent</param>
    /// <param name="newLayer">layer</param>
    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
      if (null == obj)
      {
        return;
      }

      obj.layer = newLayer;

      foreach (Transform child in obj.transform)
      {
        if (null == child)
          continue;

        SetLayerRecursively(child.gameObject, newLayer);
      }
    }
  }
}
