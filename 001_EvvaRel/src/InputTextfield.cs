/*
 * A tappable text input built on tk2d meshes and Unity's on-screen keyboard. Releasing a tap over
 * the collider gives focus: it plays a sound, raises the focus event, clears the placeholder (and
 * typed text when isTextClearedOnFocus is set) and opens the keyboard. While focused, each
 * UpdateWidget blinks the caret and copies the keyboard's text into Text, whose setter masks and
 * renders it, moves the caret and raises the modified event. The keyboard reporting done, or
 * NotBeingPressed, ends focus and restores the placeholder if the text is empty.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

public class InputTextfield : GuiWidgetBase
{
	public delegate void InputTextfieldDelegate(InputTextfield textfield);
	
	// Protected constants
	protected const float CARET_FLASH_TIME = .4f;
	/// <summary>
	/// Gap, in local units, between the end of the rendered text and the caret.
	/// </summary>
	protected const float CARET_SPACE_OFFSET = 2.0f;
	
	// Public fields
	public event InputTextfieldDelegate TextfieldGainFocusEvent;
	public event InputTextfieldDelegate TextfieldLoseFocusEvent;
	public event InputTextfieldDelegate TextfieldTextModifiedEvent;
	
	// Private fields
	private bool containsDefaultText = true;
	private bool hasFocus = false;
	
	private tk2dTextMesh textMesh;
	/// <summary>
	/// Holds the real input; the mesh may show a masked copy or the placeholder instead.
	/// </summary>
	private string actualText = string.Empty;
	/// <summary>
	/// Placeholder taken from the text mesh's initial text in Awake, and shown again when focus is
	/// lost with empty text.
	/// </summary>
	private string defaultText;
	
	private tk2dSlicedSprite backgroundFill;
	
	[SerializeField]
	private bool isTextClearedOnFocus = true;
	
	[SerializeField]
	private bool isTextHidden = false;
	
	[SerializeField]
	private AudioClip textfieldGainFocusSound;
	
	[SerializeField]
	private AudioClip textfieldLoseFocusSound;
	
	private bool hasCaret = true;
	private GameObject caretGO;
	private bool isCaretShowing = false;
	/// <summary>
	/// Seconds since the caret last toggled. It flips each time this reaches CARET_FLASH_TIME (0.4
	/// s), so a full on-off blink takes 0.8 s.
	/// </summary>
	private float caretFlashTimer = 0.0f;

    private TouchScreenKeyboardType mobileKeyboardType;
    /// <summary>
    /// Opened on each gain of focus, starting from the current text. UpdateWidget reads its text
    /// and done flag while focused.
    /// </summary>
    private TouchScreenKeyboard keyboard;	
	
	protected override void Awake()
	{
		base.Awake();
		GameObject child = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "text");
		if (child != null)
		{
			textMesh = child.GetComponent<tk2dTextMesh>();
			defaultText = textMesh.text;
		}
		caretGO = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "caret");
		if (caretGO == null)
		{
			// With no caret child, every caret method becomes a no-op.
			HasCaret = false;
		}
		else
		{
			caretGO.SetActive(false);
		}
		child = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "fill");
		if (child != null)
		{
			backgroundFill = child.GetComponent<tk2dSlicedSprite>();
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		TextfieldGainFocusEvent = null;
		TextfieldLoseFocusEvent = null;
		TextfieldTextModifiedEvent = null;
	}

    /// <summary>
    /// Opens the keyboard of MobileKeyboardType with autocorrection and multiline input both off.
    /// </summary>
    private void CheckAndOpenKeyboard(string targetText)
    {
        keyboard = TouchScreenKeyboard.Open(targetText, mobileKeyboardType, false, false);
    }
	
	public void CloseKeyboard() 
	{
		keyboard.active = false;
	}

	/// <summary>
	/// Order: sound, event, clearing, keyboard, caret, and only then hasFocus, so gain-focus
	/// handlers still see HasFocus false.
	/// </summary>
	private void TextfieldGainFocus(bool isPlayingSound=true, bool isFiringEvent=true)
	{
		if(isPlayingSound)
		{
			PlaySound(textfieldGainFocusSound);
		}
		if(isFiringEvent && TextfieldGainFocusEvent != null)
		{
			TextfieldGainFocusEvent(this);
		}

		// Clear out the text mesh if we're supposed to
		if(textMesh != null && isTextClearedOnFocus || containsDefaultText)
		{
			actualText = string.Empty;
			tk2dTextMeshUtils.SetText(textMesh, string.Empty);
			containsDefaultText = false;
		}

        // Okay to check and open mobile keyboard here
        CheckAndOpenKeyboard(this.actualText);
		if (HasCaret)
		{
			PositionCaret();
		}
		hasFocus = true;
	}
	
	/// <summary>
	/// The lose-focus event fires before hasFocus is cleared, so handlers still see HasFocus true.
	/// </summary>
	private void TextfieldLoseFocus(bool isPlayingSound=true, bool isFiringEvent=true)
	{
		if (HasCaret)
		{
			HideCaret();
		}
		if(isPlayingSound)
		{
			PlaySound(textfieldLoseFocusSound);
		}
		if(isFiringEvent && TextfieldLoseFocusEvent != null)
		{
			TextfieldLoseFocusEvent(this);
		}
		hasFocus = false;

		// Only the mesh shows the placeholder; actualText stays empty, so Text still reads empty.
		if(textMesh != null && Text.Length == 0)
		{
			tk2dTextMeshUtils.SetText(textMesh, defaultText);
			containsDefaultText = true;
		}
	}
	
	/// <summary>
	/// Reads typed characters from Input.inputString. Backspace drops one character, Enter or
	/// Return ends focus, and anything else is appended. Each change goes through Text, so the
	/// modified event fires per character.
	/// </summary>
	private void CheckKeyboardInput()
	{
		string input = Input.inputString;
		foreach(char c in input)
		{
			if(c == '\b')
			{
				// Gotta chop off the last character if there is one
				if(Text.Length > 0)
				{
					// For example, "abc" becomes "ab"; with empty text the backspace is ignored.
					Text = actualText.Substring(0, actualText.Length - 1);
				}
			}
			else if(c == '\n' || c == '\r')
			{
				TextfieldLoseFocus();
			}
			else
			{
				Text += c;
			}
		}
	}
	
	private void PositionCaret()
	{
		if (HasCaret)
		{
			if (caretGO != null && textMesh != null)
			{
				if (textMesh != null)
				{
					// Places the caret just right of the text. Bounds extents are half-widths, so
					// twice the extent is the full rendered width, plus the 2-unit offset. For
					// example, an extents.x of 50 puts the caret at x = 102.
					caretGO.transform.localPosition = new Vector3(textMesh.GetComponent<Renderer>().bounds.extents.x * 2 + CARET_SPACE_OFFSET,
					                                              caretGO.transform.localPosition.y,
					                                              caretGO.transform.localPosition.z);
				}
			}
		}
	}
	
	private void ToggleCaret()
	{
		if (HasCaret)
		{
			isCaretShowing = !isCaretShowing;
			caretGO.SetActive(isCaretShowing);
		}
	}
	
	private void ShowCaret()
	{
		if (HasCaret)
		{
			if (!isCaretShowing)
			{
				isCaretShowing = true;
				caretGO.SetActive(isCaretShowing);
			}
		}
	}
	
	private void HideCaret()
	{
		if (HasCaret)
		{
			if (isCaretShowing)
			{
				isCaretShowing = false;
				caretGO.SetActive(isCaretShowing);
			}
		}
	}
	
	private void UpdateCaret()
	{
		if (HasCaret)
		{
			if (caretFlashTimer >= CARET_FLASH_TIME)
			{
				ToggleCaret();
				caretFlashTimer = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Returns false while the tracked finger or the left mouse button is still down, and true
	/// otherwise. Focus is gained only when the release lands on this widget's collider.
	/// </summary>
	protected override bool HandlePress()
	{
		// If we're accepting input then handle our input event
		if(IsAcceptingInput)
		{
			// Setup our ray
			Vector3 touchPos = Vector3.zero;
			// With multitouch off the mouse button and position stand in for the touch.
			bool fingerDown = true;
			if(Input.multiTouchEnabled)
			{
				bool fingerFound = false;
				
				for(int i = 0; i < Input.touchCount; ++i)
				{
					Touch touch = Input.GetTouch(i);
					if(touch.fingerId == fingerId)
					{
						touchPos = touch.position;
						
						if(touch.phase == TouchPhase.Ended ||
						   touch.phase == TouchPhase.Canceled)
						{
							fingerDown = false;
							break;
						}
						fingerFound = true;
					}
				}
				
				if(!fingerFound)
				{
					fingerDown = false;
				}
			}
			else
			{
				touchPos = Input.mousePosition;
				fingerDown = Input.GetMouseButton(0);
			}
			
			// Raycast our hit then see if we have a collider
			RaycastHit hit;
			bool hasCollider = ColliderHit(touchPos, out hit);
			
			// If the finger is down we're still touching, return false
			if(fingerDown)
			{
				return false;
			}
			
			// If we have a collider go ahead and fire our event
			if(hasCollider)
			{
				TextfieldGainFocus();
			}
		}
		return true;
	}
	
	#region PublicFields
	public bool HasCaret
	{
		get { return hasCaret; }
		set { hasCaret = value; }
	}
	
	public bool HasFocus
	{
		get { return hasFocus; }
	}
	
	public string Text
	{
		get { return actualText; }
		set 
		{ 
			string oldText = actualText;
			actualText = value;
			
			string textString;
			if (isTextHidden)
			{
				// Every character except a newline becomes '*', so "abc" shows as "***".
				string matchString = ".";
				string replaceString = "*";
				Regex rgx = new Regex(matchString);
				textString = rgx.Replace(actualText, replaceString);
			}
			else
			{
				textString = actualText;
			}
			
			// Skipping an unchanged string avoids re-setting the mesh every frame, since
			// UpdateWidget assigns Text each frame while focused.
			if(textMesh != null && textString != textMesh.text)
			{
				tk2dTextMeshUtils.SetText(textMesh, textString);
			}
			
			PositionCaret();
			
			// The event fires only on a real change, not on each frame's copy from the keyboard.
			if(oldText != actualText && TextfieldTextModifiedEvent != null)
			{
				TextfieldTextModifiedEvent(this);
			}
		}
	}
	#endregion

	#region GuiWidgetBaseOverrides
	public override bool UpdateWidget()
	{
		// Frame time is measured from wall-clock DateTime, not Unity's frame delta.
		TimeSpan span = DateTime.Now - m_lastTime;
		m_deltaTime = (float) (span.TotalMilliseconds * 0.001);
		m_lastTime = DateTime.Now;
		
		bool wasActive = base.UpdateWidget();
		if(hasFocus)
		{
			if (HasCaret)
			{
				caretFlashTimer += m_deltaTime;
				UpdateCaret();
			}
			Text = keyboard.text;
			if(keyboard.done)
			{
				TextfieldLoseFocus();
			}
		}
		return wasActive;
	}
	
	public void SetTextColor(Color color)
	{
		if(textMesh != null)
		{
			textMesh.color= color;
            textMesh.Commit();
		}
	}
	
	public void SetBackgroundFillColor(Color fillColor)
	{
		if (backgroundFill != null)
		{
			if (backgroundFill.color != fillColor)
			{
				backgroundFill.color = fillColor;
			}
		}
	}
		
	// Lose focus
	public override void NotBeingPressed()
	{
		// Lose focus
		TextfieldLoseFocus();
	}
    #endregion
    
    public TouchScreenKeyboardType MobileKeyboardType
    {
        get 
        { 
            return mobileKeyboardType;
        }
        set
        { 
            mobileKeyboardType = value;
        } 
    }
    
    /// <summary>
    /// False until a keyboard has been opened.
    /// </summary>
    public bool IsKeyboardActive
    {
        get
        { 
            if (keyboard != null)
            {
                return keyboard.active;
            }
            else
            {
                return false;
            }
        }
    }
}
