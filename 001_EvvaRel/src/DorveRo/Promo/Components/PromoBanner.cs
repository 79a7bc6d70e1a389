/*
 * Drives a promo banner on the main view that shows one of four sub views (store, promo, Facebook
 * connect or starter pack) and slides it on and off screen. Awake finds the sub views among its
 * children and subscribes to EventManager events. Init then hands over the PromoBannerController,
 * whose banner data, image, social state and stored IAP maximum most other methods read. Build and
 * Refresh pick the banner type and apply server banner data to the store view. Show then activates
 * the matching sub view, plays a bounce tween and updates the store percentage text, while banner
 * button clicks are parsed into call-to-action values that open a menu, the strip, a dialog or the
 * store.
 */
using System.Diagnostics;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Promo.ObjectAdapters;
using DorveRo.Promo.Controllers;
using DorveRo.Network;

namespace DorveRo.Promo.Components
{
    /// <summary>
    /// Implements the PromoObject life cycle (Build, Refresh, Show, Hide, Release) for the banner;
    /// each of these returns an empty string.
    /// </summary>
    public class PromoBanner : PromoObject, IPromoObject
    {
        /// <summary>
        /// Set only by Init and null until then, so SetBannerType, ConfigureStoreView and the click
        /// handlers depend on Init having run first.
        /// </summary>
        private PromoBannerController _bannerController;
        
        /// <summary>
        /// The sub views are looked up once in FindSubViewObjects; any that is not found there
        /// stays null.
        /// </summary>
        private FacebookView     _facebookView;
        private StoreView        _storeView;
        private PromoView        _promoView;
        private GameObject       _starterPackView;
        /// <summary>
        /// Holds the StarterPackView component, while _starterPackView is just its GameObject, or
        /// null when no such child exists.
        /// </summary>
        private StarterPackView _starterPackViewContainer;

        /// <summary>
        /// The numeric values double as indexes into the switchValues array in SetBannerType, so
        /// the order here must match that array's order.
        /// </summary>
        enum Display_Banner_Type
        {
            DEFAULT = 0,
            PROMO   = 1,
            /// <summary>
            /// Takes the value 2 implicitly, which keeps the sequence 0 to 3 unbroken.
            /// </summary>
            FACEBOOK,
            STARTERPACK = 3
        }

        /// <summary>
        /// As an enum field this starts at DEFAULT, and SetBannerType leaves it unchanged when none
        /// of its conditions hold.
        /// </summary>
        private Display_Banner_Type _bannerType;
        /// <summary>
        /// When not DEFAULT, Refresh uses this value in place of the one SetBannerType would
        /// compute.
        /// </summary>
        private Display_Banner_Type _override;

        /// <summary>
        /// Name handed to GamesViewBase.GoToPageByGameName once the games card has slid in.
        /// </summary>
        private string _targetGameName;

        /// <summary>
        /// Set true at the start of Show and again when its animation ends, and false only when the
        /// Hide animation ends.
        /// </summary>
        public bool IsOnScreen { get; protected set; }

        /// <summary>
        /// These accessors dereference the sub view components found in Awake, so they throw if
        /// that view is missing; StarterPackView alone returns the stored GameObject, which may be
        /// null.
        /// </summary>
        public GameObject FacebookView
        {
            get{ return _facebookView.gameObject; }
        }

        public GameObject StoreView
        {
            get{ return _storeView.gameObject; }
        }

        public GameObject PromoView
        {
            get{ return _promoView.gameObject; }
        }

        public GameObject StarterPackView
        {
            get { return _starterPackView; }
        }
        
        public GameObject StarterPackViewContainer
        {
            get { return _starterPackViewContainer.gameObject; }
        }

        /// <summary>
        /// Order matters: the sub views must be found before ToggleFacebookConnectBanner reads
        /// _facebookView. The event subscriptions made here are removed again in CloseListeners.
        /// </summary>
        protected void Awake()
        {
            IsOnScreen = false;
            FindSubViewObjects();
            ToggleFacebookConnectBanner();
            SetUpEvents();
            bool starterPackViewExists = _starterPackView != null;
            if (starterPackViewExists)
            {
                System.Console.WriteLine("STARTER PACK VIEW EXISTS ? {0} OBJECT {1}", starterPackViewExists, _starterPackView.name);
            }
        }

