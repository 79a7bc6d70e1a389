using UnityEngine;

// Represents one "button" for the player to choose among (e.g. a "lil' envelope of cash" pick)
// Encapsulates a Unity GameObject, along with a BaseButton (and the slot symbol, if it exists) as a child in the hierarchy.
namespace GameEngine2.Strategies
{
	/// <summary>
	/// One pick the player can choose, wrapping its GameObject, the BaseButton added to it at Init,
	/// and the slot symbol shown when it is revealed.
	/// </summary>
	public class PickButtonStrategy : APickButtonStrategy
	{
		private BaseButton.ButtonHandlerDelegate buttonPressedCallback;

		protected GameObject buttonObject;
		protected BaseButton buttonComponent;
		protected ASlotSymbolStrategy slotSymbol;

		public PickButtonStrategy()
		{
		}
		
		/// <summary>
		/// ButtonObject must be set before this runs, since the BaseButton is added to it here;
		/// calling Init twice adds a second button and a second handler.
		/// </summary>
		public override void Init(BaseButton.ButtonHandlerDelegate buttonPressedHandler)
		{
			this.buttonPressedCallback = buttonPressedHandler;
			
			this.ButtonComponent = ButtonObject.AddComponent<BaseButton>();
			Disable();

			ButtonComponent.ButtonPressedEvent += this.buttonPressedCallback;
			Enable();
			
			if (this.SlotSymbol != null)
			{
				this.SlotSymbol.Init();
			}
		}

		/// <summary>
		/// Assumes Init has run; otherwise ButtonComponent is null and this throws.
		/// </summary>
		public void OnDestroy()
		{
			ButtonComponent.ButtonPressedEvent -= this.buttonPressedCallback;
		}

		public override GameObject ButtonObject
		{
			get{return buttonObject;}
			set{buttonObject = value;}
		}
		
		public override BaseButton ButtonComponent
		{
			get{return buttonComponent;}
			set{buttonComponent = value;}
		}
		
		public override ASlotSymbolStrategy SlotSymbol 
		{
			get{return slotSymbol;}
			set{slotSymbol = value;}
		}
		
		public override void Enable()
		{
			ButtonComponent.SetButtonEnabled(true);
		}
		
		public override void Disable()
		{
			ButtonComponent.SetButtonEnabled(false);
		}

		/// <summary>
		/// A button counts as picked once its slot symbol shows any symbol name; Clear on the
		/// symbol is what makes it unpicked again.
		/// </summary>
		public override bool Picked
		{
			get
			{
				if (this.SlotSymbol != null && this.SlotSymbol.CurrentSymbolName != string.Empty)
				{
					return true;
				}
				
				return false;
			}
		}
	}
}
