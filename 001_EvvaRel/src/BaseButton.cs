using UnityEngine;
using Random = UnityEngine.Random;
using System;
using DorveRo.MyVegas.Mobile.Meta.Events;
using EvvaRel.Audio;

/// <summary>
/// Touch button state machine of Up, Down, Pressed and Disabled, with sounds, events, a SendMessage
/// target and optional label text.
/// </summary>
public class BaseButton : GuiWidgetBase
{
	#region Internal Classes
	public enum ButtonStateEnum
	{
		Down,
		Up,
		Pressed,
		Disabled
	}

	public class ButtonDelegateTagPair
	{
		public BaseButton.ButtonHandlerDelegate ButtonDelegate
		{
			get;
			private set;
		}

		public object ButtonTag
		{
			get;
			private set;
		}

		public ButtonDelegateTagPair(BaseButton.ButtonHandlerDelegate passedButtonDelegate, object passedButtonTag)
		{
			ButtonDelegate = passedButtonDelegate;
			ButtonTag = passedButtonTag;
		}
	}

	public delegate void ButtonHandlerDelegate(BaseButton button);
	#endregion

    #region Serialized Variables
    // SOUNDS
    [SerializeField]
    private AudioClip buttonDownSound;			// Button Down Sound
    [SerializeField]
    private AudioClip buttonUpSound;				// Button Up Sound
    [SerializeField]
    protected AudioClip buttonPressedSound;			// Button Pressed Sound
    #endregion

	#region Public Variables
    public GameObject targetObject;
	public string messageName		= "";
	public string messageString		= "";
	public object Tag				{ get { return m_tag; } set { m_tag = value; } }
	public bool SendSourceObject	= false;
	#endregion

	#region Protected Variables
	protected ButtonStateEnum		m_curState				= ButtonStateEnum.Up;
	/// <summary>
	/// Set only when a press starts on the collider; a release counts only if this was set first.
	/// </summary>
	protected bool					m_buttonWasPressedDown	= false;		// flag to fire button pressed only once, on unpress
	#endregion

	#region Private Variables
	private object					m_tag					= null;
	private tk2dTextMesh			m_buttonText			= null;			// whatever text is associated with this button
	private tk2dTextMesh			m_buttonTextShadow		= null;			// whatever text shadow is associated with this button
	/// <summary>
	/// Set when a widget in front has taken this input and cleared each update; while set, state
	/// changes fire no events.
	/// </summary>
	private bool					m_inputHandled			= false;		// Flag to track whether a compatible menu in front of us has already handled this input
	private bool					m_isButtonAwake			= false;
	#endregion

	#region Events
	public event ButtonHandlerDelegate ButtonPressedEvent;
	public event ButtonHandlerDelegate ButtonAutoFireEvent;
	public event ButtonHandlerDelegate ButtonDownEvent;
	public event ButtonHandlerDelegate ButtonUpEvent;
	#endregion

	#region Public Properties
	public ButtonStateEnum CurrentState { get { return m_curState; } }
	public bool IsEnabled { get { return m_curState != ButtonStateEnum.Disabled; } }
	#endregion

	#region Protected Properties
	protected bool IsButtonAwake { get { return m_isButtonAwake; } }
	#endregion

	#region Public Methods

	/// <summary>
	/// When this callback is set and returns false, the state change is rejected entirely, with no
	/// sound and no event.
	/// </summary>
	private Func<ButtonStateEnum, bool> shouldAllowChangeStateCallback;
	public void setShouldAllowChangeStateCallback(Func<ButtonStateEnum, bool> callback)
	{
		shouldAllowChangeStateCallback = callback;
	}

	#endregion

	#region Pure Virtual Methods
	protected virtual void SetupDerivedButton() { }	// Override this if you need to set anything up for your derived button class
	#endregion

