/*
 * A lockable auto-spin button that keeps its unlock level and lock overlay. It forwards clicks
 * through OnAutoSpin to ClickReceived, with its own reference, only while it is clickable.
 */
using UnityEngine;

public class PopsicleButton : MonoBehaviour
{
    public delegate void onClickResponse(string spinString, PopsicleButton button);

    /// <summary>
    /// Starts false, so clicks are ignored until SetClickable(true).
    /// </summary>
    private bool clickable = false;
    /// <summary>
    /// Buttons read as locked until the locked setter runs.
    /// </summary>
    private bool showLock = true;
    
    public GameObject lockObject;
    public int unlockLevel;
    public GradientController gradient;

    public onClickResponse ClickReceived;

    public void SetClickable(bool state)
    {
        this.clickable = state;
    }

    public bool locked
    {
        get
        {
            return this.showLock;
        }
        set
        {
            if (this.lockObject != null)
            {
                // The lock overlay's visibility follows the flag when an overlay is assigned.
                this.lockObject.SetActive(value);
            }
            this.showLock = value;
        }
    }

    public void SetText(string text, string  message = null)
    {
        if(message != null) GetComponent<ScalingButton>().messageString = message;
        tk2dTextMesh script = GetComponentInChildren<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(script, text);
    }

    public void OnAutoSpin(string spinString)
    {
        // Clicks are dropped when the button is not clickable or has no handler.
        if (this.clickable)
        {
            if (this.ClickReceived != null)
            {
                this.ClickReceived(spinString, this);
            }
        }
    }

    public void SetGradient(Color start, Color end)
    {
        this.gradient.SetGradient(GradientController.Direction.TopToBottom, start, end, true);
    }
}
