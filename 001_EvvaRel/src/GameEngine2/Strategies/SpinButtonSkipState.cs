/*
 * Spin button state used as a skip control, which acts only while the model's "TotalPayout" is
 * positive. In that case Execute shows SpinText with empty type and amount text, starts the
 * effects, enables the strategy and moves the text to the skip position. With no payout it changes
 * nothing. A press plays the pressed effect, asks the strategy to restore its spin button state
 * and dispatches RETRIEVE_OUTCOME with ChangeGameStateEventData, which is "OnSkip" by default. The
 * state also keeps a trigger name that falls back to DefaultTriggerName.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class SpinButtonSkipState : SpinButtonState
	{
		protected string						currentTriggerName;
		protected string						defaultTriggerName = "Win";
		protected string 						changeGameStateEventData = "OnSkip";
        /// <summary>
        /// Returned through the SpinTextPosition override. Code that reads that property, such as
        /// SpinButtonFreeSpinSkipState, therefore uses this position instead of the base one.
        /// </summary>
        protected Vector3 skipTextPosition = new Vector3(-8, -20, -2);

		public SpinButtonSkipState()
		{
		}

		protected bool SkipButtonEnabled()
		{
			// A payout of zero or less keeps the skip control inactive in both Execute and
			// SetAmount.
			if(GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0) > 0)
			   return true;
			return false;
		}

        public override string ChangeGameStateEventData
        {
            get { return changeGameStateEventData; }
            set { changeGameStateEventData = value; }
        }

        public override Vector3 SpinTextPosition
        {
           get { return skipTextPosition;}
           set { skipTextPosition = value;}
        }

        public string DefaultTriggerName
        {
            get { return defaultTriggerName; }
            set { defaultTriggerName = value; }
        }

        public string CurrentTriggerName
        {
            get
            {
                // A null or empty stored name falls back to DefaultTriggerName. ResetTriggerName
                // and setting null or "" therefore read back the same value.
                return string.IsNullOrEmpty(currentTriggerName) ? DefaultTriggerName : currentTriggerName;
            }

            set { currentTriggerName = value; }
        }

		public override void Execute()
		{
			if (SkipButtonEnabled()) 
			{
			   	this.SpinButtonStrategy.SpinButtonComponent.SetDefaultColor(ButtonColor);
			   	this.SpinButtonStrategy.SpinButtonComponent.SetButtonEnabledWithColor(false, ButtonColor);
			    this.SpinButtonStrategy.SpinButtonComponent.SetSpinText(SpinText);
				this.SpinButtonStrategy.SpinButtonComponent.SetTypeText(string.Empty);
				this.SpinButtonStrategy.SpinButtonComponent.SetAmount(string.Empty);
				StartCoroutine(AddEffect());
				this.SpinButtonStrategy.Enable();
				this.SpinButtonStrategy.SpinButtonComponent.spinText.gameObject.transform.localPosition = SpinTextPosition;
			}
		}

		public override void SetAmount()
		{
			if (SkipButtonEnabled())
			{
				this.SpinButtonStrategy.SpinButtonComponent.SetTypeText(string.Empty);
				this.SpinButtonStrategy.SpinButtonComponent.SetSpinText(string.Empty);
			}
		}


		public override void HandleButtonPress()
		{
			base.HandleButtonPress();
			this.SpinButtonStrategy.RestoreSpinButtonState();
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.RETRIEVE_OUTCOME, ChangeGameStateEventData);
		}

		public void SetTriggerName(string[] stringParams)
        {
            // Null or empty parameters keep the current trigger name.
            if (stringParams != null && stringParams.Length > 0)
                CurrentTriggerName = stringParams[0];
        }

        public void ResetTriggerName()
        {
            CurrentTriggerName = DefaultTriggerName;
        }
	}
}
