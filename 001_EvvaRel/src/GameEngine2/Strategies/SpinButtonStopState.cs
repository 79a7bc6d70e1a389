/*
 * A spin-button state in which a press slam-stops the reel set. Init caches the line-bet unlock
 * list from the game manager. SetAmount shows the selected unlock's value multiplied by the game's
 * base bet. Execute can disable the button for SlamStopActiveDelay seconds. A press forces the
 * reels to stop, restores the saved button state, disables the button and dispatches an analytics
 * event.
 */
using UnityEngine;
using System.Collections;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public class SpinButtonStopState : SpinButtonState
	{
		protected System.Collections.Generic.List<MetaInfoUnlock> lineBets;
		protected AReelSetStrategy reelSetStrategy;
		protected float slamStopActiveDelay;

		#region Properties

		public AReelSetStrategy ReelSetStrategy
		{
		    get { return reelSetStrategy; }
		    set { reelSetStrategy = value; }
		}

	    public float SlamStopActiveDelay
		{
		    get { return slamStopActiveDelay; }
		    set { slamStopActiveDelay = value; }
		}
		#endregion
		
		protected IEnumerator WaitToEnable()
		{
			SpinButtonStrategy.Disable();
			yield return new WaitForSeconds(SlamStopActiveDelay);
			SpinButtonStrategy.Enable();
		}
		
		public override void Init (ASpinButtonStrategy spinButtonStrategy)
		{
			base.Init (spinButtonStrategy);
			lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();

		}

		public override void SetAmount ()
		{
			var lineBetVal = PlayerPrefs.GetInt("LastBet", 0);
			// The saved "LastBet" value is an index into lineBets and defaults to 0; for example,
			// an unlock value of 5 with a base bet of 20 shows 100.
			var currentBetValue = lineBets[lineBetVal].value;
		    var baseBet = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;

		    var amount = currentBetValue*baseBet;

			SpinButtonStrategy.SpinButtonComponent.SetAmount(amount);
		}
		
		public override void Execute ()
		{
			base.Execute();

			// A delay of zero or less leaves the button's enabled state as it is.
			if (SlamStopActiveDelay > 0)
			{
				StartCoroutine(WaitToEnable());
			}
		}

		public override void HandleButtonPress ()
		{
			base.HandleButtonPress ();
			ReelSetStrategy.ForceSlamStop();
			SpinButtonStrategy.RestoreSpinButtonState();
			SpinButtonStrategy.Disable();
			AnalyticsEventData analyticsEventData = new AnalyticsEventData();
			analyticsEventData.Handler = AnalyticsEventData.AnalyticsEventHandler.LogStopSpin;
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.ANALYTICS_LOG_EVENT, analyticsEventData);
		}

	}
}
