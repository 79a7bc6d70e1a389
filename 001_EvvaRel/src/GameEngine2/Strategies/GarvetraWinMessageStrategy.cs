using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Sends total, payline, scatter and ways win amounts to the message bars, reading the total
	/// from the model named by TotalWinModelName.
	/// </summary>
	public class GarvetraWinMessageStrategy : AWinCyclerSubStrategy
	{
        protected string bonusSymbolName = "Bonus";
        protected string totalWinModelName = string.Empty;

		
		public GarvetraWinMessageStrategy()
		{
		}
		
		/// <summary>
        /// Initialize strategy
        /// </summary>
        /// <param name="slotReelStrategies">Stops for the reels</param>
        /// <param name="resolveSpeed">Time to resolve outcome line</param>
        /// <param name="waitTime">Time to wait until resolving next outcome line</param>
        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
		{
			SlotReelStrategies = slotReelStrategies;
            ResolveSpeed = resolveSpeed;
            WaitTime = waitTime;

            yield return null;
		}

        protected string evalType { get; set; }
        public override string EvalType
        {
            get
            {
                return evalType;
            }
            set
            {
                evalType = value;
            }
        }

        protected float resolveSpeed { get; set; }
        public override float ResolveSpeed
        {
            get
            {
                return resolveSpeed;
            }
            set
            {
                resolveSpeed = value;
            }
        }

        protected float waitTime { get; set; }
        public override float WaitTime
        {
            get
            {
                return waitTime;
            }
            set
            {
                waitTime = value;
            }
        }

        /// <summary>
        /// The bonus symbol name in your slot game.
        /// </summary>
        /// <value>The name of the bonus symbol name in your slot game.</value>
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
        public List<AMessageBarStrategy> MessageBarStrategies
        {
            get
            {
                return messageBarStrategies;
            }
            set
            {
                messageBarStrategies = value;
            }
        }

        public string TotalWinModelName
        {
            get
            {
                return totalWinModelName;
            }
            set
            {
                totalWinModelName = value;
            }
        }

        public override IEnumerator EndCycleOutcomes()
        {
            yield return null;
        }
        
        /// <summary>
        /// Shows the bar messages indicating how much a player has won on a spin
        /// </summary>
        /// <returns>The coroutine</returns>
        public override IEnumerator ShowOutcomes()
        {
            // Get the total win for this spin
            var dvModelToUse = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GarvetraTotalWinModelStrategy>(TotalWinModelName, string.Empty, true);
            // A missing total win model makes this throw; the model name must be set before
            // outcomes are shown.
            long totalPayout = dvModelToUse.ProcessedTotalWin;

            // A zero total leaves the bars unchanged, so nothing is shown for a losing spin.
            if(totalPayout > 0)
            {
                //Update the message bar strategies with the total win
                foreach (AMessageBarStrategy MessageBarStrategy in MessageBarStrategies)
                {
                    MessageBarStrategy.ShowTotalWinMessage(totalPayout);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Hides the total win and payline message bars
        /// </summary>
        /// <returns>The coroutine</returns>
        public override IEnumerator HideOutcomes()
        {
            yield return null;
        }

        /// <summary>
        /// Provides the outcome so the strategy can use the data for whatever it needs.
        /// </summary>
        /// <param name="winParameters">Payline information</param>
        public override IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            // Get the total win for this spin
            var dvModelToUse = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GarvetraTotalWinModelStrategy>(TotalWinModelName, string.Empty, true);
            long totalPayout = dvModelToUse.ProcessedTotalWin;

            // Payline indices arrive zero-based; players see them counted from 1, so index 0 shows
            // as line 1.
            int paylineIndex = (int)winParameters[0] + 1; // add 1 so that it has the correct index
            long paylinePay = winParameters[1];

            // Lines paying zero are skipped so the bars are not updated with empty wins.
            if(paylinePay > 0)
            {
                //Update the message bar strategies with the payline win
                foreach (AMessageBarStrategy messageBarStrategy in MessageBarStrategies)
                {
                    messageBarStrategy.ShowPaylineWinMessage(totalPayout, paylineIndex.ToString(), paylinePay);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Cycles the scatter pay.
        /// </summary>
        /// <returns>The scatter pay.</returns>
        /// <param name="dto">Current payment outcome.</param>
        public override IEnumerator CycleScatterPayOutcome(SingleScatterPayModelStrategy dto)
        {
            // The spin model is only checked for presence; without it no scatter message is shown.
            var spinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinModelStrategy>(string.Empty, string.Empty, true);
            if (spinModel != null)
            {
                // Get the total win for this spin
                var dvModelToUse = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GarvetraTotalWinModelStrategy>(TotalWinModelName, string.Empty, true);
                long totalPayout = dvModelToUse.ProcessedTotalWin;

                if(dto.Chips > 0)
                {
                    foreach (AMessageBarStrategy messageBarStrategy in MessageBarStrategies)
                    {
                        messageBarStrategy.ShowScatterPayWinMessage(totalPayout, dto.Chips);
                    }
                }
            }


            yield return null;
        }

        public override IEnumerator CycleWaysWinOutcome(GameEngine2.ModelStrategies.SingleWaysModelStrategy dto)
        {
            var spinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinModelStrategy>(string.Empty, string.Empty, true);
            if (spinModel != null)
            {
                // Get the total win for this spin
                var dvModelToUse = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GarvetraTotalWinModelStrategy>(TotalWinModelName, string.Empty, true);
                long totalPayout = dvModelToUse.ProcessedTotalWin;

                // Ways wins are shown without a zero-chip check, unlike paylines and scatters.
                foreach (AMessageBarStrategy messageBarStrategy in MessageBarStrategies)
                {
                    messageBarStrategy.ShowWaysWinMessage(totalPayout, dto.Chips);
                }
            }

            yield return null;
        }

        public override IEnumerator ShowBonusHighlight()
        {
            yield return null;
        }

        public override IEnumerator HideBonusHighlight()
        {
            yield return null;
        }

        /// <summary>
        /// Resets values for the player when the spin is ended (e.g. total win, payline wins, and win cycles)
        /// </summary>
        /// <returns>The coroutine</returns>
        public override IEnumerator CleanUp()
        {
            yield return null;
        }

        /// <summary>
        /// Called with string parameters, such as from an animation event; null or empty input
        /// leaves the name unchanged.
        /// </summary>
        public void SetTotalWinModelName(string[] stringParams)
        {
            if(stringParams != null && stringParams.Length > 0)
            {
                TotalWinModelName = stringParams[0];
            }
        }

        public void ResetTotalWinModelName()
        {
            TotalWinModelName = string.Empty;
        }
    }
}
