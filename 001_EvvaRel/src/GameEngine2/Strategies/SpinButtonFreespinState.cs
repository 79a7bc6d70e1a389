/*
 * Spin button state during free spins. It tracks progress with a private processed counter and
 * writes "FreeSpinsRemaining" as "FreeSpinsTotal" minus that counter. DecrementAmount moves the
 * counter on and refreshes the label. Spin adds the latest payout to "FreeSpinTotalWinAmount".
 * When no spins remain, Spin also resets the counter and the total and requests the outcome with
 * "OnFreeSpinComplete". The button shows the remaining count with TypeText and SpinText, and
 * switches to the three final-spin strings at zero.
 */
using UnityEngine;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public class SpinButtonFreeSpinState : SpinButtonState
	{
		/// <summary>
		/// Spins used in the current free-spin run. It is reset to 0 only in Spin, once the
		/// remaining count reaches 0.
		/// </summary>
		private int currentFreeSpinsProcessed;
		protected string 						finalSpinLine1Text = "LAST";
		protected string 						finalSpinLine2Text = "FREE";
		protected string 						finalSpinLine3Text = "SPIN";

		public SpinButtonFreeSpinState()
		{
		}

		protected bool EvaluateRetriggerComponent()
		{
			return GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered("FreeSpinState");
		}

        protected void SetAmountText()
        {
			int freeSpinsAvailable = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0);
			// For example, total 10 with 9 processed shows a count of 1. With 10 processed the
			// remaining count is 0 and the final-spin lines are shown instead.
			if (freeSpinsAvailable > 0)
			{
				this.SpinButtonStrategy.SpinButtonComponent.SetTypeText(TypeText);
				this.SpinButtonStrategy.SpinButtonComponent.SetSpinText(SpinText);
				this.SpinButtonStrategy.SpinButtonComponent.SetAmount(freeSpinsAvailable);
			}
			else
			{
				this.SpinButtonStrategy.SpinButtonComponent.SetTypeText(FinalSpinLine1Text);
				this.SpinButtonStrategy.SpinButtonComponent.SetSpinText(FinalSpinLine2Text);
				// The third final-spin line goes into the amount slot as text.
				this.SpinButtonStrategy.SpinButtonComponent.SetAmount(FinalSpinLine3Text);
			}
        }

		public string FinalSpinLine1Text
		{
            get { return finalSpinLine1Text; }
            set { finalSpinLine1Text = value; }
        }

		public string FinalSpinLine2Text
		{
            get { return finalSpinLine2Text; }
            set { finalSpinLine2Text = value; }
        }

		public string FinalSpinLine3Text
		{
            get { return finalSpinLine3Text; }
            set { finalSpinLine3Text = value; }
        }

		public override void Enter()
		{

		}
		
		public override void Exit()
		{
			int freeSpinsAvailable = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0);
			int freeSpinsTotal = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0);
			// Both values are zero only after Spin's reset at the end of a run, so the finish
			// notification goes out only then.
			if (freeSpinsAvailable == 0 && freeSpinsTotal == 0)
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.ArtEvent.NOTIFY_FINISH_FREE_SPIN, null);
			}
			
		}
		
		public override void Execute()
		{
			// Unlike the base Execute, this sets no labels directly. SetAmountText fills them from
			// the model count.
			this.SpinButtonStrategy.SpinButtonComponent.SetDefaultColor(ButtonColor);
			// Without ExplicitSetAmount, SetAmount recomputes the remaining count and disables the
			// button. With it, only the labels are refreshed from the remaining value already in
			// the model.
			if(!ExplicitSetAmount)
				SetAmount();
			else
                SetAmountText();
			
             StartCoroutine(AddEffect());
			this.SpinButtonStrategy.SpinButtonComponent.spinText.gameObject.transform.localPosition = SpinTextPosition;
			// Keeps the screen awake during free spins.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		
		public override void SetAmount()
		{
			this.SpinButtonStrategy.SpinButtonComponent.SetButtonEnabledWithColor(false, ButtonColor);
			// Remaining is recomputed from the total, so a retrigger that raises FreeSpinsTotal
			// also raises it without touching the counter. For example, total 10 with 4 processed
			// shows 6, and a new total of 15 then shows 11.
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("FreeSpinsRemaining", GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0) - currentFreeSpinsProcessed );
			SetAmountText();
		}
		
		public override void DecrementAmount()
		{
			currentFreeSpinsProcessed++;
			// For example, total 10 with the counter going from 3 to 4 writes 6 remaining.
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("FreeSpinsRemaining", GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0) - currentFreeSpinsProcessed);
            SetAmountText();
		}
		
		public override void Spin()
		{
            UpdateTotalWinAmount ();
			// Only exactly 0 ends the run. The counter and total are cleared so the next free-spin
			// run starts fresh, and Exit can then detect the finish.
			if (GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0) == 0)
            {
                currentFreeSpinsProcessed = 0;
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("FreeSpinsTotal", 0);
                ChangeGameStateEventData = "OnFreeSpinComplete";
			}
			else
			{
				ChangeGameStateEventData = "OnOutcomeReceivedComplete";
			}
			
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.RETRIEVE_OUTCOME, ChangeGameStateEventData);
		}

        public void UpdateTotalWinAmount()
        {
            WritableModel writableModel = GE2GameManager.GetInstance().GameModel.writableModel;
            // Adds the current TotalPayout to the running free-spin win. For example, 200 plus a
            // payout of 50 stores 250.
            long total = writableModel.GetTypedElement<long>("FreeSpinTotalWinAmount", 0) + writableModel.GetTypedElement<long>("TotalPayout", 0);
            writableModel.SetTypedElement<long>("FreeSpinTotalWinAmount", total);
        }
	}
}
