using DorveRo.Network.Models.Games.Garvetra.MaskedBallNights;
using EvvaRel.Games.Garvetra.Common;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// The Garvetra games' payline celebrations: each win spawns the five-of-a-kind effect in the reels' FX group
	/// (MaskedBallNightsSlotsSubView.ShowAllPaylineWin), which the scene-less FxManager must hold, and an effect that found
	/// no five of a kind is cleaned up with no sound to stop.
	/// </summary>
	[Collection("EngineLoop")]
	public class GarvetraCelebrationTests
	{
		[Fact]
		public void A_win_with_no_five_of_a_kind_plays_its_effect_and_the_reels_group_is_cleared()
		{
			// The scene's managers, which a spin's result reports its jackpot part to.
			(UnityEngine.GameObject.Find("/Managers") ?? new UnityEngine.GameObject("Managers")).AddComponent<SlotsMetaControllers>();
			UnityEngine.EngineLoop.RunFrames(1);
			var spin = new EvvaRel.Games.Garvetra.MaskedBallNights.SpinResult(new ReelSpinDTO { PLW = new long[0], ReelIndex = new int[5], ReelsBySymbolIndex = new int[5][] });
			var fx = new GarvetraFiveOfAKindCelebration(spin, null, new[] { "FAN" }, new[] { "DIAMOND", "WOMAN", "FAN" }, null);

			FxManager.Instance.SpawnFX(fx, "ReelsFX");
			UnityEngine.EngineLoop.RunFrames(5);

			Assert.True(fx.Coroutainer == null, "the group's holder is destroyed once its effect is cleaned up");
			// A spin started while an effect is up cleans it up once more (StopFXGroup): it started no sound, so stops none.
			var cleanUp = fx.CleanUp();
			while (cleanUp.MoveNext()) { }
		}
	}
}
