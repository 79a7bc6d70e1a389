/*
 * Abstract base for one state of the spin button. Init hands the state its owning
 * ASpinButtonStrategy. The other abstract members declare the state's entry, exit, execute,
 * amount, button-press and spin hooks. The virtual properties hold what the state shows (text and
 * colour) and where its one-shot and persistent effects are loaded from.
 */
using System.Collections;
using UnityEngine;


namespace GameEngine2.Strategies
{	
	public abstract class ASpinButtonState : AViewStrategy
	{
		/// <summary>
		/// Returns an IEnumerator so the effect can run as a Unity coroutine across several frames.
		/// </summary>
		public abstract IEnumerator AddEffect();
		//-------------------------------------------------------	
		public abstract void Init( ASpinButtonStrategy spinButtonStrategy );
		//-------------------------------------------------------	
		public abstract void Enter();
		//-------------------------------------------------------	
		public abstract void Exit();
		//-------------------------------------------------------	
		public abstract void Execute();
		//-------------------------------------------------------	
		public abstract void SetAmount();
		//-------------------------------------------------------	
		public abstract void DecrementAmount();
		//-------------------------------------------------------	
		public abstract void HandleButtonPress();
		//-------------------------------------------------------	
		public abstract void Spin();
		//-------------------------------------------------------	
		public abstract void SetChangeGameStateEventData( string [] parameters );
		//-------------------------------------------------------	
		public virtual ASpinButtonStrategy SpinButtonStrategy{ get; set; }
		/// <summary>
		/// Name of the state, given as a string, as opposed to the owning strategy held in
		/// SpinButtonStrategy.
		/// </summary>
		public virtual string StateName { get; set; }
		public virtual string SpinText { get; set; }
		public virtual string TypeText { get; set; }
		public virtual string AmountText { get; set; }
		public virtual Color ButtonColor { get; set; }
		/// <summary>
		/// An effect is located by three strings: object name, bundle name and path.
		/// </summary>
		public virtual string EffectObjectName{ get; set; }
		public virtual string EffectBundleName{ get; set; }
		public virtual string EffectPathName{ get; set; }
		/// <summary>
		/// The persistent-effect strings follow the same three-part layout as the effect strings
		/// above.
		/// </summary>
		public virtual string PersistentEffectObjectName{ get; set; }
		public virtual string PersistentEffectBundleName{ get; set; }
		public virtual string PersistentEffectPathName{ get; set; }
		public virtual bool ExplicitSetAmount{ get; set; }
		/// <summary>
		/// Stored as a single string, while SetChangeGameStateEventData receives an array of
		/// strings.
		/// </summary>
		public virtual string ChangeGameStateEventData{ get; set; }
		//-------------------------------------------------------	
		protected ASpinButtonState ()
		{
		}
	}
}
