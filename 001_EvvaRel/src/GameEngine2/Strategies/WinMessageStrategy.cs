/*
 * Turns win results into text on each message bar in MessageBarStrategies. ShowOutcomes reports
 * the running total, and the per-win cycle calls report a payline, scatter or ways win alongside
 * that total. Each of these reads TotalPayout from the writable game model at call time. The
 * highlight, hide and end-of-cycle steps do nothing, and Init only stores the reels and timings.
 * MessageBarStrategies has to be assigned before any outcome call, since each one loops over it.
 */
using System.Collections;
using GameEngine2.ModelStrategies;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
    public class WinMessageStrategy : AWinCyclerSubStrategy
    {
        #region Fields

        /// <summary>
        /// Backs BonusSymbolName; no method here reads it.
        /// </summary>
        protected string bonusSymbolName = "Bonus";

        #endregion

        #region Inherited Methods

        public WinMessageStrategy()
        {

        }

        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies,
            float resolveSpeed,
            float waitTime)
        {
            SlotReelStrategies = slotReelStrategies;
            ResolveSpeed = resolveSpeed;
            WaitTime = waitTime;
            yield return null;
        }

        protected string evalType { get; set; }
        public override string EvalType
        {
            get { return evalType; }
            set
            {
                evalType = value;
            }
        }

        protected float resolveSpeed { get; set; }
        public override float ResolveSpeed
        {
            get { return resolveSpeed; }
            set
            {
                resolveSpeed = value;
            }
        }

        protected float waitTime { get; set; }
        public override float WaitTime {
            get { return waitTime; }
            set
            {
                waitTime = value;
            }
        }

        public override string BonusSymbolName
        {
            get
            {
                return bonusSymbolName;
            }
            set
            {
                bonusSymbolName = value;
            }
        }

        protected List<AMessageBarStrategy> messageBarStrategies { get; set; }
        /// <summary>
        /// Outcome messages go to each bar in this list in order; an empty list makes every outcome
        /// call show nothing.
        /// </summary>
        public List<AMessageBarStrategy> MessageBarStrategies
        {
            get { return messageBarStrategies; }
            set
            {
                messageBarStrategies = value;
            }
        }

        #endregion

        #region Public Methods

        #region Show Win Outcomes

        /// <summary>
        /// Leaves any shown message in place, because ending a cycle clears nothing here.
        /// </summary>
        public override IEnumerator EndCycleOutcomes()
        {
            yield return null;
        }

        public override IEnumerator ShowOutcomes()
        {
            long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
            // A total of zero or below shows no message.
            if (totalPayout > 0)
			{
				foreach (AMessageBarStrategy MessageBarStrategy in MessageBarStrategies)
				{
					MessageBarStrategy.ShowTotalWinMessage(totalPayout);
				}
			}

            yield return null;
        }

        public override IEnumerator HideOutcomes()
        {
            yield return null;
        }

        public override IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
            // winParameters[0] is zero-based, while the message shows a one-based number: index 0
            // is shown as "1" and index 19 as "20".
            int paylineIndex = (int)winParameters[0] + 1; // Add 1
            // winParameters[1] holds this payline's pay; the message also carries the total read
            // above.
            long paylinePay = winParameters[1];
			// A payline with zero pay produces no message.
			if (paylinePay > 0)
			{
				foreach (AMessageBarStrategy messageBarStrategy in MessageBarStrategies)
				{
					messageBarStrategy.ShowPaylineWinMessage(totalPayout, paylineIndex.ToString(), paylinePay);
				}
			
            }
            yield return null;
        }

        public override IEnumerator CycleScatterPayOutcome(SingleScatterPayModelStrategy dto)
        {

            // The spin model is fetched only to check that it exists, and its contents are not
            // read; when it is missing, no scatter message is shown.
            SpinModelStrategy spinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinModelStrategy>();
            if (spinModel != null)
            {
                long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
                foreach (AMessageBarStrategy messageBarStrategy in MessageBarStrategies)
                {
                    // dto.Chips is cast to int for the scatter message, whereas the ways message
                    // passes it unchanged.
                    messageBarStrategy.ShowScatterPayWinMessage(totalPayout, (int)dto.Chips);
                }
            }

            yield return null;
        }

        public override IEnumerator CycleWaysWinOutcome(SingleWaysModelStrategy dto)
        {
            
            // This is the same presence check as on the scatter path.
            SpinModelStrategy spinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinModelStrategy>();
            if (spinModel != null)
            {
                long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
                foreach (AMessageBarStrategy messageBarStrategy in MessageBarStrategies)
                {
                    messageBarStrategy.ShowWaysWinMessage(totalPayout, dto.Chips);
                }
            }

            yield return null;
        }

        #endregion

        #region Highlight Bonus Symbols

        public override IEnumerator ShowBonusHighlight()
        {
            yield return null;
        }

        public override IEnumerator HideBonusHighlight()
        {
            yield return null;
        }

        #endregion

        #endregion

        #region Protected/Private Methods

        #endregion
    }
}
