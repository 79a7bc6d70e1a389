/*
 * Normal spin state. It shows the bet amount on the button and, on a press, requests an outcome
 * with "OnSpin" as the event data. Execute lets the screen sleep again under the system setting.
 */
using UnityEngine;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public class SpinButtonSpinState : SpinButtonState
	{
		protected List<MetaInfoUnlock> 		lineBets;
		protected string 						changeGameStateEventData = "OnSpin";

		public SpinButtonSpinState()
		{
		}

        public override string ChangeGameStateEventData
        {
            get { return changeGameStateEventData; }
            set { changeGameStateEventData = value; }
        }

		public override void Execute()
		{
			base.Execute();
			// Restores the system sleep setting that the auto-spin and free-spin states override.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		public override void Init(ASpinButtonStrategy spinButtonStrategy)
		{
			base.Init(spinButtonStrategy);
			// The line-bet list is loaded once here, and SetAmount indexes into it.
			lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
		}

		public override void SetAmount()
		{
			// The saved "LastBet" index picks a line bet, defaulting to the first entry, so it has
			// to be within lineBets. Amount is value times BaseBet: value 5 with BaseBet 20 gives
			// 100, which is also stored as "LastBetAmount".
			int LastBet = PlayerPrefs.GetInt("LastBet", 0);
			long value = lineBets[LastBet].value;
			int baseBet = GameEngine2.GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
			long amount = value * baseBet;
			spinButtonStrategy.SpinButtonComponent.SetAmount(amount);
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("LastBetAmount", amount);
		}
		
		public override void HandleButtonPress()
		{
			base.HandleButtonPress();
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.RETRIEVE_OUTCOME, ChangeGameStateEventData);
		}
	}
}
