/*
 * Runs the optional paid multiplier-wheel spin offered after a chip purchase, then shows a summary
 * of the multiplied chips and any VIP points earned. Init (normal flow) or InitRestored (restored
 * purchase) must supply the wheel's wedge values; until then the coroutine that Start launches
 * keeps waiting. In the normal flow, Buy raises the spin-purchase event and calls BuyProduct. The
 * completed-purchase event stores the server result and spins the wheel, and the wheel's finalize
 * event leads to PreparePostSpin and ShowSummaryDialog. OnOk awards the chips (except on restore)
 * and logs analytics, while OnClose opts out and opens the plain purchase-success dialog.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using DorveRo.Network.Models.Purchases;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.MyVegas.Mobile.Meta.VIPPlatform;

using Trace = System.Diagnostics.Trace;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class BonusPurchaseDialog : Dialog
{
    private const string purchaseSpinTopTextValue = "Multiply your";
    /// <summary>
    /// {0} receives the product's formatted price.
    /// </summary>
    private const string purchaseSpinInfoTextFormat = "for an additional\n{0}";
    /// <summary>
    /// A multiplier of 3 renders as "3X".
    /// </summary>
    private const string bonusMultiplierFormat = "{0}X";
    
    private const float GET_APP_STORE_INFO_TIMEOUT = 10f;
    /// <summary>
    /// Number of units the wheel shifts further left for each character beyond 7 in the formatted
    /// multiplied chip total, used in MoveWheelAway.
    /// </summary>
    private const float xrelmulfactor = 76f;
    /// <summary>
    /// Layout width the positions were designed for; MoveWheelAway corrects for wider or narrower
    /// screens relative to it.
    /// </summary>
    private const float normalWorldWidth = 2048f;
    
    [SerializeField] private tk2dTextMesh chipPackageValueText;
    [SerializeField] private tk2dTextMesh multiplierTitleText;
    [SerializeField] private tk2dTextMesh multiplierValueText;
    [SerializeField] private tk2dTextMesh totalChipsValueText;
    [SerializeField] private tk2dTextMesh totalMVPValueText;
    [SerializeField] private GameObject moveableInfoUI;
    [SerializeField] private GameObject preSpinUI;
    [SerializeField] private tk2dTextMesh purchaseSpinTopText;
    [SerializeField] private tk2dTextMesh purchaseSpinInfoText;
    [SerializeField] private GameObject postSpinUI;
    [SerializeField] private BonusPurchaseWheel bonusWheel;
    [SerializeField] private ScalingButton buyButton;
    [SerializeField] private tk2dTextMesh maxMultiplierText;

    private long chipPackageValue;
    /// <summary>
    /// Base chip count of the bundle before the multiplier is applied.
    /// </summary>
    private long numPurchasedChips;
    private long totalChipsValue;
    /// <summary>
    /// Credits the spin added, taken from SpinCreditsGained; used only in analytics.
    /// </summary>
    private int numBonusChips;
    private bool _vipIsEnabled;
    /// <summary>
    /// VIP points delta; set only on a normal completion with VIP enabled, otherwise stays 0.
    /// </summary>
    private decimal _mvpAccrued;
  
    /// <summary>
    /// Stays 1 until a spin result or restored result arrives.
    /// </summary>
    private int bonusMultiplier = 1;

    /// <summary>
    /// Wedge the wheel is prepared on; only InitRestored sets it, so a normal flow starts at 0.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Null until Init or InitRestored runs; BuildDialogContents polls this field each frame.
    /// </summary>
    private int[] wedgeValuesForWheel;

    /// <summary>
    /// Assigned to BuyProduct only at the end of BuildDialogContents; before that, OnBuy raises its
    /// event but buys nothing.
    /// </summary>
    private Action<IapProduct> buyCallback;

    private IapProduct productDetail;
    private PurchaseSpinInfo spinInfo;
    /// <summary>
    /// Non-null marks the restored flow, which skips the chip award in OnOk.
    /// </summary>
    private PurchasePackageSpin purchasedPackagedFromRestore;
    /// <summary>
    /// OnOk returns early without awarding or logging while this is null.
    /// </summary>
    private Balances afterPurchaseBalances;
    private String productId;
    private ScalingButton confirmScalingButton;
    
    protected DateTime? experienceMultiplierUntil = null;

    public long ChipPackageValue
    {
        get { return this.chipPackageValue; }
        set
        {
            this.chipPackageValue = value;
            if (this.chipPackageValueText != null)
            {
                tk2dTextMeshUtils.SetText(this.chipPackageValueText, NumberFormatter.FormatNumber(this.chipPackageValue, NumberFormatter.FORMATTING.SHORT, 2));
            }
        }
    }
    
    /// <summary>
    /// Animated by name through Go in ShowSummaryDialog; each tween step passes through this setter
    /// and refreshes the text.
    /// </summary>
    public long TotalChipsValue
    {
        get { return this.totalChipsValue; }
        set
        {
            this.totalChipsValue = value;
            if (this.totalChipsValueText != null)
            {
                tk2dTextMeshUtils.SetText(this.totalChipsValueText, NumberFormatter.FormatNumber(this.totalChipsValue, NumberFormatter.FORMATTING.SHORT, 2));
            }
        }
    }

    /// <summary>
    /// Animated by name as "TotalMVPValue"; the getter converts the decimal with Convert.ToInt32,
    /// which rounds halves to even.
    /// </summary>
    public int TotalMVPValue
    {
        get { return Convert.ToInt32(this._mvpAccrued); }
        set
        {
            this._mvpAccrued = value;
            if (this.totalMVPValueText != null)
            {
                tk2dTextMeshUtils.SetText(this.totalMVPValueText, NumberFormatter.FormatNumber((long)this._mvpAccrued, NumberFormatter.FORMATTING.SHORT, 2));
            }
        }
    }

    /// <summary>
    /// shouldAnimateIn is cleared before base.Start; the body is animated in later by ShowPackages
    /// once the wheel is ready.
    /// </summary>
    protected override void Start()
    {
        
        SlotsMetaControllers controllers = SlotsMetaControllers.GetInstance();
        // Reduces to controllers != null && controllers.VIPIsEnabled, read once per dialog.
        this._vipIsEnabled = controllers != null && controllers.VIPIsEnabled ? controllers.VIPIsEnabled : false;
        
        this.shouldAnimateIn = false;
        base.Start();
        this.shouldPauseGame = false;
        this.StartCoroutine(this.BuildDialogContents());
    }

    /// <summary>
    /// Reached only from OnClose. It passes the unmultiplied chip count, and the
    /// experience-multiplier end date when one was set.
    /// </summary>
    private void ShowPurchasedChips()
    {
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/SuccessfulChipPurchaseDialog", d =>
        {
            SuccessfulChipPurchaseDialog dialog = (SuccessfulChipPurchaseDialog)d;
            if (this.experienceMultiplierUntil != null)
            {
                dialog.SetExperienceMultiplierEndDate(this.experienceMultiplierUntil);
            }
            dialog.shouldAnimateIn = false;
            dialog.SetNumChipsPurchased(this.numPurchasedChips, this.productDetail);
            dialog.SendDialogViewBIEvent();
        });
    }

    /// <summary>
    /// Called only from Init. The two static EventManager handlers are removed in OnDestroy; the
    /// button and wheel handlers are not.
    /// </summary>
    private void RegisterEvents()
    {
        EventManager.SpinPurchaseCompleted += OnSpinPurchaseComplete;
        EventManager.SpinPurchaseFailed += OnSpinPurchaseFailed;
        
        // In restore we don't buy, we just take user to multiplier wheel.
        if (this.purchasedPackagedFromRestore == null)
        {
            this.buyButton.ButtonPressedEvent += this.OnBuy;
        }

        // Runs for each wedge value the wheel reports while turning, so the text tracks it, e.g.
        // "5X".
        this.bonusWheel.OnWedgeValueChangeEvent += (newValue) => multiplierValueText.text = string.Format(bonusMultiplierFormat, newValue);
        this.bonusWheel.OnChipWheelFinalizeEvent += this.PreparePostSpin;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.SpinPurchaseCompleted -= OnSpinPurchaseComplete;
        EventManager.SpinPurchaseFailed -= OnSpinPurchaseFailed;
    }

    /// <summary>
    /// Disables animate-out and hides close so the dialog can't be dismissed mid-purchase;
    /// OnSpinPurchaseFailed shows close again.
    /// </summary>
    private void BuyProduct(IapProduct product)
    {
        this.SetShouldAnimateOut(false);
        this.closeButton.SetActive(false);
        IAPPurchaser.BuySpinPurchase(product, null, null);
        this.purchaseSpinInfoText.text = string.Empty;
    }

    /// <summary>
    /// Logs the USD amount under both st3 and v, then raises the purchase event with the spin token
    /// before the buy callback runs.
    /// </summary>
    private void OnBuy(BaseButton button)
    {
        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PURCHASE_SPIN_BUY), 
            new Dictionary<string, string>() { { "st3", this.productDetail.USDAmount.ToString() }, { "v", this.productDetail.USDAmount.ToString() } }
        );
        
        EventManager.OnSpinBonusPurchased(this.productId, this.spinInfo.SpinToken);

        if (this.buyCallback != null)
        {
            this.buyCallback(this.productDetail);
        }
    }

    /// <summary>
    /// Applies a stored result without turning the wheel and goes straight to the summary;
    /// _mvpAccrued is not set here, so it stays 0.
    /// </summary>
    private void OnSpinPurchaseRestored(string purchasedProductId, PurchasePackageSpin purchasedPackage)
    {
        if (!String.IsNullOrEmpty(purchasedProductId))
        {
            this.productId = purchasedProductId;
        }
        this.numBonusChips = (int)purchasedPackage.PurchaseWheelResult.SpinCreditsGained;
        this.afterPurchaseBalances = purchasedPackage.Balances;
        this.bonusMultiplier = purchasedPackage.PurchaseWheelResult.SpinMultiplier;
        this.closeButton.SetActive(false);
        this.preSpinUI.SetActive(false);
        this.PreparePostSpin();
    }

    /// <summary>
    /// Runs after the waiting alert is hidden. It stores the server result and turns the wheel to
    /// it; the wheel's finalize event then calls PreparePostSpin.
    /// </summary>
    private void OnSpinPurchaseComplete(string purchasedProductId, PurchasePackageSpin packageSpin)
    {
        EventManager.OnHideWaitingAlert(() =>
        {
            // If for some horrific reason Product Id stored in IAP is null, revert to server data
            if (!String.IsNullOrEmpty(purchasedProductId))
            {
                this.productId = purchasedProductId;
            }
           
            // BuildDialogContents hides this camera while preparing the wheel; it is made active
            // again here before the spin.
            CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(true);           
            this.numBonusChips = (int) packageSpin.PurchaseWheelResult.SpinCreditsGained;
			if( _vipIsEnabled )
			{
                Trace.TraceInformation("Showing NORMAL VIP Accrual");
                _mvpAccrued = packageSpin.VipEvent.VipPointsDelta;
			}
            this.afterPurchaseBalances = packageSpin.Balances;
            this.bonusMultiplier = packageSpin.PurchaseWheelResult.SpinMultiplier;
            this.preSpinUI.SetActive(false);
            this.bonusWheel.SpinButtonPressed(packageSpin.PurchaseWheelResult);
        });
    }

    /// <summary>
    /// Restores the close button so the player can leave after a failed purchase.
    /// </summary>
    private void OnSpinPurchaseFailed(string productId)
    {
        if (this.closeButton != null)
        {
            this.closeButton.SetActive(true);
        }
    }

    private void PreparePostSpin()
    {
        // Resumes game time before the summary plays.
        TimeManager.GetInstance().PauseGameTime(false);
        StartCoroutine(this.ShowSummaryDialog());
    }

    /// <summary>
    /// Slides the wheel off to the left over 0.75 s so the chip total has room; a longer chip
    /// string pushes it further.
    /// </summary>
    private IEnumerator MoveWheelAway()
    {
        float moveTime = .75f;
        // On a 2048 screen: -1024 - 60 + 0 = -1084. On a 2248 screen: -1124 - 60 + 100 = -1084, so
        // the wheel stays the same distance from the 2048-wide layout.
        float xpos = -ScreenUtils.WorldWidth / 2 - 60 + (ScreenUtils.WorldWidth - normalWorldWidth) / 2;
        int chipstrlen = NumberFormatter.FormatNumber(this.numPurchasedChips * this.bonusMultiplier, NumberFormatter.FORMATTING.SHORT, 2).Length;
        // A 9-character formatted total gives 76 × (9 - 7) = 152 extra units left; strings under 7
        // characters give no offset.
        float xreloffset = chipstrlen < 7 ? 0 : xrelmulfactor * (chipstrlen - 7);
        GoTween tween = this.bonusWheel.transform.localPositionTo(moveTime, new Vector3(xpos - xreloffset, this.bonusWheel.transform.localPosition.y, this.bonusWheel.transform.localPosition.z), false);
        tween.easeType = GoEaseType.BackOut;

        yield return new WaitForSeconds(moveTime);
    }

    /// <summary>
    /// Moves the info panel to x = -400 while switching the text to the post-spin wording; together
    /// the waits take 1.1 s.
    /// </summary>
    public IEnumerator ShowAndTweenContents()
    {
        float moveTime = .75f;
        GoTween tween = this.moveableInfoUI.transform.localPositionTo(moveTime, new Vector3(-400f, this.moveableInfoUI.transform.localPosition.y, this.moveableInfoUI.transform.localPosition.z), false);

        tween.easeType = GoEaseType.BackOut;

        this.purchaseSpinTopText.text = "Your bundle of";
        this.multiplierTitleText.text = "was multiplied by";
        this.chipPackageValueText.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.7f);

        this.multiplierTitleText.gameObject.SetActive(true);
        
        // Sets the final multiplier, overriding whatever wedge value the wheel last reported.
        this.multiplierValueText.text = string.Format(bonusMultiplierFormat, this.bonusMultiplier);
        this.purchaseSpinInfoText.text = "for";
        yield return new WaitForSeconds(.4f);
    }

    private IEnumerator ShowSummaryDialog()
    {
        this.chipPackageValueText.gameObject.SetActive(true);
        // Shows the base bundle, not the multiplied amount.
        tk2dTextMeshUtils.SetText(this.chipPackageValueText, NumberFormatter.FormatNumber(this.numPurchasedChips, NumberFormatter.FORMATTING.SHORT, 2));
		this.multiplierTitleText.text = "was multiplied by";
        this.multiplierTitleText.Commit();

        Trace.TraceInformation("MVP ACCRUED {0}", _mvpAccrued);

        // Started without yield, so the wheel slides while the info panel tweens.
        StartCoroutine(this.MoveWheelAway());

        yield return StartCoroutine(this.ShowAndTweenContents());
        
        this.postSpinUI.SetActive(true);
        
        this.totalChipsValueText.gameObject.SetActive(true);
		if( _vipIsEnabled )
		{
			// The VIP icon is initialised with the player's current VIP status from the shared
			// controllers.
			VIPComponent iconHandler = postSpinUI.GetComponent<VIPComponent>();
			if( iconHandler != null )
			{
				VIPController vip = SlotsMetaControllers.GetInstance().VIP;
				iconHandler.Init(vip.Status);
			}

			this.totalMVPValueText.gameObject.SetActive(true);

			// Counts up to the accrued points, for example 50 accrued shows 50, and stores
			// 50 once the tween completes.
			Go.to(this, 0.4f, new GoTweenConfig().intProp("TotalMVPValue", Convert.ToInt32(this._mvpAccrued)));
		}
		else
		{
			VIPComponent iconHandler = postSpinUI.GetComponent<VIPComponent>();
			if( iconHandler != null )
			{
				iconHandler.Hide();
			}
			this.totalMVPValueText.gameObject.SetActive(false);
		}
        var duration = 0.4f;
        // Counts the total up to base × multiplier, e.g. 1,000,000 × 3 = 3,000,000 over 0.4 s.
        var tween = new GoTweenConfig().longProp("TotalChipsValue", this.numPurchasedChips * this.bonusMultiplier);
        Go.to(this, duration, tween);

        // Waits a little longer than the 0.4 s tweens before enabling OK.
        yield return new WaitForSeconds(0.5f);
        this.okButton.SetActive(true);
        // confirmScalingButton lives on okButton's GameObject, so activating okButton above
        // reactivates the one hidden in BuildDialogContents.
        this.confirmScalingButton.SetButtonEnabled(true);
    }

    protected override IEnumerator coAnimateOut()
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic_V2_flourish, 1f, 0f, false, true, null, null);

        yield return StartCoroutine(base.Base_Dialog_coAnimateOut());
    }

    /// <summary>
    /// Hides both dialog cameras while waiting for wedge values and preparing the wheel, then shows
    /// them and animates the body in.
    /// </summary>
    private IEnumerator BuildDialogContents()
    {
        CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(false);
        CameraManager.GetInstance().GetDialogCamera().gameObject.SetActive(false);
        while (this.wedgeValuesForWheel == null)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return StartCoroutine(this.bonusWheel.PrepareWheel(this.wedgeValuesForWheel, this.currentIndex));

        if (this.maxMultiplierText != null)
        {
            // Shows the wheel's largest wedge, e.g. "10X".
            this.maxMultiplierText.text = string.Format(bonusMultiplierFormat, this.bonusWheel.GetLargestMultiplierValue());
        }
        else
        {
            Trace.TraceError("Couldn't set max multiplier text, gameobject assigment is missing!");
        }
                
        CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(true);
        CameraManager.GetInstance().GetDialogCamera().gameObject.SetActive(true);

        if (this.okButton != null)
        {
            this.confirmScalingButton = this.okButton.GetComponent<ScalingButton>();
        }
        else
        {
            Trace.TraceError("Couldnt' find Ok Button in dialogue, make sure that it has gaemobject named NP-okButton");
        }

        this.confirmScalingButton.gameObject.SetActive(false);

        if (this.postSpinUI != null)
        {
            // Pre-spin wording; ShowSummaryDialog later switches it to "was multiplied by".
            this.multiplierTitleText.text = "up to";
            this.totalChipsValueText.gameObject.SetActive(false);
            this.totalMVPValueText.gameObject.SetActive(false);
            this.postSpinUI.gameObject.SetActive(false);
        }

        this.ShowPackages();
        this.buyCallback = this.BuyProduct;
    }

    private void ShowPackages()
    {
        this.bodyTransform.gameObject.SetActive(true);
        this.StartCoroutine(this.Base_Dialog_coAnimateIn());
    }

    /// <summary>
    /// Output matches the collection in length and order. Each Value is converted with
    /// Convert.ToSingle and then truncated, so 2.5 becomes 2; null wedges leave 0.
    /// </summary>
    private int[] ExtractWedgeValuesFromWedgeCollection(ICollection<DorveRo.Network.Models.Wedge> wedges)
    {
        var wedgeValueConversions = wedges.ToArray();
        var wedgeValueTotalCount = wedgeValueConversions.Length;
        var wedgeValues = new int[wedgeValueTotalCount];

        for (int i = 0; i < wedgeValueTotalCount; i++)
        {
            var wedgeValueConversion = wedgeValueConversions[i];
            if (wedgeValueConversion != null)
            {
                var wedgeValueConvertedToInt = (int)Convert.ToSingle(wedgeValueConversion.Value);
                wedgeValues.SetValue(wedgeValueConvertedToInt, i);
            }
        }

        return wedgeValues;
    }

    public void SetExperienceMultiplierEndDate(DateTime? experienceMultiplierUntil)
    {
        this.experienceMultiplierUntil = experienceMultiplierUntil;
    }

    /// <summary>
    /// Setting wedgeValuesForWheel here releases the wait in BuildDialogContents. It also sets the
    /// pre-spin texts and subscribes to purchase and wheel events.
    /// </summary>
    public void Init(long chipsPurchased, IapProduct product, PurchaseSpinInfo spinPurchaseInfo)
    {
        this.numPurchasedChips = chipsPurchased;
        this.productDetail = product;
        this.productId = product.ProductId;
        this.spinInfo = spinPurchaseInfo;
        this.wedgeValuesForWheel = this.ExtractWedgeValuesFromWedgeCollection(this.spinInfo.Wedges);

        this.purchaseSpinTopText.text = purchaseSpinTopTextValue;
        this.purchaseSpinInfoText.text = string.Format(purchaseSpinInfoTextFormat, this.productDetail.FormattedPrice);
        this.ChipPackageValue = this.numPurchasedChips;

        this.RegisterEvents();
        this.InitCommon();
    }

    // This is for restoration
    public void InitRestored(string purchaseProductId, IapProduct product, PurchasePackageSpin restoredPackage)
    {
        this.productId = purchaseProductId;
        this.productDetail = product;
        this.purchasedPackagedFromRestore = restoredPackage;
        this.wedgeValuesForWheel = this.ExtractWedgeValuesFromWedgeCollection(this.purchasedPackagedFromRestore.PurchaseWheel.Wedges);
        // The wheel is prepared already on the selected wedge.
        this.currentIndex = this.purchasedPackagedFromRestore.PurchaseWheel.SelectedWedgeIndex;
        // The base chips come from the product's CreditsTotal, not from a caller-supplied count.
        this.numPurchasedChips = this.productDetail.CreditsTotal;
        this.InitCommon();

        // Update multiplier outcome and state directly since it was restored
        this.OnSpinPurchaseRestored(productId, purchasedPackagedFromRestore);
    }

    /// <summary>
    /// Shared by both init paths: sets the price text and logs the dialog-open event to analytics
    /// and Leanplum.
    /// </summary>
    private void InitCommon()
    {
        this.purchaseSpinInfoText.text = string.Format(purchaseSpinInfoTextFormat, this.productDetail.FormattedPrice);

        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PURCHASE_SPIN_OPEN_DIALOG),
            new Dictionary<string, string>() { { "st3", this.productDetail.USDAmount.ToString() }, { "v", this.productDetail.USDAmount.ToString() } }
        );

        // LP tracking for view purchase bonus dialog
        LeanplumManager.Instance.Track(LeanplumEventId.VIEW_SPIN_PURCHASE,
                             new Dictionary<string, object> 
                             { 
                                { "usdAmount", productDetail.USDAmount } 
                             });
    }

    /// <summary>
    /// Without balances it stops after base.OnOk, so no chips, analytics or pref reset follow.
    /// </summary>
    public override void OnOk()
    {
        base.OnOk();

        if (this.afterPurchaseBalances == null)
        {
            Trace.TraceError("There was an invalid balance retrieved from the PurchasePackageSpin object!");
            return;
        }
        
        if (this.purchasedPackagedFromRestore == null)
        {
            // Only show chip doober for normal purchase of bonus spin. 
            // Restore purchase of bonus spin is no longer part of purchase chell. 
            // We do not want to award user chips that were awarded to them (assume question mark for status)
            // or force them to "double-dip" on chips from the same purchase.
            this.StartCoroutine(ShowChipDoober());
        }

        this.RecordAnalytics();

        // Reset spin prefs
        if (PlayerPrefs.HasKey(BonusPurchaseWheelCore.SHOW_SPIN_AFTER_PURCHASE_RECOVER))
        {
            PlayerPrefs.DeleteKey(BonusPurchaseWheelCore.SHOW_SPIN_AFTER_PURCHASE_RECOVER);
            PlayerPrefs.Save();
        }
    }

    protected IEnumerator ShowChipDoober()
    {
        // Spawns 5 chip doobers at the total-chips text.
        EffectsManager.GetInstance().SpawnChipDoobers(new Vector3[] { this.totalChipsValueText.transform.position }, 5);

        var credits = this.afterPurchaseBalances.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.Purchase);
        // Only credits change; the purchase-reason credit delta is added and the other two amounts
        // are zero.
        PlayerProgressManager.GetInstance().UpdateBalances(credits, 0, 0);

        yield return new WaitForSeconds(1.5f);
        // Refreshes the chip display after the doobers have had 1.5 s to fly.
        EventManager.OnUpdateChipDisplay(true, true);
    }
    
    /// <summary>
    /// Logs multiplier, finish-purchase and purchase-complete events, then a Leanplum opt-in event.
    /// </summary>
    protected void RecordAnalytics()
    {
        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PURCHASE_SPIN_MULTIPLIER),
            new Dictionary<string, string>()
            {
                { "st3", this.bonusMultiplier.ToString() },
                { "v", this.numBonusChips.ToString() }
            },
            new Dictionary<string, string>()
            {
                { "purchase_bundle", this.productDetail.USDAmount.ToString() }
            }
        );       
        
        // USDAmount 4.99 becomes 499 cents after the float product is rounded.
        var centsAmount = Mathf.RoundToInt((float) this.productDetail.USDAmount * 100f);
        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PURCHASE_SPIN_FINISH_PURCHASE),
            new Dictionary<string, string>()
            {
                { "st2", AnalyticsConfig.LastStoreViewSource },
                { "st3", UniversalIAPManager.GetShortProductId(this.productId) },
                { "v", centsAmount.ToString() }
            },
            new Dictionary<string, string>()
            {
                { "GameView", ViewManager.GetInstance().GetTopViewName() },
                { "chips", this.numPurchasedChips.ToString() }
            }
        );
        
        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PURCHASE_COMPLETE),
            new Dictionary<string, string>()
            {
                { "st2", AnalyticsConfig.LastStoreViewSource },
                { "st3", UniversalIAPManager.GetShortProductId(this.productId) },
                { "v", this.numPurchasedChips.ToString() }
            },
            new Dictionary<string, string>()
            {
                { "GameView", ViewManager.GetInstance().GetTopViewName() }
            }
        );

        LeanplumManager.Instance.Track(LeanplumEventId.SPIN_PURCHASE_OPT_IN,
                             new Dictionary<string, object> 
                             { 
                                { "productId", UniversalIAPManager.GetShortProductId(this.productId) },
                                { "cents", centsAmount },
                                { "chips", numPurchasedChips },
                                { "bonusChips", numBonusChips },
                                { "bonusMultiplier", bonusMultiplier },
                                { "usdAmount", productDetail.USDAmount },
                                { "view", AnalyticsConfig.LastStoreViewSource }
                             });
    }
	
	/// <summary>
	/// Closes only while the close button is showing, e.g. not during a purchase; it returns true
	/// either way.
	/// </summary>
	protected override bool OnBackButtonPressed()
    {   
        if (this.closeButton.activeSelf)
        {
            this.OnClose();
        }
        return true;     
    }

    /// <summary>
    /// The opt-out path: clears the recovery key, tells the IAP manager, closes, logs the event and
    /// opens the purchase-success dialog with the unmultiplied chips.
    /// </summary>
    public override void OnClose(bool forceIfInputDisabled = false)
    {
        // Remove prefs
        if (PlayerPrefs.HasKey(BonusPurchaseWheelCore.SHOW_SPIN_AFTER_PURCHASE_RECOVER))
        {
            PlayerPrefs.DeleteKey(BonusPurchaseWheelCore.SHOW_SPIN_AFTER_PURCHASE_RECOVER);
            PlayerPrefs.Save();
        }

        UniversalIAPManager.GetInstance().OnSpinPurchaseOptOut(this.productId);
        base.OnClose(forceIfInputDisabled);

        UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PURCHASE_SPIN_NOTHANKS),
            new Dictionary<string, string>() { { "st3", this.productDetail.USDAmount.ToString() }, { "v", this.productDetail.USDAmount.ToString() } }
        );

        // Leanplum tracking
        LeanplumManager.Instance.Track(LeanplumEventId.SPIN_PURCHASE_OPT_OUT,
                             new Dictionary<string, object> 
                             { 
                                { "usdAmount", productDetail.USDAmount }
                             });

        this.ShowPurchasedChips();
    }
}
