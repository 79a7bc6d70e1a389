/*
 * Drives the credit store dialog. It fetches purchasable products through UniversalIAPManager,
 * loads optional promo data, sprite placeholders and the dialog prefab, then shows the dialog and
 * routes purchases and analytics. Opening runs through InitializeView, which steps a chain of
 * enumerators synchronously: LoadCustomStoreData passes SetPromoData as its asset callback,
 * SetPromoData runs LoadSpriteRefs, whose callback SetSpriteDataRefs runs LoadPromoObject, whose
 * callback SetStoreView instantiates and displays the dialog. Every step checks the shared
 * _hasBeenReleased flag. Once ReleaseView or a bundle error sets it, the remaining steps do
 * nothing until the next InitializeView clears it. Product refreshes run separately, and each
 * completed refresh also logs a store-open event.
 */
namespace DorveRo.Promo.Controllers
{
    using DorveRo.DI.Utils;
    using Facebook.Unity;
    using Network;
    using DorveRo;
    using DorveRo.Analytics;
    using DorveRo.Promo;
    using DorveRo.Promo.Components;
    using DorveRo.Promo.Factories;
    using DorveRo.Promo.ObjectAdapters;
    using DorveRo.Promo.Utils;
    using DorveRo.Promo.ViewModels;
    using DorveRo.Segmentation;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using UnityEngine;

    public class PromoStoreController : PromoController, IPromoController, IPurchaseController
    {
        /// <summary>
        /// Asset name of the PromoStoreData object that LoadCustomStoreData requests from the
        /// promo's own bundle.
        /// </summary>
        private const string PROMO_DATA = "promostore";
        /// <summary>
        /// Widget prefab paths in the "main" bundle. LoadPromoObject requests them only for the
        /// Original dialog version, and ConstructItemModel sorts them into FactoryModel by name.
        /// </summary>
        private const string STORE_ITEM = "Prefabs/Widgets/StoreItem";
        private const string BASIC_CONTAINER = "Prefabs/Widgets/BasicContainer";
        private const string BEST_CONTAINER = "Prefabs/Widgets/BestValueContainer";
        private const string POPULAR_CONTAINER = "Prefabs/Widgets/MostPopularContainer";

        /// <summary>
        /// Passed as an int to the model factory to look up the active store model.
        /// </summary>
        private PromoType _storeType = PromoType.STORE;
        private APromoStoreDialog _dialogView;
        private PromoStoreData _customStoreData;
        private VIPController _vip;

        private IPromoModelFactory _modelFactory;
        private IPlayerPrefsAdapter _prefsAdapter;
        private bool _hasBeenReleased;
        private SpriteDataReferences _spriteRefs;
        /// <summary>
        /// Makes the VIP lookup in InitializeView run at most once per controller. It is cleared
        /// after the first check even when VIP is disabled, so a later enable is not picked up.
        /// </summary>
        private bool _shouldCheckForVIP = true;

        /// <summary>
        /// False from each LoadProducts call until ReceiveProducts runs. Together with _products it
        /// gates AreProductsReady and Products.
        /// </summary>
        private bool _productsPulledFromServer;
        private List<IapProduct> _products;
        /// <summary>
        /// Keeps the decoration types whose enum value is at most CREDITS_BONUS, by declared order.
        /// OnProductsRetrieved drops products with any other type.
        /// </summary>
        private IEnumerable<IapProductDecorationTypes> _validStoreDecoTypes = Enum.GetValues(typeof(IapProductDecorationTypes))
                                                                                .Cast<IapProductDecorationTypes>()
                                                                                .Where(value => value <= IapProductDecorationTypes.CREDITS_BONUS);

        /// <summary>
        /// While any of these loader references is non-null, HasView reports a view.
        /// ReleaseCoroutines clears them, and a dialog-prefab or promo-bundle error clears the
        /// matching one.
        /// </summary>
        private IEnumerator _loadingViewPrefab;
        private IEnumerator _loadingSpriteReferences;
        private IEnumerator _loadingStoreItems;
        private IEnumerator _loadingCustomStoreData;

