/*
 * Decides which screen is shown and drives the moves between menu, strip and game screens.
 * Initialize creates the main view and registers it under "Main". SnapToView moves a registered
 * view under viewAnchor, puts the previous one back where it came from, and runs the new view's
 * preparation coroutines before its appear callbacks. The Start*Loader coroutines first build a
 * loader through CreateViewLoader and park it under transitionAnchor as currentLoader. They then
 * start it with wrapped callbacks that manage the background and the default menu loader and raise
 * the matching loaded event. EndLoader ends whichever loader was started last.
 */
using DorveRo.Analytics;
using DorveRo.DI.Utils;
using DorveRo.Network;
using DorveRo.Notifications;
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Screen = UnityEngine.Screen;

public class ViewManager : Manager, IViewManager
{
    /// <summary>
    /// Set to empty in Start and to the game's name once a game load completes.
    /// </summary>
    public string CurrentGame
    {
        get;
        private set;
    }

    private GameObject background;

    private static ViewManager instance;

    /// <summary>
    /// Menu loader built on the first StartMenuLoader call and reused for MENU transitions; it is
    /// destroyed when a game or strip becomes ready to load, so the next StartMenuLoader call
    /// builds a fresh one.
    /// </summary>
    private MenuLoader defaultMenuLoader;

    private bool shouldToggleFPSCounter = true;

    /// <summary>
    /// View objects by name; SnapToView refuses any name missing here, and Initialize registers the
    /// main view as "Main".
    /// </summary>
    private Hashtable views = new Hashtable();

    public GameObject backgroundAnchor;

    public GameObject viewAnchor;

    public GameObject dialogAnchor;

    public GameObject alertAnchor;

    public GameObject transitionAnchor;

    /// <summary>
    /// Serialises subscribe and unsubscribe on the three loaded events exposed through
    /// IViewManager; the raise methods copy the delegate to a local first, so an unsubscribe cannot
    /// clear it between the null check and the call.
    /// </summary>
    private object objectLock = new object();

    /// <summary>
    /// Loader started most recently by any Start*Loader method; EndLoader forwards to it.
    /// </summary>
    private ViewLoader currentLoader;

    private MainViewBase mainView;

    private TieredController mainController;

    /// <summary>
    /// View currently shown under viewAnchor; GetCurrentViewController reads its ViewController.
    /// </summary>
    private GameObject currentView;

    /// <summary>
    /// Parent and world position the shown view had before SnapToView moved it, used to put it back
    /// when another view replaces it.
    /// </summary>
    private Transform previousViewParent;

    private Vector3 previousViewPosition;

    /// <summary>
    /// Backing delegates for the interface events below, raised by MenuLoaded, StripLoaded and
    /// GameLoaded.
    /// </summary>
    private event EventHandler OnMenuLoaded;

    private event EventHandler OnStripLoaded;

    private event EventHandler OnGameLoaded;

    event EventHandler IViewManager.OnMenuLoaded
    {
        add
        {
            lock (objectLock)
            {
                this.OnMenuLoaded += value;
            }
        }
        remove
        {
            lock (objectLock)
            {
                this.OnMenuLoaded -= value;
            }
        }
    }

    event EventHandler IViewManager.OnStripLoaded
    {
        add
        {
            lock (objectLock)
            {
                this.OnStripLoaded += value;
            }
        }
        remove
        {
            lock (objectLock)
            {
                this.OnStripLoaded -= value;
            }
        }
    }

    event EventHandler IViewManager.OnGameLoaded
    {
        add
        {
            lock (objectLock)
            {
                this.OnGameLoaded += value;
            }
        }
        remove
        {
            lock (objectLock)
            {
                this.OnGameLoaded -= value;
            }
        }
    }

    /// <summary>
    /// Hands the static field to the Manager base by reference, so the base can fill or reuse it.
    /// </summary>
    public static ViewManager GetInstance()
    {
        return Manager.GetInstance<ViewManager>(ref ViewManager.instance);
    }

