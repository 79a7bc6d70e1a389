using System.IO;
using DorveRo.Network.Models.Games.ValraVex;
using EvvaRel.Framework;
using Game.Tests.Start;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// ValraVex's wheel, as a spin's result names it: the round opens on the first engine path only where the game list
	/// knows the round's base game by that name (MainController.GameTransitionHelper), else as a second-engine game.
	/// </summary>
	[Collection("EngineLoop")]
	public class ValraVexBonusTests
	{
		[Fact]
		public void The_wheel_a_spin_triggers_is_named_for_a_game_the_game_list_holds_as_first_engine()
		{
			ConfigManager.Get<SlotsConfig>();
			// The scene's managers, which a spin's result reports its jackpot part to.
			(UnityEngine.GameObject.Find("/Managers") ?? new UnityEngine.GameObject("Managers")).AddComponent<SlotsMetaControllers>();
			UnityEngine.EngineLoop.RunFrames(1);
			var spin = new EvvaRel.Games.ValraVex.SpinResult(new ReelSpinDTO_Paid { PLW = new long[0] });
			string round = spin.getComponent<WheelBonusTriggeredComponent>().GetName();
			var games = new GameListController(null)
			{
				GameList = new GameList(File.ReadAllText(Path.Combine(StartTests.Root, "001_EvvaRel", "Resources", "Bundles", "definitions", "gamelist.json")))
			};

			Assert.Equal(global::GameEngine2.GameEngineCommonConfig.GameEngineVersion.GE1_5, games.getVersionByGameName(ConfigManager.Config.GetBaseGameName(round)));
		}

		[Fact]
		public void A_state_with_no_surf_round_in_play_reads_with_no_bonus_symbols()
		{
			ConfigManager.Get<SlotsConfig>();
			// The scene's managers, which the game's model registers with.
			var managers = UnityEngine.GameObject.Find("/Managers") ?? new UnityEngine.GameObject("Managers");
			if (managers.GetComponent<GameManager>() == null) managers.AddComponent<GameManager>();
			if (managers.GetComponent<SlotsMetaControllers>() == null) managers.AddComponent<SlotsMetaControllers>();
			UnityEngine.EngineLoop.RunFrames(1);
			// A state the server sends with neither a mid-game nor an end-game list, which the wheel's state (MidGame == null) allows.
			var metaData = new EvvaRel.Games.ValraVex.MetaData(new GameStateDTO { Common = new global::DorveRo.Network.Models.Common(), SymbolsAtIndexPosition = new string[0], ReelsBySymbolIndex = new int[0][] });

			Assert.Equal(0, metaData.BonusSymbolCount);
		}
	}
}