        private object objectLock = new object();
        private event EventHandler OnPurchaseComplete;
        private event EventHandler OnPurchaseStart;
        private event EventHandler OnPurchaseFail;
        /// <summary>
        /// Subscriptions made through IPurchaseController are serialized on objectLock.
        /// PurchaseCredits and OnSuccessfulPurchase raise the private backing events.
        /// </summary>
        event EventHandler IPurchaseController.OnPurchaseComplete { add { lock(this.objectLock) {this.OnPurchaseComplete += value;} } remove {lock(this.objectLock) {this.OnPurchaseComplete -= value;}} }
        event EventHandler IPurchaseController.OnPurchaseStart { add { lock(this.objectLock) {this.OnPurchaseStart += value;} } remove {lock(this.objectLock) {this.OnPurchaseStart -= value;}} }
        event EventHandler IPurchaseController.OnPurchaseFail { add { lock(this.objectLock) {this.OnPurchaseFail += value;} } remove {lock(this.objectLock) {this.OnPurchaseFail -= value;}} }

        private PromoStoreDialogVersionEnum dialogVersion = PromoStoreDialogVersionEnum.Original;
        protected PromoStoreDialogVersionEnum storeDialogVersion;
        /// <summary>
        /// True makes StoreDialogVersion return the stored version. False makes it ask
        /// LeanplumManager on every read.
        /// </summary>
        protected bool leanplumStoreParamOverrided = true;

        public PromoStoreController(IPromoModelFactory modelFactory, IPlayerPrefsAdapter prefsAdapter, IViewUtilityFacade facade)
            : base(facade)
        {
            Console.WriteLine("PromoStoreController Created");
            _prefsAdapter = prefsAdapter;
            _modelFactory = modelFactory;
            // A null factory leaves ViewModel null here.
            ViewModel = _modelFactory == null ? null : _modelFactory.GetActiveModel((int)_storeType);
            // Products are requested as soon as the controller is built. The resulting store-open
            // analytics event can therefore fire before any view is opened.
            LoadProducts();

            //get the enum version based on current meta controller contents
            //if vip is enabled by design and game data, use V2
            SetDialogVersion(SlotsMetaControllers.GetInstance().VIPIsEnabled ? PromoStoreDialogVersionEnum.V2a : PromoStoreDialogVersionEnum.Original, true);

            Console.WriteLine("Done creating Controller");
        }

        #region Properties
        public SpriteDataReferences SpriteRefs { get { return _spriteRefs != null ? _spriteRefs : null; } }
        /// <summary>
        /// Returns the Custom Promo Data loaded from the promo's asset bundle
        /// </summary>
        public PromoStoreData StoreData { get { return _customStoreData; } }
        /// <summary>
        /// Returns the first Custom Promo Group of the loaded promo data
        /// </summary>
        public PromoStoreGroup StoreGroup { get { return _customStoreData != null ? _customStoreData.groups[0] : null; } }
        public PromoStoreViewModel StoreModel { get { return ViewModel as PromoStoreViewModel; } }
        public ItemFactoryModel FactoryModel { get; protected set; }
        /// <summary>
        /// True only once a retrieval callback has completed since the last LoadProducts call;
        /// until then Products returns null.
        /// </summary>
        public bool AreProductsReady
        {
            get { return _products != null && _productsPulledFromServer; }
        }

        public List<IapProduct> Products
        {
            get { return AreProductsReady ? _products : null; }
        }
        public override bool IsPurchaser { get { return true; } }
        public override bool IsStore { get { return true; } }
        public PromoStoreDialogVersionEnum StoreDialogVersion
        {
            get
            {
                // Read by LoadPromoObject to choose which dialog prefab to load.
                if (leanplumStoreParamOverrided)
                {
                    return storeDialogVersion;
                }
                return getLeanplumStoreDialogVersion();
            }

            protected set { storeDialogVersion = value; }
        }
        #endregion