        private void FindSubViewObjects()
        {
            // GetComponentInChildren also searches this GameObject itself and by default skips
            // inactive objects, so a sub view that is inactive at Awake is not found.
            _facebookView = gameObject.GetComponentInChildren<FacebookView>();
            _storeView = gameObject.GetComponentInChildren<StoreView>();
            _promoView = gameObject.GetComponentInChildren<PromoView>();
            _starterPackViewContainer = gameObject.GetComponentInChildren<StarterPackView>();
            _starterPackView = _starterPackViewContainer != null ? _starterPackViewContainer.gameObject : null;
        }

        private void ToggleFacebookConnectBanner()
        {
            // A missing SlotsMetaControllers instance counts as not VIP.
            bool isVip = SlotsMetaControllers.GetInstance() != null && SlotsMetaControllers.GetInstance().VIPIsEnabled;

            // The two names swap with VIP state: a VIP user sees the Facebook_Connect_Icon_12500
            // object with the plain icon hidden, and everyone else sees the plain icon.
            string objectInActive = !isVip ? "Facebook_Connect_Icon_12500" : "Facebook_Connect_Icon";
            string objectActive = !isVip ? "Facebook_Connect_Icon" : "Facebook_Connect_Icon_12500";

            if (_facebookView != null)
            {
                // Either child may be missing; each is toggled only if found.
                GameObject inactiveObject = _facebookView.GetObjectByName(objectInActive);
                GameObject activeObject = _facebookView.GetObjectByName(objectActive);

                if (inactiveObject != null)
                {
                    inactiveObject.SetActive(false); // don't display the gold icon
                }
                if (activeObject != null)
                {
                    activeObject.SetActive(true); // make sure the normal connect icon is visible
                }
            }
        }

        private void SetUpEvents()
        {
            EventManager.SetIAPValuePercentage += OnSetIAPValueText;
            EventManager.SetJackpotValue       += OnSetJackpotValueText;
            EventManager.BannerButtonClicked	+= OnBannerButtonClicked;
            EventManager.LockView              += OnLockView;
            EventManager.UnlockView            += OnUnlockView;
            EventManager.StarterPackRefresh    += RefreshView;
        }

        /// <summary>
        /// Recomputes the type through Refresh, which starts the Hide tween, and then Show at once
        /// starts the tween back to the visible position.
        /// </summary>
        private void RefreshView()
        {
            Refresh();
            Show();
        }

        /// <summary>
        /// Configures the store view if active with the percentage Text to be actual percentage calculated from IAP deals from server
        /// </summary>
        private void ConfigureStoreView()
        {
            // Nothing is done while the store view is hidden, so PreviousMaximum keeps its old
            // value then.
            if (_storeView.IsActive)
            {
                var percentageDiscountFrame = _storeView.GetObjectByName("PercentageDiscountText");
    
                if (percentageDiscountFrame != null)
                {
                    // Shows the cached maximum first, if one exists, so the text is filled before
                    // the product scan below.
                    if (_bannerController.PreviousMaximum != null)
                    {
                        string iapPercentage = string.Format("{0}%", _bannerController.PreviousMaximum.Value);
    
                        if (percentageDiscountFrame.GetComponent<tk2dTextMesh>() != null)
                        {
                            tk2dTextMeshUtils.SetText(percentageDiscountFrame.GetComponent<tk2dTextMesh>(), iapPercentage);
                        }
                    }
    
                    // Finds the highest bonus credits percent among CREDITS products, starting
                    // from 100; for example bonuses of 50 and 150 give 150, while bonuses all at
                    // or below 100 give 100.
                    var products = UniversalIAPManager.GetInstance().GetStorePurchasableProducts();
                    var maxPercentage = 100;
    
                    foreach (var product in products)
                    {
                        // Null entries are logged and skipped rather than ending the scan.
                        if (product == null)
                        {
                            Trace.TraceError("PromoBanner tried to iterate over a NULL product; skipping.");
                            continue;
                        }
                        else if (product.ProductType == IapProductProductTypes.CREDITS)
                        {
                            maxPercentage = maxPercentage < product.BonusCreditsPercent ? product.BonusCreditsPercent : maxPercentage;
                        }
                    }
    
                    // reset banner iap maximim from server if there's a change
                    if (percentageDiscountFrame != null)
                    {
                        // Rewrites the text only when the scanned value differs from the cached
                        // one; with a cached 150 and a scan of 150 the text set above stays. The
                        // cache is then updated either way.
                        if (_bannerController.PreviousMaximum != maxPercentage || _bannerController.PreviousMaximum == null)
                        {
                            var iapPercentage = string.Format("{0}%", maxPercentage);
                            if (percentageDiscountFrame.GetComponent<tk2dTextMesh>() != null)
                            {
                                tk2dTextMeshUtils.SetText(percentageDiscountFrame.GetComponent<tk2dTextMesh>(), iapPercentage);
                            }
                        }
                        _bannerController.PreviousMaximum = maxPercentage;
                    }
                }
            }
        }

