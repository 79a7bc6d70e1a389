/*
 * Coordinates game startup and stage parsing by reacting to events on the game manager's shared
 * event bus. Initialize builds a new stage controller, initializes the network and wager
 * controllers, and then subscribes to events. When ModelReady arrives, the game configuration goes
 * to the stage controller so stage inheritance and run commands get resolved. ParseStrategyData
 * and ParseTransitionStrategyData pass one transform through the strategy controller and then the
 * sequence controller, and broadcast the results back on the same bus. Destroy tears down the
 * stage controller and unsubscribes.
 */
using System.Collections.Generic;
using GameEngine2.Strategies;
using UnityEngine;

namespace GameEngine2
{
    public class GameController : AController
    {

		private StageController			stageController;
		protected StrategyController	strategyController = new StrategyController();
		protected SequenceController	sequenceController = new SequenceController();
		protected WagerController		wagerController = new WagerController();
		/// <summary>
		/// Set by the ModelReady event, cleared by Initialize, and read through isModelReady.
		/// </summary>
		private bool    modelReady;
		
		
		/// <summary>
		/// Single handler for every dispatched event, and names it does not match are ignored. The
		/// two parse events log an error and do nothing when their payload is not a Transform.
		/// </summary>
		private void OnDispatchEvent(string eventName, object eventData)
		{
			if(eventName == "ModelReady")
			{
				PSLog.Log("GAME CONTROLLER : MODEL READY");
				
				modelReady = true;
				// The configuration must be in place before parseInheritedStages runs, because
				// that method walks its Stages dictionary.
				stageController.GameConfiguration = GE2GameManager.GetInstance().GameModel.GameConfiguration;
				stageController.parseInheritedStages();
			}
			else if(eventName == "LoadViewAssets")
			{
				PSLog.Log("GAME CONTROLLER : LOAD_VIEW_ASSETS");
			}
			else if(eventName == "ParseStrategyData")
			{
				if(eventData is Transform)
				{
					Transform strategyTransform = (eventData as Transform);
					ParseStrategyData(strategyTransform);
				}
				else
				{
					PSLog.LogError("Event " + eventName + " Requires eventData in the form of a transform");
				}
			}
			else if (eventName == "ParseTransitionStrategyData")
			{
				if(eventData is Transform)
				{
					Transform strategyTransform = (eventData as Transform);
					ParseTransitionStrategyData(strategyTransform);
				}
				else
				{
					PSLog.LogError("Event " + eventName + " Requires eventData in the form of a transform");
				}
			}
			else if(eventName == "OnDestroy")
			{
				Destroy();
			}
		}


		private void ParseStrategyData(Transform strategyTransform)
		{
			Dictionary<string, AViewStrategy> strategyList = null;
			Dictionary<string, SequenceViewModel> sequenceList = null;
			
			// The order matters because the sequence controller resolves each sequence line
			// against the strategy dictionary built here. The listener receives a two-item list
			// with strategies at index 0 and sequences at index 1.
			strategyController.Init(strategyTransform);
			
			strategyList = strategyController.ProcessStrategies(GE2GameManager.GetInstance().getCurrentStage());
			
			sequenceController.Init(strategyList);
			
			sequenceList = sequenceController.ProcessSequences(GE2GameManager.GetInstance().getCurrentStage());
			
			List<object> returnData = new List<object>();
			returnData.Add(strategyList);
			returnData.Add(sequenceList);
			
			GE2GameManager.GetInstance().Events.OnDispatchEvent("ParsedStrategyData", returnData);
		}
		
		/// <summary>
		/// Same pipeline as ParseStrategyData, but it reads the current transition config and
		/// answers with ParsedTransitionStrategyData.
		/// </summary>
		private void ParseTransitionStrategyData(Transform strategyTransform)
		{
			Dictionary<string, AViewStrategy> strategyList = null;
			Dictionary<string, SequenceViewModel> sequenceList = null;
			
			strategyController.Init(strategyTransform);
			
			strategyList = strategyController.ProcessStrategies(GE2GameManager.GetInstance().getCurrentTransition());
			
			sequenceController.Init(strategyList);
			
			sequenceList = sequenceController.ProcessSequences(GE2GameManager.GetInstance().getCurrentTransition());
			
			List<object> returnData = new List<object>();
			returnData.Add(strategyList);
			returnData.Add(sequenceList);
			
			GE2GameManager.GetInstance().Events.OnDispatchEvent("ParsedTransitionStrategyData", returnData);
		}

		
        public void Initialize(object gameState)
        {
			PSLog.Log("GAME CONTROLLER : INITIALIZE [" + GE2GameManager.GetInstance().GameName + "]");
			
			modelReady = false;
			
            // A fresh stage controller is built each time, and it subscribes to the bus in its own
            // Initialize before this controller subscribes.
            stageController = new StageController();
			stageController.Initialize();
			
			NetworkController.GetInstance().Initialize();

			
			wagerController.Initialize();
			
			GE2GameManager.GetInstance().Events.EventDispatched += OnDispatchEvent;
			
        }
		
		public bool isModelReady()
		{
			return modelReady;
		}

        /// <summary>
        /// Unsubscribing only happens while the application is not quitting.
        /// </summary>
        public override void Destroy()
        {
			stageController.Destroy();
			if( !GE2GameManager.isApplicationQuitting )
			{
				GE2GameManager.GetInstance().Events.EventDispatched -= OnDispatchEvent;
			}
        }
		
		/// <summary>
		/// Returns null until Initialize has created the stage controller; getCurrentTransition and
		/// getCurrentState do not make this check.
		/// </summary>
		public StageConfig getCurrentStage()
		{
			if(stageController != null)
			{
            	return stageController.GetCurrentStage();
			}
			return null;
		}
		
		public StageConfig getCurrentTransition()
		{
			return stageController.GetCurrentTranstition();
		}
		
		public StageController getStageController()
		{
			return stageController;
		}

		public SequenceController GetSequenceController
		{
			get { return sequenceController; }
		}
		
		public string getCurrentState()
		{
			return stageController.CurrentState;
		}
    }
}
