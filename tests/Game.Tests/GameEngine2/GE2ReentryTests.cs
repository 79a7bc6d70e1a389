using System;
using Game.Tests.Games;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.GameEngine2
{
	/// <summary>
	/// A GE2 game opened again (issue 43): the game left with the back button is gone, and the next visit
	/// builds its stage once.
	/// </summary>
	[Collection("EngineLoop")]
	public class GE2ReentryTests
	{
		const int Limit = 10800;

		[Fact]
		public void FeatureVille_opened_again_after_the_back_button_shows_one_meter()
		{
			Program.FromHome(program =>
			{
				dynamic main = program.Find("MainController"), games = program.Instance("GameEngine2.GE2GameManager");
				dynamic dialog = null;
				while (program.Until(() => (dialog = program.Dialog) != null, 300))
				{
					dialog.OnClose(false);
					Assert.True(program.Until(() => program.Dialog != dialog, Limit), "a pop-up stays up");
				}
				program.T("EventManager").GetMethod("OnTransitionToMenu").Invoke(null, new object[] { "Games", false });
				for (int visit = 1; visit <= 2; visit++)
				{
					dynamic card = null, cardScript = null;
					Assert.True(program.Until(() => program.Is(main.GetSubview(), "GamesView") && !main.IsTransitioning() && Program.Get(main.GetSubview(), "m_cardsActive")
						&& (card = LobbyGamesTests.Card(main.GetSubview(), "FeatureVille")) != null && card.IsAcceptingInput && (cardScript = card.GetComponent(program.T("SlotsGameCard"))).IsClickable(), Limit), "no FeatureVille card to tap");
					if (Program.Get(cardScript, "status").ToString() != "READY")
					{
						Program.Tap(card);
						Assert.True(program.Until(() => Program.Get(cardScript, "status").ToString() == "READY" && card.IsAcceptingInput, Limit), "the card did not download");
					}
					Program.Tap(card);
					Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && program.Is(main.GetSubview(), "GameEngine2.GenericView") && !main.IsTransitioning()
						&& games.getGameController().getCurrentState() == "Idle", Limit), "FeatureVille did not open on visit " + visit);
					Assert.Single((Array)program.T("Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) }).Invoke(null, new object[] { program.T("GameEngine2.Strategies.AdventureAccumulatorStrategy") }));
					LobbyGamesTests.Back(program);
				}
			});
		}
	}
}
