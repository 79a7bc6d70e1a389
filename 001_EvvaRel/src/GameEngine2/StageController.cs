/*
 * Tracks the active stage, the previous stage and any transition, and drives each stage change as
 * a chain of events on the game manager's bus. A change starts when both ModelReady and ViewReady
 * have arrived, which enters the Entry stage, or when a ChangeStage event names a stage. With a
 * transition it waits for TransitionStateEnterComplete; it then requests UnloadAssets, and on
 * UnloadAssetsComplete requests LoadViewAssets. Beforehand, parseInheritedStages must run so
 * inherited strategies are copied into each stage and the commands referenced by run lines are
 * spliced into sequences. Each StageConfig's parsingStage records its progress, so stages reached
 * by recursion are not processed twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameEngine2;


namespace GameEngine2
{
    public class StageController : AController
    {
		protected string CurrentStage;
		protected string PreviousStage;
		
		protected string CurrentTransition;
		
		/// <summary>
		/// Both flags must be set, in either order, before the Entry stage is entered.
		/// </summary>
		private bool		modelReady;
		private bool		viewReady;
		
		public GameConfiguration	GameConfiguration { 		get;               set;	}
		
		public string				CurrentState { 				get; private set;   }

		protected bool				ShouldUnloadAssets;
		
		protected bool				ShouldShowTransition;
		
		
		/// <summary>
		/// Set by ChangeStage and cleared by ProcessChangeState, so UnloadAssets is requested at
		/// most once per stage change.
		/// </summary>
		protected bool isStageTransitionInProcess;
		
		public void Initialize()
		{
			PSLog.Log("STAGE CONTROLLER : INITIALIZE");

			GE2GameManager.GetInstance().Events.EventDispatched += OnDispatchEvent;
		}
		
		public void SetState(string state)
		{
			CurrentState = state;
		}
		
		
		private void OnDispatchEvent(string eventName, object eventData) {
			
			if(eventName == "OnDestroy") {

				Destroy ();
			}
			else if(eventName == "UnloadAssetsComplete") {
				CompleteChangeState();
			}
			else if(eventName == "ModelReady"){
				modelReady = true;
				InitilizeStage();
			}
			else if(eventName == "ViewReady") {
				viewReady = true;
				InitilizeStage();
			}
			else if(eventName == "ChangeStage") {
				// The payload is {stage, transition}, the transition is optional, and an empty
				// stage name is ignored. For example, {"Bonus", "Fade"} changes to Bonus and shows
				// the Fade transition.
				if(eventData is string[])
				{
					string[] eventDataParams = (eventData as string[]);
					string stageToChangeTo = string.Empty;
					string transitionToTo = string.Empty;
					
					if(eventDataParams.Length > 0)
					{
						stageToChangeTo = eventDataParams[0];
					}
					
					if(eventDataParams.Length > 1)
					{
						transitionToTo = eventDataParams[1];
					}
					
					if(stageToChangeTo != string.Empty) {
						ChangeStage(stageToChangeTo,transitionToTo,true);
					}
				}
				else
				{
					PSLog.LogError("Event " + eventName + " Requires eventData in the form of a string[]");
				}
			}
			else if(eventName == "TransitionStateEnterComplete")
			{
				ProcessChangeState();
			}
			else if(eventName == "TransitionStateLeaveComplete")
			{
				// Finishing the transition's leave sequence is what releases the transition's
				// assets.
				GE2GameManager.GetInstance().Events.OnDispatchEvent("UnloadTransitionAssets");
			}
		}

		
		/// <summary>
		/// For each stage, inheritance is resolved before run commands. Stages already finished
		/// through recursion are passed over by the state checks in both calls.
		/// </summary>
		public void parseInheritedStages()
		{
			foreach(var stage in GameConfiguration.Stages)
			{
				
				parseSingleInheritedStage(stage.Value);
				parseSingleStageRunCommands(stage.Value,this.GameConfiguration.Stages);
			}
		}
		
		/// <summary>
		/// Copies strategies from each listed parent into this stage; on a key clash the stage's
		/// own entry wins, and among parents the first listed wins. A parent that is not complete
		/// is processed first, so the strategies it inherited pass down too. The stage is marked as
		/// parsing inheritance before recursing, so a cycle back to it stops instead of looping.
		/// Unknown parent names are skipped.
		/// </summary>
		public void parseSingleInheritedStage(StageConfig stage)
		{
			if(stage != null && stage.parsingStage < StageConfig.ParsingStage.eParsingInheritance 
				&& stage.InheritStages != null && stage.InheritStages.Count > 0)
			{
				stage.parsingStage = StageConfig.ParsingStage.eParsingInheritance;
				
				foreach(var inheritedStg in stage.InheritStages)
				{
					if(this.GameConfiguration.Stages.ContainsKey(inheritedStg))
					{
						var inheritedStage = this.GameConfiguration.Stages[inheritedStg];
						
						if(inheritedStage.parsingStage != StageConfig.ParsingStage.eParsingComplete)
						{
							parseSingleInheritedStage(inheritedStage);
							parseSingleStageRunCommands(inheritedStage,this.GameConfiguration.Stages);
						}
						
						if(inheritedStage.Strategies != null)
						{
							foreach(var inheritedStgy in  inheritedStage.Strategies)
							{
								if(!stage.Strategies.ContainsKey(inheritedStgy.Key))
								{
									stage.Strategies.Add(inheritedStgy.Key, inheritedStgy.Value);
								}
							}
						}
					}
				}
			}
			
			// Stages with no parents also reach this point and are marked done with inheritance
			// without copying anything.
			if(stage.parsingStage < StageConfig.ParsingStage.eParsingInheritanceComplete)
			{
				stage.parsingStage = StageConfig.ParsingStage.eParsingInheritanceComplete;
			}
		}
		
		/// <summary>
		/// Rewrites each state's enter and leave lists and every external sequence so that each run
		/// line is followed by the commands it refers to. Marking the stage as in progress first
		/// keeps recursive calls from re-entering it. The stage ends up marked complete even when
		/// the work was skipped.
		/// </summary>
		public void parseSingleStageRunCommands(StageConfig stage, Dictionary<string, StageConfig> parsedConfigs)
		{
			if(stage != null && stage.parsingStage != StageConfig.ParsingStage.eParsingRunCommands
				&& stage.parsingStage != StageConfig.ParsingStage.eParsingComplete)
			{
				stage.parsingStage = StageConfig.ParsingStage.eParsingRunCommands;
				
				if(null != stage.States)
				{
					foreach(var state in stage.States)
					{
						if(state.Value.EnterSequence != null && state.Value.EnterSequence.Count > 0)
						{
							state.Value.EnterSequence = ParseRunCommandsSingleState(state.Value.EnterSequence,state.Key,parsedConfigs,stage);
						}
						
						if(state.Value.LeaveSequence != null && state.Value.LeaveSequence.Count > 0)
						{
							state.Value.LeaveSequence = ParseRunCommandsSingleState(state.Value.LeaveSequence,state.Key,parsedConfigs,stage);
						}
					}
				}
				
				if(stage.ExternalSequences != null && stage.ExternalSequences.Count > 0)
				{
					// Expanded lists go into a separate dictionary and are written back
					// afterwards, because assigning through the indexer while enumerating the same
					// dictionary throws InvalidOperationException.
					Dictionary<string,List<string>> newExternalSequences = new Dictionary<string, List<string>>();
					
					foreach(var externalSeq in stage.ExternalSequences)
					{
						newExternalSequences.Add(externalSeq.Key,ParseRunCommandsSingleState(externalSeq.Value,externalSeq.Key,parsedConfigs,stage));
					}
					
					foreach(var externalSeq in newExternalSequences)
					{
						stage.ExternalSequences[externalSeq.Key] = externalSeq.Value;
					}
				}
			}
			stage.parsingStage = StageConfig.ParsingStage.eParsingComplete;
		}
		
		/// <summary>
		/// Works on the passed list itself, so insertions change the caller's list and the same
		/// reference is returned. A run line reads "run Stage [Sequence]". With a sequence name,
		/// that stage's external sequence of that name is used; if there is none, it falls back to
		/// the enter sequence of the state whose name matches the one being parsed. Without a
		/// sequence name, that matching state's enter sequence is used. The referenced stage is
		/// fully parsed first, so its own run lines are already expanded.
		/// </summary>
		protected List<string> ParseRunCommandsSingleState(List<string> stateInternalList, string StateName, Dictionary<string, StageConfig> parsedConfigs, StageConfig currentStage)
		{
			var tmpList = stateInternalList;
			
			int lineNum = 0;
			
			// Keyed by the split array, so identical run lines still get separate entries. The
			// value is the line's index before any insertion.
			Dictionary<string[],int> runLines = new Dictionary<string[], int>();
			
			foreach(var line in tmpList)
			{
				string[] lineParsedv2 = line.Split(' ');
				
				if(lineParsedv2.Length > 0 && lineParsedv2[0].ToLower() == "run")
				{	
					runLines.Add(lineParsedv2, lineNum);
				}
				lineNum++;
			}
			int offsetByLines = 0;
			
			foreach(var runLine in runLines)
			{
				string stageName = string.Empty;
				string sequenceName = string.Empty;
				
				if(runLine.Key.Count() > 1)
				{
					stageName = runLine.Key[1];
				}
				
				if(runLine.Key.Count() > 2)
				{
					sequenceName = runLine.Key[2];
				}
				
				if(stageName != string.Empty)
				{
					StageConfig runStageCmd = null;
					
					if(parsedConfigs.TryGetValue(stageName,out runStageCmd))
					{
						if(runStageCmd.parsingStage != StageConfig.ParsingStage.eParsingComplete)
						{
							parseSingleInheritedStage(runStageCmd);
							parseSingleStageRunCommands(runStageCmd,parsedConfigs);
						}
						
						if(sequenceName != string.Empty)
						{
							List<string> cmdInternal = null;
							
							if(runStageCmd.ExternalSequences.TryGetValue(sequenceName,out cmdInternal))
							{
								// The run line gets the number of spliced commands appended, so
								// "run Bonus Intro" followed by two commands becomes "run Bonus
								// Intro 2".
								tmpList[runLine.Value + offsetByLines] = tmpList[runLine.Value + offsetByLines] + " " + cmdInternal.Count;
								tmpList.InsertRange(runLine.Value + offsetByLines + 1, cmdInternal);
								offsetByLines += cmdInternal.Count;
							}
							else if(runStageCmd.States != null)
							{
								StateConfig cmdState = null;
								if(runStageCmd.States.TryGetValue(StateName,out cmdState))
								{
									if(cmdState.EnterSequence != null)
									{
										cmdInternal = cmdState.EnterSequence;
										tmpList[runLine.Value + offsetByLines] = tmpList[runLine.Value + offsetByLines] + " " + cmdInternal.Count;
										tmpList.InsertRange(runLine.Value + offsetByLines + 1, cmdInternal);
										offsetByLines += cmdInternal.Count;
									}
								}
								else
								{
									tmpList = OutputError("Attempting To Parse Run Command at ["+StateName+"] line:" + runLine.Value + " -- No State By name found when sequenceName: [" + sequenceName + "] could not be found",
										tmpList, runLine.Value + offsetByLines);
								}
							}
							else
							{
								tmpList = OutputError("Attempting To Parse Run Command at ["+StateName+"] line:" + runLine.Value + " -- No States Found in stage when sequenceName: [" + sequenceName + "] could not be found",
									tmpList, runLine.Value + offsetByLines);
							}
						}
						else if(runStageCmd.States != null && runStageCmd.States.Count > 0)
						{
							StateConfig cmdState = null;
							List<string> cmdInternal = null;
							if(runStageCmd.States.TryGetValue(StateName,out cmdState))
							{
								if(cmdState.EnterSequence != null)
								{
									cmdInternal = cmdState.EnterSequence;
									tmpList[runLine.Value + offsetByLines] = tmpList[runLine.Value + offsetByLines] + " " + cmdInternal.Count;
									tmpList.InsertRange(runLine.Value + offsetByLines + 1, cmdInternal);
									offsetByLines += cmdInternal.Count;
								}
								else
								{
									tmpList = OutputError("Attempting To Parse Run Command at ["+StateName+"] line:" + runLine.Value + " --  No EnterSequence Found in state",
										tmpList, runLine.Value + offsetByLines);
								}
							}
							else
							{
								tmpList = OutputError("Attempting To Parse Run Command at ["+StateName+"] line:" + runLine.Value + " --  No State By Name Found in stage",
									tmpList, runLine.Value + offsetByLines);
							}
						}
						else
						{
							tmpList = OutputError("Attempting To Parse Run Command at ["+StateName+"] line:" + runLine.Value + " -- No States Found in stage",
								tmpList, runLine.Value + offsetByLines);
						}
					}
					else
					{
						tmpList = OutputError("Attempting To Parse Run Command at ["+StateName+"] line:" + runLine.Value + " -- StageName :" + stageName + " could not be found",
							tmpList, runLine.Value + offsetByLines);
					}
				}
				else
				{
					tmpList = OutputError("Attempting To Parse Run Command at line:" + runLine.Value + " -- No State found",
						tmpList, runLine.Value + offsetByLines);
				}
			}
			
			return tmpList;
		}
		
		/// <summary>
		/// Logs the message and returns the list unchanged, so the unresolved run line stays in
		/// place without expansion.
		/// </summary>
		public List<string> OutputError(string error, List<string> returnList, int index)
		{
			PSLog.LogError(error);
			return returnList;
		}
		
		public void InitilizeStage() {
			if(modelReady && viewReady) {
				ChangeStage("Entry",string.Empty,false);
			}
		}
		
		/// <summary>
		/// The Entry stage is entered with shouldUnloadAssets false. Otherwise unloading is kept
		/// only when both stages have metadata and the bundle or prefab differs. For example,
		/// moving between two stages that load the same bundle and prefab turns unloading off.
		/// </summary>
		public void ChangeStage(string stage, string transition, bool shouldUnloadAssets) {
			
			PreviousStage = CurrentStage;
			CurrentStage = stage;
			ShouldUnloadAssets = shouldUnloadAssets;
			ShouldShowTransition = !(transition == string.Empty);
			CurrentTransition = transition;
			
			
			if(ShouldUnloadAssets)
			{
				
				if(GetPreviousStage() != null &&
					GetPreviousStage().MetaData != null &&
					GetCurrentStage() != null &&
					GetCurrentStage().MetaData != null)
				{
					string prevBundleToLoad = GetPreviousStage().MetaData.BundleToLoad;
					string prevPrefabToLoad = GetPreviousStage().MetaData.PrefabToLoad;
					string currBundleToLoad = GetCurrentStage().MetaData.BundleToLoad;
					string currPrefabToLoad = GetCurrentStage().MetaData.PrefabToLoad;
					
					ShouldUnloadAssets = !((prevBundleToLoad == currBundleToLoad) && (prevPrefabToLoad == currPrefabToLoad));
				}
				else
				{
					//If One of the meta data is missing and we atempt to upload lets set it to false
					ShouldUnloadAssets = false;
				}
			}
			
			isStageTransitionInProcess = true;
			
			InitiateChangeStage();
		}
		
		/// <summary>
		/// With a transition, the rest waits for TransitionStateEnterComplete after the transition
		/// assets load. Without one, unloading is requested at once.
		/// </summary>
		protected void InitiateChangeStage() {
			if(ShouldShowTransition) {
				GE2GameManager.GetInstance().Events.OnDispatchEvent("LoadTransitionAssets");
			}
			else {
				ProcessChangeState();
			}
		}
		
		protected void ProcessChangeState() {
			if(isStageTransitionInProcess)
			{
				GE2GameManager.GetInstance().Events.OnDispatchEvent("UnloadAssets", ShouldUnloadAssets);
				isStageTransitionInProcess = false;
			}
		}
		
		/// <summary>
		/// The load request carries the same flag that was sent with the unload request.
		/// </summary>
		protected void CompleteChangeState() {
			GE2GameManager.GetInstance().Events.OnDispatchEvent("LoadViewAssets", ShouldUnloadAssets);
		}
		
		/// <summary>
		/// Logs which input is missing before returning null.
		/// </summary>
		public StageConfig GetCurrentStage() {
			if(GameConfiguration != null && CurrentStage != null) {
				return GameConfiguration.GetStage(CurrentStage);
			}
			
			if(GameConfiguration == null)
			{
				PSLog.LogError("GameConfiguration is returning null - explore situation");
			}
			else
			{
				PSLog.LogError("CurrentStage is returning null, this should not happen");
			}
			
			return null;
		}
		
		/// <summary>
		/// Stays null until the second stage change, because PreviousStage is copied from
		/// CurrentStage, which starts out null.
		/// </summary>
		public StageConfig GetPreviousStage() {
			if(PreviousStage != null) {
				return GameConfiguration.GetStage(PreviousStage);
			}
			return null;
		}
		
		public StageConfig GetCurrentTranstition() {
			if(CurrentTransition != null) {
				return GameConfiguration.GetTransition(CurrentTransition);
			}
			return null;
		}
		
		
		public GameConfiguration getGameConfiguration(){
			return GameConfiguration;
		}

		/// <summary>
		/// Unsubscribes only while the application is not quitting.
		/// </summary>
		public override void Destroy()
		{
			if( !GE2GameManager.isApplicationQuitting )
			{
				GE2GameManager.GetInstance().Events.EventDispatched -= OnDispatchEvent;
			}
		}
	}
}
