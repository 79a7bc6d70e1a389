/*
 * Drives the spin button through named states, where each ASpinButtonState decides how presses,
 * amounts and spins behave. Init indexes the states by name and gives each one a back reference.
 * It also places or builds an idle effect, attaches a SpinButton component wired to three named
 * text children, and subscribes to wager-change and spin events. SetSpinButtonState switches the
 * active state and calls Exit and Enter only when the name really changes. SaveSpinButtonState and
 * RestoreSpinButtonState let a state return to an earlier one. SetAmount, DecrementAmount, Spin
 * and presses forward to the current state, so a state must be set before they are used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object=UnityEngine.Object;

using GameEngine2;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public class SpinButtonStrategy : ASpinButtonStrategy
	{
		protected GameObject spinButtonObject;
		protected List<ASpinButtonState> spinButtonStates;
		/// <summary>
		/// Filled by Init from SpinButtonStates. Keys are state names and must be unique, because
		/// Dictionary.Add throws on a duplicate key.
		/// </summary>
		protected Dictionary<string, ASpinButtonState> spinButtonStatesDictionary = new Dictionary<string, ASpinButtonState>();
		protected string currentSpinButtonStateName;
		protected ASpinButtonState currentSpinButtonState;
		protected string savedSpinButtonStateName = string.Empty;
		protected GameObject idleObject;
		protected string idleObjectName = string.Empty;
		/// <summary>
		/// Seconds to wait before building the idle effect when no existing child is found.
		/// </summary>
		protected float idleInstantiationDelay = 4f;
		protected Vector3 idleObjectLocalPosition = new Vector3(-10f, 4f, -15f);
		protected string idleBundleName = "main";
		protected string idlePathName = string.Empty;
		protected string effectPathName = string.Empty;
		protected string persistentEffectPathName = string.Empty;
		protected Vector3 origAmountPosition;
		
		protected Vector3 spinEffectObjectLocalPosition = new Vector3(0f,0f, -15f);
		protected string spinEffectBundleName = "main";
		protected string spinEffectPathName = string.Empty;
		
		protected string clickSoundName = string.Empty;
		
		protected SpinButton spinButtonComponent;
		/// <summary>
		/// Empty until the first SetSpinButtonState call, so the first state set runs Execute but
		/// not Enter.
		/// </summary>
		protected string previousSpinButtonStateName = string.Empty;
		
		public SpinButtonStrategy ()
		{
		}

		public override void Init ()
		{
			// For each Spin Button State, call it's initialization function
			foreach (ASpinButtonState state in SpinButtonStates)
			{
				string stateName = state.StateName;
                SpinButtonStatesDictionary.Add(stateName, state);
				// Each state gets this strategy so that it can call back into Enable, Disable and
				// the state-change methods.
				state.Init(this);
			}
			
			// An idle effect is added only when a path is configured. An existing child named
			// IdleObjectName is reused and moved to IdleObjectLocalPosition; otherwise a new one
			// is built after a delay.
			if (IdlePathName != string.Empty)
			{
				Transform idleTransform= null;
				if (IdleObjectName != string.Empty)
				{
					idleTransform = SpinButtonObject.transform.Find(IdleObjectName);
				}
				
				if (idleTransform != null)
				{
					idleTransform.localPosition = IdleObjectLocalPosition;
					IdleObject = idleTransform.gameObject;
				}
				else
				{
					StartCoroutine(AddIdleEffect());
				}
			}
			
			// These three children must exist: Find returns null for a missing name, and reading
			// .gameObject then throws.
			GameObject typeText = SpinButtonObject.transform.Find("typeText").gameObject;
			GameObject spinText = SpinButtonObject.transform.Find("spinText").gameObject;
			GameObject amountText = SpinButtonObject.transform.Find("amount").gameObject;
			
			SpinButtonComponent = SpinButtonObject.AddComponent<SpinButton>();
			SpinButtonComponent.typeText = typeText.GetComponent<tk2dTextMesh>();
			SpinButtonComponent.spinText = spinText.GetComponent<tk2dTextMesh>();
            SpinButtonComponent.amountText = amountText.GetComponent<tk2dTextMesh>();
			
			// Button presses and DO_SPIN events both lead to SpinButtonPressed, so they behave the
			// same way.
			SpinButtonComponent.ButtonPressedEvent += (btn) => SpinButtonPressed ();
			// Saved so that RestoreTextPosition can undo any movement of the amount text on each
			// state change.
			origAmountPosition = amountText.transform.localPosition;
			
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_WAGER_COMPLETE, Handle_CHANGE_WAGER_COMPLETE);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.DO_SPIN, Handle_DO_SPIN);	
			// Enable uses SpinButtonComponent, so it has to run after the component is added.
			Enable();
		}
		#region Event Handlers

		protected void Handle_CHANGE_WAGER_COMPLETE (object eventData)
		{
			// Anything other than a boxed int leaves the code at -1, so only a non-negative int
			// result refreshes the amount.
			var errorCode = -1;
			if (eventData.GetType() == typeof(int))
			{
				errorCode = (int)eventData;
			}
			
			if (errorCode >= 0)
			{
				SetAmount();
			}
		}

		protected void Handle_DO_SPIN(object eventData)
		{
			SpinButtonPressed();
		}

		#endregion

		public void OnDestroy()
		{
			if (SpinButtonComponent != null)
			{
				SpinButtonComponent.ButtonPressedEvent -= (btn) => SpinButtonPressed ();
			}
			// While the application is quitting, the manager instance is not asked to unregister
			// handlers.
			if (!GE2GameManager.isApplicationQuitting)
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
		}

		public override void SpinButtonPressed ()
		{
			// The click sound is dispatched before the state handles the press, and only when a
			// sound name is configured.
			if (clickSoundName != string.Empty)
			{
				SoundEventData soundEventData = new SoundEventData();
				soundEventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				soundEventData.SoundName = ClickSoundName;
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundEventData);
			}
			CurrentSpinButtonState.HandleButtonPress();
		}

		#region Properties
		
		public override GameObject SpinButtonObject
		{
		    get { return spinButtonObject; }
		    set { spinButtonObject = value; }
		}
		
		public override List<ASpinButtonState> SpinButtonStates
		{
		    get { return spinButtonStates; }
		    set { spinButtonStates = value; }
		}
		
		public override Dictionary<string, ASpinButtonState> SpinButtonStatesDictionary
		{
		    get { return spinButtonStatesDictionary; }
		    set { spinButtonStatesDictionary = value; }
		}
		
		public override ASpinButtonState CurrentSpinButtonState
		{
		    get { return currentSpinButtonState; }
		    set { currentSpinButtonState = value; }
		}
		
		public override string IdleObjectName
		{
		    get { return idleObjectName; }
		    set { idleObjectName = value; }
		}

		public override GameObject IdleObject
		{
		    get { return idleObject; }
		    set { idleObject = value; }
		}

		public override float IdleInstantiationDelay
		{
		    get { return idleInstantiationDelay; }
		    set { idleInstantiationDelay = value; }
		}

		public override Vector3 IdleObjectLocalPosition
		{
		    get { return idleObjectLocalPosition; }
		    set { idleObjectLocalPosition = value; }
		}

		public override string IdleBundleName
		{
		    get { return idleBundleName; }
		    set { idleBundleName = value; }
		}

		public override string IdlePathName
		{
		    get { return idlePathName; }
		    set { idlePathName = value; }
		}

		public override string EffectPathName
		{
		    get { return effectPathName; }
		    set { effectPathName = value; }
		}

		public override string PersistentEffectPathName
		{
		    get { return persistentEffectPathName; }
		    set { persistentEffectPathName = value; }
		}
		
		public Vector3 SpinEffectObjectLocalPosition
		{
		    get { return spinEffectObjectLocalPosition; }
		    set { spinEffectObjectLocalPosition = value; }
		}
		
		public string SpinEffectBundleName
		{
		    get { return spinEffectBundleName; }
		    set { spinEffectBundleName = value; }
		}
		
		public string SpinEffectPathName
		{
		    get { return spinEffectPathName; }
		    set { spinEffectPathName = value; }
		}

		public override string ClickSoundName
		{
		    get { return clickSoundName; }
		    set { clickSoundName = value; }
		}

		public override SpinButton SpinButtonComponent
		{
		    get { return spinButtonComponent; }
		    set { spinButtonComponent = value; }
		}
		
		#endregion

		public override IEnumerator AddIdleEffect()
		{
			// The delay runs before the build starts. The built object is parented to
			// SpinButtonObject at IdleObjectLocalPosition and renamed to IdleObjectName, the same
			// name Init searches for.
			yield return new WaitForSeconds(IdleInstantiationDelay);
			yield return GameObjectUtilities.BuildGameObject(
				IdleBundleName, 
				IdlePathName, 
				returnValue => 
				{
                    if (returnValue != null)
					{
					    IdleObject = returnValue;
                        IdleObject.name = IdleObjectName;
					}
                }, 
				SpinButtonObject, 
				IdleObjectLocalPosition, 
				GameObjectUtilities.LAYER.PLAYER_UI_CAMERA);
		}

		public override void SetSpinButtonState (string[] stateName)
		{

			RestoreTextPosition();
			// Only the first element is used. An unknown name throws from the dictionary lookup
			// after the text position and the stored name have already changed.
			currentSpinButtonStateName = stateName[0];
			CurrentSpinButtonState = SpinButtonStatesDictionary[currentSpinButtonStateName];

			// Going from "A" to "B" calls A.Exit, B.Enter, then B.Execute; setting "B" again calls
			// only B.Execute.
			if (previousSpinButtonStateName != string.Empty && currentSpinButtonStateName != previousSpinButtonStateName)
			{
				ASpinButtonState previousSpinButtonState = SpinButtonStatesDictionary[previousSpinButtonStateName];
				previousSpinButtonState.Exit();
				currentSpinButtonState.Enter();
			}
			
			CurrentSpinButtonState.Execute();
			previousSpinButtonStateName = currentSpinButtonStateName;
		}
		
		protected void RestoreTextPosition()
		{
			SpinButtonComponent.amountText.transform.localPosition = origAmountPosition;
		}
		
		public override void SaveSpinButtonState()
		{
			// Stores only the name; RestoreSpinButtonState applies it again through
			// SetSpinButtonState.
			savedSpinButtonStateName = currentSpinButtonStateName;
		}

		
		public override void RestoreSpinButtonState()
		{
			// Does nothing if no state was ever saved. The saved name is kept, so each later
			// restore returns to the same state.
			if (savedSpinButtonStateName != string.Empty)
			{
				SetSpinButtonState(new String [] {savedSpinButtonStateName});
			}
		}

		public override void SetAmount ()
		{
			CurrentSpinButtonState.SetAmount();
		}
		
		public override void DecrementAmount ()
		{
			CurrentSpinButtonState.DecrementAmount();
		}

		public override void Enable ()
		{
			SpinButtonComponent.SetButtonEnabled(true);
		}
		
		public override void Disable ()
		{
			SpinButtonComponent.SetButtonEnabled(false);
		}

		public override void Spin ()
		{
			CurrentSpinButtonState.Spin();
		}
		
		#region IEnumerator Methods
		
		public IEnumerator PlaySpinEffect()
		{
			// The callback is empty, so the built spin effect is not stored on this strategy.
			yield return GameObjectUtilities.BuildGameObject(
				SpinEffectBundleName, 
				SpinEffectPathName, 
				returnValue => 
				{
				}, 
				SpinButtonObject, 
				SpinEffectObjectLocalPosition, 
				GameObjectUtilities.LAYER.PLAYER_UI_CAMERA);
		}
		
		#endregion

	}
}
