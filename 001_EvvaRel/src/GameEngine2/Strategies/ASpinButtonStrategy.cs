/*
 * Abstract owner of the spin button. It keeps the button GameObject, its states, both as a list
 * and as a string-keyed dictionary, and the currently active state. Its abstract methods cover
 * enabling and disabling the button, switching, saving and restoring the state, handling a press,
 * and amount and spin calls that match those on ASpinButtonState. The idle-effect properties
 * describe an object that AddIdleEffect can place after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace GameEngine2.Strategies
{
	public abstract class ASpinButtonStrategy : AViewStrategy
	{
		/// <summary>
		/// Declared separately from the state's Init, which receives this strategy as its owner.
		/// </summary>
		public abstract void Init();
		//-------------------------------------------------------	
	
		public abstract IEnumerator AddIdleEffect();
		//-------------------------------------------------------	

		public abstract void SpinButtonPressed();
		//-------------------------------------------------------	

		public abstract void SetSpinButtonState(string[] stateName);
		//-------------------------------------------------------	

		public abstract void SaveSpinButtonState();
		//-------------------------------------------------------	

		public abstract void RestoreSpinButtonState ();
		//-------------------------------------------------------	

		public abstract void SetAmount();
		//-------------------------------------------------------	

		public abstract void DecrementAmount(); 
		//-------------------------------------------------------	

		public abstract void Enable();
		//-------------------------------------------------------	

		public abstract void Disable();
		//-------------------------------------------------------	

		public abstract void Spin();
		
		//-------------------------------------------------------	
		public virtual GameObject SpinButtonObject {get; set;}
		/// <summary>
		/// Holds the same kind of states as SpinButtonStatesDictionary, but the dictionary lets a
		/// state be looked up by a string key.
		/// </summary>
		public virtual List<ASpinButtonState> SpinButtonStates {get; set;}
		public virtual Dictionary<string, ASpinButtonState> SpinButtonStatesDictionary {get; set;}
		/// <summary>
		/// The state the button is currently in.
		/// </summary>
		public virtual ASpinButtonState CurrentSpinButtonState {get; set;}
		public virtual string IdleObjectName {get; set;}
		public virtual GameObject IdleObject {get; set;}
		/// <summary>
		/// Position of the idle effect relative to its parent, since it is a local position.
		/// </summary>
		public virtual Vector3 IdleObjectLocalPosition {get; set;}
		/// <summary>
		/// Stored as a float, with no unit given here.
		/// </summary>
		public virtual float IdleInstantiationDelay {get; set;}		
		public virtual string IdleBundleName {get; set;}		
		public virtual string IdlePathName {get; set;}
		public virtual string EffectPathName{ get; set; }
		public virtual string PersistentEffectPathName{ get; set; }

		//bet button component, or lobby button component
		public virtual SpinButton SpinButtonComponent {get; set;}		

		/// <summary>
		/// Stored as a name string, not a clip reference.
		/// </summary>
		public virtual string ClickSoundName { get; set; }
		
	
		//-------------------------------------------------------	
		protected ASpinButtonStrategy ()
		{
		}
	}
}
