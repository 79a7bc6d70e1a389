using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.Nero;
using EvvaRel.Framework;
using EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;
using EvvaRel.Games.ReelAmigos;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// Reelamigos' pick: the spin that lands one shows its win with the spin over and the spin button on; a spin tapped
	/// then waits for the pick, as the base controller's IsReadyToSpin waits for every game's bonus.
	/// </summary>
	[Collection("EngineLoop")]
	public class ReelAmigosPickTests
	{
		[Fact]
		public void A_spin_waits_while_the_pick_a_spin_landed_is_pending()
		{
			var view = new GameObject("ReelAmigosSlotsSubView").AddComponent<ReelAmigosSlotsSubView>();
			try
			{
				view.InitializeSpinControllers(new State(new GameStateDTO { Common = new Common() }));
				var controller = (SlotsSpinController)view.CurrentSpinController;
				Assert.True(controller.IsReadyToSpin());

				// A spin's answer that lands the pick (its reel spin event's PickGameTriggered), read into the game's pick
				// component as its SpinResult reads it, and taken as HandleSpinResult takes it.
				var choice = new PickGameChoiceDTO { Chips = new[] { 10000L }, FreeSpins = new int[0] };
				var pick = new OnReelChoiceBasedFreeSpinModel();
				pick.FromDictionary(JSONWrapper.Deserialize(JsonConvert.SerializeObject(new ReelSpinEventDTO
				{
					PickGameTriggered = new[] { new PickGameDTO { Primary = choice, Alternates = new[] { choice, choice } } }
				}), JSONWrapper.JSONLibrary.MiniJson) as IDictionary<string, object>);
				view.SpinCompleteHandler.blockingBonusInProgress = view.CheckBlockingBonusEvents(new List<ISlotsModelComponent> { pick });

				// Its win shows with the spin over (DisplaySpinResults clears spinning first), before the picker comes up: a
				// spin tapped then is held back.
				Assert.False(controller.IsSpinning());
				Assert.False(controller.IsReadyToSpin());
			}
			finally
			{
				Object.DestroyImmediate(view.gameObject);
			}
		}
	}
}
