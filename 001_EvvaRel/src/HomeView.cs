/*
 * Runs the home screen: a slider of six cards whose layout, per-card configs and decoration are
 * supplied here, and an opening sequence that shows startup dialogs one after another once the
 * base opening animation ends. Each dialog step is a coroutine that waits while
 * isDisplayingDialogInOpening is true. A shared close callback clears that flag, which lets
 * PlayOpeningAnimation move on to the next step. Whether a step runs depends on PlayerPrefs keys,
 * counters and tick timestamps, player level, promo data and several controllers. Card click
 * handlers call KillPromoCoroutine to stop the sequence and any promo blocker before navigating,
 * and static flags record whether a dialog was shown and whether the sequence finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models;
using DorveRo.Promo.Controllers;
using DorveRo.Network;
using DorveRo.Ads;
using DorveRo.Rewards;
using DorveRo.MyVegas.Mobile.Meta.Social.Views;
using Analytics = DorveRo.Analytics;


using DoubleXP = DorveRo.Meta.DoubleXP;
using Segmentation = DorveRo.Segmentation;
using DorveRo.Analytics;
using DorveRo.Network.Models.Purchases;
using DorveRo.Social;
using Newtonsoft.Json;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class HomeView : CardSliderView
{


    /// <summary>
    /// Severity used by DisplayMessage. NONE and INFO both go to the information trace.
    /// </summary>
    private enum MessageType
    {
        NONE = -1,
        INFO = 0,
        WARNING = 1,
        ERROR = 2
    }

    /// <summary>
    /// Gate for DisplayMessage. While it is false, every DisplayMessage call does nothing, so none
    /// of the opening-sequence trace lines are written.
    /// </summary>
    bool _debugHomeView = false;

    /// <summary>
    /// Per-card data for the home slider: the title, the foreground and background image names
    /// passed to MenuCardV2.SetImages, and whether the card snipe child is turned on. DecorateCard
    /// casts each card's ButtonTag back to this type, so every card built by SetupCardConfig
    /// carries one.
    /// </summary>
    private class HomeCardConfig
    {
        public HomeCardConfig(string titleText,
            string foregroundImageName, string backgroundImageName)
        {
            this.titleText = titleText;
            this.foregroundImageName = foregroundImageName;
            this.backgroundImageName = backgroundImageName;

            // The snipe starts hidden. SetupCardConfig later sets it, and only for the Games card.
            this.showCardSnipe = false;
        }

        public string titleText { get; private set; }
        public string foregroundImageName { get; private set; }
        public string backgroundImageName { get; private set; }
        public bool showCardSnipe { get; set; }
    }

    /// <summary>
    /// Static, so it is shared by every HomeView. PlayOpeningAnimation resets it to false, and the
    /// dialog loaders and the promo step set it to true.
    /// </summary>
    public static bool anyDialogShown = false;
    /// <summary>
    /// Kept so KillPromoCoroutine can stop the promo step by reference. It is the same enumerator
    /// object that was handed to StartCoroutine.
    /// </summary>
    private IEnumerator _promoDisplayCoroutine = null;
    private IEnumerator _revealYourDealCoroutine = null;
    /// <summary>
    /// Static. It is false from the start of PlayOpeningAnimation until the sequence reaches its
    /// last line, and HomeViewStartupFinished exposes it.
    /// </summary>
    public static bool homeViewStartingSequenceFinished = false;
    /// <summary>
    /// Static and never reset by the opening sequence. Once ShowStoreDialog or a double XP credit
    /// purchase sets it, later openings skip the store blocker until SetStoreBlockerShown(false) is
    /// called.
    /// </summary>
    protected static bool storeBlockerShown = false;

    /// <summary>
    /// Handshake between PlayOpeningAnimation and each dialog step. The sequence sets it true
    /// before starting a step, the step's close callback (onDialogClose) sets it false, and every
    /// step ends by yielding each frame while it is still true. A step whose dialog never reports
    /// closing therefore holds the sequence at that step.
    /// </summary>
    [SerializeField]
    protected bool isDisplayingDialogInOpening = false;
    [SerializeField]
    protected bool shouldShowSpp = false;
    [SerializeField]
    protected bool shouldShow2XP = false;
    [SerializeField]
    protected bool shouldShowRevealYourDeal = false;
    /// <summary>
    /// Computed once per opening from IsOkToShowFacebookConnectBlocker, before the base animation
    /// runs.
    /// </summary>
    [SerializeField]
    protected bool okToShowFacebookBlocker = false;
    /// <summary>
    /// True from player level 10. In that case ShowStoreDialog shows the store blocker without
    /// checking tutorial progress.
    /// </summary>
    [SerializeField]
    protected bool showStore = false;

    //Define the number of days after which the facebook connect reminder dialog should be shown.
    private int[] FACEBOOK_CONNECT_REMIND_DAYS = new int[]{
        0,
        1,
        2,
        3,
        5
    };
    /// <summary>
    /// When false, PlayOpeningAnimation skips every recovery dialog and blocker and only traces a
    /// warning.
    /// </summary>
    private bool _promosEnabled = true;

    private bool OkToShowStarterPackBlocker
    {
        get
        {
            if (!PlayerPrefs.HasKey("STARTER_PACK_BLOCKER_COUNT"))
            {
                PlayerPrefs.SetInt("STARTER_PACK_BLOCKER_COUNT", 0);
                PlayerPrefs.Save();
                return false;
            }
            return PromoManager.GetInstance().StarterPackController.IsActive();
        }
    }

    private System.DateTime PlayOnFacebookBlockerTimestamp
    {
        get
        {
            System.DateTime timestamp;
            if (PlayerPrefs.HasKey("Last_PLAYONFBB_TimeStamp"))
            {
                timestamp = new System.DateTime(System.Convert.ToInt64(PlayerPrefs.GetString("Last_PLAYONFBB_TimeStamp")));
            }
            else
            {
                timestamp = System.DateTime.MinValue;
            }
            return timestamp;
        }

        set
        {
            System.DateTime newTimestamp = value;
            PlayerPrefs.SetString("Last_PLAYONFBB_TimeStamp", newTimestamp.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    private bool OkToShowPlayOnFacebookBlocker
    {
        get
        {
            System.DateTime now = System.DateTime.Now;
            System.TimeSpan timeSinceLastBlocker = now - PlayOnFacebookBlockerTimestamp;
            return (PlayOnFacebookBlockerTimestamp == System.DateTime.MinValue) || timeSinceLastBlocker.TotalDays >= 7;
        }
    }

    /// <summary>
    /// Returns false as soon as the player is logged in. Otherwise the stored show count picks the
    /// required gap from FACEBOOK_CONNECT_REMIND_DAYS. Count 0 needs 0 days, so the dialog shows at
    /// once; count 3 needs 3 days since the last stamp. At count 5 or more the index runs past the
    /// array, so the result stays false for good.
    /// </summary>
    private bool IsOkToShowFacebookConnectBlocker
    {
        get
        {
            if (FacebookManager.Instance.IsLoggedIn)
            {
                return false;
            }

            int blockerCount = PlayerPrefs.GetInt("INSTALL_FACEBOOK_BLOCKER", 0);
            if (blockerCount < FACEBOOK_CONNECT_REMIND_DAYS.Length)
            {
                System.DateTime timestamp;
                if (PlayerPrefs.HasKey("Last_CONNECTFBB_TimeStamp"))
                {
                    timestamp = new System.DateTime(System.Convert.ToInt64(PlayerPrefs.GetString("Last_CONNECTFBB_TimeStamp")));
                }
                else
                {
                    // With no stamp, MinValue makes the elapsed span centuries long, so any
                    // required gap is met.
                    timestamp = System.DateTime.MinValue;
                }

                System.TimeSpan timeSinceLastBlocker = System.DateTime.Now - timestamp;

                return timeSinceLastBlocker.TotalDays >= FACEBOOK_CONNECT_REMIND_DAYS[blockerCount];
            }
            return false;
        }
    }

    /// <summary>
    /// True while less than four hours have passed since the stored tick count, and false when
    /// there is no key. Example: stamped at 09:00 and read at 12:59, the span is 3h59m, so it still
    /// counts as shown. At 13:00 the span equals four hours and the result turns false.
    /// </summary>
    private bool Is2XPBlockerShown
    {
        get
        {
            bool is2XPShown = false;
            if (PlayerPrefs.HasKey("Last_2XP_BLOCKER_TimeStamp"))
            {
                System.DateTime lastTimeShown = new System.DateTime(System.Convert.ToInt64(PlayerPrefs.GetString("Last_2XP_BLOCKER_TimeStamp")));
                is2XPShown = System.TimeSpan.FromHours(4) > System.DateTime.Now.Subtract(lastTimeShown);
            }

            return is2XPShown;
        }
        set
        {
            // Only true has an effect: it stores the current local time as ticks, which starts a
            // new four hour window.
            if (value == true)
            {
                PlayerPrefs.SetString("Last_2XP_BLOCKER_TimeStamp", System.DateTime.Now.Ticks.ToString());
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("Please check implemention to see what it means to set this to be false");
            }
        }
    }

    /// <summary>
    /// Lets other code reset or set storeBlockerShown, for example so the store blocker can appear
    /// again on a later opening.
    /// </summary>
    public static void SetStoreBlockerShown(bool value)
    {
        storeBlockerShown = value;
    }

    public bool HomeViewStartupFinished
    {
        get { return homeViewStartingSequenceFinished; }
    }

    protected override IEnumerator coBuildSlider()
    {
        yield return StartCoroutine(this.Base_CardSliderView_coBuildSlider());
    }

    /// <summary>
    /// Plays the base opening animation and waits for any dialog effect to end. Then it shows
    /// startup dialogs one at a time. Spin recovery or gift recovery, when pending, replaces the
    /// rest of the sequence. Otherwise the order is Facebook benefits, reveal your deal, pending
    /// gift, promo blockers and store. Each step is awaited through the isDisplayingDialogInOpening
    /// handshake before the next one starts.
    /// </summary>
    public override IEnumerator PlayOpeningAnimation()
    {
        // Read before any dialog runs, so a level gained during the sequence does not change this
        // opening's store decision.
        showStore = PlayerProgressManager.GetInstance().currentLevel >= 10;

        // Reset for this run so readers see the sequence as in progress, with no dialog shown yet.
        homeViewStartingSequenceFinished = false;
        anyDialogShown = false;

        okToShowFacebookBlocker = IsOkToShowFacebookConnectBlocker;

        // Kick off Opening Animation
        yield return StartCoroutine(this.Base_CardSliderView_PlayOpeningAnimation());

        // Waits so that the first startup dialog does not open while a dialog effect is still
        // playing.
        while (DialogManager.GetInstance().IsDialogEffectActive)
        {
            yield return null;
        }

        if (_promosEnabled)
        {
            List<Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();

            List<IapProduct> products = null;
            // Drives the product enumerator by hand. A null Current is treated as not ready and
            // costs one frame, while a non-null Current becomes the product list. The list is only
            // used in the trace line below.
            IEnumerator<List<IapProduct>> getProducts = GetPurchaseableProducts();
            while (getProducts.MoveNext())
            {
                if (getProducts.Current == null) yield return null;
                else products = getProducts.Current;
            }

            DisplayMessage(MessageType.INFO, string.Format("AVAILABLE PRODUCTS {0}", products));

            // These keys alone choose the recovery branch. Spin recovery is tested first, so when
            // both keys are set only spin recovery runs.
            bool showSpinRecovery = PlayerPrefs.HasKey(BonusPurchaseWheelCore.SHOW_SPIN_AFTER_PURCHASE_RECOVER);
            bool showGiftRecovery = PlayerPrefs.HasKey("SendGiftAmount");

            // The store blocker needs a promo whose Id equals PricingBlockerTest in any letter
            // case and whose Group is exactly show_store, matched case-sensitively.
            bool weCanShowStore = promos.Any(x => "PricingBlockerTest".Equals(x.Id, System.StringComparison.OrdinalIgnoreCase) && x.Group == "show_store");

            //SPP
            bool sppBlockerShown = SinglePurchasePackController.Instance.BlockerShown;
            SPPOption sppOption = SinglePurchasePackController.Instance.GetSinglePurchasePackProduct();
            PSLog.Log("SPP Active: " + sppOption.Active + " SPP Blocker Shown: " + SinglePurchasePackController.Instance.BlockerShown);
            bool shouldShowSpp = sppOption.Active && !sppBlockerShown;

            //Reveal your deal
            RevealYourDealController.Instance.Setup(promos);

            //2XP
            IapProduct dxpProduct = DoubleXP.DoubleXPController.getDXPProduct();
            shouldShowSpp = sppOption.Active && !sppBlockerShown;
            shouldShow2XP = !Is2XPBlockerShown && dxpProduct != null && DoubleXP.DoubleXPController.Instance.EventEndTime.HasValue;
            // Read after Setup has been given this opening's promo list.
            shouldShowRevealYourDeal = RevealYourDealController.Instance.PromoActive;

            // Shared close callback passed to every step. It only clears
            // isDisplayingDialogInOpening, which releases that step's wait loop.
            System.Action onDialogClose = () =>
            {
                isDisplayingDialogInOpening = false;
            };

            DisplayMessage(MessageType.INFO, string.Format("SHOW SPIN {0}", showSpinRecovery));
            DisplayMessage(MessageType.INFO, string.Format("SHOW GIFT {0}", showGiftRecovery));
            DisplayMessage(MessageType.INFO, string.Format("SHOW SPP {0}", shouldShowSpp));
            DisplayMessage(MessageType.INFO, string.Format("SHOW FB BENEFITS {0}", okToShowFacebookBlocker));
            DisplayMessage(MessageType.INFO, string.Format("SHOW STORE {0}", weCanShowStore));

            // Spin recovery, gift recovery and the normal sequence are exclusive. When spin
            // recovery runs, nothing else is shown in this opening, including promos and the
            // store.
            if (showSpinRecovery)
            {
                DisplayMessage(MessageType.INFO, string.Format("Showing Spin Recovery"));
                isDisplayingDialogInOpening = true;
                IEnumerator spinCoroutine = ShowSpinRecovery(onDialogClose);
                yield return StartCoroutine(spinCoroutine);
                DisplayMessage(MessageType.INFO, string.Format("DONE :: Showing Spin Recovery"));
            }
            else if (showGiftRecovery)
            {
                DisplayMessage(MessageType.INFO, string.Format("Showing Gift Recovery"));
                isDisplayingDialogInOpening = true;
                IEnumerator giftRecoveryCoroutine = ShowGiftRecovery(onDialogClose);

                yield return StartCoroutine(giftRecoveryCoroutine);
                DisplayMessage(MessageType.INFO, string.Format("DONE :: Showing Gift Recovery"));
            }
            else
            {
                //Show FB Blocker
                if (okToShowFacebookBlocker)
                {
                    DisplayMessage(MessageType.INFO, string.Format("Showing FB Benefits Blockers"));
                    isDisplayingDialogInOpening = true;
                    IEnumerator showFacebookCoroutine = ShowFacebookBenefitsBlocker(onDialogClose);
                    yield return StartCoroutine(showFacebookCoroutine);
                    DisplayMessage(MessageType.INFO, string.Format("DONE :: Showing FB Benefits Blockers"));
                }

                // Runs after the Facebook step whether or not that step showed anything. The
                // reveal your deal HUD timer is shown again after the store step.
                if (shouldShowRevealYourDeal)
                {
                    isDisplayingDialogInOpening = true;
                    _revealYourDealCoroutine = ShowRevealYourDealDialog(onDialogClose);
                    yield return StartCoroutine(_revealYourDealCoroutine);
                }

                // The key is read again after the preceding steps. This dialog is requested
                // without setting isDisplayingDialogInOpening and without waiting, so the promo
                // step starts while it may still be loading.
                if (PlayerPrefs.HasKey("SendGiftAmount"))
                {
                    DialogManager.GetInstance().ShowDialogInAssetBundle(
                        "main",
                        "prefabs/Dialogs/Meta/PurchaseAndGift/SendGiftDialog",
                        (Dialog d) =>
                        {
                            if (d != null)
                            {
                                if (d is SendGiftDialog)
                                {
                                    // The stored value is JSON for GiftingDataInfo. A malformed
                                    // value makes DeserializeObject throw inside this load
                                    // callback.
                                    GiftingDataInfo giftData = Newtonsoft.Json.JsonConvert.DeserializeObject<GiftingDataInfo>(PlayerPrefs.GetString("SendGiftAmount"));
                                    (d as SendGiftDialog).GiftData = giftData;
                                }
                                StartCoroutine(DialogManager.GetInstance().coLoadPlaceholdersForDialog(d.gameObject));
                            }
                        }
                    );
                }

                //Promo
                DisplayMessage(MessageType.INFO, string.Format("Showing Promo Blockers"));
                // The promo step runs on every normal opening. Whether a blocker actually appears
                // is decided by the promo blocker controller.
                isDisplayingDialogInOpening = true;
                _promoDisplayCoroutine = LaunchActivePromoBlockers(promos, onDialogClose);
                yield return StartCoroutine(_promoDisplayCoroutine);
                DisplayMessage(MessageType.INFO, string.Format("DONE :: Showing Promo Blockers"));

                //Store
                if (weCanShowStore)
                {
                    isDisplayingDialogInOpening = true;
                    IEnumerator showStoreCoroutine = ShowStoreDialog(onDialogClose);
                    yield return StartCoroutine(showStoreCoroutine);
                    DisplayMessage(MessageType.INFO, string.Format("DONE :: Showing Store Dialog"));
                }

                // Shown after the store step, so the timer appears once the remaining blockers of
                // this opening have been handled.
                if (shouldShowRevealYourDeal)
                {
                    RevealYourDealController.Instance.ShowHudTimer();
                }
            }
        }
        else
        {
            System.Diagnostics.Trace.TraceWarning("PROMO BLOCKERS DISABLED");
        }

        // STARTUP FINISHED
        homeViewStartingSequenceFinished = true;
    }

    /// <summary>
    /// Routes the message to Trace by severity, but only while _debugHomeView is true. NONE and any
    /// unknown value fall through to the information trace.
    /// </summary>
    private void DisplayMessage(MessageType type, string message)
    {
        if (_debugHomeView)
        {
            switch (type)
            {
                case MessageType.ERROR:
                    System.Diagnostics.Trace.TraceError(message);
                    break;
                case MessageType.WARNING:
                    System.Diagnostics.Trace.TraceWarning(message);
                    break;
                case MessageType.NONE:
                case MessageType.INFO:
                default:
                    System.Diagnostics.Trace.TraceInformation(message);
                    break;
            }
        }
    }

    /// <summary>
    /// Wraps the synchronous store query in a callback-and-wait shape. onComplete is invoked
    /// immediately, so waitingForProducts is already false and the loop never yields. The
    /// enumerator therefore yields one value: the store's list, or an empty list when the store
    /// returned null.
    /// </summary>
    private IEnumerator<List<IapProduct>> GetPurchaseableProducts()
    {

        List<IapProduct> returnProducts = new List<IapProduct>();
        bool waitingForProducts = true;

        System.Action<List<IapProduct>> onComplete = (List<IapProduct> products) =>
        {
            if (products != null)
                returnProducts = products;
            waitingForProducts = false;
        };

        onComplete.Invoke(UniversalIAPManager.GetInstance().GetStorePurchasableProducts());

        while (waitingForProducts)
        {
            DisplayMessage(MessageType.INFO, string.Format("Waiting for IAP Products"));
            yield return null;
        }

        yield return returnProducts;
    }

    #region Blockers
    private IEnumerator ShowFacebookReconnectBlocker(System.Action onCloseCallback)
    {

        System.Action<Dialog> closedCallback = (Dialog dialog) =>
        {
            if (onCloseCallback != null)
            {
                onCloseCallback();
            }
        };

        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/GenericDialog", (Dialog reconnectDialog) =>
            {
                anyDialogShown = true;
                reconnectDialog.SetOkText(false, "YES");
                reconnectDialog.SetCancelText(false, "NO");
                reconnectDialog.SetTitle(false, "RECONNECT?");
                reconnectDialog.SetMessage(false, "Our recent upgrade may have logged you out of Facebook. Would you like to reconnect to restore your progress?");
                reconnectDialog.closeButton.SetActive(false);

                GradientController reconnectFillGC = reconnectDialog.cancelButton.transform.Find("Base").Find("Fill").GetComponent<GradientController>();
                reconnectFillGC.startColor = new Color(reconnectFillGC.startColor.g, reconnectFillGC.startColor.r, reconnectFillGC.startColor.b);
                reconnectFillGC.endColor = new Color(reconnectFillGC.endColor.g, reconnectFillGC.endColor.r, reconnectFillGC.endColor.b);
                reconnectFillGC.RefreshGradient();

                reconnectDialog.SetCancelCallback(closedCallback);
                reconnectDialog.SetOkCallback(
                    (Dialog okCallback) =>
                    {
                        FacebookManager.Instance.Login();

                        reconnectDialog.OnClose();
                        isDisplayingDialogInOpening = false;
                    }
                );
            });

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Parses the stored record as a product id between the first '=' and the first ',', followed
    /// by PurchasePackageSpin JSON after that comma. Example: "id=gold_1,{...}" gives firstIndex 3,
    /// secondIndex 9, productId "gold_1" and JSON starting at index 10.
    /// </summary>
    private IEnumerator ShowSpinRecovery(System.Action onCloseCallback)
    {
        System.Action<Dialog> closedCallback = (Dialog dialog) =>
        {
            if (onCloseCallback != null)
            {
                onCloseCallback();
            }
        };

        var data = PlayerPrefs.GetString(BonusPurchaseWheelCore.SHOW_SPIN_AFTER_PURCHASE_RECOVER);

        // Without '=' IndexOf returns -1, so the id starts at index 0. Without ',' the computed
        // length is negative and Substring throws.
        var firstIndex = data.IndexOf('=') + 1;
        var secondIndex = data.IndexOf(',');

        var productId = data.Substring(firstIndex, secondIndex - firstIndex);
        var purchasedPackage = JsonConvert.DeserializeObject<PurchasePackageSpin>(data.Substring(secondIndex + 1));

        // Looks the parsed id up among the store's products. The dialog below is requested only
        // when a product matches.
        var product = UniversalIAPManager.GetInstance().GetSingleProductWithPredicate(x => x.ProductId == productId);

        if (product != null)
        {
            System.Action<Dialog> dialogLoaded = (Dialog dialog) =>
            {
                dialog.SetCancelCallback(closedCallback);
                // Direct cast: if the loaded prefab's dialog is not a BonusPurchaseDialog, the
                // load callback throws InvalidCastException.
                BonusPurchaseDialog bonusPurchaseDialog = (BonusPurchaseDialog)dialog;

                bonusPurchaseDialog.InitRestored(productId, product, purchasedPackage);
            };

            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/BonusPurchaseDialog", dialogLoaded);
        }

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Loads the send-gift dialog, gives it the gift data stored as JSON under SendGiftAmount, and
    /// starts placeholder loading for its object. Cancelling runs the step's close callback, which
    /// ends the wait below.
    /// </summary>
    private IEnumerator ShowGiftRecovery(System.Action onCloseCallback)
    {
        System.Action<Dialog> closedCallback = (Dialog dialog) =>
        {
            if (onCloseCallback != null)
            {
                onCloseCallback();
            }
        };

        System.Action<Dialog> dialogLoaded = (Dialog dialog) =>
        {
            if (dialog != null)
            {
                dialog.SetCancelCallback(closedCallback);
                // Gift data is attached only when the loaded dialog is a SendGiftDialog.
                // Placeholders are loaded for any non-null dialog.
                if (dialog is SendGiftDialog)
                {
                    GiftingDataInfo giftData = JsonConvert.DeserializeObject<GiftingDataInfo>(PlayerPrefs.GetString("SendGiftAmount"));
                    (dialog as SendGiftDialog).GiftData = giftData;
                }
                StartCoroutine(DialogManager.GetInstance().coLoadPlaceholdersForDialog(dialog.gameObject));
            }
        };

        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/Meta/PurchaseAndGift/SendGiftDialog", dialogLoaded);

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Dismissing this dialog advances the reminder schedule. It increments
    /// INSTALL_FACEBOOK_BLOCKER and stamps the current ticks under Last_CONNECTFBB_TimeStamp, and
    /// IsOkToShowFacebookConnectBlocker reads both on the next opening. Example: after the second
    /// dismissal the count is 2, so the next showing waits 2 days.
    /// </summary>
    private IEnumerator ShowFacebookBenefitsBlocker(System.Action onCloseCallback)
    {
        System.Action<Dialog> cancelCallback = (Dialog dialog) =>
        {
            PlayerPrefs.SetInt("INSTALL_FACEBOOK_BLOCKER", PlayerPrefs.GetInt("INSTALL_FACEBOOK_BLOCKER", 0) + 1);
            PlayerPrefs.SetString("Last_CONNECTFBB_TimeStamp", System.DateTime.Now.Ticks.ToString());
            // Saved immediately so the new count and stamp persist even if the app ends before
            // PlayerPrefs is saved elsewhere.
            PlayerPrefs.Save();

            if (onCloseCallback != null)
            {
                onCloseCallback();
            }
        };

        System.Action<Dialog> dialogLoaded = (Dialog dialog) =>
        {
            anyDialogShown = true;
            dialog.SetCancelCallback(cancelCallback);
        };

        DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                           "Prefabs/Dialogs/FacebookBenefitsDialog",
                                                           dialogLoaded);

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    private IEnumerator ShowSPPDialog(List<Promo> promos, IapProduct product, System.Action onCloseCallback)
    {
        System.Action<Dialog> closedCallback = (Dialog dialog) =>
        {
            if (onCloseCallback != null)
            {
                onCloseCallback();
            }
        };

        string bundleName = "main";
        string assetPath = "Prefabs/dialogs/SinglePurchasePackDialog";

        System.Action<Dialog> onDialogLoaded =
        (Dialog dialog) =>
        {
            dialog.SetCancelCallback(closedCallback);
            ((SinglePurchasePackDialog)dialog).Initialize(product, "HomeView");
        };

        DialogManager.GetInstance().ShowDialogInAssetBundle(bundleName, assetPath, onDialogLoaded);

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    private IEnumerator Show2XPDialog(System.Action onCloseCallback)
    {
        yield return new WaitForSeconds(1f);

        System.Action<bool> onDialogAction = (boughtCredits) =>
        {
            if (boughtCredits)
            {
                storeBlockerShown = true;
            }
        };

        System.Action<Dialog> loaded = (dialog) =>
        {
            anyDialogShown = true;
            DoubleXP.DoubleXPInfoDialog dxpDialog = (DoubleXP.DoubleXPInfoDialog)dialog;
            dxpDialog.Setup(DoubleXP.DoubleXPController.getDXPProduct(), onDialogAction, onCloseCallback);
            Is2XPBlockerShown = true;
        };

        DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                           "Prefabs/Dialogs/DoubleXPInfoDialog",
                                                           loaded);
        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Requests the deal and waits frame by frame until the controller reports it loaded. Only a
    /// deal that loaded successfully and has not been seen opens the dialog, after 0.75 seconds,
    /// and that dialog's onCloseCallback ends the step. If the load failed or the deal was already
    /// seen, the close callback is called directly, so the final wait ends at once.
    /// </summary>
    private IEnumerator ShowRevealYourDealDialog(System.Action onCloseRevealYourDeal)
    {
        RevealYourDealController.Instance.GetDealOffering();

        // There is no timeout here: the step waits for as long as PromoLoaded stays false.
        while (!RevealYourDealController.Instance.PromoLoaded)
        {
            yield return null;
        }

        if (RevealYourDealController.Instance.PromoLoadedSuccess)
        {
            if (!RevealYourDealController.Instance.PromoSeen)
            {
                yield return new WaitForSeconds(0.75f);
                System.Action<Dialog> dialogLoaded = (dialog) =>
                {
#pragma warning disable
                    // The 'as' cast leaves the close callback unset when the loaded dialog is not
                    // a RevealYourDealDialog.
                    DorveRo.Meta.RevealYourDeal.RevealYourDealDialog revealYourDealDialog = dialog as DorveRo.Meta.RevealYourDeal.RevealYourDealDialog;
                    if (revealYourDealDialog != null)
                    {
                        revealYourDealDialog.onCloseCallback = onCloseRevealYourDeal;
                    }
#pragma warning restore

                };

                DialogManager.GetInstance().ShowDialogInAssetBundle("_meta/_revealyourdeal/revealyourdeal",
                                                           "RevealYourDealDialog",
                                                           dialogLoaded);
            }
            else
            {
                RevealYourDealController.Instance.ShowHudTimer();
                onCloseRevealYourDeal();
            }
        }
        else
        {
            onCloseRevealYourDeal();
        }

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    private IEnumerator SimulateLeanplumData()
    {
        yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(5f);

        Segmentation.LeanplumManager.Instance.OnTriggerDialog(string.Empty);

    }

    /// <summary>
    /// Waits 0.5 s and tracks that the promo blocker step was reached. After another 1 s it lets
    /// the promo blocker controller build its view, with the step's close callback registered. It
    /// then waits in three stages: while any dialog is visible, while the controller still has a
    /// view, and while isDisplayingDialogInOpening is true.
    /// </summary>
    private IEnumerator LaunchActivePromoBlockers(List<Promo> promos, System.Action onCloseCallback)
    {
        yield return new WaitForSeconds(0.5f);

        System.Diagnostics.Trace.TraceInformation("Show Leanplum Promo Blocker");

        Segmentation.LeanplumManager.Instance.Track(Segmentation.LeanplumEventId.Segment_PromoBlocker_Shown);

        yield return new WaitForSeconds(1f);

        IPromoController promoController = PromoManager.GetInstance().PromoBlockerController;
        if (promoController != null)
        {
            System.Diagnostics.Trace.TraceInformation("Show Promo Blocker");
            promoController.RegisterCloseActions(onCloseCallback);
            promoController.InitializeView();
        }

        // Set even when the controller is null and nothing has been shown.
        anyDialogShown = true;

        while (DialogManager.GetInstance().IsDialogVisible())
        {
            anyDialogShown = true;
            yield return null;
        }

        // Checked only after other dialogs have closed. With no controller, the view loop is
        // skipped.
        bool blockerVisible = promoController != null && promoController.HasView();

        while (blockerVisible)
        {
            blockerVisible = promoController.HasView();

            yield return null;
        }

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Shows the store as a blocker only while storeBlockerShown is false. It also needs either
    /// showStore (level 10 or more) or a spin tutorial state of 2 or higher. Example: level 7 with
    /// state 2 shows the store, level 7 with state 1 does not, and level 12 shows it regardless of
    /// tutorial state.
    /// </summary>
    private IEnumerator ShowStoreDialog(System.Action onCloseCallback)
    {
        DisplayMessage(MessageType.INFO, string.Format("Trying to show store"));

        SlotsTutorialManager tutorialManager = SlotsTutorialManager.GetInstance();
        int tutorialSteps = tutorialManager.GetTutorialStepState(SlotsTutorialManager.TutorialStep.Spin);

        bool shouldShowStore = !storeBlockerShown;
        bool completedEnoughTutorial = tutorialSteps >= 2;
        // Equivalent to showStore || completedEnoughTutorial.
        bool storeDialogShowtime = (!showStore && completedEnoughTutorial) || showStore;

        if (shouldShowStore && storeDialogShowtime)
        {
            DisplayMessage(MessageType.INFO, string.Format("Showing store"));
            // Display the store
            anyDialogShown = true;
            // Marked before DisplayStore, so later openings skip this blocker.
            storeBlockerShown = true;
            // DisplayStore receives the step's close callback, so closing the store ends the wait
            // below.
            ViewManager.GetInstance().GetMainView().DisplayStore("Reentry_blocker", onCloseCallback, false);
        }
        else
        {
            // Nothing is shown, so the flag is cleared here. Without this, the wait loop below
            // would never end.
            isDisplayingDialogInOpening = false;
            System.Diagnostics.Trace.TraceWarning("Not showing store\nshouldShowStore {0}\nIF shouldShowStore is false, this is okay");
        }

        while (isDisplayingDialogInOpening)
        {
            yield return null;
        }
    }

    #endregion Blockers

    #region social methods
    private IEnumerator AskForPublishPermissions(System.Action onOkClick)
    {
        bool isDone = false;

        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookNewFeaturesDialog", (dialog) =>
        {

            dialog.SetOkCallback((d) =>
            {
                onOkClick();
                isDone = true;
            });

            dialog.SetCancelCallback((d) =>
            {
                isDone = true;
            });

        }, DialogManager.DialogTagEnum.None, (dialog) =>
        {
            isDone = true;
        });

        while (!isDone)
        {
            yield return 0;
        }
    }
    #endregion

    /// <summary>
    /// Stops the opening work from a card button: the promo step, the whole opening coroutine held
    /// in openingAnimationCoroutine, the promo blocker view, and the reveal your deal step. A
    /// coroutine that is stopped does not run its remaining lines.
    /// </summary>
    private void KillPromoCoroutine()
    {
        DisplayMessage(MessageType.INFO, "Kill Promo Coroutines called");

        if (_promoDisplayCoroutine != null)
        {
            StopCoroutine(_promoDisplayCoroutine);
            DisplayMessage(MessageType.INFO, "Promo Coroutines killed");
        }

        DisplayMessage(MessageType.INFO, "Kill Opening Coroutine ...");

        if (openingAnimationCoroutine != null)
        {
            StopCoroutine(openingAnimationCoroutine);
            DisplayMessage(MessageType.INFO, "Opening Coroutine killed");
        }

        DisplayMessage(MessageType.INFO, "Hiding Promo Blocker View");
        if (PromoManager.GetInstance().PromoBlockerController != null)
        {
            PromoManager.GetInstance().PromoBlockerController.ReleaseView();
            DisplayMessage(MessageType.INFO, "Promo Blocker View should be hidden now");
        }

        if (_revealYourDealCoroutine != null)
        {
            StopCoroutine(_revealYourDealCoroutine);
        }
    }

    public override IEnumerator PlayClosingAnimation()
    {
        yield return StartCoroutine(this.Base_CardSliderView_PlayClosingAnimation());
    }

    /// <summary>
    /// The six data entries match the six slot keys, 0 to 5, that SetupCardConfig fills.
    /// </summary>
    protected override void SetupLayoutConfig()
    {
        NumCardDataEntries = 6;
        NumRows = 1;
        NumColumnsPerPage = 3;
        ColumnWidth = 610;
        RowHeight = 810;
    }
    /// <summary>
    /// Builds the six home cards keyed by slot: Games, Store, Rewards, Journeys or My Strip,
    /// Wallet, and More Apps. Each specific config leaves the bundle null and supplies its own
    /// prefab, click handler and HomeCardConfig, while DefaultCardConfig names the main bundle.
    /// Every run also logs a home card view event and tracks Home_Opened.
    /// </summary>
    protected override void SetupCardConfig()
    {
        DefaultCardConfig = new CardConfig("main", null);

        Dictionary<int, CardConfig> specificCardConfigs = new Dictionary<int, CardConfig>();
        HomeCardConfig HomeCardConfig;

        // Games
        HomeCardConfig = new HomeCardConfig(
            "GAMES",
            "Games",
            "GamesBackground");
        // Only the Games card can show the snipe, and only if the progressive controller is
        // enabled when the configs are built.
        HomeCardConfig.showCardSnipe = MetaControllers.GetInstance().ProgressiveController.isEnabled;
        specificCardConfigs.Add(0, new CardConfig(
            null,
            "prefabs/Menus/Home/HomeCardV2",
            ShowGamesView,
            HomeCardConfig));

        // Store
        HomeCardConfig = new HomeCardConfig(
            "STORE",
            "Store",
            "StoreBackground");
        specificCardConfigs.Add(1, new CardConfig(
            null,
            "prefabs/Menus/Home/HomeCardV2",
            DisplayStore,
            HomeCardConfig));

        // Rewards
        HomeCardConfig = new HomeCardConfig(
            "REWARDS",
            "Rewards",
            "RewardsBackground");
        specificCardConfigs.Add(2, new CardConfig(
            null,
            "prefabs/Menus/Home/HomeCardV2",
            ShowRewardsView,
            HomeCardConfig));

		// If Journeys are active then we add the Journeys card
		if (SlotsMetaControllers.GetInstance() != null && SlotsMetaControllers.GetInstance().JourneyController != null && SlotsMetaControllers.GetInstance().JourneyController.isActive())
		{
			// Slot 3 is shared. It holds the Journeys card with the JourneyCard prefab when a
			// journey is active, and otherwise the My Strip card with the StripCard prefab.
			// DecorateCard picks the setup by which component the prefab carries.
			HomeCardConfig = new HomeCardConfig(
				"JOURNEYS",
				"Journeys",
				"JourneysBackground");


            specificCardConfigs.Add(3, new CardConfig(
                null,
                "prefabs/Menus/Home/JourneyCard",
                ShowJourneyView,
                HomeCardConfig));
		}
		else
		{
            // Strip
            HomeCardConfig = new HomeCardConfig(
                "MYSTRIP",
                "Strip",
                "StripBackground");

            specificCardConfigs.Add(3, new CardConfig(
                null,
                "prefabs/Menus/Home/StripCard",
                    ShowStripView,
                HomeCardConfig));
        }

        // Wallet
        HomeCardConfig = new HomeCardConfig(
            "WALLET",
            "Wallet",
            "WalletBackground");

        specificCardConfigs.Add(4, new CardConfig(
            null,
            "prefabs/Menus/Home/HomeCardV2",
                ShowWalletView,
            HomeCardConfig));

        // More Games
        HomeCardConfig = new HomeCardConfig(
            "MORE APPS",
            "MoreApps_Foreground",
            "MoreApps_Background");
        specificCardConfigs.Add(5, new CardConfig(
            null,
            "prefabs/Menus/Home/HomeCardV2",
            ShowMoreGamesView,
            HomeCardConfig));

        SpecificCardConfigs = specificCardConfigs;

        // A missing analytics manager only traces an error. The tracking call below still runs.
        if (DorveRo.Analytics.UniversalAnalyticsManager.Instance == null)
        {
            System.Diagnostics.Trace.TraceError("UniversalAnalyticsManager is null!");
        }
        else
        {
            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Home_Card_View),
                new Dictionary<string, string>()
            {
				{ "st2", "1" }
			},
                null);
        }
        Segmentation.LeanplumManager.Instance.Track(Segmentation.LeanplumEventId.Home_Opened);
    }

    /// <summary>
    /// Unsubscribes first so the handler runs once per wallet request, then opens the RewardsWallet
    /// menu.
    /// </summary>
    protected void OnPurchasedRewardsDataReady()
    {
        RewardsManager.Instance.PurchasedRewardsDataReady -= OnPurchasedRewardsDataReady;
        EventManager.OnTransitionToMenu("RewardsWallet");
    }

    #region Modifications

    /// <summary>
    /// Sets the images, the optional snipe and the unlocked state on the MenuCardV2. It then titles
    /// the card through HomeCardV2, or else through StripCard, which is also initialised. A
    /// SlotsMainJourneyCard is looked for only on cards without HomeCardV2. Null or empty titles
    /// become an empty string, and the GameObject is renamed after the title, for example "GAMES -
    /// Card".
    /// </summary>
    protected override void DecorateCard(GameObject go, CardConfig mergedCardConfig)
    {
        MenuCardV2 mainMenuCard = go.GetComponent<MenuCardV2>();
        // Direct cast: a card whose ButtonTag is not a HomeCardConfig throws InvalidCastException.
        HomeCardConfig homeCardConfig = (HomeCardConfig)mergedCardConfig.ButtonTag;

        mainMenuCard.SetImages(((HomeCardConfig)mergedCardConfig.ButtonTag).foregroundImageName,
                                ((HomeCardConfig)mergedCardConfig.ButtonTag).backgroundImageName);

        if (homeCardConfig.showCardSnipe)
        {
            GameObject cardSnipe = GameObjectUtils.GetChildGameObjectByName(mainMenuCard.gameObject, "CardSnipe");
            if (cardSnipe != null)
            {
                cardSnipe.SetActive(true);
            }
        }

        mainMenuCard.SetLocked(false);

        HomeCardV2 homeCardV2 = go.GetComponent<HomeCardV2>();
        if (homeCardV2 != null)
        {
            if (string.IsNullOrEmpty(homeCardConfig.titleText))
            {
                homeCardV2.SetTitle(string.Empty);
            }
            else
            {
                homeCardV2.SetTitle(homeCardConfig.titleText);
            }
        }
        else
        {
            StripCard stripCard = go.GetComponent<StripCard>();
            if (stripCard != null)
            {
                if (string.IsNullOrEmpty(homeCardConfig.titleText))
                {
                    stripCard.SetTitle(string.Empty);
                }
                else
                {
                    stripCard.SetTitle(homeCardConfig.titleText);
                }

                stripCard.Init();
            }

            // The JOURNEYS card is the card of the journey that opens the feature, as the level-up
            // dialog shows it at that level.
            SlotsMainJourneyCard journeyCard = go.GetComponent<SlotsMainJourneyCard>();
            if (journeyCard != null)
            {
                JourneyController journeyController = MetaControllers.GetInstance().JourneyController;
                journeyCard.Init(DorveRo.LiteConfig.DataModelExtensions.GetJourneyCard(LiteConfigAdapter.Instance.DataModel, journeyController.getJourneyUnlockedAtLevel(journeyController.getJourneyFeatureUnlockLevel())));
            }
        }

        go.name = homeCardConfig.titleText + " - Card";

        // The startup mask is removed here only once TimeManager's RealTime exceeds 10 seconds.
        // Before that, the MaskOnStartup child stays on the card.
        if (TimeManager.GetInstance().RealTime > 10.0f)
            UnblockCardButton(go);
    }

    /// <summary>
    /// Destroys the card's MaskOnStartup child if it has one. Unity applies Destroy at the end of
    /// the frame.
    /// </summary>
    protected void UnblockCardButton(GameObject go)
    {
        // remove the mask
        Transform t = go.transform.FindChild("MaskOnStartup");
        if (t != null)
            Destroy(t.gameObject);
    }

    #endregion Modifications

    #region Event overrides
    /// <summary>
    /// Subscribes OnLoginCancelled, and OnViewWillDisappear removes it. The pair must stay matched,
    /// or the handler fires once per extra subscription.
    /// </summary>
    public override void OnViewWillAppear()
    {
        FacebookManager.Instance.OnLoginCancelled += OnLoginCancelled;
        base.OnViewWillAppear();
    }

    /// <summary>
    /// After a cancelled Facebook login, input and the view are released again.
    /// </summary>
    private void OnLoginCancelled()
    {
        GuiWidgetManager.GetInstance().EnableInput(true);
        EventManager.OnUnlockView();
    }

    private void OnFacebookSdkLoginFailed()
    {
        GuiWidgetManager.GetInstance().EnableInput(true);
        EventManager.OnUnlockView();
    }

    /// <summary>
    /// We know we got logged in so now we call back to server to get the updated data.
    /// </summary>
    private void OnFacebookGameServerLogin()
    {
        StartCoroutine(OnReloadView());
    }

    private void OnFacebookGameServerLogout()
    {
        StartCoroutine(OnReloadView());
    }

    /// <summary>
    /// Waits for the base reload, then shows a gift dialog if the SendGift key is set, filling it
    /// from the JSON under SendGiftAmount. The SendGift key is deleted only once a dialog has
    /// loaded, so a failed load leaves it in place for the next reload.
    /// </summary>
    public IEnumerator OnReloadView()
    {
        yield return StartCoroutine(this.coReloadView(null));
        if (PlayerPrefs.HasKey("SendGift"))
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle(
                "main",
                "prefabs/Dialogs/Meta/PurchaseAndGift/SendGiftDialog",
                (Dialog d) =>
                {
                    if (d != null)
                    {
                        if (d is SendGiftDialog)
                        {
                            GiftingDataInfo giftData = Newtonsoft.Json.JsonConvert.DeserializeObject<GiftingDataInfo>(PlayerPrefs.GetString("SendGiftAmount"));
                            (d as SendGiftDialog).GiftData = giftData;
                        }
                        StartCoroutine(DialogManager.GetInstance().coLoadPlaceholdersForDialog(d.gameObject));
                        PlayerPrefs.DeleteKey("SendGift");
                    }
                }
            );
        }
    }

    public override void OnViewWillDisappear()
    {
        FacebookManager.Instance.OnLoginCancelled -= OnLoginCancelled;
        base.OnViewWillDisappear();
    }

    #endregion

    /// <summary>
    /// Video ad bonus and hourly bonus are complementary: exactly one of them is visible, depending
    /// on whether a video ad can be shown. The back button is hidden on home, and all other items
    /// are shown.
    /// </summary>
    public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
    {
        switch (type)
        {
            case MainViewHUDItem.Type.BACKBUTTON:
                return false;
            case MainViewHUDItem.Type.VIDEOADBONUS:
                return UniversalAdManager.Instance.CanShowVideoAd();
            case MainViewHUDItem.Type.HOURLYBONUS:
                return !UniversalAdManager.Instance.CanShowVideoAd();
            default:
                return true;
        }
    }

    #region Button Callbacks
    /// <summary>
    /// Card handler. It stops the opening sequence and any promo blocker before navigating, so no
    /// startup dialog is left running behind the next menu.
    /// </summary>
    public void ShowGamesView(BaseButton button)
    {
        KillPromoCoroutine();
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic);
        EventManager.OnTransitionToMenu("Games");
    }

    public void ShowRewardsView(BaseButton button)
    {
        KillPromoCoroutine();
        EventManager.OnTransitionToMenu("Rewards");
    }

	/// <summary>
	/// A launchable strip card stops the opening sequence, selects the _journeys/mystrip journey,
	/// moves to the strip and logs the current journey. Otherwise a locked card shows its tooltip,
	/// and an unlocked one starts a download if one is needed.
	/// </summary>
	public void ShowStripView(BaseButton button)
	{
		StripCard st = button.gameObject.GetComponent<StripCard>();
		if(st.IsLaunchable() == true)
        {
			KillPromoCoroutine();
			SlotsMetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/mystrip");
			EventManager.OnTransitionToStrip();
            UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Strip_StripCardSelected),
				new Dictionary<string,string>()
					{
						{"st1", MetaControllers.GetInstance().JourneyController.getCurrentJourney()}
					},
				null);
        }
        else
        {
            if (st.IsLocked())
            {
                st.ShowLockedTooltip();
            }
            else
            {
                st.DownloadIfRequired();
            }
        }
    }

    /// <summary>
    /// Follows the same launch, locked and download branches as ShowStripView. Before opening the
    /// Journey menu, it keeps or switches the current journey to match the server's active one.
    /// </summary>
    public void ShowJourneyView(BaseButton button)
    {
        SlotsMainJourneyCard jo = button.gameObject.GetComponent<SlotsMainJourneyCard>();

        if (jo.IsLaunchable() == true)
        {
            KillPromoCoroutine();
            // The active journey is named by its server id, which names its bundle but for the strip's
            // own journey (_journeys/mystrip, DynamicChallenge): the journey whose data carries that id
            // stays current.
            JourneyController journeyController = MetaControllers.GetInstance().JourneyController;
            // Example: with active journey "Summer" and current data ServerId "Winter", the
            // current journey becomes "_journeys/summer". It also switches when there is no
            // current data, and it is left as is when the ids match.
            if (journeyController.isActive() == true && (journeyController.getCurrentJourneyData() == null || journeyController.getActiveJourney() != journeyController.getCurrentJourneyData().ServerId))
            {
                journeyController.setCurrentJourney("_journeys/" + journeyController.getActiveJourney().ToLower());
            }
            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Journeys_JourneysCardSelected),
                new Dictionary<string, string>()
                    {
                        {"st1", "Journey"}
                    },
                null);

            EventManager.OnTransitionToMenu("Journey");
        }
        else
        {
            if (jo.IsLocked())
            {
                jo.ShowLockedTooltip();
            }
            else
            {
                jo.DownloadIfRequired();
            }
        }
    }

    /// <summary>
    /// Stops the opening sequence, then opens the play-on-Facebook screen tagged Home_Card.
    /// </summary>
    public void ShowSocialView(BaseButton button)
    {
        KillPromoCoroutine();
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic);
        ViewManager.GetInstance().GetMainView().DisplayPlayOnFB("Home_Card");
    }

    public void ShowMoreGamesView(BaseButton button)
    {
        KillPromoCoroutine();
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic);
        EventManager.OnTransitionToMenu("MoreGames");
    }

    /// <summary>
    /// Opens the store from the home card, tagged Home_Card, with no close callback.
    /// </summary>
    public void DisplayStore(BaseButton button)
    {
        ViewManager.GetInstance().GetMainView().DisplayStore("Home_Card", null, false);
    }

    /// <summary>
    /// When logged in, it requests the rewards wallet behind a waiting alert, unless a request is
    /// already pending. The wallet opened event is logged either way, and the menu change happens
    /// later in OnPurchasedRewardsDataReady. When not logged in, it opens the Facebook login dialog
    /// instead.
    /// </summary>
    public void ShowWalletView(BaseButton button)
    {
        KillPromoCoroutine();

        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_card_click_generic);

        // Check login status and show appropriate view.
        if (FacebookManager.Instance.IsLoggedIn)
        {
            if (!RewardsManager.Instance.IsWaitingOnRewardsWalletRequest)
            {
                EventManager.OnShowWaitingAlert(true, "Getting Purchased Rewards",
                    (Dialog waitingAlert) =>
                {
                    // Subscribed before the request is sent, so the ready event cannot be raised
                    // before the handler is attached.
                    RewardsManager.Instance.PurchasedRewardsDataReady += OnPurchasedRewardsDataReady;
                    RewardsManager.Instance.RequestRewardsWalletFromServer();
                });
            }

            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Wallet_WalletOpened),
                new Dictionary<string, string>()
            {
                { "st1", "Navigation" },
                { "st2", "home_view" },
                { "st3", "Wallet" }
            },
                null);
        }
        else
        {
            // Catch case where user is not logged in, so we push them to the login dialog.

            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookLoginDialog",
                (Dialog d) =>
                {

                }, DialogManager.DialogTagEnum.FacebookLogin);
        }
    }

    #endregion Button Callbacks

    public override string GetSubviewName()
    {
        return "Home";
    }

    /// <summary>
    /// Asks for confirmation, and YES quits the application. Returns true whatever the player
    /// chooses.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        DialogManager.GetInstance().ShowDialog(false, "QUIT?", "Are you sure you want to quit\nmyVEGAS?",
            null, -1.0f, false, 1.0f, "YES", "NO", (Dialog dlg) => { Application.Quit(); }, null, true, true,
            DialogManager.DialogTagEnum.None, null);
        return true;
    }
}
