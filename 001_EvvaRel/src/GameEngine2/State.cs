using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2
{
	/// <summary>
	/// State defines a state of the slot game. 
	/// 
	/// Each state provides an IEnumerator to run the code to enter a state and an IEnumerator to run to exit a state. This allows
	/// for any time based functions to be successfully ran and finished before changing the state.
	/// </summary>
	public class State : MonoBehaviour
	{
		// List of possible states for each state machine
		public enum Status
		{
			IDLE,
			PROCCESING
		}
		
		public string StateName;
		
		protected SequenceProcessor seqProcessor;
		
		// State configuration from the StateConfig.json file
		protected StateConfig config;
		
		// List of sequences to run when entering this state
		protected List<SequenceViewModel> enterSequences = new List<SequenceViewModel>();
		
		// List of sequences to run when exiting this state
		protected List<SequenceViewModel> exitSequences = new List<SequenceViewModel>();
		
		/// <summary>
		/// Init the specified state. This is to initialize any assets needed for this state. 
		/// Called once when first transitioning into a stage.
		/// </summary>
		public void Init(string stateName, StateConfig stateConfig, Dictionary<String, SequenceViewModel> sequences)
		{
			StateName = stateName;
			config = stateConfig;

			// Each state owns its own SequenceProcessor, so enter and exit sequences of one state
			// share the same counters.
			seqProcessor = gameObject.AddComponent<SequenceProcessor>();

			// Only whether a list exists is checked; the sequence lookup uses the fixed key
			// "{state}_enter", not the names in the list.
			if (config.EnterSequence != null)
			{
				// Get enter sequences form sequence model which are keyed by {nameOfState}_enter
				GetSequences(StateName + "_enter", enterSequences, sequences);
			}
			
			if (config.LeaveSequence != null)
			{
				// Get exit sequences form sequence model which are keyed by {nameOfState}_leave
				GetSequences(StateName + "_leave", exitSequences, sequences);
			}
		}
		
		/// <summary>
		/// Called when entering this state. Runs the state's sequences to transition into this state
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator OnEnter()
		{
			// The stage controller is told the state name before the enter sequences run.
			GE2GameManager.GetInstance().getGameController().getStageController().SetState(StateName);
			yield return StartCoroutine(RunSequences(enterSequences));
		}
		
		/// <summary>
		/// Called when exiting this state. Runs the state's sequences to transition out of this state.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator OnExit()
		{
			yield return StartCoroutine(RunSequences(exitSequences));
		}
		
		/// <summary>
		/// Checks state's transitions for a transition state name for the specified event name.
		/// </summary>
		/// <returns>The name to be transitioned to on the specified event name.</returns>
		/// <returns>Null if there is no state for the specified event.</returns>
		/// <param name="eventName">Event name.</param>
		public string HasEventTransition(string eventName)
		{
			if (config.Transition != null && config.Transition.ContainsKey(eventName))
			{
				return config.Transition[eventName];
			}
			return null;
		}

		private IEnumerator RunSequences(List<SequenceViewModel> sequences)
		{
			// Sequences run one after another, each finishing before the next one starts.
			for (int i = 0; i < sequences.Count; i++)
			{
				yield return StartCoroutine(seqProcessor.coProcessSequence(sequences[i]));
			}
		}

		private void GetSequences(String configSequences, List<SequenceViewModel> sequenceModels, Dictionary<String, SequenceViewModel> sequences)
		{
			string sequenceName = configSequences;
			// A missing sequence is logged and skipped, so the state still enters or exits with
			// nothing to run.
			if (!sequences.ContainsKey(sequenceName))
			{
				PSLog.LogError("There is no sequence for: [" + sequenceName + ']');
				return;
			}
			sequenceModels.Add(sequences[sequenceName]);
		}
	}
}
