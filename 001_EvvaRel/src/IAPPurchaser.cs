/*
 * Routes credit, bonus-spin and challenge-skip purchases through one pattern: show a waiting
 * alert, run the caller's handling callback, hand the product to the UniversalIAPManager
 * singleton, then react to the result. Buy and SpinPurchase share the failure handling, which
 * hides the alert, shows a failure dialog and logs analytics unless the user cancelled. On
 * success, BuyCredits updates balances and shows a result dialog through OnBuyCreditsSuccess,
 * BuyChallengeSkip reloads strip state, and spin purchases raise a completion event. Credit and
 * spin successes may also raise OnVIPEventOccured.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.DtoExtensions;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Purchases;
using DorveRo.Network;
using DorveRo.Segmentation;
using UnityEngine;

/// <summary>
/// This class provides a central point for handling all purchases that occur related to IAP. 
/// This includes the purchasing of credits, bonus spins and challenge skips.
/// It will handle the UI, analytics and other credit related purchasing responsiblitlies and 
/// utilizes the UniversalIAPManager which is responsible for the actual purchasing of the product. 
/// </summary>
public sealed class IAPPurchaser
{
	/// <summary>
	/// Raised with a null sender and VIPEventArgs when a credit or spin purchase result carries a
	/// VIP event and VIP is enabled. The empty delegate initializer keeps Invoke from throwing when
	/// nothing is subscribed.
	/// </summary>
	public static event EventHandler OnVIPEventOccured = delegate {};
	
#region Buying Credits

    /// <summary>
    /// handlingPurchaseCallback runs once the waiting alert is shown and before the store purchase
    /// starts; purchaseSuccessCallback is passed on to the result-dialog flow rather than called
    /// here.
    /// </summary>
    public static void BuyCredits(IapProduct product, Action handlingPurchaseCallback = null, Action purchaseSuccessCallback = null)
    {
        // Compares against the product the manager yields for an always-true predicate, and only
        // on a matching id logs the first-purchase event with the short product id and price. It
        // is logged before the purchase starts, so a later failure or cancel does not undo it.
        IapProduct firstPurchaseProduct = UniversalIAPManager.GetInstance ().GetSingleProductWithPredicate (x => true);
        if (firstPurchaseProduct != null && product.ProductId == firstPurchaseProduct.ProductId) {
            UniversalAnalyticsManager.Instance.LogEventWithParameters (ConfigManager.Analytics.GetCommonTrackingEvent (TrackingCommon.FirstPurchaseEvent), new Dictionary<string, string> {
                { "st3",    UniversalIAPManager.GetShortProductId (product.ProductId)},
                { "v",    product.Price.ToString() }
            });
        }

        Buy (product, handlingPurchaseCallback, (purchasedProductId, iapValidationResult) => {
            // A validation result supplies the credited and loyalty amounts; without one, the
            // product's own CreditsTotal and Loyalty are granted and fixed gifting data is passed
            // to the dialog.
            if (iapValidationResult != null) {
                PlayerProgressManager.GetInstance().UpdateBalances(iapValidationResult.GetCreditsPurchased(), iapValidationResult.GetLoyaltyPurchased(), 0);
                OnBuyCreditsSuccess((int)iapValidationResult.GetCreditsPurchased(), product, purchaseSuccessCallback, iapValidationResult.GiftInfo, iapValidationResult.SpinInfo, iapValidationResult.ExperienceMultiplierUntil);

                bool isVIPEvent = iapValidationResult.VipEvent != null;
                var slotsMetaGO = SlotsMetaControllers.GetInstance();
                // The VIP event is raised only if the meta controller exists and has VIP enabled;
                // the bonus info comes straight from the validation result.
                if (isVIPEvent && slotsMetaGO != null && slotsMetaGO.VIPIsEnabled)
                {                    
                    VIPEventArgs vipArgs = new VIPEventArgs(iapValidationResult.VipEvent, null, iapValidationResult.VipBonusInfo);
                    OnVIPEventOccured.Invoke(null, vipArgs);
                }
            }
            else
            {
                PlayerProgressManager.GetInstance().UpdateBalances(product.CreditsTotal, product.Loyalty, 0);
                OnBuyCreditsSuccess(product.CreditsTotal, product, purchaseSuccessCallback, new GiftingDataInfo()
                {
                    CreditsValue = 1000.0m,
                    GiftingToken = "dummyTokenHere"
                });
            }
        });
    }

    public static void BuySpinPurchase(IapProduct product, Action handlingPurchaseCallback = null, Action purchaseSuccessCallback = null)
    {
        // Spin purchases skip the balance update and result dialog; success only raises
        // OnSpinPurchaseComplete, a possible VIP event and then the caller's callback.
        SpinPurchase(product, handlingPurchaseCallback, (productId, packageSpin) =>
		{
			Trace.TraceWarning("Successfully purchase spin: " + Newtonsoft.Json.JsonConvert.SerializeObject(packageSpin));
			
			EventManager.OnSpinPurchaseComplete(productId, packageSpin);
			bool isVIPEvent = packageSpin.VipEvent != null;
			var slotsMetaGO = SlotsMetaControllers.GetInstance();
			if (isVIPEvent && slotsMetaGO != null && slotsMetaGO.VIPIsEnabled)
			{
				// Unlike the credits path, the VIP bonus info is read from the wheel result inside
				// the package spin.
				VIPBonusInfo vipBonusInfo = packageSpin.PurchaseWheelResult.VipBonusInfo;
				VIPEventArgs vipArgs = new VIPEventArgs(packageSpin.VipEvent, null, vipBonusInfo);
				OnVIPEventOccured.Invoke(null, vipArgs);
			}
			
            if (purchaseSuccessCallback != null)
            {
                purchaseSuccessCallback();
            }
		});
    }

#endregion

#region Buying Challenge Skips

    public static void BuyChallengeSkip(IapProduct product, Action handlingPurchaseCallback = null, Action purchaseSuccessCallback = null)
    {        
		// The validation result is ignored; any success triggers the strip state reload.
		Buy(product, handlingPurchaseCallback, (purchasedProductId, iapValidationResult) => 
        {
            OnBuyChallengeSkipSuccess(purchaseSuccessCallback);
        });
    }

#endregion
    
#region Helper Functions

    /// <summary>
    /// Same flow as Buy but through PurchaseBonusSpin. On failure it also raises
    /// OnSpinPurchaseFailed and turns the UI dialog camera on, both right away and again when the
    /// failure alert is dismissed.
    /// </summary>
    private static void SpinPurchase(IapProduct product, Action handlingPurchaseCallback, UniversalIAPManager.SpinPurchaseSuccessCallback successCallback)
    {
        // The purchase starts only inside the alert's shown callback, so the waiting alert is up
        // before the store flow begins.
        EventManager.OnShowWaitingAlert(true, "Making Purchase", (waitingAlert) => 
        {
            if (handlingPurchaseCallback != null) 
            {
                handlingPurchaseCallback();
            }

            UniversalIAPManager.GetInstance().PurchaseBonusSpin(product, successCallback, (productId, spinToken, errorCode, serverError) => 
            {
                // Unsuccessful purchase
                Trace.TraceError("Failure purchasing productId[" + productId + "] errorCode[" + errorCode + "] errorString[" + UniversalIAPManager.GetInstance().GetErrorString(errorCode) + "]" + ((serverError == null) ? string.Empty : " serverError[" + serverError + "]"));
                EventManager.OnHideWaitingAlert(()=>
                {
                    EventManager.OnSpinPurchaseFailed(productId);
                    CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(true);
					// A user cancel stays silent, with no failure alert and no Monetization_Cancel
					// event; every other error code shows the alert and logs the code under st3.
					if(errorCode != UniversalIAPManager.ErrorCodes.USER_CANCEL)
					{
						AlertManager.GetInstance().ShowAlert(true, 
							"ALERT_IAP_TITLE_FAILURE", 
							"ALERT_IAP_MESSAGE_FAILURE", null, 
							ConfigManager.Config.ALERT_DEFAULT_WIDTH, 
							true, 1f, "DIALOG_GENERIC_OK", null, null, null, alertDialog => {
								// The alert callback can pass null, so the dismissal hook is set
								// only on a real dialog.
								if(alertDialog != null){
									alertDialog.SetDismissedCallback(() => {
										CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(true);
									});
								}
							});
						
						UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Monetization_Cancel), new Dictionary<string, string> {
	                        { "st3",    errorCode.ToString() }
	                    });
					}
                });
            });
        });
    }

    /// <summary>
    /// Shared purchase path for credit and challenge-skip products. Success goes straight to
    /// successCallback, and the success handlers in this class hide the waiting alert themselves;
    /// failure hides it here.
    /// </summary>
    private static void Buy(IapProduct product, Action handlingPurchaseCallback, UniversalIAPManager.IAPPurchaseSuccessCallback successCallback)
    {
        EventManager.OnShowWaitingAlert(true, "Making Purchase", (waitingAlert) => 
        {
            if (handlingPurchaseCallback != null) 
            {
                handlingPurchaseCallback();
            }

            UniversalIAPManager.GetInstance().PurchaseProduct(product, successCallback, (productId, errorCode, serverError) => 
            {
                // Unsuccessful purchase
                Trace.TraceError("Failure purchasing productId[" + productId + "] errorCode[" + errorCode + "] errorString[" + UniversalIAPManager.GetInstance().GetErrorString(errorCode) + "]" + ((serverError == null) ? string.Empty : " serverError[" + serverError + "]"));
                EventManager.OnHideWaitingAlert(()=>
                {
                    // Same cancel rule as the spin path, but the failure alert gets no dismissal
                    // callback.
                    if (errorCode != UniversalIAPManager.ErrorCodes.USER_CANCEL)
                    {
						AlertManager.GetInstance().ShowAlert(true, 
							"ALERT_IAP_TITLE_FAILURE", 
							"ALERT_IAP_MESSAGE_FAILURE", null, 
							ConfigManager.Config.ALERT_DEFAULT_WIDTH, 
							true, 1f, "DIALOG_GENERIC_OK", null, null, null, null);
						
						UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Monetization_Cancel), new Dictionary<string, string> {
	                        { "st3",    errorCode.ToString() }
	                    });
                    }
                });
            });
        });
    }

    /// <summary>
    /// Records the chip count, then picks a result dialog after hiding the waiting alert: purchases
    /// with spin info use BonusPurchaseDialog, all others SuccessfulChipPurchaseDialog.
    /// </summary>
    private static void OnBuyCreditsSuccess(long numChips, IapProduct product, Action purchaseSuccessCallback = null, GiftingDataInfo giftingData = null, PurchaseSpinInfo spinInfoData = null, DateTime? experienceMultiplierUntil = null)
    {
        // Only the newest count stays under LastPurchase, stored as a string.
        if (PlayerPrefs.HasKey("LastPurchase"))
        {
            PlayerPrefs.DeleteKey("LastPurchase");          
        }
        PlayerPrefs.SetString("LastPurchase", numChips.ToString());

        if (spinInfoData != null)
        {
            EventManager.OnHideWaitingAlert(() =>
            {
                // An already visible BonusPurchaseDialog is kept and only the success callback
                // fires; otherwise the current dialog is dismissed and a new one is loaded from
                // the main asset bundle and given the chips, product and spin info.
                if (DialogManager.GetInstance().IsDialogVisible() && DialogManager.GetInstance().activeDialog is BonusPurchaseDialog)
                {
                    if (purchaseSuccessCallback != null)
                    {
                        purchaseSuccessCallback();
                    }
                }
                else
                {                    
                    DialogManager.GetInstance().DismissDialog();
                    DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/BonusPurchaseDialog", (d) =>
                    {
                        var dialog = (BonusPurchaseDialog) d;
                        if (experienceMultiplierUntil != null)
                        {
                            dialog.SetExperienceMultiplierEndDate(experienceMultiplierUntil);
                        }
                        dialog.Init(numChips, product, spinInfoData);
                        if (purchaseSuccessCallback != null)
                        {
                            purchaseSuccessCallback();
                        }
                    });
                }
            });
        }
        else
        {
            EventManager.OnHideWaitingAlert(() =>
            {
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/SuccessfulChipPurchaseDialog", (d) => 
				{
					var dialog = (SuccessfulChipPurchaseDialog) d;
					dialog.shouldAnimateIn = false;
					dialog.SetNumChipsPurchased(numChips, product);
					// Here the success callback is handed to the dialog instead of being called,
					// so when it runs depends on that dialog.
					dialog.SetPurchaseSuccessAction(purchaseSuccessCallback);
                    if (experienceMultiplierUntil != null)
                    {
                        dialog.SetExperienceMultiplierEndDate(experienceMultiplierUntil);
                    }
                    dialog.SendDialogViewBIEvent();
                    // Gifting data is applied only when present, either from the validation result
                    // or from the fallback values.
                    if (giftingData != null)
                    {
                        dialog.SetGiftingData(giftingData);
                    }
				});
            });
        }
    }

    /// <summary>
    /// Reloads strip state from the server and passes it to PlayerProgressManager before hiding the
    /// waiting alert and running the callback. If the fetch fails, only an error is traced.
    /// </summary>
    private static void OnBuyChallengeSkipSuccess(Action purchaseSuccessCallback = null)
    {
        DotNetMobileServer.GetInstance().Strip_GetState((state) =>
        {
            PlayerProgressManager.GetInstance().ProcessNewStripState(state);
            EventManager.OnHideWaitingAlert(()=>
            {
                if (purchaseSuccessCallback != null)
                {
                    purchaseSuccessCallback();
                }
            });
        }, () => { Trace.TraceError("Failure getting strip state"); }, true);
    }

#endregion
}
