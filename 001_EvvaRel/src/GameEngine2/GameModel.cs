using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using DorveRo.Network.Controllers;
using UnityEngine;
using GameEngine2.ModelStrategies;
using com.tinyspeck.engine;
using DorveRo.MyVegas.Mobile.Configuration;

/// <summary>
/// Subscribes to the SpinResultReceived event by the GameController and
/// updates the model when the spin result is received.
/// </summary>
namespace GameEngine2
{
	/// <summary>
	/// Holds the writable key/value store and the strategy models built from configuration;
	/// isInitilized turns true only after metadata has loaded.
	/// </summary>
	public class GameModel {
		public WritableModel writableModel;
		public bool isInitilized = false;

		// Mininum number of Arrays of symbols indexes expected in the Spin Result Padding Before list
		public int MininumSpinResultPaddingBeforeCount = 1;

		// Mininum number of Arrays of symbols indexes expected in the Spin Result Padding After list
		public int MininumSpinResultPaddingAfterCount = 2;

		public GameConfiguration GameConfiguration {get; private set;}

		// Controller responsible for Challenges API calls
		public ChallengesController ChallengesController { get; private set; }

		public GE2ComponentModel ComponentModel { get; private set; }

		/// <summary>
		/// Models must be built before metadata loads, because MetaDataReady reads the free-spin
		/// strategy from ComponentModel.
		/// </summary>
		private void ConfigJSONLoaded(GameConfiguration gameConfiguration)
		{
			GameConfiguration = gameConfiguration;
			processInternalModels();

			GE2ConfigManager.GetInstance().LoadMetaData(MetaDataReady);
		}

		public void reinitilizeMetaData()
		{
			GE2ConfigManager.GetInstance().LoadMetaData(MetaDataReadyReinit);
		}

		/// <summary>
		/// Same free-spin total refresh as MetaDataReady, but it dispatches no ModelReady and
		/// leaves isInitilized alone, so a reload does not re-run the startup listeners.
		/// </summary>
		private void MetaDataReadyReinit(GE2Transaction response)
		{
			/*
			* HACK 09/16/2014: In the event of a FreeSpins acceptance it is necessary to update the WinDialogData -> totalFreeSpinsAwarded
			*/
			FreeSpinStateModelStrategy freeSpinStateModel = ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
			if (freeSpinStateModel != null)
			{
				// A null batch amount leaves the previous FreeSpinTotalWinAmount in place rather
				// than resetting it to zero.
				if (freeSpinStateModel.AmountWonInBatchSoFar != null)
				{
					writableModel.SetTypedElement<long>("FreeSpinTotalWinAmount", (long)freeSpinStateModel.AmountWonInBatchSoFar);
				}
			}
		}

		private void MetaDataReady(GE2Transaction response)
		{
			/*
			 * HACK 09/16/2014: In the event of a FreeSpins acceptance it is necessary to update the WinDialogData -> totalFreeSpinsAwarded
			 */
			FreeSpinStateModelStrategy freeSpinStateModel = ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true);
			if (freeSpinStateModel != null)
			{
				if (freeSpinStateModel.AmountWonInBatchSoFar != null)
				{
					writableModel.SetTypedElement<long>("FreeSpinTotalWinAmount", (long)freeSpinStateModel.AmountWonInBatchSoFar);
				}
			}

			// ModelReady is dispatched before isInitilized is set, so listeners that run
			// synchronously still see false.
			GE2GameManager.GetInstance().Events.OnDispatchEvent("ModelReady");
			isInitilized = true;
		}
		
