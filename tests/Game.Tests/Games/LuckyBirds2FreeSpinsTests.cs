using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.Otho;
using DorveRo.Network.Models.Games.TypicalDTO;
using EvvaRel.Framework;
using EvvaRel.Games.LuckyBirds2;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// LuckyBirds2's free spins: the spin that lands them shows its win with the spin over and the spin button on; a spin
	/// tapped then waits for the batch, as the base controller's IsReadyToSpin waits for every game's bonus.
	/// </summary>
	[Collection("EngineLoop")]
	public class LuckyBirds2FreeSpinsTests
	{
		[Fact]
		public void A_spin_waits_while_the_free_spins_a_spin_landed_are_pending()
		{
			var view = new GameObject("LuckyBirds2SlotsSubView").AddComponent<LuckyBirds2SlotsSubView>();
			try
			{
				view.InitializeSpinControllers(new State(new GameStateDTO { Common = new Common() }));
				var controller = (SlotsSpinController)view.CurrentSpinController;

				// A spin's answer that lands the free spins (its reel spin event's FreeSpinsTriggerInstant), read into the game's
				// free-spin component as its SpinResult reads it, and taken as HandleSpinResult takes it.
				var landed = new InstantFreeSpinsSpinResult();
				landed.FromDictionary(JSONWrapper.Deserialize(JsonConvert.SerializeObject(new ReelSpinEventDTO
				{
					FreeSpinsTriggerInstant = new[] { new FreeSpinPackageDTO { NumFreeSpins = 10, RequiredWager = 5000 } }
				}), JSONWrapper.JSONLibrary.Newtonsoft) as IDictionary<string, object>);
				view.SpinCompleteHandler.blockingBonusInProgress = view.CheckBlockingBonusEvents(new List<ISlotsModelComponent> { landed });

				// Its win shows with the spin over (DisplaySpinResults clears spinning first), before the free spins start: a
				// spin tapped then is held back.
				Assert.False(controller.IsSpinning());
				Assert.False(controller.IsReadyToSpin());

				// The batch's free spins (their answers land none) clear it: after them the next spin is taken.
				view.SpinCompleteHandler.blockingBonusInProgress = view.CheckBlockingBonusEvents(new List<ISlotsModelComponent> { new InstantFreeSpinsSpinResult() });
				Assert.True(controller.IsReadyToSpin());
			}
			finally
			{
				Object.DestroyImmediate(view.gameObject);
			}
		}
	}
}
