/*
 * Starts one fetch coroutine per controller and calls the caller's callback once all of them have
 * finished, then lets callers look controllers up by type. A fetch that reports an error is only
 * logged and still counts as finished.
 */
using System;
using DorveRo.CacheDataManager;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class CachedDataManager : Singleton<CachedDataManager,CachedDataManager>
{
    private List<ICachedDataController> dataControllers = new List<ICachedDataController>();

    public void Init(IEnumerable<ICachedDataController> controllers, Action onComplete)
    {
        // Counts fetches still running. Each completion decrements it, and the one that reaches
        // zero fires onComplete, so with no controllers onComplete is never called.
        int numControllersInitializing = 0;
        gameObject.name = "Cached Data Manager";
        foreach (ICachedDataController controller in controllers)
        {
            numControllersInitializing++;
            StartCoroutine(InitController(controller, () =>
            {
                if (--numControllersInitializing == 0)
                {
                    onComplete();
                }
            }));
            
            dataControllers.Add(controller);
        }
    }

    private IEnumerator InitController(ICachedDataController controller, Action onComplete)
    {
        yield return StartCoroutine(controller.FetchData(() =>
        {
            Trace.TraceError("Error occurred initializing {0}", controller.GetType().Name);
        }));
        onComplete();
    }

    /// <summary>
    /// Returns the first registered controller assignable to T, in registration order, or null when
    /// none matches.
    /// </summary>
    public T GetController<T>()
        where T : class, ICachedDataController
    {
        foreach (ICachedDataController controller in dataControllers)
        {
            if (controller is T)
            {
                return controller as T;
            }
        }

        return null;
    }
}
