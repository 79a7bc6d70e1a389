using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2
{
	/// <summary>
	/// The states of a stage (or of a transition), each a State component on its own child object.
	/// Init enters the initial state; ChangeStateOnEvent leaves the current state and enters the
	/// next one, running each state's leave and enter sequences to the end. Requests that come in
	/// while a change runs are taken in turn.
	/// </summary>
	public class StateMachine : MonoBehaviour
	{
		public string InitialState;

		protected Dictionary<string, State> states = new Dictionary<string, State>();

		protected Queue<string> pendingEvents = new Queue<string>();

		protected bool changing;

		public State CurrentState { get; protected set; }

		public void AddState(string stateName, StateConfig stateConfig, Dictionary<String, SequenceViewModel> sequences)
		{
			GameObject stateObject = new GameObject(stateName);
			stateObject.transform.parent = this.transform;

			State state = stateObject.AddComponent<State>();
			state.Init(stateName, stateConfig, sequences);
			states[stateName] = state;
		}

		public void Init()
		{
			if (InitialState != null)
			{
				StartCoroutine(ChangeStateOnEvent(InitialState));
			}
		}

		/// <summary>
		/// The name is first looked up in the current state's transitions (event name to state
		/// name); a name that is no transition there is taken as the name of the state to enter.
		/// </summary>
		public IEnumerator ChangeStateOnEvent(string eventName)
		{
			pendingEvents.Enqueue(eventName);
			if (changing)
			{
				yield break;
			}

			changing = true;
			while (pendingEvents.Count > 0)
			{
				string nextEvent = pendingEvents.Dequeue();
				string nextStateName = (CurrentState != null) ? CurrentState.HasEventTransition(nextEvent) : null;
				if (nextStateName == null)
				{
					nextStateName = nextEvent;
				}

				State nextState;
				if (!states.TryGetValue(nextStateName, out nextState))
				{
					System.Diagnostics.Trace.TraceError("StateMachine: no state [" + nextStateName + "] for [" + nextEvent + "]");
					continue;
				}

				if (CurrentState != null)
				{
					yield return StartCoroutine(CurrentState.OnExit());
				}
				CurrentState = nextState;
				yield return StartCoroutine(CurrentState.OnEnter());
			}
			changing = false;
		}
	}
}
