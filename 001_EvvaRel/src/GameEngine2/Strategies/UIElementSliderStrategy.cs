/*
 * Adds a vertical drag gesture to a hideable UI panel. Init sets up a vertical-only Slider, wires
 * its drag callbacks and the button-down callback, and registers for the show, hide, lock and
 * unlock UI control events. A drag beyond 60 units up shows the panel and beyond 60 units down
 * hides it. A press that never crosses either threshold lets ToggleHidden flip the state. Show and
 * Hide play open and close sounds around the base movement. Show then requests a small quick spin
 * when unlocked, and Hide dispatches SLIDER_CLOSED.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    class UIElementSliderStrategy : UIElementHideableStrategy
    {
		/// <summary>
		/// Show stops HideCo, and Hide stops ShowCo, when the handle is not null.
		/// </summary>
		protected Coroutine ShowCo;
        protected Coroutine HideCo;
        protected Slider slider;
		/// <summary>
		/// Set on button down and cleared when a drag crosses a threshold, so ToggleHidden only
		/// acts on a press that never became a slide.
		/// </summary>
		protected bool shouldToggle;

		public UIElementSliderStrategy()
        {
        }

		protected void Handle_SHOW_UI_CONTROLS(object eventData)
		{
			StartCoroutine(Show());
		}
		
		protected void Handle_HIDE_UI_CONTROLS(object eventData)
		{
			StartCoroutine(Hide());
		}
		
		protected void Handle_UNLOCK_UI_CONTROLS(object eventData)
		{
			// The lock flag is cleared before UnLock runs.
			isLocked = false;
			StartCoroutine(UnLock());
		}

		protected void Handle_LOCK_UI_CONTROLS(object eventData)
		{
		   StartCoroutine(Lock());
		}	

		//
		// Properties
		//
		protected GameObject anchorTransform { get; set; }
		public GameObject AnchorTransform
		{
		    get { return anchorTransform; }
		    set { anchorTransform = value; }
		}
		
		protected GameObject uiTransform { get; set; } 
		public GameObject UITransform
		{
		    get { return uiTransform; }
		    set { uiTransform = value; }
		}

		private GameObject aCollider { get; set; } 
		public GameObject Collider
		{
		    get { return aCollider; }
		    set { aCollider = value; }
		}
		
		protected string openSoundName { get; set; } 
		public string OpenSoundName
		{
		    get { return openSoundName; }
		    set { openSoundName = value; }
		}
		
		protected string closeSoundName { get; set; } 
		public string CloseSoundName
		{
		    get { return closeSoundName; }
		    set { closeSoundName = value; }
		}
    	
		protected List<AMessageBarStrategy> messageBarStrategies { get; set; } 
    	public override List<AMessageBarStrategy> MessageBarStrategies
		{
		    get { return messageBarStrategies; }
		    set { messageBarStrategies = value; }
		}

		public override IEnumerator Init()
		{
			// Waits for the base Init to complete before using UIElement.
			yield return StartCoroutine(base.Init());

			slider = UIElement.GetComponent<Slider>();
			if (slider == null)
			{
				slider = UIElement.AddComponent<Slider>();
			}
			slider.verticalEnabled = true;
			slider.horizontalEnabled = false;
			slider.maxStretchY = 40f;
			
			Transform AnchorTransformT = null;
			Transform UITransformT = null;
			Transform ColliderT = null;

			
			// Any transform that is not set is passed to the slider as null.
			if (AnchorTransform != null)
			{
				AnchorTransformT = AnchorTransform.transform;
			}
			if (UITransform != null)
			{
				UITransformT = UITransform.transform;
			}
			if (Collider != null)
			{
				ColliderT = Collider.transform;
			}
			
			
			if (slider != null)
			{
				slider.setTransforms(AnchorTransformT, UITransformT, ColliderT);		 	
				slider.endDragEvent += OnSliderEndDrag;
				slider.draggingEvent += OnSliderDragging;
			}

			if (button != null)
			{
				button.ButtonDownEvent += OnButtonDown;
			}

			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.HIDE_UI_CONTROLS, Handle_HIDE_UI_CONTROLS);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.SHOW_UI_CONTROLS, Handle_SHOW_UI_CONTROLS);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.UNLOCK_UI_CONTROLS, Handle_UNLOCK_UI_CONTROLS);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.LOCK_UI_CONTROLS, Handle_LOCK_UI_CONTROLS);

			
			yield return null;
		}

		public void OnDestroy()
		{
			if (slider != null)
			{
				slider.endDragEvent -= OnSliderEndDrag;
				slider.draggingEvent -= OnSliderDragging;
			}

			if (!GE2GameManager.isApplicationQuitting)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
		}
		
		private void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
		{

		}
		
		private void OnSliderDragging(Slider slider, Vector2 dragOffset)
		{
			 // The thresholds are ±60 in drag offset. A drag of y = 75 shows the panel, y = -75
			 // hides it, and y = 30 does nothing until it crosses. Sliding is turned off and the
			 // drag ended so each gesture fires only once.
			 if (dragOffset.y > 60)
			 {
		     	slider.SetSlideable(false);
                slider.ForceEndDrag();
                StartCoroutine(Show());
				shouldToggle = false;
		   	}
			else if (dragOffset.y < -60)
		    {
		    	slider.SetSlideable(false);
		    	slider.ForceEndDrag();
			    StartCoroutine(Hide());
				shouldToggle = false;
		    }			
		}

		private void OnButtonDown(BaseButton button)
		{
			shouldToggle = true;
		}
		
		
		/// <summary>
		/// Acts only after a press with no threshold drag, and only while unlocked. Showing stops
		/// marketing messages on the first message bar and shows its prompt before the panel moves.
		/// Hiding restarts those messages after the panel has moved. At least one message bar
		/// strategy is required.
		/// </summary>
		public override IEnumerator ToggleHidden()
		{
			if (shouldToggle && !isLocked)
			{
				if (isHidden)
				{
					messageBarStrategies[0].StopCyclingMarketingMessages();
					messageBarStrategies[0].ShowPromptMessage();
				    yield return StartCoroutine(Show());
				}
				else 
				{
			    	yield return StartCoroutine(Hide());
					messageBarStrategies[0].StartCyclingMarketingMessages();
			    }
			}
		}

		public override IEnumerator Show()
		{
			if (HideCo != null)
			{
				StopCoroutine(HideCo);
			}
			
			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			eventData.SoundName = OpenSoundName;
				
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			
			yield return StartCoroutine(base.Show());
			// Sliding comes back after showing even when locked, whereas Hide restores it only
			// when unlocked.
			slider.SetSlideable(true);
			
			if (!isLocked)
			{
				// Asks for a quick spin with the small wager type.
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.QUICK_SPIN_NOW, WagerController.eWagerType.SMALL);
				
			}

			
		}

		public override IEnumerator Hide()
		{
			if (ShowCo != null)
			{
				StopCoroutine(ShowCo);
			}
			
			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			eventData.SoundName = CloseSoundName;
				
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			
			yield return StartCoroutine(base.Hide());
			if (!isLocked)
			{
				slider.SetSlideable(true);
				
			}

			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SLIDER_CLOSED, null);
		}
		
		public override void ForceStartingPosition()
		{
			base.ForceStartingPosition();
		}

		public override IEnumerator Lock()
		{
			// Sliding is disabled at once, and the base Lock enumerator is returned for the caller
			// to run.
			slider.SetSlideable(false);
			return base.Lock();
		}

		public override IEnumerator UnLock()
		{
			// Sliding is enabled at once, and the base UnLock enumerator is returned for the
			// caller to run.
			slider.SetSlideable(true);
			return base.UnLock();
		}
	}
}
