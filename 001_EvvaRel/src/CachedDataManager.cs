using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using DorveRo.Social;

/**
 * The CacheDataManager handles the fetching of
 * the data and the managing of the data
 * to the various listeners.  Listeners
 * should implement the ICachedDataController interface
 * in its simplest form.  
 */


public class CachedDataManager : Singleton<CachedDataManager, CachedDataManager> {

	private List<ICachedDataController> dataControllers;


	public CachedDataManager() {}

	public void Init(IEnumerable<ICachedDataController> controllers, Action onComplete) {
		dataControllers = new List<ICachedDataController>();

		int numControllersInitializing = 0;
		foreach (ICachedDataController controller in controllers) {
			++numControllersInitializing;
			// The captured counter reaches zero only after the last controller finishes. With no
			// controllers onComplete is never called.
			StartCoroutine(InitController(controller, () => { if (--numControllersInitializing == 0) onComplete();} ));

			dataControllers.Add(controller);
		}
	}

	private IEnumerator InitController(ICachedDataController controller, Action onComplete) {
		// The failure callback only logs, so completion is reported even when a fetch fails.
		yield return StartCoroutine(controller.FetchData(
			() => Trace.TraceError("Error occurred initializing {0}", controller.GetType().Name)
		));
		onComplete();
	}

	/// <summary>
	/// Returns the first registered controller assignable to T, or null.
	/// </summary>
	public T GetController<T>() where T : class, ICachedDataController {
		foreach (ICachedDataController controller in dataControllers) {
			T storeController = controller as T;
			if (storeController != null) {
				return storeController;
			}
		}

		return null;
	}

}