	#region Unity Lifecycle and Overrides
	protected override void Awake() 
	{
		base.Awake();

		// Try to find the text and the shadow text components
		GameObject buttonTextObj = GameObjectUtils.GetChildGameObjectByName(gameObject, "btnText");

		// There's a normal or large size blank button text, set it up and get any handles
		if (null != buttonTextObj)
		{
			m_buttonText					= buttonTextObj.GetComponent<tk2dTextMesh>();
			GameObject buttonTextShadowObj	= GameObjectUtils.GetChildGameObjectByName(buttonTextObj, "shadow");
			if (null != buttonTextShadowObj)
			{
				m_buttonTextShadow = buttonTextShadowObj.GetComponent<tk2dTextMesh>();
			}
		}
		else
		{
			// Falls back to a child named "Text" when no "btnText" child exists; only one of them
			// is ever used.
			buttonTextObj = GameObjectUtils.GetChildGameObjectByName(gameObject, "Text");
			if(null != buttonTextObj)
			{
				m_buttonText = buttonTextObj.GetComponent<tk2dTextMesh>();
				GameObject buttonTextShadowObj	= GameObjectUtils.GetChildGameObjectByName(buttonTextObj, "shadow");
				if (null != buttonTextShadowObj)
				{
					m_buttonTextShadow = buttonTextShadowObj.GetComponent<tk2dTextMesh>();
				}
			}
		}
		// If any of the sounds have been set, add an audio source
		if (null != buttonDownSound || null != buttonPressedSound || null != buttonUpSound)
		{
			if (null == GetComponent<AudioSource>())
			{
				AudioSource button_audio_source = gameObject.AddComponent<AudioSource>();
				button_audio_source.playOnAwake = false;
			}
		}

		SetupDerivedButton();

		// Set last, so derived setup running before it still sees the button as not awake.
		m_isButtonAwake = true;
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy();
	
		// Subscribers are dropped on destroy so the button does not keep their targets alive.
		ButtonPressedEvent	= null;
		ButtonAutoFireEvent = null;
		ButtonUpEvent		= null;
		ButtonDownEvent		= null;
	}
	#endregion

	/// <summary>
	/// Sets the text associated with this button
	/// </summary>
	/// <param name="text">The text to set in the button</param>
	public void SetButtonText(string text) 
	{
		if (null != m_buttonText)
		{
			// Can't set the max chars after SetText is called
			m_buttonText.maxChars = text.Length;
			tk2dTextMeshUtils.SetText(m_buttonText, text);
			
			if (null != m_buttonTextShadow)
			{
				// Can't set the max chars after SetText is called
				m_buttonTextShadow.maxChars = text.Length;
				tk2dTextMeshUtils.SetText(m_buttonTextShadow, text);
			}
		}
		else
		{
			PSLog.LogError(this, "Trying to set text on button named " + name + " which doesn't have a GameObject called Text or btnText with a tk2dTextMesh on it!");
		}
	}

	/// <summary>
	/// Sets the color of the Button's text
	/// </summary>
	/// <param name="color">Color</param>
	public void SetButtonTextColor(Color color)
	{
		// No null check: throws when the button has no text mesh, unlike SetButtonText.
		m_buttonText.color = color;
		m_buttonText.Commit();
	}
	
	/// <summary>
	/// Sets the button to be currently enabled or disabled
	/// </summary>
	/// <param name="isEnabled"></param>
	public virtual void SetButtonEnabled(bool isEnabled)
	{			
		// Does nothing when already in the requested state, so no sound plays and no event fires
		// on repeat calls.
		if (isEnabled != IsEnabled)
		{
			if (isEnabled == true)
			{
				IsAcceptingInput = true;
				// Re-enabling goes back to Up silently, with no sound and no event.
				ChangeState(ButtonStateEnum.Up, false, false); 
			}
			else
			{
				ChangeState(ButtonStateEnum.Disabled);
			}
		}
	}