        /// <summary>
        /// Runs ConfigureStoreView first so PreviousMaximum is current, then writes it into the
        /// caller's text mesh; with no cached value the format yields only the percent sign.
        /// </summary>
        private void OnSetIAPValueText(tk2dTextMesh text)
        {
            ConfigureStoreView();

            // Unity's bool conversion treats a destroyed mesh as false as well as a null one.
            if (text)
            {
                var iapPercentage = string.Format("{0}%", _bannerController.PreviousMaximum);
                tk2dTextMeshUtils.SetText(text, iapPercentage);
            }
        }

        private tk2dTextMesh _jackpotTextMesh;

        /// <summary>
        /// The mesh is kept so OnUnlockView can write the jackpot again later.
        /// </summary>
        private void OnSetJackpotValueText(tk2dTextMesh text)
        {
            _jackpotTextMesh = text;

            // The string from getMaximumProgressiveValue is passed to getProgressiveValue for the
            // number; a null or empty string leaves the text untouched.
            var jackpot = MetaControllers.GetInstance().ProgressiveController.getMaximumProgressiveValue();

            if (string.IsNullOrEmpty(jackpot) == false)
            {
                tk2dTextMeshUtils.SetText(_jackpotTextMesh,
                    NumberFormatter.FormatNumber(MetaControllers.GetInstance().ProgressiveController.getProgressiveValue(jackpot),
                        NumberFormatter.FORMATTING.SHORT, 2));
            }
        }

        /// <summary>
        /// Enum.Parse ignores case here, so "store" selects Store; a string that names no member
        /// throws ArgumentException.
        /// </summary>
        private void OnBannerButtonClicked(string action)
        {
            GoToActionTarget((BottomBannerCallToAction)System.Enum.Parse(typeof(BottomBannerCallToAction), action, true));
        }