        /// <summary>
        /// Lowercases the A/B value before matching, so "Store2B" becomes "store2b" and maps to
        /// V2b. A missing manager, a null value or any unknown string maps to Original.
        /// </summary>
        protected PromoStoreDialogVersionEnum getLeanplumStoreDialogVersion()
        {
            var leanplum = LeanplumManager.Instance;
            if (leanplum != null && leanplum.LeanplumStoreABType != null)
            {
                switch (leanplum.LeanplumStoreABType.Value.ToLower())
                {
                    case "store2a":
                        return PromoStoreDialogVersionEnum.V2a;
                    case "store2b":
                        return PromoStoreDialogVersionEnum.V2b;
                    case "original":
                        return PromoStoreDialogVersionEnum.Original;
                    default:
                        return PromoStoreDialogVersionEnum.Original;
                }
            }
            return PromoStoreDialogVersionEnum.Original;
        }

        public void SetDialogVersion(PromoStoreDialogVersionEnum ver, bool overide = false)
        {
            StoreDialogVersion = ver;
            leanplumStoreParamOverrided = overide;
        }

        /// <summary>
        /// With a dialog supplied, it adopts and initializes that dialog directly. With none, it
        /// refreshes the model and runs the asset-loading chain that ends in SetStoreView or
        /// DisplayStoreView.
        /// </summary>
        public override void InitializeView(IPromoObject promoObject = null, Action<string> updateBundleCallback = null)
        {
            if (promoObject != null)
            {
                PromoStoreDialog val = promoObject as PromoStoreDialog;
                // Dialogs that report themselves as testable are neither stored nor initialized.
                if (!promoObject.TestableObject())
                {
                    _dialogView = val;
                    _dialogView.Init(this);
                    base.InitializeView(_dialogView, updateBundleCallback);
                }
            }
            else
            {
                // Reopening after ReleaseView clears the flag so the load steps below act again.
                if (_hasBeenReleased)
                {
                    _hasBeenReleased = false;
                }

                // The VIP controller is captured only if the meta controllers exist and report VIP
                // enabled.
                if (_vip == null && _shouldCheckForVIP)
                {
                    SlotsMetaControllers controllers = SlotsMetaControllers.GetInstance();
                    if (controllers != null && controllers.VIPIsEnabled)
                    {
                        _vip = controllers.VIP;
                    }
                    _shouldCheckForVIP = false;
                }

                IPromoViewModel oldModel = ViewModel;
                PromoViewModel model = _modelFactory.GetActiveModel((int)_storeType);
                if (oldModel != null && model != null)
                {
                    Trace.TraceInformation("CURRENT {0} NEW {1}", oldModel.PromoID, model.PromoID);
                }

                // Keeps the existing reference when the factory returns the same instance,
                // otherwise switches to the new model, which may be null.
                ViewModel = oldModel == model ? oldModel : model;

                // With a promo bundle, custom data loads first and its callback continues into the
                // sprite refs. Without one, the chain starts at the sprite refs.
                var bundleName = GetBundleName();
                if (!String.IsNullOrEmpty(bundleName))
                {
                    _loadingCustomStoreData = LoadCustomStoreData();
                    // Steps the enumerator to its end on the spot instead of running it as a
                    // coroutine. Only its own yields are stepped, so whatever GetAssetFromBundle
                    // returns is yielded, not iterated here.
                    while (_loadingCustomStoreData.MoveNext())
                    {
                        Console.WriteLine("Waiting for PromoStoreData..");
                    }
                }
                else
                {
                    _loadingSpriteReferences = LoadSpriteRefs(SetSpriteDataRefs);
                    while (_loadingSpriteReferences.MoveNext())
                    {
                        Console.WriteLine("Loading Sprite References...");
                    }
                }

                // Every open re-requests products, so AreProductsReady is false again until the
                // callback arrives.
                LoadProducts();
            }
        }

