using UnityEngine;
using DorveRo.Network;
using System;

/// <summary>
///  Script for a GameObject to support running promotional timers.
/// </summary>
public class PromoTimer : MonoBehaviour
{
    /// <summary>
    /// Event handler called to receive PromoTimer.OnShowElement requests.
    /// <param name="isActive">Boolean flag determining the state of the promotion being shown.</param>
    /// <param name="onPressed">The action to be taken when the promotion has been selected.</param>
    /// <param name="onUpdate">The action the promotion will take to update its bounding values.</param>
    /// </summary>
	public delegate void ShowElement(bool isActive, Action onPressed, Func<TimeSpan> onUpdate);

    /// <summary>
    /// Event handler called to receive PromoTimer.OnHideElement requests.
    /// </summary>
    public delegate void HideElement();

    /// <summary>
    /// The event thrown when a call to OnShowElement is made.
    /// Allows data formatting and decoupling for the calling class.
    /// pre-initialized no-time in the event the dispatcher is not available.
    /// </summary>
	public static event ShowElement ProcessShowElement = delegate { };

    /// <summary>
    /// The event thrown when a call to OnHideElement is made.
    /// Allows data formatting and decoupling for the calling class.
    /// pre-initialized no-time in the event the dispatcher is not available.
    /// </summary>
    public static event HideElement ProcessHideElement = delegate { };

    public GameObject TimerTextObject;
    public GameObject BodyObject;
    ScalingButton LaunchButton;
    TimerText Timer;
    bool hasInit = false;

    public bool IsActive;
    public Action OnPressed;
    public Func<TimeSpan> OnUpdate;

    /// <summary>
    /// Calls the OnShowElement method on any subscribed PromoTimer instances.
    /// Passes the isActive flag and the onUpdate delegate
    /// </summary>
    /// <param name="isActive">Promotion Active flag.</param>
    /// <param name="onPressed">Action to be taken when promotion is pressed.</param>
    /// <param name="onUpdate">Action the promotion receiver will take every update cycle.</param>
    public static void OnShowElement(bool isActive, Action onPressed, Func<TimeSpan> onUpdate)
    {
        // Subscribers are invoked synchronously in subscription order; with no PromoTimer started
        // yet, only the empty default handler runs and the request is lost.
        ProcessShowElement(isActive, onPressed, onUpdate);
    }

    /// <summary>
    /// Calls the OnHideElement method on any subscribed PromoTimer instances.
    /// </summary>
    public static void OnHideElement()
    {
        ProcessHideElement();
    }

    public void Start()
    {
        EventManager.LockView += OnLockView;
        EventManager.UnlockView += OnUnlockView;
        // Subscribing in Start means a show request raised before this object starts is never seen
        // by it; OnDestroy removes these subscriptions.
        ProcessShowElement += Show;
        ProcessHideElement += Hide;
    }

    public void OnDestroy()
    {
        EventManager.LockView -= OnLockView;
        EventManager.UnlockView -= OnUnlockView;
        ProcessShowElement -= Show;
        ProcessHideElement -= Hide;
    }

    /// <summary>
    /// Sets its internal parameters to the values
    /// sent during an OnShowElement event.
    /// </summary>
    /// <param name="isActive">Promotion Active flag.</param>
    /// <param name="onPressed">Action to be taken when promotion is pressed.</param>
    /// <param name="onUpdate">Action the promotion receiver will take every update cycle.</param>
    public void Show(bool isActive, Action onPressed, Func<TimeSpan> onUpdate)
    {
        // A show with isActive false is ignored entirely, so hiding must go through Hide rather
        // than Show(false, ...).
        if (isActive)
        {
            IsActive = isActive;
            OnPressed = onPressed;
            OnUpdate = onUpdate;
            PromoStatusChange();
        }
    }
    /// <summary>
    /// Hides the promo timers visual aspects.
    /// </summary>
    public void Hide()
    {
        // Guard keeps repeated hide requests from re-running the display update when already
        // hidden.
        if (IsActive)
        {
            IsActive = false;
            PromoStatusChange();
        }
    }

    protected void OnUnlockView()
    {        
        if (LaunchButton != null)
        {
            LaunchButton.SetButtonEnabled(true);
        }        
    }

    protected void OnLockView(bool shouldLockBackButton)
    {
        if (LaunchButton != null)
        {
            LaunchButton.SetButtonEnabled(false);
        }       
    }

    void CallOnPressed(BaseButton btn)
    {
        if (OnPressed != null)
        {
            OnPressed();
        }
    }

    void expired()
    {
        OnUpdateDisplay();
    }

    void PromoStatusChange()
    {
        OnUpdateDisplay();
    }

    /// <summary>
    /// Updates the display if active, and pulls updated info from the OnUpdate Func<TimeSpan> if it exists.
    /// </summary>
    public void OnUpdateDisplay()
    {
        if (IsActive)
        {
            // Default of ten minutes is used only when no OnUpdate delegate was supplied.
            TimeSpan timeRemains = new TimeSpan(0, 10, 0);
            if (OnUpdate != null)
            {
                timeRemains = OnUpdate();
            }
            // Button hookup and TimerText creation happen once; later shows reuse them, so a new
            // onUpdate only changes the time passed to SetTimer, not Initialize.
            if (!hasInit)
            {
                // Body is activated before the component lookup; if the button is absent, the
                // lookup yields null and the subscription below throws.
                BodyObject.SetActive(true);
                if (ValidateGameObject(this.BodyObject))
                {
                    LaunchButton = BodyObject.GetComponent<ScalingButton>();
                    LaunchButton.ButtonPressedEvent += new BaseButton.ButtonHandlerDelegate(CallOnPressed);
                }
                if (ValidateGameObject(TimerTextObject))
                {
                    Timer = TimerTextObject.AddComponent<TimerText>();
                    Timer.Initialize(timeRemains, expired);
                }
                hasInit = true;
            }

            if (null != Timer)
            {
                // One second or less counts as finished, e.g. 00:00:01 hides the banner rather
                // than showing a final tick.
                if (timeRemains.TotalSeconds > 1)
                {
                    BodyObject.SetActive(true);
                    Timer.SetTimer(timeRemains);
                }
                else
                {
                    //Promotion is over, hide the banner
                    IsActive = false;
                    BodyObject.SetActive(false);
                }
            }
            else
            {
                // Without a TimerText object there is no countdown to show, so the banner stays
                // hidden even while active.
                BodyObject.SetActive(false);
            }
        }
        else
        {
            BodyObject.SetActive(false);
        }
    }

    /// <summary>
    /// Logs and returns false for an unassigned inspector reference so setup can skip that part
    /// instead of failing.
    /// </summary>
    bool ValidateGameObject(GameObject go)
    {
        if(go == null)
        {
            System.Diagnostics.Trace.TraceWarning("GameObject Is Not Assigned!  Invalid Script Initialization");
        }
        return null != go;
    }
}
