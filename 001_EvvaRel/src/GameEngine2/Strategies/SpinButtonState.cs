/*
 * Base spin button state holding configurable labels, colour, text position and effect prefab
 * settings. Execute applies the colour and labels to the strategy's button component, fills the
 * amount from AmountText unless ExplicitSetAmount is set, starts AddEffect and places the spin
 * text. AddPressedEffect keeps the effect child under the button object in line with this state's
 * EffectPathName. It records the path on the strategy, so a state with the same path leaves the
 * existing child in place. HandleButtonPress clones this state's loaded effect as a visible
 * "EffectInstance". Enter, Exit, DecrementAmount and Spin do nothing here, so subclasses override
 * only what they use.
 */
using UnityEngine;
using GameEngine2;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public class SpinButtonState : ASpinButtonState
	{
		protected ASpinButtonStrategy			spinButtonStrategy;
		protected GameObject 					effectObject;
		protected GameObject 					persistentEffectObject;
		/// <summary>
		/// When true, Execute skips SetAmount and leaves the amount to a separate call.
		/// </summary>
		protected bool							explicitSetAmount;
		protected string						stateName = "spin";
		protected string 						spinText = string.Empty;
		protected string						typeText = string.Empty;
		protected string 						amountText = string.Empty;
		
		protected Color 						buttonColor = new Color(0.494117647f, 1f, 0.0f);
		protected string 						effectObjectName = "EffectObject";
		protected string						persistentEffectObjectName = "PersistentEffectObject";
		protected string						effectBundleName = "main";
		protected string						effectPathName = string.Empty;
		protected string						persistentEffectBundleName = "main";
		protected string						persistentEffectPathName = string.Empty;
		/// <summary>
		/// Read through the virtual SpinTextPosition, so a subclass can supply its own position.
		/// </summary>
		protected Vector3 spinTextPosition = new Vector3(-8, 20, -2);

		public SpinButtonState()
		{
		}

		public override void Init(ASpinButtonStrategy spinButtonStrategy)
		{
			this.SpinButtonStrategy = spinButtonStrategy;
		}

		public override ASpinButtonStrategy SpinButtonStrategy
		{
			get { return spinButtonStrategy; }
			set { spinButtonStrategy = value; }
		}
		
		public override string StateName
		{
			get { return stateName; }
			set { stateName = value; }
		}

		public override string SpinText
		{
			get { return spinText; }
			set { spinText = value; }
		}

		public override string TypeText
		{
			get { return typeText; }
			set { typeText = value; }
		}
		
		public override string AmountText
		{
			get { return amountText; }
			set { amountText = value; }
		}

		public override Color ButtonColor
		{
			get { return buttonColor; }
			set { buttonColor = value; }
		}

		public override string EffectObjectName 
		{
			get{ return effectObjectName;}
			set{ effectObjectName = value;} 
		}

		public override string PersistentEffectObjectName 
		{
			get{ return persistentEffectObjectName;}
			set{ persistentEffectObjectName = value;} 
		}
		
		public override string EffectBundleName 
		{
			get{ return effectBundleName;}
			set{ effectBundleName = value;} 
		}

		public override string EffectPathName 
		{
			get{ return effectPathName;}
			set{ effectPathName = value;} 
		}

		public override string PersistentEffectBundleName 
		{
			get{ return persistentEffectBundleName;}
			set{ persistentEffectBundleName = value;} 
		}

		public override string PersistentEffectPathName 
		{
			get{ return persistentEffectPathName;}
			set{ persistentEffectPathName = value;} 
		}


		public override bool ExplicitSetAmount
		{
			get { return explicitSetAmount; }
			set { explicitSetAmount = value; }
		}
        public virtual Vector3 SpinTextPosition
        {
            get { return spinTextPosition;}
            set { spinTextPosition = value;}
        }

		public override void Execute()
		{
			this.SpinButtonStrategy.SpinButtonComponent.SetDefaultColor(ButtonColor);
			this.SpinButtonStrategy.SpinButtonComponent.SetSpinText(SpinText);
			this.SpinButtonStrategy.SpinButtonComponent.SetTypeText(TypeText);
			
			if(!ExplicitSetAmount)
				SetAmount();
			
			StartCoroutine(AddEffect());
			this.SpinButtonStrategy.SpinButtonComponent.spinText.gameObject.transform.localPosition = SpinTextPosition;
		}

		public override void Enter()
		{

		}

		public override void Exit()
		{

		}

		public override void SetAmount()
		{
			this.SpinButtonStrategy.SpinButtonComponent.SetAmount(AmountText);
		}
		
		public override IEnumerator AddEffect()
		{
			// The pressed effect is loaded first, then the persistent one, which does nothing in
			// this class.
			yield return StartCoroutine(AddPressedEffect());
			yield return StartCoroutine(AddPersistentEffect());
			yield return null;
		}

		protected IEnumerator AddPressedEffect()
		{
			// The old child is removed when this state has no effect path or a different path from
			// the one the strategy recorded. With the same path the existing child is kept and
			// nothing is rebuilt.
			if(this.EffectPathName == string.Empty || this.EffectPathName != this.SpinButtonStrategy.EffectPathName)
			{
				Transform oldEffectTransform = null;
				GameObject oldEffectObject = null;
				oldEffectTransform = this.SpinButtonStrategy.SpinButtonObject.transform.FindChild(EffectObjectName);
				if(oldEffectTransform != null)
					oldEffectObject = oldEffectTransform.gameObject;
				if(oldEffectObject != null)
					Object.Destroy(oldEffectObject);
				// Clearing the recorded path makes the next block build this state's prefab.
				SpinButtonStrategy.EffectPathName = string.Empty;
				effectObject = null;
			}
			
			// Example: the strategy records "A" and this state has "B". The first block destroys
			// A's child and clears the record, then this block builds B and records "B". A state
			// with an empty path only removes the effect.
			if(EffectBundleName != string.Empty && EffectPathName != string.Empty && EffectPathName != this.SpinButtonStrategy.EffectPathName)
			{
				yield return GameObjectUtilities.BuildGameObject( EffectBundleName, 
				                          EffectPathName, 
				                          returnValue =>
				                          {
											if(returnValue != null)
											{
												effectObject = returnValue;
												effectObject.gameObject.name = EffectObjectName;
												// Created inactive under the button object.
												// HandleButtonPress uses it as a template.
												effectObject.SetActive(false);
											}
				                          },
				                          this.SpinButtonStrategy.SpinButtonObject,
				                          Vector3.zero,
				                          GameObjectUtilities.LAYER.UI);
				
				SpinButtonStrategy.EffectPathName = EffectPathName;
			}

			yield return null;
		}

		protected IEnumerator AddPersistentEffect()
		{
			yield break;
		}

		public override void DecrementAmount()
		{

		}
		
		public override void HandleButtonPress()
		{
			if(effectObject != null)
			{
				effectObject.SetActive(true);
				// The template is activated just long enough for the clone to start active, then
				// deactivated again. The clone sits next to it as a sibling at the same local
				// position.
				GameObject gameObj = GameObject.Instantiate(effectObject);
				gameObj.name = "EffectInstance";
				gameObj.transform.parent = effectObject.transform.parent;
				gameObj.transform.localPosition = effectObject.transform.localPosition;
				effectObject.SetActive(false);
			}
		}

		public override void Spin()
		{

		}

		/// <summary>
		/// Replaces the event data with the first parameter. An empty array leaves it unchanged.
		/// </summary>
		public override void SetChangeGameStateEventData(string[] parameters)
		{
			if (parameters.Length > 0)
			ChangeGameStateEventData = parameters[0];
		}
	}
}