		/// <summary>
		/// Each config entry is space-separated, "event model strategy"; missing tokens fall back
		/// to empty or null, and extra tokens are ignored.
		/// </summary>
		private void processInternalModels()
		{
			ComponentModel = new GE2ComponentModel();

			if (GameConfiguration.Models.ModelStrategies != null)
			{
				foreach (string modelStrategy in GameConfiguration.Models.ModelStrategies)
				{
					// Split(' ') keeps empty tokens, so a double space shifts the later fields one
					// position.
					string[] fullModelStrategyName = modelStrategy.Split(' ');
					
					string eventName = string.Empty;
					string modelClassName = string.Empty;
					string strategyClassName = string.Empty;

					if (fullModelStrategyName.Length > 0)
					{
						eventName = fullModelStrategyName[0];
					}
					
					if (fullModelStrategyName.Length > 1)
					{
						modelClassName = fullModelStrategyName[1];
					}
					
					if (fullModelStrategyName.Length > 2)
					{
						strategyClassName = fullModelStrategyName[2];
					}
					
					ComponentModel.addModel(eventName, modelClassName, strategyClassName);
				}
			}

			if (GameConfiguration.Models.Triggers != null)
			{
				foreach (string trigger in GameConfiguration.Models.Triggers)
				{
					string[] fullTriggerName = trigger.Split(' ');
					
					string eventName = string.Empty;
					// Trigger and override class and function names default to null, unlike model
					// names, which default to empty.
					string triggerClassName = null;
					string triggerFunctionName = null;
					if (fullTriggerName.Length > 0)
					{
						eventName = fullTriggerName[0];
					}
					
					if (fullTriggerName.Length > 1)
					{// if set to empty = we don't want to do any direct action just load in the variable
						triggerClassName = fullTriggerName[1];
					}
					
					if (fullTriggerName.Length > 2)
					{
						triggerFunctionName = fullTriggerName[2];
					}
					
					ComponentModel.addTrigger(eventName, triggerClassName, triggerFunctionName);
				}
			}

			if (GameConfiguration.Models.Overrides != null)
			{
				foreach (string overriding in GameConfiguration.Models.Overrides)
				{
					string[] fullOverride = overriding.Split(' ');
					
					string dataName = string.Empty;
					string className = null;
					string functionName = null;
					
					if (fullOverride.Length > 0)
					{
						dataName = fullOverride[0];
					}
					
					if (fullOverride.Length > 1)
					{
						className = fullOverride[1];
					}
					
					if (fullOverride.Length > 2)
					{
						functionName = fullOverride[2];
					}
					
					ComponentModel.addOverride(dataName, className, functionName);
				}
			}
		}
		
		//This is the game engine dispatch event listener
		private void OnDispatchEvent(string eventName, object eventData)
		{
			if (eventName == "SpinResultReceived")
			{
				SpinModelStrategy spinStrategy = ComponentModel.getModel<SpinModelStrategy>(String.Empty, String.Empty, true);
				if (spinStrategy != null)
				{
					// When the server sends a payout it is stored; when it does not, the last
					// stored payout, or 0, is written back into the strategy.
					if (spinStrategy.TotalPayout != null)
					{
                        GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("TotalPayout", (long)spinStrategy.TotalPayout);
					}
					else
					{
						spinStrategy.TotalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
					}
				}
			}
			else if (eventName == "FreeSpinPackageReceived")
			{
				FreeSpinStateModelStrategy freeSpinStateModel = ComponentModel.getModel<FreeSpinStateModelStrategy>(String.Empty, String.Empty, true);

				if (freeSpinStateModel != null)
				{
					if (freeSpinStateModel.returnedFreeSpins != null)
					{
						// Remaining and total are both set to the returned count, so a new package
						// restarts the countdown.
						writableModel.SetTypedElement<int>("FreeSpinsRemaining", (int)freeSpinStateModel.returnedFreeSpins);
						writableModel.SetTypedElement<int>("FreeSpinsTotal", (int)freeSpinStateModel.returnedFreeSpins);
					}
				}
			}
			else if (eventName == "ClearModelData")
			{
				// Throws InvalidCastException if eventData is not a List<string>.
				ClearModelData((List<string>)eventData);
			}
			else if (eventName == "OnDestroy")
			{
				// Unsubscribing inside the handler keeps the singleton event from holding this
				// model after teardown.
				GE2GameManager.GetInstance().Events.DispatchEvent -= OnDispatchEvent;
			}
		}

		private void ClearModelData(List<string> dataNames)
		{
		}
		
		//the initilize function
		//this is just used to create all the strutures needed beacuse of
		//children being derived from this class
		public void Initialize(string gameName)
		{
			// The writable model exists before the config load starts, because ConfigJSONLoaded
			// may call back synchronously and use it.
			writableModel = new WritableModel();
			ChallengesController = new ChallengesController("challenges/journey");
			GE2ConfigManager.GetInstance().LoadConfigJSON(gameName, ConfigJSONLoaded);
			//register to recieve messages from the game engine
			GE2GameManager.GetInstance().Events.DispatchEvent += OnDispatchEvent;
		}

