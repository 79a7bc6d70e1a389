using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameEngine2
{
	[Collection("EngineLoop")]
	public class GameEventsTests
	{
		// The bus joins its two forms: an event sent by enum reaches the delegates registered for
		// it and the whole-bus listeners (EventDispatched), which hear it under its string constant
		// ("ChangeWagerComplete"); an event sent under that constant reaches both too.
		[Fact]
		public void EnumAndStringDispatchReachRegisteredAndWholeBusListeners()
		{
			var events = new GameEvents();
			var heard = new List<string>();
			GameEvents.EventDelegate onWager = data => heard.Add("registered:" + data);
			events.RegisterEvent(GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE, onWager);
			events.EventDispatched += (name, data) => heard.Add("bus:" + name);

			events.DispatchEvent(GameEvents.CoreEvents.CHANGE_WAGER_COMPLETE, 3);
			events.OnDispatchEvent(GameEvents.CHANGE_WAGER_COMPLETE, 4);

			Assert.Equal(new[] { "registered:3", "bus:ChangeWagerComplete", "registered:4", "bus:ChangeWagerComplete" }, heard);
		}

		// UnRegisterAll(target) drops only that listener's delegates; art events are keyed apart
		// from core events of the same name.
		[Fact]
		public void UnRegisterAllDropsOnlyThatTargetsDelegates()
		{
			var events = new GameEvents();
			var first = new Listener();
			var second = new Listener();
			events.RegisterEvent(GameEvents.CoreEvents.REEL_STOPPED, first.Handle);
			events.RegisterEvent(GameEvents.CoreEvents.REEL_STOPPED, second.Handle);
			events.RegisterEvent(GameEvents.ArtEvent.REEL_STOPPED, second.Handle);

			events.UnRegisterAll(first);
			events.DispatchEvent(GameEvents.CoreEvents.REEL_STOPPED, 1);

			Assert.Equal(0, first.Count);
			Assert.Equal(1, second.Count);
		}

		// An art component whose Init was cleared and that is initialised again hears its event on
		// the game's bus again: the event switches its object on.
		[Fact]
		public void AnAnimateEventInitialisedAgainAfterClearInitHearsItsEvent()
		{
			var glow = new GameObject("Glow");
			glow.SetActive(false);
			GE2AnimateEvent animate = new GameObject("GlowOnEvent").AddComponent<GE2AnimateEvent>();
			animate.currentEvent = GameEvents.ArtEvent.GAMECORE_SPECIFIC;
			animate.customEventName = "GlowOn";
			animate.GameObjects.Add(new GE2AnimateEvent.GameObjectInstance { go = glow });

			animate.Init();
			animate.clearInit();
			animate.Init();
			GE2GameManager.GetInstance().Events.DispatchEvent("GlowOn");

			Assert.True(glow.activeSelf);
			Object.Destroy(animate.gameObject);
			Object.Destroy(glow);
		}

		private class Listener
		{
			public int Count;

			public void Handle(object data)
			{
				Count++;
			}
		}
	}
}