        #region Purchases
        /// <summary>
        /// With a product it logs analytics, records the product's base credits in prefs and starts
        /// the IAP purchase. With null it only raises OnPurchaseComplete.
        /// </summary>
        public void PurchaseCredits(IapProduct product = null)
        {
            if (product != null)
            {
                ReportAnalyticsOnPackage(product);

                // Stores the product's BaseCredits under the "LastView" prefs key.
                _prefsAdapter.SetLong("LastView", product.BaseCredits);
                _dialogView.SetShouldAnimateOut(false);

                // Only products with a positive experience-multiplier duration get
                // OnSuccessfulPurchase as a callback. Other purchases never raise
                // OnPurchaseComplete from this method.
                if (product.ExperienceMultiplierDuration > TimeSpan.Zero)
                {
                    IAPPurchaser.BuyCredits(product, null, new System.Action(OnSuccessfulPurchase));
                }
                else
                {
                    IAPPurchaser.BuyCredits(product);
                }
            }
            else
            {
                if (OnPurchaseComplete != null)
                {
                    OnPurchaseComplete(this, new EventArgs());
                }
            }
        }
        #endregion

        #region Button Actions
        public void HandlePurchaseBonusWheelHelpButton(BaseButton button)
        {
            Dialogs.ShowDialogInAssetBundle("main", "prefabs/Dialogs/BonusSpinHelpDialog");
        }
        #endregion

