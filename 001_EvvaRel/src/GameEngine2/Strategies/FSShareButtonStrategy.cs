using UnityEngine;

namespace GameEngine2.Strategies
{	
	//Sends the share data specific to FreeSpins for (optionally) Milestone popup or Social & Metrics Panel.
    public class FSShareButtonStrategy : ShareButtonStrategy
    {
        public FSShareButtonStrategy()
		{
		}

		protected override bool EvaluateCelebrationInternal()
		{
			long lastBetAmount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("LastBetAmount", 0);
			long freeSpinTotalWinAmount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("FreeSpinTotalWinAmount", 0);
			
			// A celebration happens only when the free-spin total win reaches at least 6 times the
			// last bet, e.g. 600 on a bet of 100.
			return freeSpinTotalWinAmount >= 6 * lastBetAmount;
		}

		//override the button click and send the win amount through this strategy (for GameWon metrics/copy) to FB manager.
		protected override void OnButtonPressed()
		{
			long freeSpinTotalWinAmount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("FreeSpinTotalWinAmount", 0);

			string gameName = GE2GameManager.GetInstance().GameName;
			
			var fbManager = DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance;
			// The callback only logs a message, and the base press handling runs right after the
			// share call.
			fbManager.ShareFreeSpin(gameName, freeSpinTotalWinAmount, () =>
			{
				PSLog.Log("Free Spin shared on " + gameName, false, false);
			});
			
			base.OnButtonPressed();
		}
	}


}
