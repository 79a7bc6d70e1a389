/*
 * Turns the enter and leave command lists of every state in a stage config into
 * SequenceViewModels, whose steps each hold a resolved strategy instance and MethodInfo. Init must
 * be given the strategy dictionary first, because every step's strategy name is looked up in it.
 * Lines that fail to resolve are logged and dropped, and the rest of their sequence is kept.
 */
using System.Collections.Generic;
using System.Reflection;
using GameEngine2.Strategies;
using UnityEngine;

namespace GameEngine2
{
    public class SequenceController : AController
    {
		protected Dictionary<string, AViewStrategy> strategyDictionary;

		public Dictionary<string, AViewStrategy> GetStrategiesDictionay { get { return strategyDictionary; } }
        public SequenceController()
        {
        }

		public void Init(Dictionary<string, AViewStrategy> strategyDictionary) {
			this.strategyDictionary = strategyDictionary;
		}


	 	/// <summary>
	 	/// Each key is the state name plus a suffix, so a state named Idle yields Idle_enter and
	 	/// Idle_leave. States with empty or missing lists produce no entry, and a null stage gives
	 	/// an empty dictionary after logging.
	 	/// </summary>
	 	public Dictionary<string, SequenceViewModel> ProcessSequences(StageConfig currentStage)
        {
			Dictionary<string, SequenceViewModel> sequenceList						= new Dictionary<string, SequenceViewModel>();
			Dictionary<string, List<string>> unprocessedSequenceList				= new Dictionary<string, List<string>>();

			if (currentStage != null) {
				foreach (var state in currentStage.States) {
					if (state.Value != null && state.Value.EnterSequence != null && state.Value.EnterSequence.Count > 0) {
						unprocessedSequenceList.Add(state.Key + "_enter", state.Value.EnterSequence);
					}
					if (state.Value != null && state.Value.LeaveSequence != null && state.Value.LeaveSequence.Count > 0) {	
						unprocessedSequenceList.Add(state.Key + "_leave", state.Value.LeaveSequence);
					}
				}
				
				foreach (var kvpair in unprocessedSequenceList) {
					string currentSequenceName = kvpair.Key;
					List<string> currentSequenceList = kvpair.Value;

					SequenceViewModel currentSequenceViewModel = ParseSequence(currentSequenceList);

					if(currentSequenceViewModel != null) {
						sequenceList.Add(currentSequenceName, currentSequenceViewModel);
					}
				}
			}
			else {
				PSLog.LogError("CurrentStage is null, are their any stages defined in your JSON?");
			}
            return sequenceList;
        }
		
		/// <summary>
		/// Each line is an optional call, wait or group keyword, then a strategy name, a method
		/// name and any number of space-separated string arguments. For example, "wait Reels Spin
		/// 2" gives eWait, strategy Reels, method Spin and arguments ["2"]. An unknown first word
		/// leaves the type as eCall and is itself read as the strategy name. A model is always
		/// returned, empty if every line was skipped.
		/// </summary>
		protected SequenceViewModel ParseSequence(List<string> sequenceString) {
			
			SequenceViewModel sequenceViewModelCurrent = new SequenceViewModel();

			foreach (string line in sequenceString) {
				
				string[] splitLine = line.Split(' ');

				if(splitLine.Length < 2) {
					PSLog.LogError("Parsed Sequence Element has too few arguments: [" + line + "]");
					continue;
				}
				
				int index = 0;

				EvaluationType evalType = EvaluationType.eCall;
				switch (splitLine[index].ToLower())
				{
				// Run lines are skipped here because StageController has already placed the
				// commands they reference right after them.
				case "run": 	//not sure how to handle this
					continue;

				case "call":
					evalType = EvaluationType.eCall;
					index++;
					break;

				case "wait":
					evalType = EvaluationType.eWait;
					index++;
					break;

				case "group": 
					evalType = EvaluationType.eGroup;
					index++;
					break;
				}
				
				if(!strategyDictionary.ContainsKey(splitLine[index])) {
					PSLog.LogError("Strategy Refrenced by Sequence Does not exist: [" + line + "]");
					continue;
				}
				
				AViewStrategy strategyToStore = strategyDictionary[splitLine[index]];
				
				if(strategyToStore == null)
				{
					PSLog.LogError("Strategy Refrenced by Sequence is null: [" + line + "]");
					continue;
				}
				
				index++;
				
				// This catches a missing method name: "call Reels" passes the first length check
				// but fails here.
				if(splitLine.Length <= index)
				{
					PSLog.LogError("Parsed Sequence Element has too few arguments: [" + line + "]");
					continue;
				}
				
				string methodNameToStore = splitLine[index];
				// GetMethod finds only public methods, and it throws AmbiguousMatchException when
				// the name is overloaded.
				MethodInfo method = strategyToStore.GetType().GetMethod(methodNameToStore);
				
				if(method == null) {
					PSLog.LogError("Method Refrenced in Strategy does not exist on Strategy: [" + line + "]");
					continue;
				}
				
				index++;
				
				string[] stringParamsToStore = null;
				
				// Arguments stay null, not an empty array, when the line ends with the method
				// name.
				if(splitLine.Length - index > 0)
				{
					stringParamsToStore = new string[splitLine.Length - index];
					System.Array.Copy(splitLine, index, stringParamsToStore, 0, splitLine.Length - index);
				}
				
				string eventBeingListenedTo = string.Empty;

				sequenceViewModelCurrent.sequenceList.Add(new SingleSequenceViewModel(evalType, strategyToStore, method, stringParamsToStore, line, eventBeingListenedTo));
			}
			
			return sequenceViewModelCurrent;
         }
		
		public override void Destroy()
		{
			
		}
    }
}
