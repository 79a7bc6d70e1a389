using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Garvetra.MaskedBallNights;
using EvvaRel.Games.Garvetra.Common;
using EvvaRel.Games.Garvetra.ChinaMystery;
using EvvaRel.Games.Garvetra.LionFestival;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// The Garvetra games' payline celebrations: each win spawns the five-of-a-kind effect in the reels' FX group
	/// (MaskedBallNightsSlotsSubView.ShowAllPaylineWin), which the scene-less FxManager must hold, and an effect that found
	/// no five of a kind is cleaned up with no sound to stop; LionFestival's and ChinaMystery's free-spin triggers are shown
	/// with no payline win.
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

		// A free-spin trigger in the game's own spin result, whose paylines won nothing.
		static T Trigger<T>(T spin) where T : global::DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
		{
			((InstantFreeSpinsSpinResult)spin.BonusComponents[0]).FromDictionary(JSONWrapper.Deserialize(
				"{\"FreeSpinsTriggeredInstant\":[{\"PaylineIndexToNumFreeSpins\":[[0,8]],\"RequiredWager\":3000}]}", JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>);
			return spin;
		}

		// The game manager, with which the game's model (made next) registers its paylines, and the game's view.
		static T View<T>(string game) where T : UnityEngine.Component
		{
			ConfigManager.Get<SlotsConfig>();
			var managers = UnityEngine.GameObject.Find("/Managers") ?? new UnityEngine.GameObject("Managers");
			if (managers.GetComponent<GameManager>() == null)
				managers.AddComponent<GameManager>();
			var go = new UnityEngine.GameObject(game);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		// The trigger's spin is shown after a newer spin's result came in: it draws nothing.
		static void GoesOnToItsEnd(dynamic view, System.Func<object> trigger)
		{
			view.mostRecentResult = (dynamic)trigger();
			System.Collections.IEnumerator cycle = view.CycleBonusSymbols((dynamic)trigger());

			Assert.True(cycle.MoveNext(), "the trigger's lines are passed over and the cycle waits out its end");
			UnityEngine.Object.Destroy(view.gameObject);
		}

		[Fact]
		public void LionFestivals_free_spin_trigger_with_no_payline_win_goes_on_to_its_end()
		{
			var view = View<LionFestivalSlotsSubView>("LionFestival");
			new EvvaRel.Games.Garvetra.LionFestival.MetaData(new global::DorveRo.Network.Models.Games.Garvetra.LionFestival.LionFestivalGameStateDTO());
			System.Func<EvvaRel.Games.Garvetra.LionFestival.SpinResult> trigger = () => Trigger(new EvvaRel.Games.Garvetra.LionFestival.SpinResult(
				new global::DorveRo.Network.Models.Games.Garvetra.LionFestival.ReelSpinDTO { PLW = new long[0], ReelIndex = new int[5], ReelsBySymbolIndex = new int[5][] }));
			GoesOnToItsEnd(view, trigger);
		}

		[Fact]
		public void ChinaMysterys_free_spin_trigger_with_no_payline_win_goes_on_to_its_end()
		{
			var view = View<ChinaMysterySlotsSubView>("ChinaMystery");
			new EvvaRel.Games.Garvetra.ChinaMystery.MetaData(new global::DorveRo.Network.Models.Games.Garvetra.ChinaMystery.ChinaMysteryGameStateDTO());
			System.Func<EvvaRel.Games.Garvetra.ChinaMystery.SpinResult> trigger = () => Trigger(new EvvaRel.Games.Garvetra.ChinaMystery.SpinResult(
				new global::DorveRo.Network.Models.Games.Garvetra.ChinaMystery.ReelSpinDTO { PLW = new long[0], ReelIndex = new int[5], ReelsBySymbolIndex = new int[5][] }));
			GoesOnToItsEnd(view, trigger);
		}
	}
}
