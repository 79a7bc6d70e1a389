using System.Collections.Generic;
using System.Collections;
using GameEngine2.Strategies;
using Ninject.Planning.Targets;
using UnityEngine;
using System;
using System.Linq;
using Object = UnityEngine.Object;

namespace GameEngine2
{
	/// <summary>
	/// Transition view: loads art off screen, gets strategies and sequences through events, builds
	/// a state machine, and shows the art once the state machine reports init complete.
	/// </summary>
	public class GenericTransitionView : MonoBehaviour, IView {
		/// <summary>
		/// The list of strategies that the view has.
		/// </summary>
		protected Dictionary<string, AViewStrategy> parsedStrategies;
		
		/// <summary>
		/// The list of sequences that we have gotten from the string sequence file.
		/// </summary>
		protected Dictionary<string, SequenceViewModel> parsedSequences;
		
		/// <summary>
		/// The state machine.
		/// </summary>
		protected StateMachine stateMachine;

		private GameObject artAssets;
		
		protected void OnDispatchEvent(string eventName, object eventData)
		{
			if (eventName == "LoadTransitionAssets")
			{
				StartCoroutine(ProcessView());
			}
			else if (eventName == "ParsedTransitionStrategyData")
			{
				// The payload is [strategies, sequences]; the state machine is initialised only
				// after both have been applied.
				if (eventData is List<object>)
				{
					List<object> returnList = eventData as List<object>;
					ReceiveStrategyAndSequenceData(returnList);
					stateMachine.Init();
				}
				else
				{
					PSLog.LogError("Event " + eventName + " Requires eventData in the form of a List<object>");
				}
			}
			else if (eventName == "ChangeTransitionState")
			{
				if (eventData is string)
				{
					// Throws if no strategy data has been received yet, because stateMachine is
					// only created in BuildStates.
					StartCoroutine(stateMachine.ChangeStateOnEvent(eventData as string));
				}
				else
				{
					PSLog.LogError("Event " + eventName + " Requires eventData in the form of a string");
				}
			}
			else if (eventName == "UnloadTransitionAssets")
			{
				UnloadAllAssets();
			}
			else if (eventName == "TransitionStateInitComplete")
			{
				//bring the view assets in from the cold
				ArtAssets.transform.localPosition = new Vector3(0, 0, -300);
			}
		}

		protected IEnumerator AddAssets()
		{
			string bundleToLoad = GE2GameManager.GetInstance().getCurrentTransition().MetaData.BundleToLoad;
			string prefabToLoad = GE2GameManager.GetInstance().getCurrentTransition().MetaData.PrefabToLoad;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleToLoad, prefabToLoad,
				delegate (GameObject prefab)
				{
					if(prefab != null)
					{
						AddArtAssets(prefab);
					}
					else
					{
						// prefab is always null here, so the message shows the bundle name
						// followed by an empty asset name.
						PSLog.LogError("Art Asset at ["+bundleToLoad+"/"+prefab+"] Not Found for Transition");
					}
				},
				persistent: false);
			
			// Waits one frame before asking for strategy data, even when the asset failed to load.
			yield return null;
			AddStrategiesAndSequences();
		}

		protected void AddArtAssets(GameObject assets)
		{
			ArtAssets = Instantiate(assets);
			ArtAssets.transform.parent = gameObject.transform;
			// Parked far off screen so it is not visible while the states are still being built.
			ArtAssets.transform.localPosition = new Vector3(-50000,-50000,0); ;//keep the view assets off the screen until the state/sequences tell it to move
		}

		 /// <summary>
		 /// Initialization function
		 /// -registers for the game engine events that drive the view
		 /// </summary>
		 public void Initilize()
		{
			PSLog.Log("GenericTransitionView : Initialize called for GameEngine2 game.");
			GE2GameManager.GetInstance().Events.EventDispatched += OnDispatchEvent;
		}

		 /// <summary>
		 /// Processes the game view initilization - this doesn't get called untill the view
		 /// is displaying(this allows assets to be prefetched)
		 /// </summary>
		 public IEnumerator ProcessView()
		 {
		 	yield return StartCoroutine(AddAssets());
		 }

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		public void OnDestroy()
		{
			// Skipped during application quit, so the manager singleton is not touched or
			// recreated while shutting down.
			if (!GE2GameManager.isApplicationQuitting)
			{
				GE2GameManager.GetInstance().Events.EventDispatched -= OnDispatchEvent;
			}
		}

		/// <summary>
		/// The art assets.
		/// </summary>
		public GameObject ArtAssets
		{
			get { return artAssets; }
			set { artAssets = value; }
		}
		/// <summary>
		/// Adds the strategies and sequences.
		/// </summary>
		public void AddStrategiesAndSequences()
		{
			//Create a container for our strategy objects.
			GameObject strategyNode = new GameObject();
			strategyNode.transform.parent = gameObject.transform;
			strategyNode.name = "StrategyNode";
			
			// The strategy node is passed as the parent transform; the parsed result comes back
			// through ParsedTransitionStrategyData.
			GE2GameManager.GetInstance().Events.OnDispatchEvent("ParseTransitionStrategyData", strategyNode.transform);
		}
		
		/// <summary>
		/// Receives the strategy and sequence data returned from the event dispatch call during the processview function.
		/// </summary>
		/// <param name="returnList">Return list.</param>
		public void ReceiveStrategyAndSequenceData(List<object> returnList)
		{
			parsedStrategies = returnList[0] as Dictionary<string, AViewStrategy>;
			parsedSequences = returnList[1] as Dictionary<string, SequenceViewModel>;
			
			//Build the states after we get our strategy and sequence data.
			BuildStates();
		}
		
		/// <summary>
		/// Builds the states.
		/// </summary>
		public void BuildStates()
		{
			//Create the state machine node.
			GameObject stateNode = new GameObject();
			stateNode.transform.parent = gameObject.transform;
			stateNode.name = "State Machine";
			
			//Add a state machine to the state machine node.
			stateMachine = stateNode.AddComponent<StateMachine>();
			
			StageConfig config = GE2GameManager.GetInstance().getCurrentTransition();
			
			foreach(KeyValuePair<string, StateConfig> states in config.States)
			{
				stateMachine.AddState(states.Key, states.Value, parsedSequences);
			}
			
			// With no EntryState configured, the state machine keeps its own default initial
			// state.
			if(config.MetaData != null && config.MetaData.EntryState != null)
			{
				stateMachine.InitialState = config.MetaData.EntryState;
			}
		}
		
		/// <summary>
		/// Unloads the view.
		/// </summary>
		public void UnloadAllAssets()
		{
			if (stateMachine != null && stateMachine.gameObject != null)
			{
				Destroy(stateMachine.gameObject);
				stateMachine = null;
			}
			
			// Throws if unloading happens before strategy data was received, because both
			// dictionaries are still null.
			parsedStrategies.Clear();		
			parsedSequences.Clear();
			
			Transform strategyNode = this.gameObject.transform.FindChild("StrategyNode");
			if (strategyNode != null)
			{
				Destroy(strategyNode.gameObject);
			}

			//unload the art assets for this view
			if (ArtAssets != null)
			{
				Destroy(ArtAssets);
				ArtAssets = null;
			}
			GE2GameManager.GetInstance().Events.OnDispatchEvent("UnloadTransitionAssetsComplete");
		}
	}
}
