/*
 * Shows a countdown banner for the single purchase pack offer, and opens its purchase dialog when
 * the banner is pressed. Start wires the button, adds a TimerText seeded with the controller's
 * remaining time, hooks view locking and draws once. After that, the timer's expiry callback and
 * the controller's StatusChange both rerun OnUpdateDisplay, which reads the remaining time again
 * and shows or hides the banner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network;
using UnityEngine;

public class SinglePurchaseMeter : MonoBehaviour
{
    public GameObject TimerTextObject;
    public GameObject BodyObject;
    ScalingButton LaunchButton;
    TimerText Timer;

    // Use this for initialization
    public void Start()
    {
        // Read here only to seed the TimerText; OnUpdateDisplay reads the remaining time again on
        // every refresh.
        TimeSpan timeRemains = Singleton<SinglePurchasePackController>.Instance.GetTimeRemaining();

        if(ValidateGameObject(this.BodyObject))
        {
            LaunchButton = BodyObject.GetComponent<ScalingButton>();
            LaunchButton.ButtonPressedEvent += LaunchSinglePurchasePackDialog;
        }
        if(ValidateGameObject(TimerTextObject))
        {
            // Without a TimerTextObject, Timer stays null and OnUpdateDisplay leaves the banner as
            // it is.
            Timer = TimerTextObject.AddComponent<TimerText>();
            Timer.Initialize(timeRemains, expired);
        }

        EventManager.LockView += OnLockView;
        EventManager.UnlockView += OnUnlockView;

        OnUpdateDisplay();
        Singleton<SinglePurchasePackController>.Instance.StatusChange += PromoStatusChange;
    }

    protected void OnUnlockView()
    {        
        if (LaunchButton != null)
        {
            LaunchButton.SetButtonEnabled(true);
        }        
    }

    /// <summary>
    /// Locking only disables the launch button; the back-button flag is not used here.
    /// </summary>
    protected void OnLockView(bool shouldLockBackButton)
    {
        if (LaunchButton != null)
        {
            LaunchButton.SetButtonEnabled(false);
        }       
    }

    void LaunchSinglePurchasePackDialog(BaseButton btn)
    {

        // Picks the offer from the store's purchasable products and opens the dialog only when the
        // controller marks that option active.
        Action<List<IapProduct>> GetFirstPayerProduct = delegate(List<IapProduct> products)
        {
            SPPOption option = Singleton<SinglePurchasePackController>.Instance.GetSinglePurchasePackProduct(products);
            Trace.TraceInformation("firstPayerProduct: " + option.Active + " " + (option.Active ? option.Product.Price.ToString() : "No Product Found!"));
            if (option.Active)
            {
                // The dialog prefab comes from the main asset bundle and is given the product and
                // the DealButton string once created.
                DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                "Prefabs/Dialogs/SinglePurchasePackDialog",
                (Dialog d) =>
                {
                    ((SinglePurchasePackDialog)d).Initialize(option.Product, "DealButton");
                });
            }
        };

        Trace.TraceInformation("Getting Purchaseable Products");
        GetFirstPayerProduct(UniversalIAPManager.GetInstance().GetStorePurchasableProducts());
    }

    void expired()
    {
        OnUpdateDisplay();
    }

    void PromoStatusChange()
    {
        OnUpdateDisplay();
    }

    public void OnUpdateDisplay()
    {
        if (null != Timer)
        {
            TimeSpan timeRemains = Singleton<SinglePurchasePackController>.Instance.GetTimeRemaining();
            // One second or less counts as ended: with 0.8 s left, BodyObject is hidden instead of
            // the timer being set.
            if (timeRemains.TotalSeconds > 1)
            {
                BodyObject.SetActive(true);
                Timer.SetTimer(timeRemains);
            }
            else
            {
                BodyObject.SetActive(false);
            }
        }
    }

    bool ValidateGameObject(GameObject go)
    {
        if(go == null)
        {
            Trace.TraceWarning("GameObject Is Not Assigned!  Invalid Script Initialization");
        }
        return null != go;
    }
}
