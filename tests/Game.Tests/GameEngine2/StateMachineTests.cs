using System.Collections.Generic;
using GameEngine2;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameEngine2
{
	[Collection("EngineLoop")]
	public class StateMachineTests
	{
		// Init enters the initial state; an event enters the state that the current state's
		// transition names, a state's own name enters it, an event that names neither is ignored,
		// and events sent together are taken in turn. The stage controller hears the state entered.
		[Fact]
		public void EventsMoveBetweenStatesByTheirTransitions()
		{
			GE2TestGame.Start();
			StateMachine machine = new GameObject("States").AddComponent<StateMachine>();
			var noSequences = new Dictionary<string, SequenceViewModel>();
			machine.AddState("Idle", new StateConfig { Transition = new Dictionary<string, string> { { "SpinPressed", "Spinning" } } }, noSequences);
			machine.AddState("Spinning", new StateConfig { Transition = new Dictionary<string, string> { { "ReelsStopped", "Idle" } } }, noSequences);
			machine.InitialState = "Idle";
			var visited = new List<string>();

			machine.Init();
			EngineLoop.RunFrames(3);
			visited.Add(machine.CurrentState.StateName);
			foreach (string[] events in new[] { new[] { "SpinPressed" }, new[] { "SpinPressed" }, new[] { "ReelsStopped" }, new[] { "Spinning" }, new[] { "ReelsStopped", "SpinPressed" } })
			{
				foreach (string eventName in events)
				{
					machine.StartCoroutine(machine.ChangeStateOnEvent(eventName));
				}
				EngineLoop.RunFrames(3);
				visited.Add(machine.CurrentState.StateName);
			}

			Assert.Equal(new[] { "Idle", "Spinning", "Spinning", "Idle", "Spinning", "Spinning" }, visited);
			Assert.Equal("Spinning", GE2GameManager.GetInstance().getGameController().getStageController().CurrentState);
			Object.Destroy(machine.gameObject);
		}
	}
}
