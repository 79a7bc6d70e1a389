/*
 * Cross-promotion dialog that, in Awake, finds its renderers, title text and URL button under
 * bodyTransform by child name and exposes them as sprite and text properties. A press on the URL
 * button is sent to the controller's ExecuteButtonAction. Init stores the controller and finds
 * "Body" if bodyTransform is still null, but it does not repeat the child lookups, so those need
 * bodyTransform to be set before Awake runs. Show registers the GameObject with the controller's
 * dialog list, while Build, Refresh and Hide do nothing and return an empty string.
 */
using UnityEngine;
using DorveRo.Promo.ObjectAdapters;
using DorveRo.Promo.Controllers;
using System;

namespace DorveRo.Promo.Components
{
	/// <summary>
	/// Cross promo dialog.
	/// </summary>
	public class CrossPromoDialog : PromoDialogObject<CrossPromoController>, IPromoObject
	{
		private CrossPromoController _controller 			= null;
		private SpriteRenderer _background 					= null;
		private SpriteRenderer _character 					= null;
		private SpriteRenderer _button 						= null;
		private tk2dTextMesh _dialogTitle 					= null;
		private ScalingButton _scalingButton				= null;
		
	
		public CrossPromoDialog()
			:base()
		{
		}

		/// <summary>
		/// Gets or sets the background.
		/// </summary>
		/// <value>The background.</value>
		public Sprite Background 
		{ 
			// Like Character, Button and DialogTitle, this reads the field set in Awake directly,
			// so it requires the named child to have been found there.
			get
			{
				return _background.sprite;
			}
			set
			{
				_background.sprite = value;
			} 
		}
		
		/// <summary>
		/// Gets or sets the character.
		/// </summary>
		/// <value>The character.</value>
		public Sprite Character 
		{ 
			get
			{
				return _character.sprite;
			}
			set
			{
				_character.sprite = value;
			} 
		}

		/// <summary>
		/// Gets or sets the button.
		/// </summary>
		/// <value>The button.</value>
		public Sprite Button 
		{ 
			get
			{
				return _button.sprite;
			}
			set
			{
				_button.sprite = value;
			} 
		}

		/// <summary>
		/// Gets or sets the dialog title.
		/// </summary>
		/// <value>The dialog title.</value>
		public string DialogTitle 
		{ 
			get
			{
				return _dialogTitle.text;
			}
			set
			{
				_dialogTitle.text = value;
			} 
		}
		
		/// <summary>
		/// Null when Awake found no URL button; it is read-only and is set only in Awake.
		/// </summary>
		public ScalingButton URLButton 
		{ 
			get
			{
				return _scalingButton;
			}
		}

		protected override void Awake ()
		{
			base.Awake ();

			// Without a body transform at this point, none of the fields are bound and the sprite
			// and title properties cannot be used.
			if (bodyTransform != null)
			{
				// The character artwork is taken from the child named "Sprite".
				GameObject temp = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "Sprite");
				_character = temp != null? temp.GetComponent<SpriteRenderer>():null;

				GameObject temp2 = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "urlButton");
				// When "urlButton" is found by name its press handler is attached here; otherwise
				// the fallback search below attaches one.
				if(temp2 != null)
				{
					_button = temp2 != null? temp2.GetComponent<SpriteRenderer>():null;
					_scalingButton = temp2.GetComponent<ScalingButton>();
					if(_scalingButton != null)
					{
						_scalingButton.ButtonPressedEvent += delegate(BaseButton button) {
							ExecuteButton(button);
						};
					}
				}
				else
				{
					// The fallback compares each ScalingButton descendant's name in lower case, so
					// "URLButton" also matches. Every match gets a press handler and overwrites
					// both fields, which means the last match is the one the properties expose.
					foreach(ScalingButton buttonOptions in bodyTransform.gameObject.GetComponentsInChildren<ScalingButton>())
					{
						if(buttonOptions.name.ToLower() ==  ("urlbutton"))
						{
							this._scalingButton = buttonOptions;
							System.Diagnostics.Trace.TraceInformation("BUTTON FOUND AND SET ? {0}", (this._scalingButton != null));
							buttonOptions.ButtonPressedEvent += delegate(BaseButton button) {
								ExecuteButton(button);
							};
							
							this._button = buttonOptions.gameObject.GetComponent<SpriteRenderer>();
							System.Diagnostics.Trace.TraceInformation("SpriteRenderer also set");
						}
					}
				}

				// The background comes from "NP-background" and the title from "DialogTitle";
				// either field stays null if its child or component is missing.
				temp = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-background");
				_background = temp != null? temp.GetComponent<SpriteRenderer>():null;
				
				temp = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "DialogTitle");
				_dialogTitle = temp != null? temp.GetComponent<tk2dTextMesh>():null;
			}
		}

		protected override void Start ()
		{
			base.Start ();
		}

		/// <summary>
		/// The controller is set only here, so button presses before Init are ignored by
		/// ExecuteButton.
		/// </summary>
		public override void Init (CrossPromoController controller)
		{
			_controller = controller; 

			if(bodyTransform == null)
			{
				bodyTransform = GameObjectUtils.FindChildRecursive(this.gameObject, "Body").transform;
			}
		}
		
		public override bool TestableObject()
		{
			return false;
		}
		
#region implemented abstract members of PromoDialogObject

		public override string Build ()
		{
			return string.Empty;
		}
		
		public override string Refresh ()
		{
			return string.Empty;
		}
		
		public override string Hide ()
		{
			return string.Empty;
		}
		
		public override string Show ()
		{
			// The dialog is added with no tag, and the empty string is the result for every
			// lifecycle call.
			_controller.Dialogs.AddDialog(this.gameObject, DialogManager.DialogTagEnum.None);
			return string.Empty;
		}

		/// <summary>
		/// The pressed button is not inspected; every bound press runs the same controller action.
		/// </summary>
		private void ExecuteButton(BaseButton button)
		{
			if(_controller!= null)
			{
				_controller.ExecuteButtonAction();
			}
		}
		
		public override string Release ()
		{
			// OnDestroy only drops the auto-dismiss subscription, so releasing leaves the
			// GameObject in place.
			OnDestroy();
			return string.Empty;
		}
		
#endregion
		
#region implemented abstract members of ObjectAdapter
		
		protected override DorveRo.Promo.Controllers.IPromoController GetController ()
		{
			return _controller;
		}

		/// <summary>
		/// The base OnDestroy is not called, and Release calls this same method.
		/// </summary>
		protected override void OnDestroy()
		{
			EventManager.AutoDismissDialog -= AutoDismissDialog;
		}

#endregion
	}
}