		//gets the padding for the reel bulldozer layout before the actual result symbols
		public int[][] GetSpinResultPaddingBefore(string activeReelStrip)
		{
			SpinModelStrategy spinStrategy = ComponentModel.getModel<SpinModelStrategy>(String.Empty, String.Empty, true);
			SpinMetaDataModelStrategy metaDataStrategy = ComponentModel.getModel<SpinMetaDataModelStrategy>(String.Empty, String.Empty, true);

			// The reel count comes from the result grid; the strip returned below must contain at
			// least that many reels.
			int[][] symbolIndexes = spinStrategy.ReelsBySymbolIndex;

			int[][] spinResultPaddingBefore = spinStrategy.SpinResultPaddingBefore;
			
			// The padding array is filled in place, so the strategy's own array is changed as well
			// as returned.
			if (spinResultPaddingBefore == null)
			{
				spinResultPaddingBefore = new int[symbolIndexes.Length][];
			}
			
			List<List<string>> reelByStripIndex = GE2GameManager.GetInstance().getCurrentStage().MetaData.ReelStrips.GetStrip(activeReelStrip);
			
			int reelIndex;
			
			for (reelIndex = 0; reelIndex < symbolIndexes.Length; reelIndex++)
			{   
				List<string> reelSymbolNames = reelByStripIndex[reelIndex];
				List<int> resultPaddingBefore;
				
				//ready to process
				if (spinResultPaddingBefore[reelIndex] != null)
				{
					resultPaddingBefore = spinResultPaddingBefore[reelIndex].ToList<int>();
				}
				else
				{
					resultPaddingBefore = new List<int>();
				}
				
				
				// Tops each reel up to MininumSpinResultPaddingBeforeCount, inserting at the
				// front; with 0 server entries and a minimum of 1, one random symbol is added.
				// Longer server lists are kept as they are.
				for (int i = resultPaddingBefore.Count; i < MininumSpinResultPaddingBeforeCount; i++)
				{
					//pull out a random
					int symbolNameIndex = UnityEngine.Random.Range(0, reelSymbolNames.Count);
					// Converts the strip symbol name into its global symbol index; a name that is
					// not in SymbolsAtIndexPosition gives -1.
					resultPaddingBefore.Insert(0, metaDataStrategy.SymbolsAtIndexPosition.IndexOf(reelSymbolNames[symbolNameIndex]));
				}
				
				spinResultPaddingBefore[reelIndex] = resultPaddingBefore.ToArray();
				
			}
			return spinResultPaddingBefore;
		}
		
		//gets the padding for the reel bulldozer layout after the actual result symbols
		public int[][] GetSpinResultPaddingAfter(string activeReelStrip)
		{
			SpinModelStrategy spinStrategy = ComponentModel.getModel<SpinModelStrategy>(String.Empty, String.Empty, true);
			SpinMetaDataModelStrategy metaDataStrategy = ComponentModel.getModel<SpinMetaDataModelStrategy>(String.Empty, String.Empty, true);

			int[][] symbolIndexes = spinStrategy.ReelsBySymbolIndex;

			int[][] spinResultPaddingAfter = spinStrategy.SpinResultPaddingAfter;
			
			if (spinResultPaddingAfter == null)
			{
				spinResultPaddingAfter = new int[symbolIndexes.Length][];
			}
			
			List<List<string>> reelByStripIndex = GE2GameManager.GetInstance().getCurrentStage().MetaData.ReelStrips.GetStrip(activeReelStrip);
			
			int reelIndex;
			
			for (reelIndex = 0; reelIndex < symbolIndexes.Length; reelIndex++)
			{   
				List<string> reelSymbolNames = reelByStripIndex[reelIndex];
				List<int> resultPaddingAfter;
				
				//ready to process
				if (spinResultPaddingAfter[reelIndex] != null)
				{
					resultPaddingAfter = spinResultPaddingAfter[reelIndex].ToList<int>();
				}
				else
				{
					resultPaddingAfter = new List<int>();
				}
				
				
				// Same as before-padding, but entries are appended; with the default minimum of 2
				// and one server entry, one random symbol is added.
				for (int i = resultPaddingAfter.Count; i < MininumSpinResultPaddingAfterCount; i++)
				{
					//pull out a random
					int symbolNameIndex = UnityEngine.Random.Range(0, reelSymbolNames.Count);
					resultPaddingAfter.Add(metaDataStrategy.SymbolsAtIndexPosition.IndexOf(reelSymbolNames[symbolNameIndex]));
				}
				
				spinResultPaddingAfter[reelIndex] = resultPaddingAfter.ToArray();
				
			}
			return spinResultPaddingAfter;
		}
	}
}
