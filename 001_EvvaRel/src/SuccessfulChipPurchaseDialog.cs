/*
 * Shows the confirmation after a chip purchase. Awake picks a VIP or default text group, and the
 * caller then supplies the chip count and product, and optionally gifting data, a double-XP end
 * date and a success callback. SetNumChipsPurchased must come before OnOk, SendDialogViewBIEvent
 * or closing, since each of them reads the product. When the open animation finishes, a
 * "ChipEffect" object is built with bursts and the chip stack. On close the chips fly off, a
 * credits event fires, and OnOk may start a double-XP reward or a later Facebook prompt.
 */
using System.Collections;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.Meta.DoubleXP;
using DorveRo.MyVegas.Mobile.Meta.Events;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using DorveRo.MyVegas.Mobile.Meta.VIPPlatform;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Social;
using UnityEngine;

public class SuccessfulChipPurchaseDialog : Dialog
{

    /// <summary>
    /// Null until OnAnimateInComplete runs. The closing animation skips the chip fly-off while it
    /// is null.
    /// </summary>
    protected ChipPurchaseEffectControllerScript effect;                                     
    IapProduct product;                                         
    long numChips;
    protected GiftingDataInfo giftingData;
    private bool _vipEnabled;
    /// <summary>
    /// The group picked in Awake. SetNumChipsPurchased looks up its text meshes under it.
    /// </summary>
    private GameObject _activeTextGroup;
    protected PromoStoreGroup group = null;

    protected System.Action OnPurchaseSuccess;
    protected System.DateTime? experienceMultiplierUntil;
    
    /// <summary>
    /// Overrides the base class to show the text group matching whether VIP is enabled
    /// </summary>
    protected override void Awake()
    {
        SlotsMetaControllers controllers = SlotsMetaControllers.GetInstance();
        // A missing controller singleton is treated as VIP disabled.
        _vipEnabled = controllers != null && controllers.VIPIsEnabled;
        // Both children must exist under "Body", or reading .gameObject on a null Find result
        // throws.
        GameObject defaultParent = transform.Find("Body/Default").gameObject;
        GameObject vipParent = transform.Find("Body/WithVIP").gameObject;
        _activeTextGroup = _vipEnabled ? vipParent : defaultParent;
        vipParent.SetActive(_vipEnabled);
        defaultParent.SetActive(!_vipEnabled);
        base.Awake();
    }
    
    protected override IEnumerator coAnimateOut()
    {
        // Game time is resumed when closing begins.
        TimeManager.GetInstance().PauseGameTime(false);
        if (bodyTransform != null)
        {
            // The body shrinks to zero with a back-in ease, and the coroutine waits for it to
            // finish before moving the chips.
            GoTween tween = bodyTransform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, Vector3.zero);
            tween.easeType = GoEaseType.BackIn;
            yield return StartCoroutine(tween.waitForCompletion());
        }

        if (effect != null)
        {
            yield return StartCoroutine(effect.FlyChipsOff(true));

            if (spriteAlphaMask != null) {
                yield return StartCoroutine(spriteAlphaMask.AlphaTweenTo(0f, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2f));
            }

            if (tk2dSpriteAlphaMask != null) {

                yield return StartCoroutine(tk2dSpriteAlphaMask.AlphaTweenTo(0f, ConfigManager.Config.DIALOG_SCALE_INTERVAL * 2f));
            }
        }
        // Reads product, so it throws if SetNumChipsPurchased was never called.
        EventManager.OnBuyCreditsSuccess(product.CreditsTotal);
        
        // The base close animation is started without waiting, so the gifting event below fires
        // straight away.
        StartCoroutine(Base_Dialog_coAnimateOut());