    /// <summary>
    /// Loads the MainView prefab, places it at the local origin under /Viewport/Views and keeps it
    /// inactive until SnapToView shows it. It caches the view's MainViewBase and TieredController,
    /// then lets the screen sleep per the system setting.
    /// </summary>
    protected override void Initialize()
    {
        GameObject viewsRoot = GameObject.Find("/Viewport/Views");
        GameObject mainViewObject = Instantiate(Resources.Load("Prefabs/Views/MainView") as GameObject);
        if(mainViewObject == null)
        {
            PSLog.LogError(this, "Prefab for view[Prefabs/Views/MainView] does not exist", true, false);
        }
        else
        {
            mainViewObject.transform.parent = viewsRoot.transform;
            mainViewObject.transform.localPosition = Vector3.zero;
            mainViewObject.SetActive(false);
            this.views["Main"] = mainViewObject;
            this.mainView = mainViewObject.GetComponent<MainViewBase>();
            this.mainController = mainViewObject.GetComponent<TieredController>();
        }
        this.SetScreenSleepMode(false);
    }

    /// <summary>
    /// Runs before Start, so the frame rate, time scale and menu background are set before the
    /// first loader is shown.
    /// </summary>
    private void Awake()
    {
        Application.targetFrameRate = 60;
        Time.timeScale = 1f;
        this.CreateBackground();
    }

    private void Start()
    {
        GetInstance();
        // The starting loader is launched by coroutine name rather than by a direct IEnumerator
        // reference.
        StartCoroutine("coShowStartingLoader");
        this.CurrentGame = String.Empty;
    }

