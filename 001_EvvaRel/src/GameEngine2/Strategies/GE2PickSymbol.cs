/*
 * Drives one selectable symbol in a pick game. Init adds a BaseButton to the button object, or to
 * the symbol object when no button object is set, and points it at a camera for raycast hits.
 * Presses then flow through OnPickButtonPressed to the registered GE2PickSymbolSelected handlers.
 * SetValue stores the awarded pick values and writes display text into the tk2dTextMesh taken from
 * the win text object, which ShowValue toggles. The reveal and recovery coroutines send sound
 * events through the game manager and play named animations on the animation controller strategy.
 * Init must run before Enable or ShowSymbol, which use the button without a null check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.Strategies;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using GameEngine2;
using System.Diagnostics;

namespace GameEngine2.Strategies {
	public class GE2PickSymbol : AGE2PickSymbol, IGE2PickSymbol {

		protected bool debugOutput = false;

		/// <summary>
		/// Slot index of this symbol; it is passed to selection handlers so they can tell which
		/// symbol was picked.
		/// </summary>
		protected int displayPosition;

		/// <summary>
		/// Multicast delegate built up by RegisterPickSymbolHandler and invoked on each button
		/// press.
		/// </summary>
		protected GE2PickSymbolSelected onPickSymbolSelected;

		protected GameObject pickSymbolObject;

		protected GameObject pickSymbolButtonObject;

		protected GameObject cameraObject;

		/// <summary>
		/// Depth copied onto the button in Init so its raycast reaches this symbol.
		/// </summary>
		protected float raycastDepth;

		protected GameObject winTextObject;

		protected tk2dTextMesh winTextMesh;

	    /// <summary>
	    /// Values from the last SetValue call; never null after SetValue, because a null argument
	    /// becomes an empty list. RevealSelected reads it to choose the collect sound.
	    /// </summary>
	    protected List<PickValue> pickValues;

		protected BaseButton buttonComponent;

		/// <summary>
		/// When true, chip awards are shown through NumberFormatter's short format instead of the
		/// raw value text.
		/// </summary>
		protected bool concatValueDisplay;

		protected bool punctuateOnConcat;

	    public bool DebugOutput {
	        get { return (debugOutput); } 
	        set { debugOutput = value; }
	    }
	
	    public override int DisplayPosition {
	        get { return (displayPosition); }
	        set { displayPosition = value; }
    	}

	    public virtual GE2PickSymbolSelected OnPickSymbolSelected {
	        get { return (onPickSymbolSelected); }
	        set { onPickSymbolSelected = value; }
    	}

	    public override GameObject PickSymbolObject {
	        get { return (pickSymbolObject); }
	        set { pickSymbolObject = value; }
    	}

        public override GameObject PickSymbolButtonObject {
	        get { return (pickSymbolButtonObject); }
	        set { pickSymbolButtonObject = value; }
	    }

	    public virtual GameObject CameraObject {
	        get { return (cameraObject); }
	        set { cameraObject = value; }
    	}

	    public virtual float RayCastDepth {
	        get { return (raycastDepth); }
	        set { raycastDepth = value; }
    	}

        public override GameObject WinTextObject {
            get { return winTextObject; }
            set { winTextObject = value; }
        }

        protected tk2dTextMesh WinTextMesh {
            get { return winTextMesh; }
            set { ; winTextMesh = value; }
        }

        public AAnimationControllerStrategy AnimationControllerStrategy { get; set; }

        public string AnimationNameRevealSelected { get; set; }

        public string AnimationNameAnticipationSelected { get; set; }

        public string AnimationNameRevealNotSelected { get; set; }

        public string AnimationNameRecoverSelected { get; set; }

        public string AnimationNameRecoverNotSelected { get; set; }

        public string AudioNameRevealSelected { get; set; }

        public string AudioNameAnticipationSelected { get; set; }

        public string AudioNameRevealNotSelected { get; set; }

        public string AudioNameRevealCollect { get; set; }

        public string FormatStringMinK { get; set; }

        public string FormatStringMinM { get; set; }

	    public virtual BaseButton ButtonComponent {
	        get { return (buttonComponent); }
	        set { buttonComponent = value; }
    	}

	    public virtual bool ConcatValueDisplay {
	        get { return (concatValueDisplay); }
	        set { concatValueDisplay = value; }
    	}

	    public virtual bool PunctuateOnConcat {
	        get { return (punctuateOnConcat); }
	        set { punctuateOnConcat = value; }
    	}

    /// <summary>
    /// Detaches the handler so the button no longer calls into this destroyed symbol.
    /// </summary>
    public void OnDestroy() {
        if (ButtonComponent != null) {
            ButtonComponent.ButtonPressedEvent -= OnPickButtonPressed;
            ButtonComponent.ClearButtonPressedEvent();
        }
    }

	#region IGE2PickSymbol

	    /// <summary>
	    /// Sets both the button's enabled state and its input flag, so a disabled symbol neither
	    /// looks active nor reacts to presses.
	    /// </summary>
	    public virtual void Enable(bool enable) {
	        if (DebugOutput) {
	            Trace.TraceInformation("GE2PickSymbol.Enable (" + enable + "): " + this.gameObject.name);
	        }
	        ButtonComponent.SetButtonEnabled(enable);
        	ButtonComponent.IsAcceptingInput = enable;
	    }

    	/// <summary>
    	/// Caches the text mesh and wires the button. Only when the target object has no BaseButton
    	/// yet does Init add one, store it in ButtonComponent and subscribe the press handler.
    	/// </summary>
    	public virtual void Init() {
	        if (DebugOutput) {
	            Trace.TraceInformation("GE2PickSymbol.Init: " + this.gameObject.name);
	        }
	        if (WinTextObject != null) {
                WinTextMesh = WinTextObject.GetComponent<tk2dTextMesh>();
	        }
	        if (PickSymbolButtonObject != null) {
                if (PickSymbolButtonObject.GetComponent<BaseButton>() == null) {
	                ButtonComponent = PickSymbolButtonObject.AddComponent<BaseButton>();
		            // Removing the handler and clearing the event before adding it leaves exactly
		            // one subscription on the new button.
		            ButtonComponent.ButtonPressedEvent -= OnPickButtonPressed;
		            ButtonComponent.ClearButtonPressedEvent();
		            ButtonComponent.ButtonPressedEvent += OnPickButtonPressed;
	            }
	        }
	        else if (PickSymbolObject != null) {
                if (PickSymbolObject.GetComponent<BaseButton>() == null) {
	                ButtonComponent = PickSymbolObject.AddComponent<BaseButton>();
		            ButtonComponent.ButtonPressedEvent -= OnPickButtonPressed;
		            ButtonComponent.ClearButtonPressedEvent();
		            ButtonComponent.ButtonPressedEvent += OnPickButtonPressed;
	            }
	        }
	        // The camera is assigned only if the camera object actually carries a Camera
	        // component.
	        if (ButtonComponent != null && CameraObject != null && CameraObject.GetComponent<Camera>() != null) {
		        ButtonComponent.viewCamera = CameraObject.GetComponent<Camera>();
		        ButtonComponent.RayCastDepth = RayCastDepth;
	        }
    	}

        public virtual void Reset() {
        }

    	/// <summary>
    	/// Builds the display text from the pick values. Each value overwrites displayValue in
    	/// turn, so the last one wins. For example, [chips 5000, alternate "x"] shows "x". Chip
    	/// awards use their number and other award types use their Alternate text. An empty array
    	/// leaves the text empty, and a null array also resets the stored list.
    	/// </summary>
    	public virtual void SetValue(PickValue[] pickValues) {
            string displayValue = string.Empty;
	        if (pickValues != null) {
	            this.pickValues = new List<PickValue>(pickValues);
	            foreach (PickValue value in pickValues) {
		            if (value.AwardType == PickAwardType.Chips) {
		                if (ConcatValueDisplay) {
                            // Thresholds come from the format string properties when set,
                            // otherwise 10000 and 1000000; Convert.ToInt32 throws on non-numeric
                            // text.
                            long minK = (FormatStringMinK != null && FormatStringMinK.Length > 0) ? Convert.ToInt32(FormatStringMinK) : 10000;
                            long minM = (FormatStringMinM != null && FormatStringMinM.Length > 0) ? Convert.ToInt32(FormatStringMinM) : 1000000;
			                bool punctuate = false;
			                if (PunctuateOnConcat) {
			                    punctuate = (value.Value.Value >= minK) ? true : false;
			                }
			                displayValue = NumberFormatter.FormatNumber(value.Value.Value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
		                }
		                else {
		                    displayValue = value.Value.ToString();
		                }
			        }
		            else {
			            displayValue = value.Alternate;
			        }
		            if (DebugOutput) {
	                    Trace.TraceInformation("GE2PickSymbol.SetValue (" + this.gameObject.name + "): " + displayValue);
		            }
	            }
	        }
	        else {
                this.pickValues = new List<PickValue>();
	        }
	        // The text is written even when empty, which clears any value from an earlier round.
	        if (WinTextMesh != null) {
                WinTextMesh.SetText(displayValue);
	        }
	    }
	
    	public virtual void ShowSymbol(bool show) {
	        if (DebugOutput) {
	            Trace.TraceInformation("GE2PickSymbol.ShowSymbol: " + this.gameObject.name);
	        }
	        // Activates or deactivates the whole button object, which hides the symbol and stops
	        // its input together.
	        ButtonComponent.gameObject.SetActive(show);
	    }
	
    	public virtual void ShowValue(bool show) {
	        if (WinTextObject != null) {
                WinTextObject.SetActive(show);
	        }
	    }
	
    	/// <summary>
    	/// Removing before adding keeps a handler from being subscribed twice, so a repeated
    	/// registration still fires only once per press.
    	/// </summary>
    	public virtual void RegisterPickSymbolHandler(GE2PickSymbolSelected onPickSymbolSelected) {
	        if (DebugOutput) {
	            Trace.TraceInformation("GE2PickSymbol.RegisterPickSymbolHandler: " + this.gameObject.name);
	        }
	        OnPickSymbolSelected -= onPickSymbolSelected;
	        OnPickSymbolSelected += onPickSymbolSelected;
	    }
	
    	public virtual void UnregisterPickSymbolHandler(GE2PickSymbolSelected onPickSymbolSelected) {
	        if (DebugOutput) {
	            Trace.TraceInformation("GE2PickSymbol.UnregisterPickSymbolHandler: " + this.gameObject.name);
	        }
	        OnPickSymbolSelected -= onPickSymbolSelected;
	    }

	#endregion

	/// <summary>
	/// Plays the reveal for the picked symbol, switching to the collect sound if any stored value
	/// is a Collect award.
	/// </summary>
	public override IEnumerator RevealSelected() {
        if (DebugOutput) {
            Trace.TraceInformation("GE2PickSymbol.RevealSelected: " + gameObject.name);
	    }
	    string soundName = AudioNameRevealSelected;
	    if (pickValues != null) {
	        if (pickValues.Exists(x => x.AwardType == PickAwardType.Collect)) {
	            soundName = AudioNameRevealCollect;
	        }
	    }
        // The sound event goes out only when AudioNameRevealSelected is non-empty.
        if (AudioNameRevealSelected != null && AudioNameRevealSelected.Length > 0) {
            SoundEventData eventData = new SoundEventData();
            eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                eventData.SoundName = soundName;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
        }
        if (AnimationControllerStrategy != null) {
            // Waits for the reveal animation to finish before this coroutine ends, so callers can
            // sequence reveals.
            yield return StartCoroutine(AnimationControllerStrategy.Play(new string[] { AnimationNameRevealSelected }));
        }
        yield return null;
	}

		/// <summary>
		/// Reveal for a symbol that was not picked; the animation enumerator is yielded directly as
		/// a nested coroutine.
		/// </summary>
		public override IEnumerator RevealNotSelected() {
	    if (DebugOutput) {
            Trace.TraceInformation("GE2PickSymbol.RevealNotSelected: " + gameObject.name);
        }
        if (AudioNameRevealNotSelected != null && AudioNameRevealNotSelected.Length > 0) {
            SoundEventData eventData = new SoundEventData();
            eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
            eventData.SoundName = AudioNameRevealNotSelected;
            GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
        }
        if (AnimationControllerStrategy != null) {
            yield return AnimationControllerStrategy.Play(new string[] { AnimationNameRevealNotSelected });
        }
        yield return null;
	}

		/// <summary>
		/// Replays the picked state without sound, for restoring a round already in progress.
		/// </summary>
		public override IEnumerator RecoveryRevealSelected() {
	    if (DebugOutput) {
            Trace.TraceInformation("GE2PickSymbol.RecoveryRevealSelected: " + gameObject.name);
	    }
        if (AnimationControllerStrategy != null) {
            yield return StartCoroutine(AnimationControllerStrategy.Play(new string[] { AnimationNameRecoverSelected }));
        }
        yield return null;
		}

		/// <summary>
		/// Restores the not-picked state the same way, also without sound.
		/// </summary>
		public override IEnumerator RecoveryRevealNotSelected() {
	    if (DebugOutput) {
            Trace.TraceInformation("GE2PickSymbol.RecoveryRevealNotSelected: " + gameObject.name);
	    }
        if (AnimationControllerStrategy != null) {
            yield return StartCoroutine(AnimationControllerStrategy.Play(new string[] { AnimationNameRecoverNotSelected }));
        }
        yield return null;
		}

		/// <summary>
		/// Starts the anticipation animation without waiting for it, so the caller continues right
		/// away while it plays.
		/// </summary>
		public override void RevealSymbolAnticipation() {
            if (AudioNameAnticipationSelected != null && AudioNameAnticipationSelected.Length > 0) {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                eventData.SoundName = AudioNameAnticipationSelected;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
            }
            if (AnimationControllerStrategy != null && AnimationNameAnticipationSelected != string.Empty) {
                StartCoroutine(AnimationControllerStrategy.Play(new string[] { AnimationNameAnticipationSelected }));
            }
        }

	#region Handlers

		/// <summary>
		/// Reports this symbol's own name, tag and display position, not the button's, so handlers
		/// identify the symbol whichever object holds the button.
		/// </summary>
		protected virtual void OnPickButtonPressed(BaseButton button) {
	        if (DebugOutput) {
	            Trace.TraceInformation("GE2PickSymbol.OnPickButtonPressed: " + button.name);
	        }
	        if (OnPickSymbolSelected != null) {
		        OnPickSymbolSelected(this.name, this.tag, DisplayPosition);
	        }
    	}

	#endregion

	}
}