	/// <summary>
	/// ChangeState
	/// Called to change the button state. Is also where common UI swapping would be done. 
	/// </summary>
	/// <param name="state"> The new state to change to. </param>
	/// <param name="isPlayingSound"> Should we play the sounds, defaults to true</param>
	public void ChangeState(ButtonStateEnum state, bool isPlayingSound = true, bool isFiringEvent = true)
	{
		if(shouldAllowChangeStateCallback != null && !shouldAllowChangeStateCallback(state))
		{
			return;
		}

		// Re-entering the current state is ignored, so each handler runs only on a real
		// transition.
		if (m_curState != state)
		{
			m_curState = state;

			// Input already handled by a widget in front still changes the visual state but fires
			// no events.
			isFiringEvent = isFiringEvent && !m_inputHandled;

			switch (m_curState)
			{
				case ButtonStateEnum.Pressed:
					ButtonPressed(isPlayingSound, isFiringEvent);
					break;
				case ButtonStateEnum.Down:
					ButtonDown(isPlayingSound, isFiringEvent);
					break;
				case ButtonStateEnum.Up:
					ButtonUp(isPlayingSound, isFiringEvent);
					break;
				case ButtonStateEnum.Disabled:
					ButtonDisabled();
					break;
			}
		}
	}

	protected virtual void ButtonPressed(bool isPlayingSound = true, bool isFiringEvent = true)
	{
		if (isPlayingSound)
		{
			if (SoundManager.GetInstance().IsSoundEnabled())
				PlaySound(buttonPressedSound);
		}

		// The tap effect is shown even when sound and events are suppressed.
		EffectsManager.GetInstance().CreateTapEffect();

		if (isFiringEvent)
		{
			FireEvent();
		}
	}