        /// <summary>
        /// Each game action subscribes the two one-shot handlers below before transitioning to the
        /// Games menu, so the games view can be paged to _targetGameName once it has loaded and
        /// slid in. Rewards, Strip and Store act at once, and values with no case do nothing.
        /// </summary>
        void GoToActionTarget(BottomBannerCallToAction action)
        {
           
            switch (action)
            {
                case BottomBannerCallToAction.Game_Luxor:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Luxor";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_Excalibur:
                    // SubViewLoaded is subscribed here as well, so paging uses the games view
                    // captured for this action.
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Excalibur";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_NewYorkNewYork:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Melribex";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_FrontierFortune:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Frontier";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_ReelChef:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Reelchef";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_Evmelor:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Evmelor";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_PiratesCove:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Piratescove";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_MonsterManiacs:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "MonsterManiacs";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_VALRALIN:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Valralin";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Game_ChinaMystery:
                    EventManager.SubViewLoaded         += OnSubViewLoaded;
                    EventManager.CardSlideInComplete   += OnCardSlideInComplete;
                    _targetGameName = "Chinamystery";
                    EventManager.OnTransitionToMenu("Games");
                    break;
                case BottomBannerCallToAction.Rewards:
                    EventManager.OnTransitionToMenu("Rewards");
                    break;
                case BottomBannerCallToAction.Strip:
                    
                    // The strip opens directly only when its asset bundle is cached; otherwise the
                    // download dialog is loaded from the "main" bundle through the controller's
                    // Dialogs.
                    if(AssetBundleManager.IsBundleCached("strip")){
                        EventManager.OnTransitionToStrip();
                    }else{
                        string dialogBundleName = "main";
                        string dialogPath = "Prefabs/Dialogs/Strip/DownloadStripDialog";
                        _bannerController.Dialogs.ShowDialogInAssetBundle(dialogBundleName, dialogPath);				
                    }
                    break;
                case BottomBannerCallToAction.Store:
                    _bannerController.DisplayStore("main");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Holds the sub view from the last SubViewLoaded; it is not cleared after paging.
        /// </summary>
        private SubViewController _targetSubView;

        /// <summary>
        /// Removes itself after the first call, so only the next sub view load after a game action
        /// is captured.
        /// </summary>
        private void OnSubViewLoaded(SubViewController subView)
        {
            _targetSubView = subView;
            EventManager.SubViewLoaded -= OnSubViewLoaded;
        }

        /// <summary>
        /// Set from the first banner group in HandleBannerData and reused by its branch for null
        /// data.
        /// </summary>
        private PromoBannerGroup _group;

        private void OnCardSlideInComplete()
        {
           // Pages only when the captured sub view is a GamesViewBase and a target name is set.
           // The handler unsubscribes itself either way, so a slide-in that happens before the
           // view is captured ends without paging.
           if (_targetSubView != null && _targetSubView is GamesViewBase && _targetGameName != null && (_targetSubView as GamesViewBase) != null)
           {
               GamesViewBase target = _targetSubView as GamesViewBase;
               target.GoToPageByGameName(_targetGameName);
           }
           EventManager.CardSlideInComplete -= OnCardSlideInComplete;
        }

        /// <summary>
        /// Disables every ScalingButton under the banner, inactive ones included;
        /// shouldLockBackButton is not consulted.
        /// </summary>
        private void OnLockView(bool shouldLockBackButton)
        {
            ScalingButton[] buttons = transform.GetComponentsInChildren<ScalingButton>(true);
            foreach (var button in buttons)
            {
                button.SetButtonEnabled(false);
            }
        }

        /// <summary>
        /// Re-enables the same set of buttons and, if a jackpot mesh was handed over earlier,
        /// writes its value again.
        /// </summary>
        private void OnUnlockView()
        {
            ScalingButton[] buttons = transform.GetComponentsInChildren<ScalingButton>(true);
            foreach (var button in buttons)
            {
                button.SetButtonEnabled(true);
            }
            // this is a super hack to prevent a wonky jackpot number
            if (_jackpotTextMesh != null)
            {
                OnSetJackpotValueText(_jackpotTextMesh);
            }
        }

        /// <summary>
        /// Builds four flags and takes the last true one as the type, so later entries win. An
        /// active starter pack yields STARTERPACK even when Facebook login is missing; without it,
        /// a missing login yields FACEBOOK; otherwise PROMO when the promo view exists, else
        /// DEFAULT when the store view exists.
        /// </summary>
        private void SetBannerType()
        {
            // Counts only when both starter pack references were found in Awake.
            bool isStarterPackActive = PromoManager.GetInstance().StarterPackController.IsActive() && _starterPackViewContainer != null && _starterPackView != null;
            // Reads the controller's social state, so this runs only after Init.
            bool connectToFacebook   = _facebookView != null && !_bannerController.Social.IsLoggedIntoFacebook;
            bool showPromoBannerData = _promoView    != null && !connectToFacebook && !isStarterPackActive;
            bool showDefault         = _storeView    != null && !isStarterPackActive && !showPromoBannerData && !connectToFacebook;

            bool[] switchValues =
                {
                    showDefault,
                    showPromoBannerData,
                    connectToFacebook,
                    isStarterPackActive
                };

            for (int i = 0; i < switchValues.Length; i++)
            {
                if (switchValues[i])
                {
                    _bannerType = (Display_Banner_Type)i;
                }
            }
        }

        /// <summary>
        /// Expects at least one entry in bannerData.groups, since only the first group is applied.
        /// </summary>
        private void HandleBannerData(PromoBannerData bannerData)
        {
            if (bannerData != null) //if there is data from the server
            {
                // The GameObject is turned off while the promo view is disabled and the group is
                // applied to the store view, then turned back on with both views active.
                gameObject.SetActive(false);
                _promoView.IsActive = false;
                _group = bannerData.groups[0];
                _group.apply(_storeView.transform);
                _promoView.IsActive = true;
                gameObject.SetActive(true);
                _storeView.IsActive = true;

                // A banner image becomes the Icon_Placement sprite, covering the whole texture
                // with a centred pivot and 0.5 pixels per unit. A missing child or renderer raises
                // an exception that is logged, and the banner stays shown without the image.
                if (_bannerController.BannerImage != null)
                {
                    try
                    {
                        var imageObject = GameObjectUtils.FindChildRecursive(gameObject, "Icon_Placement");
                        var imageSprite = imageObject.GetComponent<SpriteRenderer>();
                        imageSprite.sprite = Sprite.Create(_bannerController.BannerImage,
                            new Rect(0, 0, _bannerController.BannerImage.width, _bannerController.BannerImage.height),
                            new Vector2(0.5f, 0.5f), 0.5f);
                    }
                    catch (System.Exception e)
                    {
                        Trace.TraceError("EXCEPTION GETTING THE ESSENTIAL GAMEOBJECT REFS ::\n{0}", e);
                    }
                }
            }
            else // if the data sent from the server is null (or kaput)
            {
                //bring up the default store campaign
                _storeView.IsActive = true;
                // Applies the group kept from the last call that had data.
                _group.apply(_storeView.transform);
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Removes the same six handlers added in SetUpEvents; it runs from both Release and
        /// OnDestroy.
        /// </summary>
        private void CloseListeners()
        {
            EventManager.SetIAPValuePercentage -= OnSetIAPValueText;
            EventManager.SetJackpotValue			-= OnSetJackpotValueText;
            EventManager.BannerButtonClicked		-= OnBannerButtonClicked;
            EventManager.LockView                  -= OnLockView;
            EventManager.UnlockView                -= OnUnlockView;
            EventManager.StarterPackRefresh        -= RefreshView;
        }

        private void OnDestroy()
        {
            CloseListeners();
        }

        private void ClearOutObjects()
        {
            // Destroying the GameObject makes Unity call OnDestroy afterwards, which calls
            // CloseListeners again.
            Destroy(gameObject);
        }

        /// <summary>
        /// Stores the controller and passes the first ScalingButton found under the banner to it
        /// for analytics setup; a banner with no button skips that step.
        /// </summary>
        public void Init(PromoBannerController controller)
        {
            _bannerController = controller;

            ScalingButton facebookConnectButton = gameObject.GetComponentInChildren<ScalingButton>();
            if (facebookConnectButton != null)
            {
                _bannerController.SetUpButtonAnalytics(facebookConnectButton);
            }
        }

        public override bool TestableObject()
        {
            return false;
        }

        /// <summary>
        /// For PROMO with server data, applies the first group to the store view, marks it
        /// icon-only when the Icon_Placement sprite is wider than 500 world units, and hands the
        /// data to HandleBannerData. PROMO without data marks the store view as default, and other
        /// types change nothing here.
        /// </summary>
        public override string Build()
        {
            SetBannerType();

            if (_bannerType == Display_Banner_Type.PROMO)
            {
                if (_bannerController.BannerData != null)
                {
                    PromoBannerGroup group = _bannerController.BannerData.groups[0];
                    group.apply(_storeView.transform);

                    GameObject iconPlacement = _storeView.GetObjectByName("Icon_Placement");

                    SpriteRenderer imageSprite = iconPlacement.GetComponent<SpriteRenderer>();
                    if (imageSprite != null)
                    {
                        // Width comes from the renderer's world-space bounds, so it depends on the
                        // sprite's scale as well as its texture size.
                        Bounds b = imageSprite.bounds;
                        float width = (b.max.x - b.min.x);
                        if (width > 500f)
                        {
                            _storeView.IsDisplayingOnlyIcon = true;
                        }
                    }

                    HandleBannerData(_bannerController.BannerData);

                }
                else
                {
                    _storeView.IsDefault = true;
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Hides first, then takes _override or a fresh SetBannerType result and repeats the Build
        /// steps with a 400 unit width limit instead; a 450 unit wide icon is icon-only after
        /// Refresh but not after Build.
        /// </summary>
        public override string Refresh()
        {
            Hide();
            
            if (_override == Display_Banner_Type.DEFAULT)
            {
                SetBannerType();
            }
            else
            {
                _bannerType = _override;
            }

            if (_bannerType == Display_Banner_Type.PROMO)
            {
                if (_bannerController.BannerData != null)
                {
                    PromoBannerGroup group = _bannerController.BannerData.groups[0];
                    group.apply(_storeView.transform);

                    GameObject iconPlacement = _storeView.GetObjectByName("Icon_Placement");

                    SpriteRenderer imageSprite = iconPlacement.GetComponent<SpriteRenderer>();
                    if (imageSprite != null)
                    {
                        Bounds b = imageSprite.bounds;
                        float width = (b.max.x - b.min.x);
                        if (width > 400f)
                        {
                            _storeView.IsDisplayingOnlyIcon = true;
                        }
                    }

                    HandleBannerData(_bannerController.BannerData);

                }
                else
                {
                    _storeView.IsDefault = true;
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// WaitForSeconds follows scaled time, so a changed Time.timeScale changes the delay.
        /// </summary>
        private IEnumerator ExecuteAfterAnimation(float time, System.Action onComplete)
        {
            yield return new WaitForSeconds(time);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// The store view is shown for DEFAULT and PROMO, the promo view only for PROMO, the
        /// Facebook view only for FACEBOOK, and the starter pack view, if present, only for
        /// STARTERPACK.
        /// </summary>
        public override string Show()
        {
            _storeView.IsActive       = _bannerType == Display_Banner_Type.DEFAULT || _bannerType == Display_Banner_Type.PROMO;

            if (_starterPackViewContainer != null)
            {
                _starterPackViewContainer.IsActive = _bannerType == Display_Banner_Type.STARTERPACK;
            }

            _facebookView.IsActive     = _bannerType == Display_Banner_Type.FACEBOOK;
            _promoView.IsActive        = _bannerType == Display_Banner_Type.PROMO;

            // The connect icon is chosen again each time the Facebook view is shown, so it follows
            // the VIP state at show time.
            if (_facebookView.IsActive)
            {
                ToggleFacebookConnectBanner();
            }
            
            //start animation
            MainViewHUDItem itemSettings = gameObject.GetComponent<MainViewHUDItem>();

            // add a little bit of a bounce effect to the view
            Vector3 bounceOff = new Vector3(0f, 20f, 0f);
            // Both durations go through MasterAnimationTuner, and the same tween time drives the
            // completion coroutine below.
            float time = ConfigManager.Config.MasterAnimationTuner(0.25f);
            float lockTime = ConfigManager.Config.MasterAnimationTuner(0.125f);
            // Moves the banner to the MainViewHUDItem's visiblePosition with a 20 unit vertical
            // bounce offset, so the banner needs a MainViewHUDItem component.
            GoTweenEffects.BounceTransform(transform, itemSettings.visiblePosition, bounceOff, time, lockTime, GoEaseType.ExpoInOut, GoEaseType.QuadOut, GoEaseType.QuadIn);

            //set the percentage Text of the store view if the storeview is active
            ConfigureStoreView();
            // Set here at once and again in the completion callback.
            IsOnScreen = true;

            System.Action onComplete = delegate() {
                IsOnScreen = true;
            };
            StartCoroutine(ExecuteAfterAnimation(time, onComplete));

            return string.Empty;
        }

        /// <summary>
        /// Mirrors Show's tween toward hidingPosition but leaves the sub views as they are;
        /// IsOnScreen becomes false only after the tween time has passed.
        /// </summary>
        public override string Hide()
        {
            MainViewHUDItem itemSettings = gameObject.GetComponent<MainViewHUDItem>();

            // add a little bit of a bounce effect to the view
            Vector3 bounceOff = new Vector3(0f, 20f, 0f);
            float time = ConfigManager.Config.MasterAnimationTuner(0.25f);
            float lockTime = ConfigManager.Config.MasterAnimationTuner(0.125f);
            GoTweenEffects.BounceTransform(transform, itemSettings.hidingPosition, bounceOff, time, lockTime, GoEaseType.ExpoInOut, GoEaseType.QuadOut, GoEaseType.QuadIn);

            System.Action onComplete = delegate() {
                IsOnScreen = false;
            };
            StartCoroutine(ExecuteAfterAnimation(time, onComplete));

            return string.Empty;
        }

        /// <summary>
        /// Unsubscribes first, then destroys the banner's GameObject.
        /// </summary>
        public override string Release()
        {
            CloseListeners();
            ClearOutObjects();
            return string.Empty;
        }

        protected override IPromoController GetController()
        {
            return _bannerController;
        }
    }
}