        if (ClientGiftController.GiftingEnabled)
        {
            EventController.TriggerEvent("PurchaseSuccessConfirm", giftingData);
        }

    }
    /// <summary>
    /// Chip purchase dialog animates chips falling down from off-screen - if we have just connected to facebook, it messes up the display, so wait until the chips are done animating
    /// then show the FB login.
    /// </summary>
    protected IEnumerator ConnectFB()
    {
        // Add delay to allow chips to fly off screen before displaying second window
        yield return new WaitForSeconds(0.5f);
        // Polls every frame until the "ChipEffect" object built in OnAnimateInComplete no longer
        // exists.
        while(GameObject.Find("ChipEffect") != null)
        {
            yield return null;
        }
        // The stored connect location is cleared before the Facebook benefits dialog opens.
        DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.LastFacebookConnectLocation = string.Empty;
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookBenefitsDialog", null, DialogManager.DialogTagEnum.FacebookLogin);
    }

    public void SetPurchaseSuccessAction(System.Action callback)
    {
        OnPurchaseSuccess = callback;
    }

    /// <summary>
    /// Overrides dialog completion of animating IN to add the chip burst effect
    /// </summary>
    public override void OnAnimateInComplete()
    {
        // This name is what ConnectFB looks for to tell whether the chip animation is still
        // running.
        GameObject effects = new GameObject("ChipEffect");
        effects.transform.position = transform.position;
        EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/StarBurst", effects, new Vector3(0f, 0f, 0f));
        EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", effects, new Vector3(120f, 140f, -15f));
        EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", effects, new Vector3(-140f, 10f, -15f));
        EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ShiningStar", effects, new Vector3(80f, -110f, -15f));
        EffectsManager.GetInstance().CreateAndAttachEffects("main", "Prefabs/Widgets/ChipPurchaseEffect", effects, new Vector3(0f, 0f, 0f));

        // The chip stack is taken from whichever body group Awake activated.
        GameObject chipStack = _vipEnabled ?
            transform.Find("Body/WithVIP/NP-ChipStack").gameObject :
            transform.Find("Body/Default/NP-ChipStack").gameObject;
        
        // Reparenting moves the stack out of the dialog body, so it stays with the effect object
        // when the body scales to zero.
        chipStack.transform.parent = effects.transform;

        effect = effects.AddComponent<ChipPurchaseEffectControllerScript>();
        effect.ChipStack = chipStack;

        base.OnAnimateInComplete();
    }
    /// <summary>
    /// Sends analytics event specific to this dialog when chip purchase is successful and view is opened
    /// </summary>
    public void SendDialogViewBIEvent()
    {
        // The USD price is converted to whole cents and rounded: 4.99 becomes 499.
        int v = Mathf.RoundToInt((float)product.USDAmount * 100f);
        UniversalAnalyticsManager uam = DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance;
        var pvp = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.SUCCESSFUL_CHIP_PURCHASE_VIEW_RESULT);
        var appendFields = new System.Collections.Generic.Dictionary<string, string>
        {
            {"st2", AnalyticsConfig.LastStoreViewSource},
            {"st3", UniversalIAPManager.GetShortProductId(product.ProductId)},
            {"v", v.ToString()}
        };
        var gameParameters = new System.Collections.Generic.Dictionary<string, string>
        {
            { "GameView", ViewManager.GetInstance().GetTopViewName() }, 
            { "chips", numChips.ToString() }
        };
        uam.LogEventWithParameters(pvp, appendFields, gameParameters);
    }

    /// <summary>
    /// Set the text in the DynamicText three-dee-text
    /// </summary>
    /// <param name="numChips">number of chips purchased</param>
    public void SetNumChipsPurchased(long numChips, IapProduct product)
    {
        // Stores the count and product that the analytics, close and reward paths read later.
        // _activeTextGroup must already be set by Awake.
        this.numChips = numChips;
        this.product = product;
        tk2dTextMesh chipsText = GameObjectUtils.GetChildGameObjectByName(_activeTextGroup, "DynamicText").GetComponent<tk2dTextMesh>();
        // The label is the short-formatted count, a space, the uppercased currency name and "!".
        tk2dTextMeshUtils.SetText(chipsText, NumberFormatter.FormatNumber(numChips, NumberFormatter.FORMATTING.SHORT, 2) + " " + ConfigManager.Config.CURRENCY_NAME.ToUpper() + "!");
        // The MVP points and VIP status are filled only in the VIP layout, which is the one
        // holding those components.
        if (_vipEnabled)
        {
            tk2dTextMesh mvpText =
                GameObjectUtils.GetChildGameObjectByName(_activeTextGroup, "TotalMVPValue").GetComponent<tk2dTextMesh>();
            tk2dTextMeshUtils.SetText(mvpText,
                NumberFormatter.FormatNumber((long)product.VIPPointsInBundle, NumberFormatter.FORMATTING.SHORT, 2));
            VIPComponent vipText = _activeTextGroup.GetComponent<VIPComponent>();
            VIPStatus status = SlotsMetaControllers.GetInstance().VIP.Status;
            vipText.Init(status);
        }
    }

    /// <summary>
    /// Sets the GiftingData
    /// </summary>
    /// <param name="giftingDataIn">The GiftingData.</param>
    public void SetGiftingData(GiftingDataInfo giftingDataIn)
    {
        // Null input is logged and ignored, so any earlier gifting data is kept.
        if (giftingDataIn == null)
        {
            Trace.TraceError("Couldn't set gifting data, requested info can't be NULL!");
            return;
        }

        giftingData = giftingDataIn;
    }

    public void SetExperienceMultiplierEndDate(System.DateTime? experienceMultiplierUntil)
    {
        this.experienceMultiplierUntil = experienceMultiplierUntil;
    }
    
    /// <summary>
    /// Handles the Ok/Close action for the dialog
    /// </summary>
    public override void OnOk()
    {
        UniversalAnalyticsManager uam = DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance;
        var customEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.SUCCESSFUL_CHIP_PURCHASE_SPIN_NOW);
        var appendFields = new System.Collections.Generic.Dictionary<string, string>
        {
            { "st2", AnalyticsConfig.LastStoreViewSource },
            { "st3", UniversalIAPManager.GetShortProductId(product.ProductId) },
            { "v", numChips.ToString() }
        };
        var gameParameters = new System.Collections.Generic.Dictionary<string, string>
        {
            { "GameView", ViewManager.GetInstance().GetTopViewName() }
        };
        uam.LogEventWithParameters(customEvent, appendFields, gameParameters);
        
        // The dialog is closed before the success callback runs.
        OnClose(false);
        
        if (OnPurchaseSuccess != null)
        {
            OnPurchaseSuccess();
        }
        
        // Promo group membership gates the Facebook prompt below.
        bool showBlocker = 
            PlayerProgressManager.GetInstance().IsInPromoGroup("MonetizeFBBlocker", 
                "show_blocker");
        // The double-XP reward is chosen only when an end date was supplied and the purchased
        // product is the double-XP product. It reads effect's position, so OnAnimateInComplete
        // must have run first.
        var dxpProduct = DoubleXPController.getDXPProduct();
        if (experienceMultiplierUntil != null && product.ProductId == dxpProduct.ProductId)
        {
            StartCoroutine(DorveRo.Network.Singleton<DoubleXPController>.Instance.CreateDoubleXPReward(experienceMultiplierUntil.Value, effect.transform.position));
            UniversalAnalyticsManager uam2 = DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance;
            var customEvent2 = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DOUBLE_XP_PURCHASE);
            var appendFields2 = new System.Collections.Generic.Dictionary<string, string>{};
            // st3 carries the multiplier duration in whole seconds as text, for example 3600 for
            // one hour.
            appendFields2.Add("st3", dxpProduct.ExperienceMultiplierDuration.TotalSeconds.ToString());
            uam2.LogEventWithParameters(customEvent2, appendFields2, null);
        }
        else if (product.Price >= 9.99m && !DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn && showBlocker)
        {
            // Runs only when the double-XP branch did not apply, the price is at least 9.99, the
            // player is not logged in to Facebook, and the promo flag is set.
            StartCoroutine(ConnectFB());
        }
    }

    /// <summary>
    /// Allows sub-classes to change the back button behaviour. By default it just closes the dialog.
    /// </summary>
    /// <returns><c>true</c>, if back button pressed was acceptable, <c>false</c> otherwise.</returns>
    protected override bool OnBackButtonPressed()
    {
        // Returning true accepts the back press, which the summary says means closing the dialog.
        return true;
    }
}
