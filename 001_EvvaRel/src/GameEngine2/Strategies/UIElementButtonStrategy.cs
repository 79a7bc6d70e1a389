/*
 * Makes the UI element a button. Init finds or adds a ScalingButton and subscribes to its press
 * and release events. When unlocked, a press calls the normal handler and plays the select sound;
 * when locked, it calls the locked handler and plays the error sound. Release recolors the button
 * from the lock and enabled state. The two handlers are set through setButtonPressedEvent and
 * setLockedButtonPressedEvent, and IsLocked also shows or hides an optional lock object.
 */
using System.Collections;
using UnityEngine;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public class UIElementButtonStrategy : AUIElementStrategy
	{
		protected BaseButton.ButtonHandlerDelegate buttonHandler;
		protected BaseButton.ButtonHandlerDelegate lockedButtonHandler;
		protected ScalingButton buttonComponent;
		protected GameObject buttonLockObject;
		protected bool isLocked;
		protected string buttonSelectSoundName = string.Empty;
		/// <summary>
		/// By default there is no select sound, and the error sound is "SelectionError".
		/// </summary>
		protected string buttonSelectionErrorSoundName = "SelectionError";

		public UIElementButtonStrategy()
        {
        }
		
		/// <summary>
		/// A ButtonComponent assigned before Init is kept. Init ends by setting IsLocked to false,
		/// which updates the color and the lock object.
		/// </summary>
		public override IEnumerator Init()
		{
			if(ButtonComponent == null)
			{
				// A ScalingButton is added when the element has none, so the events below
				// always have a component to subscribe on.
				if(UIElement.GetComponent<ScalingButton>() == null)
				{
					ButtonComponent = UIElement.AddComponent<ScalingButton>();
				}
				else
				{
					ButtonComponent = UIElement.GetComponent<ScalingButton>();
				}
			}

			ButtonComponent.ButtonPressedEvent += HandlePressedEvent;
			ButtonComponent.ButtonUpEvent += HandleUpEvent;
			IsLocked = false;
			
			yield return null;
		}

		public void OnDestroy()
		{
			// Unsubscribes only when a button component exists, mirroring the subscriptions made
			// in Init.
			if(buttonComponent != null)
			{
				ButtonComponent.ButtonPressedEvent -= HandlePressedEvent;
				ButtonComponent.ButtonUpEvent -= HandleUpEvent;
			}
		}

		public void HandlePressedEvent(BaseButton button)
		{
			// One event object is used for whichever sound plays. An empty sound name skips the
			// SOUND_EVENT dispatch.
			SoundEventData eventData = new SoundEventData();
			if (!IsLocked)
			{
				if(buttonHandler != null)
				{
					buttonHandler(ButtonComponent);
				}
				if (ButtonSelectSoundName != string.Empty)
				{
					eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
					eventData.SoundName = ButtonSelectSoundName;
					GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
				}
			}
			else
			{
				if (lockedButtonHandler != null)
				{
					lockedButtonHandler(ButtonComponent);
				}
				if (ButtonSelectionErrorSoundName != string.Empty)
				{
					eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
					eventData.SoundName = ButtonSelectionErrorSoundName;
					GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
				}
			}
		}

		public void HandleUpEvent(BaseButton button)
		{
			if(ButtonComponent != null)
			{
				// The button is grayed when locked or disabled. While locked,
				// IsHandlingButtonUpColor is turned off.
				ButtonComponent.ColorButtonDeactivated(isLocked || !button.IsEnabled);
				ButtonComponent.IsHandlingButtonUpColor = !isLocked;
			}
		}
		//
		// Properties
		// 
		protected GameObject uiElement { get; set; }
		public override UnityEngine.GameObject UIElement
		{
		    get { return uiElement; }
		    set { uiElement = value; }
		}
		
		public ScalingButton ButtonComponent
		{
		    get { return buttonComponent; }
		    set { buttonComponent = value; }
		}

		public GameObject ButtonLockObject
		{
		    get { return buttonLockObject; }
		    set { buttonLockObject = value; }
		}

		/// <summary>
		/// Each set updates the lock object and the button color at once, even when the value is
		/// unchanged.
		/// </summary>
		public bool IsLocked
		{
		    get { return isLocked; }
		    set
		    {
		    	isLocked = value;
		        if (ButtonLockObject != null)
				{
					ButtonLockObject.SetActive(value);
				}
				if (ButtonComponent != null)
				{
					ButtonComponent.ColorButtonDeactivated(value || !ButtonComponent.IsEnabled);
				}
		       
		    }
		}

		public override string ButtonSelectSoundName
		{
		    get { return buttonSelectSoundName; }
		    set { buttonSelectSoundName = value; }
		}

		public override string ButtonSelectionErrorSoundName
		{
		    get { return buttonSelectionErrorSoundName; }
		    set { buttonSelectionErrorSoundName = value; }
		}


		public void setButtonPressedEvent(BaseButton.ButtonHandlerDelegate handler)
		{
			buttonHandler = handler;
		}

		public void setLockedButtonPressedEvent(BaseButton.ButtonHandlerDelegate handler)
		{
			lockedButtonHandler = handler;
		}
	}
}
