using UnityEngine;
using EvvaRel.Audio;

/**
 * Manager class that handles the popup with app rating to ask the user to rate our app.
 * Instantiates the popup and manages all button behavior.
 */
public class AppRatingDialog : Dialog 
{
	public static string ReviewPageURL = string.Empty;

	public tk2dTextMesh ChipTotal;

	private bool _shouldToggleSoundOnDestroy;
	
    protected override void Awake()
    {
        base.Awake();

		// The static URL is refreshed from config on every Awake, so the latest instance's config
		// wins.
		ReviewPageURL = ConfigManager.Config.AppStoreURL;

        // Automatically add the Dialog methods as callbacks to the the buttons
        if (okButton != null)
        {
            ScalingButton okButtonCpt = okButton.GetComponent<ScalingButton>();
            if (okButtonCpt)
            {
                okButtonCpt.targetObject = gameObject;
                okButtonCpt.messageName = "RateButtonPressed";
            }
        }

        if (cancelButton != null)
        {
           ScalingButton cancelCpt = cancelButton.GetComponent<ScalingButton>();
           if (cancelCpt)
            {
                cancelCpt.targetObject = gameObject;
                cancelCpt.messageName = "NoButtonPressed";
            }
        }

        if (backButton != null)
        {
            ScalingButton backCpt = backButton.GetComponent<ScalingButton>();
            if (backCpt)
            {
                backCpt.targetObject = gameObject;
                backCpt.messageName = "LaterButtonPressed";
            }
        }

        // Any cancel also records the player as deferred, on top of the button handlers.
        cancelCallback += CloseDialogCallback;

		if (ChipTotal != null)
		{
			ChipTotal.text = RatingManager.GetInstance().Incentive.ToString();
		}
    }
	
	protected override void Start()
	{
		base.Start();
       
        // Silence sound while this window is present; it is turned back on when the window is destroyed.
        if(SoundManager.GetInstance().IsSoundEnabled())
        {
            SoundManager.GetInstance().ToggleSound();
            // Sound is restored on destroy only if this dialog was the one that muted it.
            _shouldToggleSoundOnDestroy = true;
        }

        // Fix positioning - we have to do this since the dialog manager is moving us.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -15);
	}

    protected override void OnDestroy()
    {
        if (_shouldToggleSoundOnDestroy)
        {
            // Toggling is guarded so a player who re-enabled sound meanwhile is not muted again.
            if (!SoundManager.GetInstance().IsSoundEnabled())
                SoundManager.GetInstance().ToggleSound();
        }

        base.OnDestroy();
    }
	
    public void CloseDialogCallback(Dialog dlg)
    {
        RatingManager.GetInstance().PlayerDeferred();
    }
	
	/**
	 * Called when a player taps the rate button
	*/
	public void RateButtonPressed()
	{
		Application.OpenURL(ReviewPageURL);
		
		// The button position is passed along, presumably as the origin for the reward display.
		RatingManager.GetInstance().PlayerAgreed(okButton.transform.position);

        OnOk();
		
	}
	
	 /**
	 * Called when a player taps the no button
	*/
	public void NoButtonPressed()
	{
        RatingManager.GetInstance().PlayerDeclined();
		
		OnOk();
	}
	
	
	 /**
	 * Called when a player taps the dissmiss button
	*/
	public void LaterButtonPressed()
	{
        // The later button closes without recording a choice, unlike the rate and no buttons.
        OnClose(false);
	}
	
}
