/*
 * Redeems coupon codes for chips or loyalty points. RedeempCoupon checks the enabled flag and the
 * code, logs it, and hands success and failure callbacks to ValidateCoupon, which filters
 * characters and sends the code to the server. On success, HandleRedemption stores the balance and
 * amount in fields that ShowSuccess reads to choose a dialog. On failure, the code is stored in
 * Result, the persisted error counter rises and ShowError picks the text. Chips, Loyalty, Result
 * and bIsDeepLink hold the redemption in progress, and ResetState clears them once its dialog is
 * handled. Init must run with a data model before the error limit and the enabled flag are set.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Error;
using DorveRo.Segmentation;
using DorveRo.LiteConfig;

public class CouponManager : Manager
{
    /// <summary>
    /// The numeric values double as the integer codes passed to failureCallback, so RedeempCoupon
    /// casts any int from 0 to 4 straight to this enum. Reordering the members would change which
    /// dialog text an error gets.
    /// </summary>
    public enum ErrorCode
    {
        SUCCESS = 0,
        EXPIRED = 1,
        USED = 2,
        MAX_REDEEMED = 3,
        FAILURE = 4
    }

    /// <summary>
    /// The source name is logged with analytics events. Any value other than InApp sets
    /// bIsDeepLink, which hides the OK button on the error dialog.
    /// </summary>
    public enum CouponSourceTyp
    {
        InApp = 0,
        Notification = 1,
        AdLink = 2,
        EmailLink = 3,
        LeanplumGift = 4,
        Other = 5
    }

    /// <summary>
    /// PlayerPrefs key under which the failure count is stored, so the limit carries across
    /// sessions until ResetErrors writes zero.
    /// </summary>
    public const string CACHEDCOUPONERROR = "CACHED_COUPON_ERRORS";

    static private CouponManager instance = null;
    
    /// <summary>
    /// Last code that arrived by notification, kept so that the same code arriving again by
    /// notification is dropped; ResetState leaves it alone.
    /// </summary>
    string RemoteCouponCode = string.Empty;
    /// <summary>
    /// Failure limit taken from PromosConfig.CouponErrorMax. It stays 0 until UpdateCoupons runs,
    /// and at 0 every error count counts as too many.
    /// </summary>
    short MaxCouponError;
    /// <summary>
    /// Chips and Loyalty hold the amount HandleRedemption found. Only one is set per redemption,
    /// and ShowSuccess checks Chips first.
    /// </summary>
    decimal Chips = 0;
    decimal Loyalty = 0;

    /// <summary>
    /// Both accessors go straight to PlayerPrefs, and the setter saves at once, so
    /// CurrentCouponErrors++ reads the count, adds one and saves in one statement.
    /// </summary>
    public int CurrentCouponErrors
    {
        get
        {
            int error = UnityEngine.PlayerPrefs.GetInt(CACHEDCOUPONERROR, 0);
            return error;
        }
        private set
        {
            UnityEngine.PlayerPrefs.SetInt(CACHEDCOUPONERROR, value);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Balance from the last successful redemption, passed to EventManager.OnBalancesUpdate when
    /// the success dialog's OK is pressed; ResetState does not clear it.
    /// </summary>
    Balances BalDelta;
    ErrorCode Result = ErrorCode.SUCCESS;
    /// <summary>
    /// Read inside ShowError's dialog callback, so it must still be set when that callback runs.
    /// </summary>
    bool bIsDeepLink = false;

    /// <summary>
    /// Example: with a limit of 3, stored counts 0 to 2 allow the coupon dialog, and 3 or more show
    /// the too-many-tries dialog.
    /// </summary>
    public bool TooMuchErrorTries
    {
        get{ return CurrentCouponErrors >= MaxCouponError; }
    }

    /// <summary>
    /// Set true only by AreCouponsEnabled; while it is false, RedeempCoupon and OpenCouponDialog do
    /// nothing.
    /// </summary>
    public bool CouponsEnabled
    {
        get;
        protected set;
    }


    static public CouponManager GetInstance() {
		return GetInstance<CouponManager>(ref instance);
    }

    /// <summary>
    /// Does nothing when LiteConfigAdapter.Instance is null. With a model, it sets the limit and
    /// the flag at once; without one, both keep their current values until the first config change.
    /// Each call adds another pair of change handlers.
    /// </summary>
    public void Init(SlotsDataModel model = null)
    {
        if(LiteConfigAdapter.Instance != null)
        {
            if (model != null)
            {
                UpdateCoupons(model);
                AreCouponsEnabled(model);
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("No Data Model present, aberrant behavior may occur");
            }
            LiteConfigAdapter.Instance.OnConfigChange += UpdateCoupons;
            LiteConfigAdapter.Instance.OnConfigChange += AreCouponsEnabled;
        }
    }
    
    void UpdateCoupons(SlotsDataModel model)
    {
        MaxCouponError = model.PromosConfig.CouponErrorMax;
    }

    /// <summary>
    /// Example: a pair with key "Coupons_Enabled" and value "TRUE" matches after lowercasing and
    /// enables coupons. Any other value, or no such key, leaves coupons off after the reset below.
    /// </summary>
    void AreCouponsEnabled(SlotsDataModel model)
    {
         CouponsEnabled = false; //Always default to false before updating from LiteConfig to handle turning off coupons dynamically.

        int count = model.KeyValuesLength;
        for (int i = 0; i < count; ++i )
        {
            DorveRo.LiteConfig.KeyValuePair data = model.GetKeyValues(i) ;
            string keys = data.Key.ToString().ToLowerInvariant();
            string values = data.Value.ToString().ToLowerInvariant();
            if (keys == "coupons_enabled" && values == "true" )
            {
                CouponsEnabled = true;
            }
        }
    }

    /// <summary>
    /// Parent Dialog only exists when a coupon is redeemed directly in app.
    /// </summary>
    /// <param name="couponCode"></param>
    /// <param name="parDialog"></param>
    public void RedeempCoupon(string couponCode, Dialog parDialog = null, CouponSourceTyp couponSource = CouponSourceTyp.InApp, LeanplumCouponData leanplumCouponData = null)
    {
        if(CouponsEnabled)
        {
            bIsDeepLink = couponSource != CouponSourceTyp.InApp;
            // A null or empty code stops here before any analytics are logged; "undefined", in any
            // case, only closes the parent dialog.
            if (string.IsNullOrEmpty(couponCode))
            {
                System.Diagnostics.Trace.TraceWarning("Empty code received as coupon!", true);
                return;
            }
            else if (couponCode.ToLower() == "undefined")
            {
                if(parDialog != null)
                {
                    parDialog.OnClose();
                }
                return;
            }

            // The raw code is logged before the notification duplicate check and before
            // validation, so rejected and repeated codes are also recorded.
            var universalAnalyticsManager = UniversalAnalyticsManager.Instance;
            var promoEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PROMO_RAWCOUPON);
            var promoOverrides = new Dictionary<string, string>() { { "st3", couponSource.ToString() } };
            var promoParams = new Dictionary<string, string>() { { "coupon", couponCode } };
            universalAnalyticsManager.LogEventWithParameters(promoEvent, promoOverrides, promoParams);

            if(couponSource == CouponSourceTyp.Notification)
            {
                // Only notification codes are compared, and only against the previous notification
                // code; the same code entered in the app is still sent.
                if (!string.IsNullOrEmpty(RemoteCouponCode) && RemoteCouponCode.CompareTo(couponCode) == 0)
                {
                    System.Diagnostics.Trace.TraceWarning("Second coupon redemption code received by notification." + couponCode, true);
                    return;
                }
                else
                    RemoteCouponCode = couponCode;
            }
            
            // With a parent dialog, the result dialog is opened only after that dialog is
            // dismissed; without one, it is shown immediately.
            System.Action successCallback = () =>
            {
                Result = ErrorCode.SUCCESS;

                if (parDialog != null)
                {
                    parDialog.SetDismissedCallback(ShowSuccess);
                    parDialog.OnClose();
                }
                else
                    ShowSuccess(leanplumCouponData);
            };

            System.Action<int> failureCallback = (int error) =>
            {
                // Codes 0 to 4 map straight onto ErrorCode. Code 0 also lands here, so it is
                // counted as an error and shown with the default invalid-coupon text.
                if (error >= 0 && error <= 4)
                {
                    Result = (ErrorCode)error;
                    CurrentCouponErrors++;

                    if(parDialog != null)
                    {
                        parDialog.SetDismissedCallback(ShowError);
                        parDialog.OnClose();
                    }
                    else
                    {
                        System.Diagnostics.Trace.TraceWarning("Redeem error, Parent Dialog is null.");
                        ShowError();
                    }

                    var failureLogs = UniversalAnalyticsManager.Instance;
                    var failureEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PROMO_REJECTED);
                    var failureOverrides = new Dictionary<string, string>() { { "st3", Result.ToString().ToLower() } };
                    var failureParams = new Dictionary<string, string>() { { "coupon", couponCode }, {"couponType", couponSource.ToString()} };
                    failureLogs.LogEventWithParameters(failureEvent, failureOverrides, failureParams);
                }
                else
                {
                    // Codes outside 0 to 4 change neither the error count nor any dialog; the
                    // shared state is only reset.
                    System.Diagnostics.Trace.TraceError("Invalid error " + error);
                    ResetState();
                }
            };

            ValidateCoupon(couponCode, successCallback, failureCallback);
        }
    }

    /// <summary>
    /// Takes the credit total with reason Coupon first, and falls back to loyalty only when that
    /// total is 0. Example: 0 credits and 500 loyalty sets Loyalty to 500 and logs the loyalty
    /// event; if both are 0, Loyalty is 0 and ShowSuccess shows no dialog.
    /// </summary>
    void HandleRedemption(string couponCode, CouponRedemption couponRedemption)
    {
        BalDelta = couponRedemption.Balance;
        
        DeltaCurrencyType type = DeltaCurrencyType.Credits;
        decimal amount = couponRedemption.Balance.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.Coupon);
        if (amount == 0)
        {
            amount = couponRedemption.Balance.GetDeltaTotal(DeltaCurrencyType.Loyalty, DeltaReason.Coupon);
            type = DeltaCurrencyType.Loyalty;
        }

        ITrackingEvent promoEvent;
        if (type == DeltaCurrencyType.Credits)
        {
            Chips = amount;
            promoEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PROMO_CHIPS_CLAIMED);
        }
        else
        {
            Loyalty = amount;
            promoEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.PROMO_LP_CLAIMED);
        }
        var universalAnalyticsManager = UniversalAnalyticsManager.Instance;
        // The amount is sent as the analytics value "v" next to the code, and the tracking strings
        // from the server reply are passed through unchanged.
        var promoOverrides = new Dictionary<string, string>() { { "st3", couponCode }, { "v", amount.ToString() } };
        var promoParams = new Dictionary<string, string>()
        {
            { "coupon_st1", couponRedemption.KontagentST1 },
            { "coupon_st2", couponRedemption.KontagentST2 },
            { "coupon_st3", couponRedemption.KontagentST3 },
            { "coupon_type", couponRedemption.KontagentType },
            { "coupon", couponCode }
        };
        universalAnalyticsManager.LogEventWithParameters(promoEvent, promoOverrides, promoParams);
        
        if (type == DeltaCurrencyType.Credits)
        {
            LeanplumManager.Instance.Track(LeanplumEventId.COUPON_CHIPS, new Dictionary<string, object>() { { "couponCode", couponCode }, { "chips", amount } });
        }
        else
        {
            LeanplumManager.Instance.Track(LeanplumEventId.COUPON_LOYALTY, new Dictionary<string, object>() { { "couponCode", couponCode }, { "lp", amount } });
        }
    }

    /// <summary>
    /// Clears only the per-redemption fields; BalDelta, RemoteCouponCode and the persisted error
    /// count are kept.
    /// </summary>
    void ResetState()
    { 
        Chips = 0;
        Loyalty = 0;
        Result = ErrorCode.SUCCESS;
        bIsDeepLink = false;
    }


#region Dialog Stuff

    /// <summary>
    /// Texts from data can override the success dialog's title, message and button, and chips win
    /// when both amounts are set. ResetState can run right after the show call, since the amount is
    /// passed by value into the dialog callback.
    /// </summary>
    void ShowSuccess(LeanplumCouponData data)
    {
        if (Chips != 0 && Result == ErrorCode.SUCCESS)
        {
            ShowChipClaimed(Chips, data);
        }
        else if (Loyalty != 0 && Result == ErrorCode.SUCCESS)
        {
            ShowLoyaltyClaimed(Loyalty, data);
        }

        ResetState();
    }

    void ShowSuccess()
    {
        if (Chips != 0 && Result == ErrorCode.SUCCESS)
        {
            ShowChipClaimed(Chips);
        }
        else if (Loyalty != 0 && Result == ErrorCode.SUCCESS)
        {
            ShowLoyaltyClaimed(Loyalty);
        }

        ResetState();
    }

    void ShowError()
    {
        string body = string.Empty;
        string header = string.Empty;
        // USED, EXPIRED and MAX_REDEEMED get their own localization keys; FAILURE and SUCCESS both
        // fall to the default invalid-coupon keys.
        switch (Result)
        {
            case ErrorCode.USED:
                header = "DIALOG_COUPON_ERROR1_TITLE";
                body = "DIALOG_COUPON_REDEEMED";
                break;
            case ErrorCode.EXPIRED:
                header = "DIALOG_COUPON_ERROR2_TITLE";
                body = "DIALOG_COUPON_EXPIRED";
                break;
            case ErrorCode.MAX_REDEEMED:
                header = "DIALOG_COUPON_ERROR2_TITLE";
                body = "DIALOG_COUPON_MAXOUT";
                break;
            default:
                header = "DIALOG_COUPON_ERROR3_TITLE";
                body = "DIALOG_COUPON_INVALID";
                break;
        }

        string bodyStr = Language.Get(body);
        string headerStr = Language.Get(header);
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/CouponErrorDialog", (dlg) =>
        {
            dlg.SetTitle(false, headerStr.ToUpper());
            dlg.SetMessage(false, bodyStr);
            // OK reopens the coupon entry dialog once this one is dismissed. OpenCouponDialog
            // checks the flag and the error limit again, so a user at the limit sees the
            // too-many-tries dialog instead.
            dlg.SetOkCallback((Dialog obj) =>
            {
                obj.SetDismissedCallback(OpenCouponDialog);
                obj.OnClose();
            });

            // For codes from outside the app, the OK button is hidden, so the reopen path above is
            // not offered.
            if (bIsDeepLink)
                dlg.okButton.SetActive(false);

            // The reset runs inside the dialog callback, after bIsDeepLink has been read;
            // resetting before the dialog loads would leave the OK button visible.
            ResetState();
        });
    }

    void ShowChipClaimed(decimal chips, LeanplumCouponData data = null)
    {
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/CouponRedeemedSuccessfullyDialog", (dlg) =>
        {
            var couponDialog = dlg as CouponRedeemedSuccessfullyDialog;
            couponDialog.SetNumberChips(chips);
            
            if(data != null)
            {
                couponDialog.SetTitle(false, data.titleText);
                couponDialog.SetMessage(false, data.messageText);
                couponDialog.SetOkText(false, data.buttonText);
            }

            couponDialog.SetOkCallback((d2) =>
            {
                // A null balance is only traced, so the OK press updates nothing.
                if (BalDelta != null)
                    EventManager.OnBalancesUpdate(BalDelta);
                else
                    System.Diagnostics.Trace.TraceWarning("Balance is returned as NULL!", true);
            });
        }, DialogManager.DialogTagEnum.UserConfirm);
    }

    void ShowLoyaltyClaimed(decimal lp, LeanplumCouponData data = null)
    {
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/CouponRedeemedSuccessfullyDialog", (dlg) =>
        {
            var couponDialog = dlg as CouponRedeemedSuccessfullyDialog;
            couponDialog.SetNumberLoyalty(lp);

            if(data != null)
            {
                couponDialog.SetTitle(false, data.titleText);
                couponDialog.SetMessage(false, data.messageText);
                couponDialog.SetOkText(false, data.buttonText);
            }
            
            couponDialog.SetOkCallback((d2) => { EventManager.OnBalancesUpdate(BalDelta); });
        }, DialogManager.DialogTagEnum.UserConfirm);
    }
#endregion

    /// <summary>
    /// Rejects codes with other characters locally with code 4, so they never reach the server;
    /// otherwise the server reply decides which callback runs.
    /// </summary>
    void ValidateCoupon(string coupon, System.Action successCallback, System.Action<int> failureCallback)
    {
        if (!FilterCharacters(coupon))
        {
            System.Diagnostics.Trace.TraceError("Invalid coupon code pattern!");
            failureCallback(4);
            return;
        }

        // HandleRedemption runs before successCallback, so Chips or Loyalty are already set when
        // ShowSuccess reads them.
        System.Action<CouponRedemption> onSucess = (CouponRedemption couponRedemption) =>
        {
            HandleRedemption(coupon, couponRedemption);
            successCallback();
        };

         Func<CouponRedemptionErrorResponse, bool> onFailure = error =>
        {

            //Override output before calling the failureCallback
            failureCallback((int)GetErrorCode(error));

            return true;
        };

        DotNetMobileServer.GetInstance().Coupon_Redeem(coupon, onSucess, onFailure);
    }

    /// <summary>
    /// Matches any run of characters other than digits and the letters a to z, ignoring case.
    /// Example: "SPIN50" passes, while "spin-50" and "spin 50" fail; an empty string has nothing to
    /// match and passes.
    /// </summary>
    bool FilterCharacters(string coupon)
    {
        string pattern = "[^0-9a-z]+";
        return !Regex.IsMatch(coupon, pattern, RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Flags are checked in a fixed order, so a response marked both expired and already redeemed
    /// reports EXPIRED. An unknown coupon and a response with no flag set both give FAILURE.
    /// </summary>
    ErrorCode GetErrorCode(CouponRedemptionErrorResponse errorResponse)
    {
        if (errorResponse.CouponExpired)
        {
            return ErrorCode.EXPIRED;
        }

        if (errorResponse.CouponLimitReached)
        {
            return ErrorCode.MAX_REDEEMED;
        }

        if (errorResponse.AlreadyRedeemed)
        {
            return ErrorCode.USED;
        }

        if (errorResponse.CouponUnknown)
        {
            return ErrorCode.FAILURE;
        }

        return ErrorCode.FAILURE;
    }

    public void OpenCouponDialog()
    {
        // Returns without showing any dialog while coupons are disabled.
        if(!CouponsEnabled)
        {
            return;
        }
            
        if (!TooMuchErrorTries)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/MobileCouponDialog");
        }
        else
        {
            // These texts are not passed through Language.Get, unlike the ones in ShowError.
            string headerStr = "Too Many Tries";
            string bodyStr = "Please try back again later";
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/GenericError", (dlg) =>
            {
                dlg.SetTitle(false, headerStr.ToUpper());
                dlg.SetMessage(false, bodyStr);
                dlg.SetOkCallback((Dialog obj) =>
                {
                    // OK closes every open dialog, not just this one.
                    DialogManager.GetInstance().DismissAllDialogs();
                });
            });
 
        }
    }

    /// <summary>
    /// Writes 0 to PlayerPrefs and saves, which lifts the too-many-tries block.
    /// </summary>
    public void ResetErrors()
    {
        CurrentCouponErrors = 0;
    }
    
    /// <summary>
    /// Fakes a server reply from the player's current balances. Codes are matched
    /// case-insensitively. The success cases call successCallback with a credit or loyalty delta,
    /// and the error cases pass the ErrorCode number to failureCallback. Any other code returns
    /// false without calling either.
    /// </summary>
    bool TestCouponRedeem(string coupon, System.Action<CouponRedemption> successCallback, System.Action<int> failureCallback)
    {
        CouponRedemption fakeRedemption = new CouponRedemption();

        // One delta object is reused; it is added to Deltas only in the two success cases.
        Balances.Delta delta = new Balances.Delta();
        Balances fakeBalance = new Balances();
        fakeBalance.Credits = PlayerProgressManager.GetInstance().creditsBalance;
        fakeBalance.Loyalty = PlayerProgressManager.GetInstance().loyaltyBalance;
        fakeBalance.Experience = PlayerProgressManager.GetInstance().experienceBalance;
        fakeBalance.Deltas = new List<Balances.Delta>();
        delta.CurrencyType = DeltaCurrencyType.Credits;
        delta.Reason = DeltaReason.Coupon;

        fakeRedemption.Balance = fakeBalance;
        fakeRedemption.KontagentST1 = "KONTAGENT_ST1";
        fakeRedemption.KontagentST2 = "KONTAGENT_ST2";
        fakeRedemption.KontagentST3 = "KONTAGENT_ST3";
        fakeRedemption.KontagentTrackingCode = "KONTAGENT_TRACKING_CODE";
        fakeRedemption.KontagentType = "KONTAGENT_TYPE";

        switch (coupon.ToUpper())
        {
            case "SUCCEED":   //Chips
            case "SUCCESS":
                delta.Amount = 999999;
                fakeBalance.Deltas.Add(delta);
                fakeBalance.Credits += delta.Amount;
                successCallback(fakeRedemption);
                break;
            case "LOYAL":   //LP
                delta.CurrencyType = DeltaCurrencyType.Loyalty;
                // Example: "loyal" becomes "LOYAL", so the delta is 888 loyalty and the fake
                // loyalty balance rises by 888.
                delta.Amount = 888;
                fakeBalance.Deltas.Add(delta);
                fakeBalance.Loyalty += delta.Amount;
                successCallback(fakeRedemption);
                break;
            case "REDEEMED":
                failureCallback(2);
                break;
            case "EXPIRED":
                failureCallback(1);
                break;
            case "MAXOUT":
                failureCallback(3);
                break;
            case "FAILURE":
                failureCallback(4);
                break;
            default:
                return false;
        }

        return true;
    }
}