        #region Analytics
        private void ReportAnalyticsOnPackage(IapProduct product = null)
        {
            if (product != null)
            {
                // Converts dollars to whole cents, for example 4.99 becomes 499. The cents are
                // sent as "v" and "cents" below.
                int userCentsAmount = Mathf.RoundToInt((float)product.USDAmount * 100f);
                FB.LogAppEvent("AddedToCart", (float)product.USDAmount, null);
                var analyticsManager = Analytics;
                // The BI event carries the last store-view source as st2, the short product id as
                // st3 and the cents as v, plus the top view name and total chips.
                analyticsManager.LogEventWithParameters(BIEventTrigger.constructEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Store_BundleClick)), new Dictionary<string, string>() { { "st2", AnalyticsConfig.LastStoreViewSource }, { "st3", UniversalIAPManager.GetShortProductId(product.ProductId) }, { "v", userCentsAmount.ToString() } }, new Dictionary<string, string>() { { "GameView", Views.GetTopViewName() }, { "chips", product.CreditsTotal.ToString() } });
                analyticsManager.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.GA_AddToCart));
                LeanplumManager.Instance.Track(LeanplumEventId.PurchaseInStore, new Dictionary<string, object>() { { "productId", UniversalIAPManager.GetShortProductId(product.ProductId) }, { "cents", userCentsAmount }, { "chips", product.CreditsTotal }, { "view", Views.GetTopViewName() } });
            }
        }
        private void OnSuccessfulPurchase()
        {
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(this, new EventArgs());
            }
        }
        /// <summary>
        /// Called from ReceiveProducts after every product retrieval. Its v parameter is the
        /// highest bonus-credits percent among the received products.
        /// </summary>
        private void ExecuteAnalyticsOnStoreOpen(int highestBonus)
        {
            var analyticsManager = Analytics;
            analyticsManager.LogEventWithParameters(BIEventTrigger.constructEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Store_View)), new Dictionary<string, string>() { { "st2", AnalyticsConfig.LastStoreViewSource }, { "st3", IapProductProductTypes.CREDITS.ToString() }, { "v", highestBonus.ToString() } }, new Dictionary<string, string>() { { "GameView", Views.GetTopViewName() } });
            LeanplumManager.Instance.Track(LeanplumEventId.OpenStore, new Dictionary<string, object>() { { "view", Views.GetTopViewName() } });
            FB.LogAppEvent("OpenStore");
            analyticsManager.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.GA_OpenStore));
        }
        #endregion

        #region Asset Loading
        private IEnumerator LoadCustomStoreData()
        {
            if (!_hasBeenReleased)
            {
                // Subscribed before the request. SetPromoData or the promo-bundle branch of
                // AssetBundleLoadError removes the subscription.
                EventManager.AssetBundleError += AssetBundleLoadError;
                yield return AssetBundleManager.GetAssetFromBundle<PromoStoreData>(GetBundleName(), PROMO_DATA, SetPromoData, true, true, false, true);
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Reports sprite references through onComplete rather than a return value.
        /// </summary>
        private IEnumerator LoadSpriteRefs(System.Action<SpriteDataReferences> onComplete)
        {
            // Loads local placeholders only when not released and nothing is cached yet.
            if (!_hasBeenReleased && _spriteRefs == null)
            {
                var spriteRefs = SpriteCollectionRefUtil.LoadLocalPlaceholders();
                // Steps the placeholder loader until its Current is a SpriteDataReferences, hands
                // that to the callback once and stops. Any other yielded value makes this
                // enumerator yield null and keep going.
                while (spriteRefs.MoveNext())
                {
                    var refs = spriteRefs.Current as SpriteDataReferences;
                    if (refs != null)
                    {
                        if (onComplete != null)
                        {
                            onComplete(refs);
                        }
                        yield break;
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                // When released or already cached, the callback gets the current _spriteRefs.
                // SetSpriteDataRefs ignores null or released input, so the chain ends there when
                // released.
                if (onComplete != null)
                {
                    onComplete(_spriteRefs);
                }
                yield break;
            }
        }

        /// <summary>
        /// Has three outcomes: load the dialog prefab when none exists, redisplay the existing
        /// dialog when one exists, or do nothing once released.
        /// </summary>
        private IEnumerator LoadPromoObject()
        {
            if (!_hasBeenReleased && _dialogView == null)
            {
                var bundle = "main";
                var path = "Prefabs/Dialogs/StoreDialog";
                EventManager.AssetBundleError += AssetBundleLoadError;
                // Original first loads the four widget prefabs into FactoryModel. V2a and V2b only
                // change the dialog prefab path.
                switch (StoreDialogVersion)
                {
                    case PromoStoreDialogVersionEnum.Original:
                        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, STORE_ITEM, ConstructItemModel, true, false, false, true);
                        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, BASIC_CONTAINER, ConstructItemModel, true, false, false, true);
                        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, BEST_CONTAINER, ConstructItemModel, true, false, false, true);
                        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, POPULAR_CONTAINER, ConstructItemModel, true, false, false, true);
                        break;
                    case PromoStoreDialogVersionEnum.V2a:
                        path = "Prefabs/Dialogs/StoreDialog2A";
                        break;
                    case PromoStoreDialogVersionEnum.V2b:
                        path = "Prefabs/Dialogs/StoreDialog2B";
                        break;
                }


                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, path, SetStoreView, true, false, false, true);
            }
            else if (!_hasBeenReleased && _dialogView != null)
            {
                DisplayStoreView();
                yield return null;
            }
            else
            {
                yield return null;
            }
        }
        #endregion

        #region Loading Internal Promo Assets
        private void SetPromoData(PromoStoreData storeData)
        {
            if (!_hasBeenReleased)
            {
                EventManager.AssetBundleError -= AssetBundleLoadError;
                // SetSpriteDataRefs and StoreData read this after it is set; ReleaseView drops it.
                _customStoreData = storeData;

                _loadingSpriteReferences = LoadSpriteRefs(SetSpriteDataRefs);
                while (_loadingSpriteReferences.MoveNext())
                {
                    Console.WriteLine("Loading Sprite References...");
                }
            }
        }

        private void SetSpriteDataRefs(SpriteDataReferences spriteRefs)
        {
            if (!_hasBeenReleased && spriteRefs != null)
            {
                _spriteRefs = spriteRefs;
                _loadingSpriteReferences = null;
                // Receiving references is what starts the dialog-prefab load.
                _loadingViewPrefab = LoadPromoObject();
                while (_loadingViewPrefab.MoveNext())
                {
                    Console.WriteLine("Loading View Prefab...");
                }
            }
        }

        /// <summary>
        /// Sorts each widget prefab into a FactoryModel slot by its lowercased name. The order of
        /// the tests matters: "MostPopularContainer" is checked for "store", then for "best", and
        /// only matches at the "most" test.
        /// </summary>
        private void ConstructItemModel(GameObject gameObject)
        {
            if (FactoryModel == null)
            {
                FactoryModel = new ItemFactoryModel();
            }

            if (gameObject != null)
            {
                var name = gameObject.name.ToLowerInvariant();

                // A name containing "store" counts as the item prefab only without "container".
                if (name.Contains("store") && !name.Contains("container"))
                {
                    FactoryModel.StoreItemPrefab = gameObject;
                }
                else if (name.Contains("best") && name.Contains("container"))
                {
                    FactoryModel.BestValueContainerPrefab = gameObject;
                }
                else if (name.Contains("most") && name.Contains("container"))
                {
                    FactoryModel.MostPopularContainerPrefab = gameObject;
                }
                else
                {
                    // Any other non-null prefab, such as "basiccontainer", fills the basic slot.
                    FactoryModel.BasicContainerPrefab = gameObject;
                }
            }
        }

        private void SetStoreView(GameObject go)
        {
            if (go != null)
            {
                EventManager.AssetBundleError -= AssetBundleLoadError;
                // The instance is shown, and placeholders are set on the instance.
                var dialogDisplay = UnityEngine.Object.Instantiate(go);
                // The component is read as APromoStoreDialog.
                _dialogView = dialogDisplay.GetComponent<APromoStoreDialog>();

                if (_spriteRefs != null)
                {
                    SpriteCollectionRefUtil.InitializePlaceholders(_spriteRefs, dialogDisplay);
                }

                // Drops the loader references before display, so HasView then depends on the
                // dialog itself.
                ReleaseCoroutines();
                DisplayStoreView();
            }
        }

        /// <summary>
        /// Reacts only to failures relevant to this store. The branch is chosen by the bundle name
        /// first and the asset path second.
        /// </summary>
        private void AssetBundleLoadError(string bundle, string assetPath, string extraLog, bool shouldShowDialogue)
        {
            // A failure in the promo's own bundle marks the controller released, which makes the
            // remaining load steps no-ops, and unsubscribes.
            if (bundle == GetBundleName())
            {
                _loadingCustomStoreData = null;
                _hasBeenReleased = true;
                EventManager.AssetBundleError -= AssetBundleLoadError;
                Trace.TraceWarning("Couldn't load ASSET for {0} this is not a crashing error", bundle);
            }
            else if (assetPath.ToLower().Contains("storedialog") && bundle != GetBundleName())
            {
                // A failed dialog prefab drops the view loader reference, so HasView stops
                // reporting a pending load.
                _loadingViewPrefab = null;
                EventManager.AssetBundleError -= AssetBundleLoadError;
                Trace.TraceWarning("Couldn't load ASSET {0} at PATH {1}", bundle, assetPath);
            }
            else if (assetPath.ToLower().Contains("container") || assetPath.ToLower().Contains("storeitem"))
            {
                // Widget prefab failures outside the promo bundle only log. The handler stays
                // subscribed.
                if (bundle != GetBundleName())
                {
                    Trace.TraceWarning("Couldn't load ASSET {0} at PATH {1}", bundle, assetPath);
                }
            }
        }
        #endregion

        #region DataProviding
        private void LoadProducts()
        {
            // Resets readiness before the refresh so stale products are not reported as ready.
            if (_productsPulledFromServer)
            {
                _productsPulledFromServer = false;
            }

            UniversalIAPManager.GetInstance().RefreshServerProducts(OnProductsRetrieved);
        }

        private void OnProductsRetrieved()
        {
            // Keeps only purchasable products whose decoration type is in _validStoreDecoTypes.
            var products = UniversalIAPManager.GetInstance().GetStorePurchasableProducts().Where(x => _validStoreDecoTypes.Contains(x.DecorationType)).ToList();
            ReceiveProducts(products);
        }

        private void ReceiveProducts(List<IapProduct> received)
        {
            int highestBonus = 0;
            Trace.TraceInformation("PRODUCTS RETURNED\n{0}", received);
            if (received != null)
            {
                _products = received;
                foreach (var product in _products)
                {
                    // Tracks the largest bonus-credits percent: with bonuses of 0, 25 and 50,
                    // highestBonus ends at 50.
                    highestBonus = highestBonus < product.BonusCreditsPercent ? product.BonusCreditsPercent : highestBonus;
                }
            }
            else
            {
                Trace.TraceWarning("PRODUCTS RETURNED NULL, INITIALIZING EMPTY");
                // A null result keeps the previous list, or an empty list on the first call.
                // AreProductsReady still becomes true.
                _products = _products == null ? new List<IapProduct>() : _products;
            }

            if (!_productsPulledFromServer)
            {
                _productsPulledFromServer = true;
            }

            ExecuteAnalyticsOnStoreOpen(highestBonus);
        }
        #endregion

        #region View Management
        /// <summary>
        /// Wires the dialog to this controller, then hands it to the base controller and shows it.
        /// </summary>
        private void DisplayStoreView()
        {
            if (!_dialogView.TestableObject())
            {
                _dialogView.Init(this);
                if (OnCloseActions != null && _dialogView != null)
                {
                    // Cancelling the dialog runs the registered close actions and then
                    // ReleaseView.
                    Action<Dialog> cancelCallback = (unityDialog) =>
                    {
                        OnCloseActions();
                        ReleaseView();
                    };

                    _dialogView.SetCancelCallback(cancelCallback);
                }
            }

            // The base initialization and ShowView run even for testable dialogs that skipped
            // Init.
            base.InitializeView(_dialogView);
            ShowView(string.Empty);
        }

        /// <summary>
        /// Only drops the loader references; the enumerators are not stepped further.
        /// </summary>
        private void ReleaseCoroutines()
        {
            if (_loadingCustomStoreData != null)
            {
                _loadingCustomStoreData = null;
            }
            if (_loadingSpriteReferences != null)
            {
                _loadingSpriteReferences = null;
            }
            if (_loadingStoreItems != null)
            {
                _loadingStoreItems = null;
            }
            if (_loadingViewPrefab != null)
            {
                _loadingViewPrefab = null;
            }

        }

        private bool IsRunningLoadingCoroutines()
        {
            return _loadingCustomStoreData != null ||
                    _loadingSpriteReferences != null ||
                    _loadingStoreItems != null ||
                    _loadingViewPrefab != null;
        }

        /// <summary>
        /// Reports a view while any loader reference is held, while the dialog is animating, or
        /// whenever a dialog instance exists.
        /// </summary>
        public override bool HasView()
        {
            if (IsRunningLoadingCoroutines())
            {
                return true;
            }

            if (_dialogView != null && _dialogView.isAnimating)
            {
                return true;
            }

            return _dialogView != null;
        }

        public override void ReleaseView()
        {
            // Setting the flag turns pending load steps and callbacks into no-ops. _dialogView is
            // kept for reuse on the next open.
            _hasBeenReleased = true;
            ReleaseCoroutines();
            _customStoreData = null;
            _spriteRefs = null;
        }
        #endregion
    }
}
