/*
 * Displays a progressive jackpot value that ticks over time. Initialize stores the data model,
 * raises the static OnProgressiveCounterInit event and computes a screen band from the renderer's
 * width. SetJackpotInfoData supplies the change rate and bounds and turns updating on, so Update
 * does nothing until it has been called. Every 0.1 s Update asks the data model for the next
 * display balance and redraws the text only while the counter is horizontally on screen. OnDestroy
 * reports the last cached value through OnProgressiveCounterDestroyed.
 */
using UnityEngine;
using DorveRo.Network.Models;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using System;

public class ProgressiveCounterView : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh progressiveCounterText;
    [SerializeField]
    //this progressive is used in multi progressive environments
    private int MultiProgressiveLevel = -1;

    private const float MIN_TIME_TO_UPDATE = 0.1f;

    /// <summary>
    /// Starts above the interval, so the first Update after updating is enabled refreshes at once.
    /// </summary>
    private float timeSinceUpdated = 1.0f;

    private bool initialized = false;

    private decimal counterChangeRate;

    private long cachedProgressiveValue;

    /// <summary>
    /// Both events start with a no-op handler, so Invoke has a delegate to call even with no
    /// subscribers.
    /// </summary>
    public static event Action<long, JackpotDataWrapper> OnProgressiveCounterDestroyed = (long cachedValue,JackpotDataWrapper dataModel) => {};
    public static event Action<ProgressiveCounterView> OnProgressiveCounterInit = (ProgressiveCounterView obj) => {};

    protected JackpotDataWrapper progressiveData = null;
    
    private Rect screenRect;


    public bool IsMultiLevel()
    {
        return MultiProgressiveLevel != -1;
    }

    void Update()
    {
        if (!initialized)
        {
            return;
        }
        float intervalTime = Time.unscaledDeltaTime;
        timeSinceUpdated += intervalTime;

        if(timeSinceUpdated < MIN_TIME_TO_UPDATE)
        {
            return;
        }
        // Subtracting the interval keeps the leftover time, so slow frames are not lost. For
        // example, 0.25 s becomes 0.15 s, and each refresh passes one full interval to the balance
        // update.
        timeSinceUpdated -= MIN_TIME_TO_UPDATE;

        if (progressiveData != null)
        {
            cachedProgressiveValue = progressiveData.UpdateDisplayBalance(MIN_TIME_TO_UPDATE, counterChangeRate);
        }

        Vector3 pos = Camera.main.WorldToScreenPoint(this.transform.position);

        // The band extends half the renderer's bounds width past each side. For example, with a
        // half-width of 100 on a 1080-pixel screen, the text redraws while the position's x is
        // between -100 and 1180. The balance still advances while off screen.
        if (pos.x < screenRect.x || pos.x > screenRect.width)
        {
            return;
        }
        tk2dTextMeshUtils.SetText(progressiveCounterText, NumberFormatter.FormatNumber(cachedProgressiveValue, NumberFormatter.FORMATTING.COMMAS_ONLY, 2).ToString());        
    }

    protected virtual void OnDestroy()
    {
        OnProgressiveCounterDestroyed.Invoke(cachedProgressiveValue,progressiveData);
    }

    public virtual void Initialize(JackpotDataWrapper dataModel)
    {       
        progressiveData = dataModel;
        OnProgressiveCounterInit.Invoke(this);
        // Unity's equality reports a destroyed component as null, so this stops if a handler of
        // the init event destroyed the view.
        if (this == null)
        {
            return;
        }
        Vector3 renderBounds = GetComponent<Renderer>().bounds.size;
        float renderMidPoint = renderBounds.x * 0.5f;

        // The band needs a Renderer on this object.
        screenRect = new Rect( 0 - renderMidPoint , 0, Screen.width + renderMidPoint, Screen.height);        
    }

    public void SetJackpotInfoData(decimal boundHigherPercentage, decimal boundLowerPercentage, decimal counterChangeRate)
    {
        this.counterChangeRate = counterChangeRate;
        if (progressiveData != null)
        {
            progressiveData.SetBalanceUpdateBounds(boundLowerPercentage, boundHigherPercentage);
        }
        initialized = true;
    }
}