    /// <summary>
    /// On devices flagged by Device.ShouldReverseOrientation, sets the screen to the opposite
    /// landscape orientation from the physical one; a device held LandscapeRight gets a
    /// LandscapeLeft screen.
    /// </summary>
    private void Update()
    {
        if(Device.ShouldReverseOrientation())
        {
            if(UnityEngine.Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            else if(UnityEngine.Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                UnityEngine.Screen.orientation = ScreenOrientation.LandscapeRight;
            }
        }
    }

    /// <summary>
    /// Does nothing if a background already exists, so the menu loader's ready callback can call it
    /// on every menu load.
    /// </summary>
    private void CreateBackground()
    {
        if(this.background == null)
        {
            // The background is parented to backgroundAnchor and placed at its local origin.
            this.background = Instantiate(Resources.Load("Prefabs/Transitions/Menu/BackgroundV2")) as GameObject;
            this.background.transform.parent = this.backgroundAnchor.transform;
            this.background.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Called when a game or strip becomes ready to load; nulling the field lets CreateBackground
    /// build a new one later.
    /// </summary>
    private void DestroyBackground()
    {
        if(this.background != null)
        {
            Destroy(this.background.gameObject);
            this.background = null;
        }
    }

    private void DestroyDefaultMenuLoader()
    {
        if(this.defaultMenuLoader != null)
        {
            Destroy(this.defaultMenuLoader.gameObject);
            this.defaultMenuLoader = null;
        }
    }

    /// <summary>
    /// Shows the first menu with a MENU transition and no callbacks, a zero minimum start delay and
    /// a 0.25 s minimum wait, bracketed by perf trace markers.
    /// </summary>
    private IEnumerator coShowStartingLoader()
    {
        System.Diagnostics.Trace.Write("start", "perf/ViewManager/ShowStartingLoader");
        yield return StartCoroutine(this.StartMenuLoader(ViewTransition.Type.MENU, null, null, null, 0f, 0.25f, true));
        System.Diagnostics.Trace.Write("end", "perf/ViewManager/ShowStartingLoader");
    }

    /// <summary>
    /// The raise methods copy the delegate before the null check so a concurrent unsubscribe cannot
    /// null it mid-call.
    /// </summary>
    private void MenuLoaded()
    {
        EventHandler onMenuLoaded = this.OnMenuLoaded;
        if(onMenuLoaded != null)
        {
            onMenuLoaded(this, new EventArgs());
        }
    }

    private void GameLoaded()
    {
        EventHandler onGameLoaded = this.OnGameLoaded;
        if(onGameLoaded != null)
        {
            onGameLoaded(this, new EventArgs());
        }
    }

    private void StripLoaded()
    {
        EventHandler onStripLoaded = this.OnStripLoaded;
        if(onStripLoaded != null)
        {
            onStripLoaded(this, new EventArgs());
        }
    }

    /// <summary>
    /// Dependencies are prepared while the view object is still inactive; it is activated only
    /// before PrepareView, and the trace markers time the whole sequence per controller type.
    /// </summary>
    private IEnumerator PrepareAndDisplayView(ViewController nextViewController)
    {
        System.Diagnostics.Trace.Write("start", "perf/ViewManager/" + nextViewController.GetType().Name);
        yield return StartCoroutine(nextViewController.PrepareViewDependencies());
        nextViewController.gameObject.SetActive(true);
        yield return StartCoroutine(nextViewController.PrepareView());
        System.Diagnostics.Trace.Write("end", "perf/ViewManager/" + nextViewController.GetType().Name);
    }

    /// <summary>
    /// Maps a loader type to its component name; an unknown type is logged and yields null.
    /// </summary>
    private string GetComponentForLoaderType(ViewLoader.Type viewLoaderType)
    {
        string result;
        switch(viewLoaderType)
        {
        case ViewLoader.Type.MENU:
            result = "MenuLoader";
            break;

        case ViewLoader.Type.STRIP:
            result = "StripLoader";
            break;

        case ViewLoader.Type.GAME:
            result = "GameLoader";
            break;

        default:
            PSLog.LogError(this, "Cannot get Component name for unknown viewLoaderType[" + viewLoaderType + "]", true, false);
            result = null;
            break;
        }
        return result;
    }

    /// <summary>
    /// Creates a bare GameObject, adds the loader component matching loaderType and waits for its
    /// transition to be set up with gameName. It then sets the data grabber and passes the
    /// GameObject to the callback, which each Create*Loader wrapper uses to rename it and extract
    /// the typed loader.
    /// </summary>
    private IEnumerator CreateViewLoader(ViewLoader.Type loaderType, ViewTransition.Type transitionType, ViewDataGrabber.Type grabberType, string gameName, Action<GameObject> callback)
    {
        GameObject viewLoaderGO = new GameObject("ViewLoader");
        ViewLoader viewLoader;
        switch(loaderType)
        {
        case ViewLoader.Type.MENU:
            viewLoader = viewLoaderGO.AddComponent<MenuLoader>();
            break;

        case ViewLoader.Type.STRIP:
            viewLoader = viewLoaderGO.AddComponent<StripLoader>();
            break;

        case ViewLoader.Type.GAME:
            viewLoader = viewLoaderGO.AddComponent<GameLoader>();
            break;

        default:
            PSLog.LogError(this, "Cannot get Component name for unknown viewLoaderType[" + loaderType + "]", true, false);
            viewLoader = null;
            break;
        }
        yield return StartCoroutine(viewLoader.SetViewTransition(transitionType, gameName));
        viewLoader.SetViewDataGrabber(grabberType);
        callback(viewLoaderGO);
        yield break;
    }

    /// <summary>
    /// Menu loaders use the DEFAULT data grabber and an empty game name.
    /// </summary>
    private IEnumerator CreateMenuLoader(ViewTransition.Type transitionType, Action<MenuLoader> callback)
    {
        ViewLoader.Type loaderType = ViewLoader.Type.MENU;
        ViewDataGrabber.Type grabberType = ViewDataGrabber.Type.DEFAULT;
        string gameName = String.Empty;
        Action<GameObject> loaderLoaded = delegate(GameObject menuLoaderGO)
        {
            menuLoaderGO.name = "MenuLoader";
            callback(menuLoaderGO.GetComponent<MenuLoader>());
        };
        yield return StartCoroutine(this.CreateViewLoader(loaderType, transitionType, grabberType, gameName, loaderLoaded));
    }

    /// <summary>
    /// The strip loader receives the active journey's name as its game name, or an empty string
    /// when no journey is active.
    /// </summary>
    private IEnumerator CreateStripLoader(Action<StripLoader> callback)
    {
        JourneyController journeyController = MetaControllers.GetInstance().JourneyController;
        ViewLoader.Type loaderType = ViewLoader.Type.STRIP;
        ViewTransition.Type transitionType = ViewTransition.Type.STRIP;
        ViewDataGrabber.Type grabberType = ViewDataGrabber.Type.STRIP;
        string activeJourney = (!journeyController.isActive()) ? String.Empty : journeyController.getActiveJourney();
        Action<GameObject> loaderLoaded = delegate(GameObject stripLoaderGO)
        {
            stripLoaderGO.name = "StripLoader";
            callback(stripLoaderGO.GetComponent<StripLoader>());
        };
        yield return StartCoroutine(this.CreateViewLoader(loaderType, transitionType, grabberType, activeJourney, loaderLoaded));
    }

    private IEnumerator CreateGameLoader(string gameName, ViewTransition.Type transitionType, Action<GameLoader> callback)
    {
        ViewLoader.Type loaderType = ViewLoader.Type.GAME;
        ViewDataGrabber.Type grabberType = ViewDataGrabber.Type.GAME;
        Action<GameObject> loaderLoadedCallback = delegate(GameObject gameLoaderGO)
        {
            gameLoaderGO.name = "GameLoader";
            callback(gameLoaderGO.GetComponent<GameLoader>());
        };
        yield return StartCoroutine(this.CreateViewLoader(loaderType, transitionType, grabberType, gameName, loaderLoadedCallback));
    }

    /// <summary>
    /// Looks the controller up by the component type name "ViewController"; returns null when no
    /// view has been shown yet.
    /// </summary>
    public ViewController GetCurrentViewController()
    {
        return (!(this.currentView == null)) ? (this.currentView.GetComponent("ViewController") as ViewController) : null;
    }

    public MainViewBase GetMainView()
    {
        return this.mainView;
    }

    public TieredController GetMainController()
    {
        return this.mainController;
    }

    public T GetMainController<T>() where T : TieredController
    {
        return this.GetMainController() as T;
    }

    /// <summary>
    /// Returns "[No Current View]" before any view is shown. Otherwise it returns the current
    /// controller's type name, replaced by the main controller's subview name when a main view
    /// exists and a subview is set.
    /// </summary>
    public string GetTopViewName()
    {
        string text = "[No Current View]";
        ViewController currentViewController = this.GetCurrentViewController();
        if(currentViewController != null)
        {
            text = currentViewController.GetType().Name;
            MainViewBase mainView = this.GetMainView();
            if(mainView != null)
            {
                SubViewController subview = this.mainController.GetSubview();
                if(subview != null)
                {
                    text = subview.GetSubviewName();
                }
            }
        }
        return text;
    }

    /// <summary>
    /// A missing name returns null, because the Hashtable indexer returns null for unknown keys.
    /// </summary>
    public GameObject GetViewGameObjectNamed(string viewName)
    {
        return this.views[viewName] as GameObject;
    }

    public GameObject GetDialogAnchor()
    {
        return this.dialogAnchor;
    }

    public GameObject GetAlertAnchor()
    {
        return this.alertAnchor;
    }

    /// <summary>
    /// An unregistered name gives a null view, which the overload logs as "No view provided".
    /// </summary>
    public void SnapToView(string viewName)
    {
        GameObject nextView = this.views[viewName] as GameObject;
        this.SnapToView(nextView, viewName, null);
    }

    /// <summary>
    /// Fails with a logged error when the view is null or its name is not registered. The appear
    /// sequence runs only once the view's OnInitializationComplete fires after
    /// PrepareAndDisplayView.
    /// </summary>
    public void SnapToView(GameObject nextView, string viewName, ViewController.InitializationComplete onViewConstructed = null)
    {
        if(nextView == null)
        {
            Trace.TraceError("No view provided");
        }
        else if(!this.views.ContainsKey(viewName))
        {
            Trace.TraceError("Unable to snap to non-existent view [{0}]", new object[]
            {
                viewName
            });
        }
        else
        {
            ViewController viewController = nextView.GetComponent("ViewController") as ViewController;
            ViewController viewController2 = null;
            // The outgoing view is told it will disappear, then returned to the parent and
            // position it had before it was shown.
            if(this.currentView != null)
            {
                viewController2 = (this.currentView.GetComponent("ViewController") as ViewController);
                viewController2.OnViewWillDisappear();
                this.currentView.transform.parent = this.previousViewParent;
                this.currentView.transform.position = this.previousViewPosition;
            }
            // Saved before reparenting, so the next snap can restore this view to where it was.
            this.previousViewParent = nextView.transform.parent;
            this.previousViewPosition = nextView.transform.position;
            nextView.transform.parent = this.viewAnchor.transform;
            nextView.transform.localPosition = Vector3.zero;
            // The old view is deactivated only after the new one is attached, so an active view is
            // in place throughout.
            if(this.currentView != null)
            {
                viewController2.gameObject.SetActive(false);
                viewController2.SetViewActive(false);
            }
            // The view has just moved under a new parent, so camera anchors are forced to
            // recompute their transforms.
            tk2dCameraAnchor[] componentsInChildren = nextView.GetComponentsInChildren<tk2dCameraAnchor>(true);
            if(componentsInChildren != null)
            {
                for(int i = 0; i < componentsInChildren.Length; i++)
                {
                    componentsInChildren[i].ForceUpdateTransform();
                }
            }
            this.currentView = nextView;
            // Default completion: re-enable input, unlock the view and run the appear sequence. It
            // then collects garbage, unloads unused assets and logs the load time.
            if(onViewConstructed == null)
            {
                onViewConstructed = delegate
                {
                    GuiWidgetManager.GetInstance().EnableInput(true);
                    EventManager.OnUnlockView();
                    viewController.OnViewWillAppear();
                    viewController.SetViewActive(true);
                    viewController.OnViewDidAppear();
                    GC.Collect();
                    Resources.UnloadUnusedAssets();
                    Trace.TraceInformation("Load Event: eventId[Load_InitialView] time[" + AnalyticsConfig.GetAnalyticsTime(UnityEngine.Time.realtimeSinceStartup) + "]", new object[]
                    {
                        true
                    });
                };
            }
            // Subscribed before the completion callback, so pending notification or deeplink
            // handling runs first when initialization completes.
            viewController.OnInitializationComplete += this.onRetargetedEvent;
            viewController.OnInitializationComplete += onViewConstructed;
            StartCoroutine(this.PrepareAndDisplayView(viewController));
        }
    }

    /// <summary>
    /// A pending remote notification takes precedence; deeplink content is handled only when there
    /// is no notification, so at most one is handled per call.
    /// </summary>
    private void onRetargetedEvent()
    {
        if(NotificationManager.GetInstance().HasRemoteNotification())
        {
            NotificationManager.GetInstance().HandleRemoteNotification(null);
        }
        else if(DeeplinkManager.GetInstance().HasDeeplinkContent())
        {
            DeeplinkManager.GetInstance().HandleDeeplinkContent();
        }
    }

    /// <summary>
    /// Builds the default menu loader on first use. A MENU transition reuses it; any other
    /// transition hides it, sets its transition idle and builds a separate menu loader for that
    /// transition. In both cases the loader ends up as currentLoader before StartLoader is called.
    /// </summary>
    public IEnumerator StartMenuLoader(ViewTransition.Type transitionType, Action completionCallback = null, Action readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0.5f, float minWaitDelay = 0.5f, bool showBanner = true)
    {
        Action<MenuLoader> loadedCallback;
        if(this.defaultMenuLoader == null)
        {
            loadedCallback = delegate(MenuLoader menuLoader)
            {
                this.defaultMenuLoader = menuLoader;
                this.defaultMenuLoader.gameObject.name = "DefaultMenuLoader";
                this.defaultMenuLoader.transform.parent = this.transitionAnchor.transform;
                this.defaultMenuLoader.transform.localPosition = Vector3.zero;
            };
            yield return StartCoroutine(this.CreateMenuLoader(ViewTransition.Type.MENU, loadedCallback));
        }
        if(transitionType == ViewTransition.Type.MENU)
        {
            this.defaultMenuLoader.gameObject.SetActive(true);
            this.currentLoader = this.defaultMenuLoader;
        }
        else
        {
            this.defaultMenuLoader.gameObject.SetActive(false);
            (this.defaultMenuLoader.GetViewTransition() as MenuTransition).SetIdle();
            loadedCallback = delegate(MenuLoader menuLoader)
            {
                menuLoader.transform.parent = this.transitionAnchor.transform;
                menuLoader.transform.localPosition = Vector3.zero;
                this.currentLoader = menuLoader;
            };
            yield return StartCoroutine(this.CreateMenuLoader(transitionType, loadedCallback));
        }
        // MenuLoaded and the caller's completion run together inside the null check.
        Action menuLoadedCallback = delegate
        {
            if(completionCallback != null)
            {
                this.MenuLoaded();
                completionCallback();
            }
        };
        // When the loader is ready, the background is recreated if a game or strip destroyed it,
        // and the default menu loader is shown again.
        Action readyCallback = delegate
        {
            this.CreateBackground();
            this.defaultMenuLoader.gameObject.SetActive(true);
            if(readyToLoadCallback != null)
            {
                readyToLoadCallback();
            }
        };
        (this.currentLoader as MenuLoader).StartLoader(menuLoadedCallback, readyCallback, waitingForLoadCallback, minStartDelay, minWaitDelay);
        yield break;
    }

    /// <summary>
    /// Builds a GameLoader for gameName, makes it currentLoader and starts it with the game state.
    /// CurrentGame is updated on completion whether or not a completion callback was given.
    /// </summary>
    public IEnumerator StartGameLoader(string gameName, object gameState, bool gameStateRequired, ViewTransition.Type transitionType, Action completionCallback = null, Action<string, object> readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0f, float minWaitDelay = 0f)
    {
        Action<GameLoader> loaderCreatedCallback = delegate(GameLoader gameLoader)
        {
            gameLoader.transform.parent = this.transitionAnchor.transform;
            gameLoader.transform.localPosition = Vector3.zero;
            this.currentLoader = gameLoader;
        };
        yield return StartCoroutine(this.CreateGameLoader(gameName, transitionType, loaderCreatedCallback));
        Action loadCompleteCallback = delegate
        {
            if(completionCallback != null)
            {
                this.GameLoaded();
                completionCallback();
            }
            this.CurrentGame = gameName;
        };
        // Once the game is ready to load, the menu background and default menu loader are
        // destroyed. The caller then gets the validated name and state, which may differ from
        // those passed in.
        Action<string, object> loadReadyCallback = delegate(string validatedGameName, object validatedGameState)
        {
            this.DestroyBackground();
            this.DestroyDefaultMenuLoader();
            if(readyToLoadCallback != null)
            {
                readyToLoadCallback(validatedGameName, validatedGameState);
            }
        };
        Action waitingCallback = delegate
        {
            if(waitingForLoadCallback != null)
            {
                waitingForLoadCallback();
            }
        };
        (this.currentLoader as GameLoader).StartLoader(gameName, gameState, gameStateRequired, loadCompleteCallback, loadReadyCallback, waitingCallback, minStartDelay, minWaitDelay);
        yield break;
    }

    /// <summary>
    /// Builds a StripLoader for the active journey and makes it currentLoader. When a journey is
    /// active, it first loads the journey's StripData from its bundle; if that data is missing, the
    /// error is logged and the strip still starts.
    /// </summary>
    public IEnumerator StartStripLoader(Action completionCallback = null, Action<string, object> readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0f, float minWaitDelay = 0f)
    {
        Action<StripLoader> loaderCreatedCallback = delegate(StripLoader stripLoader)
        {
            stripLoader.transform.parent = this.transitionAnchor.transform;
            stripLoader.transform.localPosition = Vector3.zero;
            this.currentLoader = stripLoader;
        };
        yield return StartCoroutine(this.CreateStripLoader(loaderCreatedCallback));
        if (MetaControllers.GetInstance().JourneyController.isActive())
        {
            // The asset is requested under the name "journeydata" from the bundle named by the
            // current journey.
            Coroutine<StripData> assetRequest = AssetBundleManager.GetAssetFromBundle<StripData>(MetaControllers.GetInstance().JourneyController.getCurrentJourney(), "journeydata", true, false, false, true);
            yield return assetRequest.coroutine;
            if(assetRequest.Value != null)
            {
                MetaControllers.GetInstance().JourneyController.setCurrentJourneyData(assetRequest.Value);
            }
            else
            {
                Trace.TraceError("Journey data not found at: " + MetaControllers.GetInstance().JourneyController.getCurrentJourney() + "journeydata");
            }
        }
        Action loadCompleteCallback = delegate()
        {
            if(completionCallback != null)
            {
                this.StripLoaded();
                completionCallback();
            }
        };
        // Same as the game path: menu background and default menu loader are destroyed before the
        // caller is told the strip is ready.
        Action<string, object> readyCallback = delegate(string validatedGameName, object validatedGameState)
        {
            this.DestroyBackground();
            this.DestroyDefaultMenuLoader();
            if(readyToLoadCallback != null)
            {
                readyToLoadCallback(validatedGameName, validatedGameState);
            }
        };
        Action waitingCallback = delegate
        {
            if(waitingForLoadCallback != null)
            {
                waitingForLoadCallback();
            }
        };
        (this.currentLoader as StripLoader).StartLoader(loadCompleteCallback, readyCallback, waitingCallback, minStartDelay, minWaitDelay);
    }

    /// <summary>
    /// Does nothing if no loader has been started yet.
    /// </summary>
    public void EndLoader()
    {
        if(this.currentLoader != null)
        {
            this.currentLoader.EndLoader();
        }
    }

    /// <summary>
    /// Passing true keeps the screen awake indefinitely; false returns to the device's sleep
    /// setting.
    /// </summary>
    public void SetScreenSleepMode(bool canNotSleep)
    {
        if(canNotSleep)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    /// <summary>
    /// Walks the hierarchy depth-first, giving the root and every descendant the layer resolved
    /// from name.
    /// </summary>
    public static void ChangeLayersRecursively(GameObject root, string name)
    {
        root.layer = LayerMask.NameToLayer(name);
        for(int i = 0; i < root.transform.childCount; i++)
        {
            ViewManager.ChangeLayersRecursively(root.transform.GetChild(i).gameObject, name);
        }
    }
}