	protected void FireEvent()
	{
		// Both delivery paths run if both are set; the warning only flags it.
		if (ButtonPressedEvent != null && targetObject != null)
		{
			PSLog.LogWarning(this, "Using event delegates and target object at the same time, should avoid this, pick one or the other");
		}

		if (ButtonPressedEvent != null)
		{
			ButtonPressedEvent(this);
		}

		if (targetObject)
		{
			// An empty messageString still counts as non-null, so the string overload is used with
			// "".
			if (messageString != null)
			{
				if (SendSourceObject)
				{
					targetObject.SendMessage(messageName, gameObject, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					targetObject.SendMessage(messageName, messageString, SendMessageOptions.DontRequireReceiver);
				}				
			}
			else
			{
				// This path requires a receiver, unlike the others.
				targetObject.SendMessage(messageName);
			}
		}
	}
    
    protected virtual void ButtonUp(bool isPlayingSound = true, bool isFiringEvent = true) 
	{
		if(isPlayingSound)
		{
	        PlaySound(buttonUpSound);
		}

		if (isFiringEvent && ButtonUpEvent != null)
		{
			ButtonUpEvent(this);
		}
	}

    protected virtual void ButtonDown(bool isPlayingSound = true, bool isFiringEvent = true)
    {
		if(isPlayingSound)
		{
	        PlaySound(buttonDownSound);
		}

		if (isFiringEvent && ButtonDownEvent != null)
		{
			ButtonDownEvent(this);
		}
    }
    
    protected virtual void ButtonDisabled() 
    {
		m_buttonWasPressedDown = false;

        IsAcceptingInput = false;

        PressCanceled();	// - we aren't accepting presses, so cancel any pending press so we don't get into a stuck state
    }

	protected override bool HandlePress()
	{		
		bool isPressed = true;				
		
		// Input is not read while disabled, but the reset to Up at the end still runs.
		if (IsAcceptingInput)
		{
			Vector3 mousePos = Vector3.zero;
			bool hasMouseButton = true;
			// If the input has multi-touch enabled, use fingerId
			if(Input.multiTouchEnabled)
			{
				// A touch that is ending or cancelled is not counted as found, so it reads as a
				// release.
				bool foundTouch = false;
				// Find the correct touch
				for(int i = 0; i < Input.touchCount; ++i)
				{
					Touch touch = Input.GetTouch(i);
					// Found the right finger!
					if(touch.fingerId == fingerId)
					{
						mousePos = touch.position;
						// Touch has ended
						if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
						{
							break;
						}
						foundTouch = true;
					}
				}
				// Didn't find the specific touch we are looking for, so the touch has ended
				if(!foundTouch)
				{
					hasMouseButton = false;
				}
			}
			else
			{
				if(!Input.GetMouseButton(0))
				{
					hasMouseButton = false;
				}
				mousePos = Input.mousePosition;
			}

			RaycastHit hit;
			bool isColliderHit = ColliderHit(mousePos, out hit);

			if (isColliderHit)
			{
				if(!m_buttonWasPressedDown)
				{
					bool isValidTouchCount = true;
					if(Input.multiTouchEnabled)
					{
						// A press starts only with exactly one touch on screen, which blocks
						// presses that begin mid-gesture.
						if(Input.touchCount != 1)
						{
							isValidTouchCount = false;
						}
					}
					// Should be valid
					if(isValidTouchCount)
					{
						if (m_curState != ButtonStateEnum.Down)
						{
							// This might need to be a little delayed
							ChangeState(ButtonStateEnum.Down);
						}
						m_buttonWasPressedDown = true;
					}
				}
			}
			else
			{
				if (m_curState != ButtonStateEnum.Up)
				{
					// This might need to be a little delayed
					ChangeState(ButtonStateEnum.Up);
				}
				
				isPressed = false;
			}

			// Auto-fire runs on every frame the button is held Down.
			if (m_curState == ButtonStateEnum.Down)
			{
				if (ButtonAutoFireEvent != null)
					ButtonAutoFireEvent(this);
			}

			// If any button that has our fingerId is still pressed down, return out early
			if(hasMouseButton)
			{
				// False means the finger or mouse is still down and the press is still in
				// progress.
				return false;
			}

			// This is only here to do the actual call for the Button release events after the touch is done
			if (isPressed)
			{
				if (m_buttonWasPressedDown)
				{
					ChangeState(ButtonStateEnum.Pressed);

					if (gameObject.activeInHierarchy)
					{
						if (IsWaitingBetweenPresses())
						{
							ResetPressWaitTimer();
						}
					}
				}
			}
			else
			{
				m_buttonWasPressedDown = false;
			}
		}
		// Returns to Up after Pressed or Down, so every completed press ends in Up again.
		if (m_curState != ButtonStateEnum.Disabled && m_curState != ButtonStateEnum.Up)
		{
			m_buttonWasPressedDown = false;
			ChangeState(ButtonStateEnum.Up);
		}
		// True means this press has ended, whether released or slid off.
		return true;
	}

	/// <summary>
	/// Used primarily to clear Primary reactions from buttons to make sure we're suring the new button delegates we're replacing with are resetting fresh
	/// </summary>
	public void ClearButtonPressedEvent()
	{
		ButtonPressedEvent = null;
	}

	/// <summary>
	/// Simulates the button press.
	/// </summary>
	public void SimulateButtonPress()
	{
		if (IsAcceptingInput)
		{
			// Still subject to the state change callback and to the input handled flag.
			ChangeState(ButtonStateEnum.Down);
		}
	}

	/// <summary>
	/// Simulates the button release.
	/// </summary>
	public void SimulateButtonRelease()
	{
		if (IsAcceptingInput) 
		{
			if (m_curState == ButtonStateEnum.Down)
			{
				ChangeState(ButtonStateEnum.Pressed);
			}

			// A second check is needed, so after Pressed the button goes straight back to Up in
			// the same call.
			if (m_curState == ButtonStateEnum.Pressed)
			{
				ChangeState(ButtonStateEnum.Up);
			}
		}
	}

	/// <summary>
	/// Updates the widget.
	/// </summary>
	/// <returns><c>true</c>, if widget was updated, <c>false</c> otherwise.</returns>
	public override bool UpdateWidget()
	{
		// Cleared each update so that only this frame's input can suppress events.
		m_inputHandled = false;

		return base.UpdateWidget();
	}

	public override void NotBeingPressed()
	{
		m_inputHandled = true;

		base.NotBeingPressed();
	}

	public void OpenUrl(string urlToOpen)
	{
		Application.OpenURL(urlToOpen);
	}
}
