/*
 * Runs a game stage's view by reacting to events on the game manager's event bus. PrepareView
 * creates a transition child, registers every handler and only then dispatches VIEW_READY.
 * LOAD_VIEW_ASSETS starts processView, which may first load the stage's art prefab, then
 * dispatches PARSE_STRATEGY_DATA and sets up the effects and anchor utilities. The
 * PARSED_STRATEGY_DATA reply builds the state machine, but its Init waits until AssetsLoaded is
 * set by LOAD_VIEW_ASSETS_READY or by processView. UNLOAD_VIEW_ASSETS and OnDestroy tear the nodes
 * down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using UnityEngine;
using GameEngine2.Strategies;
using static GameEngine2.GameEvents;

namespace GameEngine2
{
	public class GenericView : SubViewController, IGenericView, IView
	{
		/// <summary>
		/// Taken from index 0 of the PARSED_STRATEGY_DATA payload and cleared by UnloadAllAssets.
		/// </summary>
		protected Dictionary<string, AViewStrategy> parsedStrategies;
		/// <summary>
		/// Taken from index 1 of the same payload and handed to every state in BuildStates.
		/// </summary>
		protected Dictionary<string, SequenceViewModel> parsedSequences;
		/// <summary>
		/// Created in BuildStates and set back to null in UnloadAllAssets, so it exists only
		/// between those two calls.
		/// </summary>
		protected StateMachine stateMachine;
		
		protected GenericTransitionView transitionView;
		
		/// <summary>
		/// Polled each frame by BeginSequenceProcessing; it is set to true by
		/// LOAD_VIEW_ASSETS_READY, or by processView directly when art loading is skipped.
		/// </summary>
		protected bool AssetsLoaded = false;
		
		/// <summary>
		/// Holds the enum names of HUD item types, because IsMainViewHUDItemVisible compares
		/// against type.ToString().
		/// </summary>
		public List<string> visibleHUDItems = new List<string>();
		
		private GameObject artAssets = null;
		public GameObject ArtAssets
		{
			get
			{
				return artAssets;
			}
			set
			{
				artAssets = value;
			}
		}
		
		protected void Handle_INIT_COMPLETE(object eventData)
		{
			InitializationHasCompleted();
		}
		
		protected void Handle_LOAD_VIEW_ASSETS(object eventData)
		{
			// A missing or non-bool payload gives false, so processView skips the art load and
			// marks assets as loaded at once. This differs from processView's own default of true.
			bool VisibilityDisplayed = false;
			if(eventData is bool)
			{
				VisibilityDisplayed = (bool) eventData;
			}
			StartCoroutine(processView(VisibilityDisplayed));
		}
		
		protected void Handle_PARSED_STRATEGY_DATA(object eventData)
		{
			if(eventData is List<object>)
			{
				List<object> parsedData = eventData as List<object>;
				// The state machine is built here synchronously, before the coroutine below calls
				// its Init.
				ReceiveStrategyAndSequenceData(parsedData);
				StartCoroutine(BeginSequenceProcessing());
			}
			else
			{
				Trace.TraceError("Event PARSED_STRATEGY_DATA Requires eventData in the form of a List<object>");
			}
		}
		
		protected void Handle_CHANGE_STATE(object eventData)
		{
			if(eventData is string)
			{
				// The string is passed on as the event name the state machine reacts to.
				StartCoroutine(stateMachine.ChangeStateOnEvent(eventData as string));
			}
			else
			{
				Trace.TraceError("Event CHANGE_STATE Requires eventData in the form of a string");
			}
		}
		
		protected void Handle_UNLOAD_VIEW_ASSETS(object eventData)
		{
			// A missing or non-bool payload gives false, which keeps the art and clears only the
			// nodes and the parsed data.
			bool destroyMarkedObjects = false;
			if(eventData is bool)
			{
				destroyMarkedObjects = (bool) eventData;
			}
			
			UnloadAllAssets(destroyMarkedObjects);
		}
		
		protected void OnDestroy()
		{
			// Passes true, so destroying the view also destroys the art and still sends
			// UNLOAD_VIEW_ASSETS_COMPLETE.
			UnloadAllAssets(true);
		}
		
		protected void Handle_LOAD_VIEW_ASSETS_READY(object eventData)
		{
			AssetsLoaded = true;
		}
        
		protected IEnumerator BeginSequenceProcessing()
		{     	
			// Waits one frame at a time so that states start only after the art has been
			// instantiated and its components have run Init.
			while(!AssetsLoaded)
			{
				yield return null;
			}
			
			stateMachine.Init();
		}
		
		protected IEnumerator AddAssets()
		{
			// The stage metadata read below is valid only after parsing is complete, so this loop
			// yields each frame until then.
			while( GE2GameManager.GetInstance().getCurrentStage() == null || GE2GameManager.GetInstance().getCurrentStage().parsingStage != StageConfig.ParsingStage.eParsingComplete) 
			{
				yield return null;
			}
	
			//Get the art bundle and prefab paths from the stage metadata
			if(GE2GameManager.GetInstance().getCurrentStage().MetaData != null)
			{
				string bundleToLoad = GE2GameManager.GetInstance().getCurrentStage().MetaData.BundleToLoad;
				string prefabToLoad = GE2GameManager.GetInstance().getCurrentStage().MetaData.PrefabToLoad;

				// Both names must be non-null and non-empty. Otherwise nothing is loaded and this
				// path never dispatches LOAD_VIEW_ASSETS_READY, so BeginSequenceProcessing keeps
				// waiting unless some other sender raises it.
				if(bundleToLoad!= null && bundleToLoad != string.Empty && prefabToLoad != null && prefabToLoad != string.Empty)
				{
					yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleToLoad, prefabToLoad,
				        new AssetBundleManager.AssetLoadedCallback<GameObject>(delegate(GameObject prefab) 
						{
				            if (prefab != null) 
							{
								AddArtAssets(prefab);
				            }
							else
							{
				            	Trace.TraceError("Art Asset at [" + bundleToLoad + "/" + prefabToLoad + "] Not Found for GenericView");
				            }
				        }), true, false, false, true);
				}
			}
			
			yield return null;
		}
		
		protected void AddArtAssets(GameObject assets)
		{
			// The prefab is anchored at MIDDLE with no offset. It is also added to viewObjects,
			// the list kept by the base view controller.
			ArtAssets = InstantiateAndAnchorPrefab(assets, NinePointAnchor.Location.MIDDLE, new Vector3(0,0,0));
			
			viewObjects.Add(ArtAssets);
	
			// Passing true also finds components on inactive children, so hidden parts of the art
			// are initialized too.
			GE2AnimateEvent[] animateEvents = ArtAssets.gameObject.GetComponentsInChildren<GE2AnimateEvent>(true);
			foreach(GE2AnimateEvent animateComponent in animateEvents)
			{
				animateComponent.Init();
			}
			
			TagComponent[] tagComponents = ArtAssets.gameObject.GetComponentsInChildren<TagComponent>(true);
			foreach(TagComponent tagComponent in tagComponents)
			{
				tagComponent.Init();
			}
			
			// Sent only after every component has run Init; it is the event that sets
			// AssetsLoaded.
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.LOAD_VIEW_ASSETS_READY, null);
		}
		
		/// <summary>
		/// The listeners are registered before VIEW_READY is dispatched so that the events it
		/// triggers are caught.
		/// </summary>
		public override IEnumerator PrepareView()
		{
			//Setup Transition GameObject
			GameObject TransitionViewHolder = new GameObject();
			
			transitionView = TransitionViewHolder.gameObject.AddComponent<GenericTransitionView>();
			
			TransitionViewHolder.name = "TransitionView";
			TransitionViewHolder.transform.parent = this.transform;
			TransitionViewHolder.transform.localPosition = Vector3.zero;
			
			// The transition view is set up before any listener is registered.
			transitionView.Initilize();

			//Setup Event Listeners
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_STATE, Handle_CHANGE_STATE);
			// The spin button's states ask for the outcome with a state event ("OnSpin"), and the main
			// view adapter names the state to go to after spending credits: both are state changes.
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.RETRIEVE_OUTCOME, Handle_CHANGE_STATE);
			// TRANSITION_COMMAND goes to the same state-change handler.
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.TRANSITION_COMMAND, Handle_CHANGE_STATE);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.INIT_COMPLETE, Handle_INIT_COMPLETE);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.LOAD_VIEW_ASSETS, Handle_LOAD_VIEW_ASSETS);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.PARSED_STRATEGY_DATA, Handle_PARSED_STRATEGY_DATA);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.UNLOAD_VIEW_ASSETS, Handle_UNLOAD_VIEW_ASSETS);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.LOAD_VIEW_ASSETS_READY, Handle_LOAD_VIEW_ASSETS_READY);
			
			// DestroyView removes this handler again; a new delegate with the same target and
			// method compares equal, so the removal works.
			EventManager.TransitionToPrevious += new EventManager.TransitionToPreviousHandler(BackButtonPressed);
		
			//Start Game
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.VIEW_READY, null);
			
			yield return null;
		}
		
		public IEnumerator processView(bool shouldAddAssets = true)
		{
			if(shouldAddAssets)
			{
				// Waits for the whole art load, including the asset bundle request.
				yield return StartCoroutine(AddAssets());	
			}
			else
			{
				AssetsLoaded = true;
			}
			
			// A do-while, so it yields at least one frame even when the stage already exists.
			do
			{
				yield return null;
			}
			while(GE2GameManager.GetInstance().getCurrentStage() == null);
			
			// The strategy request comes first, so its StrategyNode holder exists before the
			// utilities are initialized.
			AddStrategiesAndSequences();
			InitGameObjectUtilities();
		}
		
		public override void DestroyView()
		{
			// Sent while the listeners are still registered, so they receive these events.
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.DESTROY_DEFAULT_ASSETS, null);
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.ON_DESTROY, null);

			//Unregister all events if a game is active
			if(!GE2GameManager.isApplicationQuitting)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}

			EventManager.TransitionToPrevious -= new EventManager.TransitionToPreviousHandler(BackButtonPressed);

			EventManager.OnGameExit(GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey);
			
			// Called whether or not the application is quitting.
			GE2GameManager.GetInstance().Events.UnRegisterAll();
			
			base.DestroyView();
		}
		
		public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
		{
			// Looks the type up by its enum name in visibleHUDItems.
			return visibleHUDItems.Contains(type.ToString());
		}
		
		public void AddStrategiesAndSequences()
		{
			//Add Utility Nodes
			GameObject StrategyHolder = new GameObject();
			
			StrategyHolder.transform.parent = this.transform;
			// UnloadAllAssets finds this holder by the name "StrategyNode", so both names must
			// stay the same.
			StrategyHolder.name = "StrategyNode";
			
			//Event To Create Non-Manual Strategies/Sequences
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.PARSE_STRATEGY_DATA, StrategyHolder.transform);
		}
		
		public void InitGameObjectUtilities()
		{
			//Get the effects anchor
			GameObject effectAnchorGameObject = null;
			
			// An existing EffectsNode is reused. A new one is put on the "Effects" layer.
			Transform effectsNode = this.transform.FindChild("EffectsNode");
			if(effectsNode == null)
			{
				effectAnchorGameObject = new GameObject();
				effectAnchorGameObject.transform.parent = this.transform;
				effectAnchorGameObject.name = "EffectsNode";
				
				effectAnchorGameObject.layer = LayerMask.NameToLayer("Effects");
			}
			else
			{
				effectAnchorGameObject = effectsNode.gameObject;
			}
			
			//Get the anchor
			Transform AnchorTransform = this.transform.FindChild("ViewAnchors");

			NinePointAnchor artboardAnchor = null;
			
			if(AnchorTransform == null)
			{
				Trace.TraceError("GenericView.InitGameObjectUtilities: ViewAnchors transform not found.");
			}
			else
			{
				artboardAnchor = AnchorTransform.GetComponent<NinePointAnchor>();
			}
			
			// This also covers the case where the ViewAnchors transform was not found. Both
			// problems are only logged, and Init below still runs, possibly with a null anchor.
			if(artboardAnchor == null)
			{
				Trace.TraceError("GenericView.InitGameObjectUtilities: ViewAnchors not found.");
			}
			
			//Init the utilities
			GameObjectUtilities.Init(effectAnchorGameObject, artboardAnchor);			
		}

		public void ReceiveStrategyAndSequenceData(List<object> returnList)
		{			
			// The as casts give null for the wrong type. The list must have at least two entries,
			// or indexing throws.
			parsedStrategies = returnList[0] as Dictionary<string, AViewStrategy>;
			parsedSequences = returnList[1] as Dictionary<string, SequenceViewModel>;
			
			//Build StateMachine
			BuildStates();
		}
		
		public void BuildStates()
		{
			//Get the States
			GameObject stateMachineObject = new GameObject();
			stateMachineObject.transform.parent = this.transform;
			stateMachineObject.name = "State Machine";
			
			// Each call creates a new "State Machine" child.
			stateMachine = stateMachineObject.AddComponent<StateMachine>();
						
			StageConfig myView = GE2GameManager.GetInstance().getCurrentStage();

			//populate the stateMachine
			foreach(KeyValuePair<string, StateConfig> singleState in myView.States)
			{
				stateMachine.AddState(singleState.Key, singleState.Value, parsedSequences);
			}
			
			// InitialState is set only when the metadata names an entry state; otherwise the state
			// machine keeps its own default.
			if(myView.MetaData != null && myView.MetaData.EntryState != null)
			{
				stateMachine.InitialState = myView.MetaData.EntryState;
			}
		}
		
		/// <summary>
		/// Nodes and parsed data are always cleared. Art is destroyed only when asked, and art
		/// events are unregistered first. Ends with UNLOAD_VIEW_ASSETS_COMPLETE, the reply the
		/// stage controller waits for before it loads the next stage's view.
		/// </summary>
		public void UnloadAllAssets(bool unloadArtAssets)
		{
			//Destroy State Nodes
			if(stateMachine != null && stateMachine.gameObject != null)
			{
				GameObject.Destroy(stateMachine.gameObject);
				// Clearing the reference lets a second unload skip this step.
				stateMachine = null;
			}
				
			if(parsedStrategies != null)
			{
				parsedStrategies.Clear();
			}
			
			if(parsedSequences != null)
			{
				parsedSequences.Clear();
			}
			
			//Destroy Strategy Node
			Transform strategyNode = gameObject.transform.FindChild("StrategyNode");
			if(strategyNode != null)
			{
				GameObject.Destroy(strategyNode.gameObject);
			}
			
			// This child is found by the name "ParentObject" and is destroyed whether or not art
			// is unloaded.
			Transform viewAnchors = gameObject.transform.FindChild("ParentObject");
			if(viewAnchors != null)
			{
				GameObject.Destroy(viewAnchors.gameObject);
			}
			
			GameObjectUtilities.ClearPrefabCache();
			
			GE2GameManager hasInstance = GE2GameManager.GetInstance();
			
			//Destory Art
			if( unloadArtAssets && ArtAssets != null)
			{
				if(hasInstance != null && hasInstance.Events != null)
				{
					// Art events are unregistered before the art object is destroyed.
					hasInstance.Events.UnRegisterAllArtEvents();
				}
				GameObject.Destroy(ArtAssets);
				ArtAssets = null;
			}
			
			if(hasInstance != null && hasInstance.Events != null)
			{
				// Sent even when there was nothing to destroy, so anyone waiting for it always
				// gets a reply while the manager exists.
				hasInstance.Events.DispatchEvent(CoreEvents.UNLOAD_VIEW_ASSETS_COMPLETE, null);
			}
		}
		
		public void BackButtonPressed()
		{
			// Turns EventManager's back-navigation callback into a BACK_BUTTON_PRESSED event on
			// the bus.
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.BACK_BUTTON_PRESSED, null);
		}
	}
}
