using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Tests.Games;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.GameEngine2
{
	/// <summary>
	/// A GE2 game opened again: the game left with the back button is gone, and the next visit
	/// builds its stage once. A Goose egg hunt's return to the Entry stage builds it once too.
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
				LobbyGamesTests.ToLobby(program);
				for (int visit = 1; visit <= 2; visit++)
				{
					Open(program, "FeatureVille");
					Assert.Single((Array)program.T("Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) }).Invoke(null, new object[] { program.T("GameEngine2.Strategies.AdventureAccumulatorStrategy") }));
					LobbyGamesTests.Back(program);
				}
			});
		}

		// The back button in a game opened for the second time reaches the game's events once: the view left the first
		// time no longer hears it.
		[Fact]
		public void FeatureVille_opened_again_hears_the_back_button_once()
		{
			Program.FromHome(program =>
			{
				dynamic games = program.Instance("GameEngine2.GE2GameManager");
				int heard = 0;
				LobbyGamesTests.ToLobby(program);
				Open(program, "FeatureVille");
				LobbyGamesTests.Back(program);
				Open(program, "FeatureVille");
				games.Events.RegisterEvent("BACK_BUTTON_PRESSED", (dynamic)Program.Callback(program.T("GameEngine2.GameEvents+EventDelegate"), e => heard++));
				LobbyGamesTests.Back(program);
				Assert.Equal(1, heard);
			});
		}

		/// <summary>
		/// Every Goose spin starts the egg hunt (the server stand-in's GAME_SERVER_GE2_BONUS_PERCENT=100): the hunt is
		/// picked egg by egg through the pick view's handler to its end, and back on the Entry stage one adventure meter
		/// and one challenge help button are shown.
		/// </summary>
		[Fact]
		public void Goose_back_from_an_egg_hunt_shows_one_meter_and_one_help_button()
		{
			string saved = Environment.GetEnvironmentVariable("GAME_SERVER_GE2_BONUS_PERCENT");
			Environment.SetEnvironmentVariable("GAME_SERVER_GE2_BONUS_PERCENT", "100");
			try
			{
				Program.FromHome(program =>
				{
					dynamic games = program.Instance("GameEngine2.GE2GameManager");
					Func<string> state = () => games.getGameController().getCurrentState();
					var heard = new List<string>();
					LobbyGamesTests.ToLobby(program);
					Open(program, "Goose");
					games.Events.RegisterEvent("CHANGE_STATE", (dynamic)Program.Callback(program.T("GameEngine2.GameEvents+EventDelegate"), e => heard.Add(e as string)));
					program.Find("GameEngine2.Strategies.SpinButtonSpinState").HandleButtonPress();
					Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && state() == "AwaitPick", Limit), "no egg hunt: " + state());

					// Each pick once the last is answered and its reveal has sent the hunt's next state.
					object view = program.Find("GameEngine2.Strategies.GE2PickMatchGameViewStrategy");
					MethodInfo pick = view.GetType().GetMethod("OnPickSymbolSelected", BindingFlags.NonPublic | BindingFlags.Instance);
					for (int egg = 0; state() != "Idle"; egg++)
					{
						Assert.True(egg < 12, "the hunt did not end: " + string.Join(",", heard));
						int before = heard.Count;
						pick.Invoke(view, new object[] { "Egg" + egg, "Untagged", egg });
						Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && heard.Skip(before).SkipWhile(e => e != "OnPickResponse").Skip(1).Any()
							&& (state() == "AwaitPick" || state() == "Idle"), Limit), "pick " + egg + " not played: " + string.Join(",", heard.Skip(before)) + " state " + state());
					}

					var shown = ((Array)program.T("Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) }).Invoke(null, new object[] { program.T("GameObject") })).Cast<dynamic>()
						.Where(o => o.activeInHierarchy && (o.name == "AdventureAccumulator(Clone)" || o.name == "HelpButton(Clone)")).Select(o => (string)o.name).OrderBy(n => n).ToArray();
					Assert.Equal(new[] { "AdventureAccumulator(Clone)", "HelpButton(Clone)" }, shown);
				});
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_GE2_BONUS_PERCENT", saved);
			}
		}

		/// <summary>In the lobby: the game's card tapped (first to download it, where it is not ready) until its view is up, Idle.</summary>
		internal static void Open(Program program, string game)
		{
			dynamic main = program.Find("MainController"), games = program.Instance("GameEngine2.GE2GameManager");
			dynamic card = null, cardScript = null;
			Assert.True(program.Until(() => program.Is(main.GetSubview(), "GamesView") && !main.IsTransitioning() && Program.Get(main.GetSubview(), "m_cardsActive")
				&& (card = LobbyGamesTests.Card(main.GetSubview(), game)) != null && card.IsAcceptingInput && (cardScript = card.GetComponent(program.T("SlotsGameCard"))).IsClickable(), Limit), "no " + game + " card to tap");
			if (Program.Get(cardScript, "status").ToString() != "READY")
			{
				Program.Tap(card);
				Assert.True(program.Until(() => Program.Get(cardScript, "status").ToString() == "READY" && card.IsAcceptingInput, Limit), "the card did not download");
			}
			Program.Tap(card);
			Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && program.Is(main.GetSubview(), "GameEngine2.GenericView") && !main.IsTransitioning()
				&& games.getGameController().getCurrentState() == "Idle", Limit), game + " did not open");
		}
	}
}
