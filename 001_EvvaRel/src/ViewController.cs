/*
 * Base MonoBehaviour for views. On Awake it attaches a nine-point anchor object, and while marked
 * active it watches mouse button 0, counting a release within 200 units of the press as a tap.
 * Loading is a two-step coroutine sequence: PrepareViewDependencies keeps requesting the bundles
 * the view lists until none needs loading, then PrepareView fires the one-shot initialization
 * callback. The class also reports destruction through IDestroyable, forwards the back button to
 * an overridable handler, and places prefabs through its anchors.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public interface IDestroyable
{
    bool IsDestroyed();
}

public class ViewController : MonoBehaviour, IDestroyable
{
    public delegate void InitializationComplete();
    public delegate void BackButtonOverride();
    /// <summary>
    /// Invoked once by InitializationHasCompleted and then cleared, so handlers must be attached
    /// again for each preparation.
    /// </summary>
    public InitializationComplete OnInitializationComplete;
    public BackButtonOverride OnBackButtonOverride;

    protected virtual void Awake()
    {
        isDestroyed = false;
        AnchorView();
    }

    protected virtual void OnDestroy()
    {
        isDestroyed = true;
    }

    public NinePointAnchor viewAnchors;
    protected void AnchorView()
    {
        // viewAnchors is set only when this instance is created; otherwise the
        // InstantiateAndAnchorPrefab helpers return null.
        GameObject viewAnchorPrefab = Instantiate( ( Resources.Load( "Prefabs/Views/NinePointAnchor" ) as GameObject ), Vector3.zero, Quaternion.identity );
        if( viewAnchorPrefab != null )
        {
            viewAnchorPrefab.name = "ViewAnchors";
            viewAnchorPrefab.transform.parent = this.transform;
            viewAnchors = viewAnchorPrefab.GetComponent<NinePointAnchor>();
        }
    }

    protected void InitializationHasCompleted()
    {
        if(OnInitializationComplete != null)
        {
            OnInitializationComplete();
            // Cleared after the call, so a second completion does nothing.
            OnInitializationComplete = null;
        }
    }
    
    public virtual void Update()
    {
        // Input is ignored until SetViewActive(true) is called, as ShowSubView in the tiered
        // controller does.
        if( isActive )
        {
            if( Input.GetMouseButtonDown(0) )
            {
                touchDownPosition = Input.mousePosition;
            }

            if( Input.GetMouseButton(0) )
            {
                OnTouchMove( Input.mousePosition );
            }

            if( Input.GetMouseButtonUp(0) )
            {
                OnTouchUp();

				// Distance is in screen pixels: a press at (100,100) and a release at (250,100)
				// are 150 apart, under 200, so that counts as a tap; a 250-pixel drag does not.
				if( Vector3.Distance(touchDownPosition, Input.mousePosition) < moveThreshold )
				{
                	OnTap();
				}
            }
		}
    }

    public GameObject backButtonGO;
    public GameObject touchEffectGO;
    
    private const float moveThreshold = 200f;
    
    private bool isActive = false;
    private bool isDestroyed = false;
    public bool IsActive() { return isActive; }
    public void SetViewActive(bool active)
    {
        isActive = active;

    }

    public bool IsDestroyed() { return isDestroyed; }
    private Vector3 touchDownPosition;

    public IEnumerator Base_ViewController_PrepareView()
    {
        // Waits one frame before signalling completion, so handlers run on the next frame at the
        // earliest.
        yield return null;


        InitializationHasCompleted();
    }

    public virtual IEnumerator PrepareView()
    {
        yield return StartCoroutine(Base_ViewController_PrepareView());
    }
  
    public virtual void OnViewWillAppear() { }
    public virtual void OnViewDidAppear() { }
    public void Base_ViewController_OnViewWillDisappear() { }
    public virtual void OnViewWillDisappear() 
    {
        Base_ViewController_OnViewWillDisappear();
    }
    public virtual void OnViewDidDisappear() { }
    public virtual void DestroyView() { }
    /// <summary>
    /// INPUT HANDLING
    /// </summary>


    public void OnTouchDown()
    {
        // touchDownPosition is the last press recorded by Update; it is mapped to world space
        // through the main camera.
        Vector3 tapPos = Camera.main.ScreenToWorldPoint(touchDownPosition);

        // Touch Effect
        touchEffectGO.transform.position = tapPos;
        tapPos = touchEffectGO.transform.localPosition;
        // Fixed local depth for the effect, applied after converting the position into the
        // effect's parent space.
        tapPos.z = -380;
        touchEffectGO.transform.localPosition = tapPos;
        touchEffectGO.GetComponent<ParticleSystem>().Emit(1);
    }

    public void OnTouchMove(Vector3 pos)
    {
        
    }

    public void OnTouchUp()
    {
        
    }

    public void OnTap()
    {
    }

    public virtual void OnObjectTapped(string objName)
    {
        
    }

    protected virtual bool OnBackButtonPressed() { return false; }

    public virtual bool OnAndroidBackButtonPressed()
    {
        return OnBackButtonPressed();
    }

    public virtual List<string> GetBundleDependencies() { return new List<string>(); }

    public IEnumerator PrepareViewDependencies()
    {
        yield return null;

        List<string> bundleDependencies = GetBundleDependencies();

        // Unload any bundles that are loaded and not among the dependencies
        AssetBundleManager.UnloadUnusedBundles(bundleDependencies);

        bool allBundlesLoaded = true;
        do
        {
            allBundlesLoaded = true;

            foreach (string bundleName in bundleDependencies)
            {
                // A true return is treated as still loading, so the loop polls every 0.05 s until
                // one pass finds that no bundle needs loading; an empty list finishes after the
                // first frame.
                if (AssetBundleManager.LoadBundleIfRequired(bundleName))
                {
                    allBundlesLoaded = false;
                }
            }

            if (allBundlesLoaded == false)
            {
                yield return new WaitForSeconds(0.05f);
            }
        }
        while (allBundlesLoaded == false);
    }

    public IEnumerator CleanUpMemory()
    {
        AsyncOperation unload = Resources.UnloadUnusedAssets();
        // Polls each frame until the unload finishes, then forces a full garbage collection.
        while (unload.isDone == false)
        {
            yield return null;
        }

        System.GC.Collect();
    }

    public GameObject InstantiateAndAnchorPrefab(string prefabPath, NinePointAnchor.Location anchorLocation, Vector3 offset)
    {
        // Without anchors these overloads return null and instantiate nothing.
        if (viewAnchors != null)
        {
            return viewAnchors.InstantiateAndAnchorPrefab(prefabPath, anchorLocation, offset);
        }

        return null;
    }

    public GameObject InstantiateAndAnchorPrefab(string prefabPath, NinePointAnchor.Location anchorLocation)
    {
        // The shorter overloads pass a zero offset.
        return InstantiateAndAnchorPrefab(prefabPath, anchorLocation, Vector3.zero);
    }

    public GameObject InstantiateAndAnchorPrefab(GameObject prefab, NinePointAnchor.Location anchorLocation, Vector3 offset)
    {
        if (viewAnchors != null)
        {
            return viewAnchors.InstantiateAndAnchorPrefab(prefab, anchorLocation, offset);
        }

        return null;
    }

    public GameObject InstantiateAndAnchorPrefab(GameObject prefab, NinePointAnchor.Location anchorLocation)
    {
        return InstantiateAndAnchorPrefab(prefab, anchorLocation, Vector3.zero);
    }
}
