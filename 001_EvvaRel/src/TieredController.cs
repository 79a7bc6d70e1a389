/*
 * Abstract MonoBehaviour that owns a main view and one live sub-view controller, and keeps the
 * history of sub-views as a stack of SubViewStackData. PushSubView rejects a repeat of the top
 * entry, then pushes the data and starts loading. Loading fetches the prefab from its bundle,
 * instantiates it under the main view's middle-center anchor, prepares its bundle dependencies,
 * then runs PrepareView, whose completion callback shows the sub-view. Popping changes only the
 * stack; closing animations and destruction of the live sub-view are separate calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics; 

public abstract  class TieredController : MonoBehaviour
{
    /// <summary>
    /// Created in Start, so anything that uses view, such as loading a sub-view, must come after
    /// Start.
    /// </summary>
    protected MainViewBase view { get; set; }
	protected SubViewController subView;
	protected abstract void TransitionToHome();
    protected abstract void TransitionToDailyBonus();
    protected abstract void TransitionToDailyBonusChest();
    protected abstract void TransitionToPrevious();
    public abstract bool IsSubViewCurrentlyLoaded(string menuViewName);
    /// <summary>
    /// Holds untyped SubViewStackData entries, with the current sub-view on top; the casts on read
    /// assume nothing else is pushed.
    /// </summary>
    protected Stack subViewStack = new Stack();
	public abstract bool IsTransitioning();

    /// <summary>
    /// Set on every push and read when the loaded sub-view's GameID is assigned.
    /// </summary>
    private string gameName;

    protected virtual void Start()
    {
        view = gameObject.AddComponent<MainViewBase>();
    }

    protected IEnumerator WaitForBundleLoadThenLoadSubview(string bundleName, string subViewPath)
    {
		GameObject viewPrefab = null;
        Coroutine<GameObject> coGetView = AssetBundleManager.GetAssetFromBundle<GameObject>( bundleName, subViewPath, true, false, false, true );
        yield return coGetView.coroutine;
        viewPrefab = coGetView.Value;

		// A missing prefab ends the load with no log and no sub-view, and the pushed stack entry
		// stays in place.
		if( viewPrefab == null )
        {
            // Error out
            yield break;
        }

        GameObject viewGO = GameObject.Instantiate(viewPrefab,Vector3.zero,Quaternion.identity);

        if( viewGO == null )
        {
            Trace.TraceError("Failed to instantiate: " + viewPrefab);
            yield break;
        }
  
        subView = viewGO.GetComponent<SubViewController>();

        if( subView != null )
        {
            // gameName is the value from the last push; pushes that give no name pass an empty
            // string here.
            subView.GameID = ConfigManager.Config.GetBaseGameName(gameName);
            viewGO.transform.parent = view.viewAnchors.middleCenter.transform;
            viewGO.transform.localPosition = Vector3.zero;

            // Let the subview load up its dependencies
            yield return subView.StartCoroutine(subView.PrepareViewDependencies());

            // OnSubViewLoaded (which shows the sub-view by default) and the event fire from inside
            // PrepareView once it signals completion; any exception there is logged as information
            // and swallowed.
            ViewController.InitializationComplete whenInitializationCompletes = delegate()
            {
                try
				{
					OnSubViewLoaded();
					
					EventManager.OnSubViewLoaded(subView);
				}
				catch( System.Exception e )
				{
					Trace.TraceInformation("TieredController - subview.OnInitializationComplete - subview is likely null- " + e.ToString());
				}
            };

			// Must be attached before PrepareView starts, because the base PrepareView fires the
			// callback and then clears it.
			subView.OnInitializationComplete += whenInitializationCompletes;
                    
            // Initialize the subview only after all the dependecies are loaded
            yield return subView.StartCoroutine(subView.PrepareView());
        }
        else
        {
            PSLog.LogError( this, "SubView [" + subViewPath + "] failed to load" );
        }
    }

    protected bool SubViewCurrentlyLoaded(string bundleName, string subViewPath)
    {
        if (subViewStack.Count > 0)
        {
            SubViewStackData stackData = (SubViewStackData)subViewStack.Peek();
            return stackData.Matches(bundleName, subViewPath);
        }

        return false;
    }
    
    protected void LoadSubView(SubViewStackData subViewStackData)
    {
        // Both notifications go out before loading starts and name this controller's concrete
        // type.
        OnSubViewLoad(GetType().FullName);
        EventManager.OnSubViewLoad(GetType().FullName);
        StartCoroutine(WaitForBundleLoadThenLoadSubview(subViewStackData.GetBundleName(), subViewStackData.GetPrefabPath()));
    }

    protected virtual void OnSubViewLoad(string caller)
    {
        
    }

    protected virtual void OnSubViewLoaded()
    {
        ShowSubView();
    }

    protected void PopToView(string bundleName, string subViewPath)
    {
        // Precondition: a matching entry is somewhere on the stack; popping past the bottom makes
        // Peek throw. Only stack data is popped; no view is destroyed.
        while (((SubViewStackData)subViewStack.Peek()).Matches(bundleName, subViewPath) == false)
        {
            PopSubView();
        }
    }

    protected void PushSubView(SubViewStackData subViewStackData, bool clearSubViewStack = false, string _gameName = "")
    {
        // Stored before the duplicate check, so even a rejected push replaces the game name.
        gameName = _gameName;
        if (SubViewCurrentlyLoaded(subViewStackData.GetBundleName(), subViewStackData.GetPrefabPath()) == false)
        {
            if (clearSubViewStack)
            {
                // The stack is cleared only for an accepted push, and the new entry then becomes
                // its only item.
                subViewStack.Clear();
            }

            subViewStack.Push(subViewStackData);
            LoadSubView(subViewStackData);
        }
        else
        {
            PSLog.LogError(this, "Attempt to push SubView already at top of stack! bundleName[" + subViewStackData.GetBundleName() + "] prefabPath[" + subViewStackData.GetPrefabPath() + "]");
        }
    }

    protected SubViewStackData PopSubView(bool clearSubViewStackAfterPop = false)
    {
        SubViewStackData subViewStackDataToReturn = null;

        if (subViewStack.Count > 0)
        {
            subViewStackDataToReturn = (SubViewStackData)subViewStack.Pop();

            if (clearSubViewStackAfterPop)
            {
                subViewStack.Clear();
            }
        }
        else
        {
            PSLog.LogError(this,"Unable to pop SubView from stack: No SubViews in stack.");
        }

        return subViewStackDataToReturn;
    }

    protected void ShowSubView()
    {
        // Input and the view lock are released first, even when there is no sub-view to show.
        GuiWidgetManager.GetInstance().EnableInput(true);

        EventManager.OnUnlockView();
        if (null != subView)
        {
            // The order follows the view lifecycle: will-appear, then activate the object and
            // input, then did-appear (which cascades HUD items in), then the opening animation.
            subView.OnViewWillAppear();
            subView.gameObject.SetActive(true);
            subView.SetViewActive(true);
            subView.OnViewDidAppear();
            StartCoroutine(coPlaySubViewOpeningAnimation());
        }
        else
        {
            Trace.TraceError("ShowSubView: SubView is null", true, true);
        }
        
    }

    protected IEnumerator coPlaySubViewOpeningAnimation()
    {
        if (subView != null)
        {
            // The completion hook runs only after the sub-view's opening animation coroutine
            // finishes; nothing happens when there is no sub-view.
            yield return subView.StartCoroutine(subView.PlayOpeningAnimation());
            SubViewOpeningAnimationComplete();
        }
    }

    protected virtual void SubViewOpeningAnimationComplete()
    {
    }

    protected void OnSubViewWillDisappear()
    {
        if (subView != null)
        {
            subView.OnViewWillDisappear();
        }
    }

    protected void OnSubViewDidDisappear()
    {
        if (subView != null)
        {
            subView.OnViewDidDisappear();
        }
    }
	
    protected IEnumerator coPlaySubViewClosingAnimation()
    {
        if (subView != null)
        {
            yield return subView.StartCoroutine(subView.PlayClosingAnimation());
            SubViewClosingAnimationComplete();
        }
    }

    protected virtual void SubViewClosingAnimationComplete()
    {  
		
    }

	protected void DestroySubView()
    {
        if (subView != null)
        {
            // DestroyView also destroys the sub-view's GameObject; the field is cleared so later
            // calls see no sub-view.
            subView.DestroyView();
            subView = null;
        }

        // Unused assets are unloaded on every call, even when there was no sub-view.
        view.StartCoroutine(view.CleanUpMemory());
    }

    public SubViewController GetSubview()
    {
        return subView;
    }

    /// <summary>
    /// Stack items are stack data, not controllers, so this cast yields null unless a controller
    /// was pushed. An empty stack gives null.
    /// </summary>
    public SubViewController GetParentSubview()
    {
        if (subViewStack.Count > 0)
        {
            return subViewStack.Peek() as SubViewController;
        }

        return null;
    }

    public void ClearSubViewStack()
    {
        subViewStack.Clear();
    }

    public bool IsAnySubViewCurrentlyLoaded()
    {
        // Reports the stack, not the live sub-view; the two can differ after a pop or a failed
        // load.
        return (subViewStack.Count > 0);
    }
}
