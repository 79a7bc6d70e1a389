using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Speech bubble that fades a message in, holds it, then fades it out, one message at a time.
/// </summary>
public class AdventurePopupMessage : MonoBehaviour
{
	private Color _defaultBubble = Color.white;
	private Color _defaultTextColor = Color.black;
	private float _defaultFadeTime = 1f;
	private float _defaultDisplayTime = 3f;

	private Color _bubbleAlphaDown;
	private Color _textAlphaDown;
	private Color _bubbleColor;
	private Color _textColor;
	private float _fadeTime;
	private float _displayTime;


	private IEnumerator _displayingMessage;

	public SpriteRenderer DialogBubble { get; protected set; }

	public tk2dTextMesh DialogText { get; protected set; }

	protected virtual void Awake()
	{
		DialogBubble = this.transform.FindChild("BubbleArt").GetComponent<SpriteRenderer>();
		DialogText = this.transform.FindChild("dialogText").GetComponent<tk2dTextMesh>();
		// Keeps the prefab's RGB with zero alpha as the hidden colours, and starts fully hidden.
		_bubbleAlphaDown = new Color(DialogBubble.color.r, DialogBubble.color.g, DialogBubble.color.b, 0f);
		_textAlphaDown = new Color(DialogText.color.r, DialogText.color.g, DialogText.color.b, 0f);
		DialogBubble.color = _bubbleAlphaDown;
		DialogText.color = _textAlphaDown;

		_bubbleColor = _defaultBubble;
		_textColor = _defaultTextColor;
		_fadeTime = _defaultFadeTime;
		_displayTime = _defaultDisplayTime;
	}

	/// <summary>
	/// Stops any running popup before releasing the renderer and text components.
	/// </summary>
	public void OnDestroy()
	{
		ClearDisplayCoroutine();
		UnityEngine.Object.Destroy(DialogBubble);
		DialogBubble = null;
		UnityEngine.Object.Destroy(DialogText);
		DialogText = null;
	}

	/// <summary>
	/// default implementation of DisplayMessage keeping style guide
	/// material default, color transparent with a lerp
	/// SDS default 1 second each direction for showing, 2-3 seconds for stay
	/// rarely overridden
	/// </summary>
	public IEnumerator DisplayMessage(string message)
	{
		// Only one popup at a time: while _displayingMessage is set, a new call ends at once and
		// its message is dropped.
		if(_displayingMessage == null)
		{
			// ClearDisplayCoroutine runs as the popup's last step and clears _displayingMessage,
			// so the next message can show.
			_displayingMessage = DisplayPopup(message, ClearDisplayCoroutine);
		}
		else
		{
			// since we've modified this function to display the skip message
			// only if the controller has input and the skip message isn't already showing
			// it's likey that this message popup is being called with the intention to replace it
			// in the sololevelcontroller and inputcontroller's case. Therefore, no need to yield correctly
			// here.
			yield break;
		}

		yield return StartCoroutine(_displayingMessage);
		yield return null;
	}
	
	/// <summary>
	/// DisplayMessage overloaded to allow us to change the way we give messages
	/// usually we want a change of color from the original (default) or display time
	/// since the controller is waiting on a return here to continue, we will still end our
	/// wait until instructed to by another call from the same controller to DisplayMessage or
	/// this version
	/// </summary>
	public IEnumerator DisplayMessageOverride(string message, float? displayTime, float? fadeTime, Color? bubbleColor, Color? textColor)
	{
		// Settings are stored before the busy check, so a rejected call still changes timing and
		// colours for the current popup's later phases and for later default calls.
		_displayTime = displayTime.HasValue ? displayTime.Value : _defaultDisplayTime;
		_fadeTime = fadeTime.HasValue ? fadeTime.Value : _defaultFadeTime;
		_bubbleColor = bubbleColor.HasValue ? bubbleColor.Value : _defaultBubble;
		_textColor = textColor.HasValue ? textColor.Value : _defaultTextColor;
		// if we are trying to override the dialog
		// we will yield here instead of create a conflict and replace
		// this message
		if(_displayingMessage != null)
		{
			yield break;
		}

		// DisplayMessage does not reset these values, so they apply to every message until the
		// next override.
		yield return StartCoroutine(DisplayMessage(message));
	}

	private IEnumerator DisplayPopup(string message, Action onComplete)
	{
		tk2dTextMeshUtils.SetText(DialogText, message);
		yield return StartCoroutine(FadeBubble(true));
		yield return StartCoroutine(WaitForDisplay());
		yield return StartCoroutine(FadeBubble(false));
		onComplete.Invoke();
	}

	/// <summary>
	/// Counts Time.fixedDeltaTime once per frame instead of the real frame time, so the wait
	/// follows the frame rate; at 60 fps with a 0.02 step, 3 seconds takes 150 frames, about 2.5
	/// seconds.
	/// </summary>
	private IEnumerator WaitForDisplay()
	{
		float elapsedTime = 0f;
		while (elapsedTime < _displayTime)
		{

			elapsedTime += Time.fixedDeltaTime;
			yield return null;
		}

		yield return null;
	}

	private IEnumerator FadeBubble(bool fadeIn)
	{
		// Starts from the current colour, so a fade begun part way through continues without a
		// jump.
		Color startColorBubble = DialogBubble.color;
		Color targetColorBubble = fadeIn ? _bubbleColor : _bubbleAlphaDown;
		Color startColorText = DialogText.color;
		Color targetColorText = fadeIn ? _textColor : _textAlphaDown;

		float elapsedTime = 0f;
		// A zero or negative _fadeTime skips the loop and sets the target colour at once, which
		// also avoids dividing by zero.
		while (elapsedTime < _fadeTime)
		{
			float step = (elapsedTime / _fadeTime);
			DialogBubble.color = Color.Lerp(startColorBubble, targetColorBubble, step);
			DialogText.color = Color.Lerp(startColorText, targetColorText, step);

			// Same per-frame fixed step as WaitForDisplay, so fade length also depends on the
			// frame rate.
			elapsedTime += Time.fixedDeltaTime;
			yield return null;
		}

		// Sets the exact target, since the last lerp step is below 1.
		DialogBubble.color = targetColorBubble;
		DialogText.color = targetColorText;
		yield return null;
	}

	private void ClearDisplayCoroutine()
	{
		if (_displayingMessage != null)
		{
			StopCoroutine(_displayingMessage);
			_displayingMessage = null;
		}
	}


}
