/*
 * Shows a permission prompt whose background image arrives as Base64 data, then lays out the title
 * and buttons from that image's size. Start plays an appear sound, finds the background renderer
 * and sets the dialog manager's IsDialogEffectActive flag, which OnDestroy clears again. OK and
 * Cancel both close the dialog after the base handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

/**
 * Handles the popup that asks the user for a permission.
 * Instantiates the popup and manages all button behavior.
 */
public class AskForPermissionDialog : Dialog 
{	
	
	/// <summary>
	/// Stays null until SetupLinks runs from Start; coSetBackgroundDataOrPath polls it to know that
	/// the child lookup is done.
	/// </summary>
	SpriteRenderer BackgroundImage;
	
	
	protected override void Start() 
	{
		base.Start();
        SoundManager.GetInstance().PlaySoundEffect(
							"main", 
							SoundList.SFX_challenge_window_appear,
							0.5f,
							0.0f,
							false,
							true);
		SetupLinks();
        DialogManager.GetInstance().IsDialogEffectActive = true;
	}
	
	protected void SetupLinks()
	{
		BackgroundImage = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/InnerTextBackground").GetComponent<SpriteRenderer>();
	
	}
	
	/// <summary>
	/// Calls PauseGameTime(false), shrinks the body to zero with a BackIn ease and waits for it,
	/// then starts the base exit animation without waiting for it.
	/// </summary>
	protected override IEnumerator coAnimateOut()
    {
		TimeManager.GetInstance().PauseGameTime(false);
		
		if (bodyTransform != null) 
		{
			GoTween tween = GoKitTweenExtensions.scaleTo(bodyTransform, ConfigManager.Config.DIALOG_SCALE_INTERVAL, Vector3.zero);
			tween.easeType = GoEaseType.BackIn;
			yield return StartCoroutine(tween.waitForCompletion());
		}
        
        base.StartCoroutine(base.coAnimateOut());
		
	}
	
	public void SetBackgroundDataOrPath(string dataOrPath)
	{
		StartCoroutine(coSetBackgroundDataOrPath(dataOrPath));
	}
	
	/// <summary>
	/// Waits frame by frame for SetupLinks, so this can start before Start runs. The argument is
	/// decoded as Base64 image bytes, not fetched.
	/// </summary>
	private IEnumerator coSetBackgroundDataOrPath(string imageUrl)
    {
		while(BackgroundImage == null)
		{
			yield return new WaitForEndOfFrame();
		}

		Texture2D tex = null;

		byte[] fileData = Convert.FromBase64String(imageUrl);
		tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
		tex.LoadImage(fileData);
		
        if (tex != null)
        {
            // At 0.5 pixels per unit with a centred pivot, a 400x300 texture spans -400..400 by
            // -300..300. The offsets below use the texture size directly: close at (400,300),
            // title at y 300, OK and Cancel at x -100 and 100 (integer quarter width) and y -300.
            BackgroundImage.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f), 0.5f);

            // SET THE 3 BUTTONS
            closeButton.transform.localPosition = new Vector3 (tex.width, tex.height, -5);
            titleText.transform.localPosition = new Vector3(titleText.transform.localPosition.x, tex.height, titleText.transform.localPosition.z);
            okButton.transform.localPosition = new Vector3(-tex.width/4, -tex.height, okButton.transform.localPosition.z);
            cancelButton.transform.localPosition = new Vector3(tex.width/4, -tex.height, okButton.transform.localPosition.z);
            okButton.SetActive(true);
            cancelButton.SetActive(true);
        }
    }
	
	
	public override void OnOk()
	{
        base.OnOk();
        OnClose(false);
	}
	
	public override void OnCancel()
	{
        base.OnCancel();
        OnClose(false);
	}

    /// <summary>
    /// Returns true and does nothing else, so the back key neither closes this prompt nor fires its
    /// callbacks.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }

    protected override void OnDestroy()
    {
        DialogManager.GetInstance().IsDialogEffectActive = false;
        base.OnDestroy();
    }
}
