/*
 * Shows a message dialog whose background image arrives as Base64 data, and lays the frame out
 * around it. Start plays the appear sound, looks up the background renderer and raises the
 * manager's dialog-effect flag, which OnDestroy lowers. SetBackgroundDataOrPath starts a coroutine
 * that waits for that lookup and decodes the string into a texture and a sprite. It then moves the
 * close button, title and OK button to the content size, taken from SetActualContentDim or else
 * from the texture.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;


public class InstantMessageDialog : Dialog {
	
	private SpriteRenderer BackgroundImage;

	/// <summary>
	/// Zero or negative means unset, and the texture's size is used instead.
	/// </summary>
	private int actualContentWidth = 0;
	private int actualContentHeight = 0;
	
	public InstantMessageDialog() : base() {
	}

	protected override void Start ()
	{
		base.Start ();
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_challenge_window_appear, 0.5f, 0, false);

		SetupLinks();
		
		DialogManager.GetInstance().IsDialogEffectActive = true;
	}

	protected void SetupLinks()
	{
		BackgroundImage = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerContentArea/InnerTextBackground").GetComponent<SpriteRenderer>();
	}
	
	override protected System.Collections.IEnumerator coAnimateOut()
	{
		TimeManager.GetInstance().PauseGameTime(false);
		
		if(bodyTransform != null)
		{
			var tween = bodyTransform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, Vector3.zero, false);
			tween.easeType = GoEaseType.BackIn;
			yield return StartCoroutine(tween.waitForCompletion());
		}
		
		StartCoroutine(base.coAnimateOut());
	}

	public void SetActualContentDim(int width, int height)
	{
		actualContentWidth = width;
		actualContentHeight = height;
	}
	
	public void SetBackgroundDataOrPath(string dataOrPath)
	{
		StartCoroutine(coSetBackgroundDataOrPath(dataOrPath));
	}
	
	System.Collections.IEnumerator coSetBackgroundDataOrPath(string imageUrl)
	{
		// SetBackgroundDataOrPath can be called before Start has run SetupLinks, so the coroutine
		// polls each frame until the renderer is found.
		while(BackgroundImage == null)
		{
			yield return new WaitForEndOfFrame();
		}

		Texture2D tex = null;
		
		{
			// The string is decoded as Base64 image bytes. Convert.FromBase64String throws
			// FormatException on other input, which ends the coroutine.
			byte[] fileData = System.Convert.FromBase64String(imageUrl);
			// The 2x2 size only seeds the texture, because LoadImage resizes it to the decoded
			// image.
			tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			tex.LoadImage(fileData);
		}
		
		if (tex != null)
		{	
			// The pivot is the centre, and 0.5 pixels per unit makes each texture pixel two world
			// units wide.
			BackgroundImage.sprite = Sprite.Create(tex, new Rect(0,0, tex.width, tex.height), new Vector2(0.5f,0.5f), 0.5f );
			
			if(actualContentWidth <= 0){
				actualContentWidth = tex.width;
			}
			
			if(actualContentHeight <= 0){
				actualContentHeight = tex.height;
			}
			
			// With content 300 by 200, the close button goes to (300, 200, -5), the title to y 200
			// and OK to y -200, and the title and OK keep their other coordinates.
			closeButton.transform.localPosition = new Vector3(actualContentWidth, actualContentHeight, -5);
			titleText.transform.localPosition = new Vector3(titleText.transform.localPosition.x, actualContentHeight, titleText.transform.localPosition.z);
			okButton.transform.localPosition = new Vector3(okButton.transform.localPosition.x, -actualContentHeight, okButton.transform.localPosition.z);
		}
	}

	public override void OnOk()
	{
		base.OnOk ();
		
		OnClose(false);
	}

	protected override bool OnBackButtonPressed()
	{
		// Returns true without calling the base handler.
		return true;
	}
	#region unity event handlers
	protected override void OnDestroy ()
	{
		// Lowers the flag raised in Start, so it drops when this dialog is destroyed.
		DialogManager.GetInstance().IsDialogEffectActive = false;

		base.OnDestroy();
	}
	#endregion
}
