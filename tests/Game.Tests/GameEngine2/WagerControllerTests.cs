using System.Collections.Generic;
using GameEngine2;
using GameEngine2.ModelStrategies;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameEngine2
{
	[Collection("EngineLoop")]
	public class WagerControllerTests
	{
		// The game's WagerController steps the line bet one unlock at a time on CHANGE_WAGER, up to
		// the highest bet the player's level unlocks and down to the first, and answers each
		// request with the resulting index (CHANGE_WAGER_COMPLETE), which it also saves as LastBet.
		[Fact]
		public void BetsStepWithinTheUnlockedRange()
		{
			GE2TestGame.Start();
			GE2TestGame.Player.Level = 7;
			GE2TestGame.Player.LineBets = new List<MetaInfoUnlock> { new MetaInfoUnlock(1, 10), new MetaInfoUnlock(5, 20), new MetaInfoUnlock(10, 50) };
			new SpinMetaDataModelStrategy { ValidPaylineWagers = new long[] { 10, 20, 50 } }.processData();
			PlayerPrefs.SetInt("LastBet", 0);
			GameEvents events = GE2GameManager.GetInstance().Events;
			var answers = new List<int>();
			GameEvents.EventDelegate onComplete = data => answers.Add((int)data);
			events.RegisterEvent(GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE, onComplete);

			foreach (var request in new[] { WagerController.eWagerType.eBetRefresh, WagerController.eWagerType.eBetIncrease, WagerController.eWagerType.eBetIncrease,
				WagerController.eWagerType.eBetDecrease, WagerController.eWagerType.eBetDecrease, WagerController.eWagerType.eBetMax })
			{
				events.DispatchEvent(GameEvents.CoreEvents.CHANGE_WAGER, request);
			}
			events.UnRegisterEvent(GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE, onComplete);

			Assert.Equal(new[] { 0, 1, 1, 0, 0, 1 }, answers);
			Assert.Equal(1, PlayerPrefs.GetInt("LastBet"));
		}
	}
}
