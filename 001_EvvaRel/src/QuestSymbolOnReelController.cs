using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EvvaRel.Framework;
using EvvaRel.Audio;


/// <summary>
/// Quest symbol on reel controller. Determines which Symbols get inserted into the reel for a spin and controls the initial effects behind spinning down a 3x5.
/// </summary>
public class QuestSymbolOnReelController : MonoBehaviour {
	protected List<SubSymbolDefinition> symbolLocations = new List<SubSymbolDefinition>();
	protected int numberOfReelSlots = 15;
	protected Vector3 symbolDestination;
	protected GameObject symbolDooberPrefab;
	protected bool addedSymbols = false;
	protected CustomUIGameObject insertSymbolPrefab;
	protected List<SlotReel> registeredReels = new List<SlotReel> ();
	protected SlotsQuestController QuestController;
	protected string gameName;
	protected int accumulationAcquired = 0;
	public GameObject burstPrefab;
	
	protected List<SlotSymbolController> insertSymbols = new List<SlotSymbolController>();
	
	#region routines
	/// <summary>
	/// Pulses the origin symbol up, sends one flying effect per collected symbol, then shrinks and
	/// fades the symbol and its count text. Definitions with no Origin are skipped.
	/// </summary>
	private IEnumerator showQueuedSymbolEffect( SubSymbolDefinition symbolDef )
	{
		SetSymbolDestination();
		
		if(symbolDef.Origin != null)
		{
			Transform OriginTransform = symbolDef.Origin.transform;
			int numAtOrigin = symbolDef.TotalSymbols;
			// Optionally scale the scatter symbol so it looks like it is built up
			Vector3 currentScale = new Vector3(OriginTransform.localScale.x, OriginTransform.localScale.y, OriginTransform.localScale.z);
			// X and Y grow to an absolute 1.5, not relative to the current scale. Only Z is scaled
			// by the current value.
			GoTween grow = GoKitTweenExtensions.scaleTo(OriginTransform, 0.12f, new Vector3(1.5f, 1.5f, currentScale.z * 1.5f), false);
			grow.easeType = GoEaseType.BounceIn;
			grow.play();
			yield return StartCoroutine(grow.waitForCompletion());
			
			GameObject symbol = GameObjectUtils.GetChildGameObjectByName(symbolDef.Origin, "prePlacedGameObject/symbol");
			GameObject text = GameObjectUtils.GetChildGameObjectByName(symbolDef.Origin, "prePlacedGameObject/text");
			
			StartCoroutine( showSymbolEffect(symbol.transform, numAtOrigin) );
			
			// The wait grows with the count so the flights are mostly out before the shrink.
			// Example: 5 symbols wait 0.1 + 0.2 = 0.3 seconds.
			yield return new WaitForSeconds( .1f + 0.04f * numAtOrigin );
			
			// Scale the scatter symbol back down
			GoTween shrink = GoKitTweenExtensions.scaleTo(OriginTransform, 0.12f, new Vector3(1f, 1f, currentScale.z * 1f), false);
			shrink.easeType = GoEaseType.BackInOut;
			shrink.play();
			
			// The second argument is the target alpha and the third is the duration. With duration
			// 0 the fade is applied at once.
			StartCoroutine( fadeSymbol(text, 0.35f, 0.0f));
			yield return StartCoroutine( fadeSymbol(symbol, 0.35f, 0.0f) );
			
		}
	}
	
	private IEnumerator showSymbolEffect( Transform origin, int numAtOrigin )
	{
		
		// Play the "shooting sound" before effects take flight to destination
		Quest quest = QuestController.GetCurrentQuest (string.Empty);
		int currentMilestone = QuestController.QuestAccumulator.GetCurrentAccumulatorMilestome ();
		// The milestone index is range-checked before the milestone's sound is read.
		if (currentMilestone < quest.UIConfig.MilestoneConfig.Length && quest.UIConfig.MilestoneConfig [currentMilestone].SymbolCollectedSound != null) {
			// Have to create an Audio Source to play the milestone's sound
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			audioSource.PlayOneShot(quest.UIConfig.MilestoneConfig[currentMilestone].SymbolCollectedSound);
        } else {
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_intro_sparkle, .5f);
		}
		
		// Launches all but the last effect 0.05 seconds apart without waiting. The last one is
		// awaited after the loop so the routine ends when it lands.
		for (int i = 0; i < (numAtOrigin - 1); ++i ) {
            if (symbolDooberPrefab != null) {
                StartCoroutine(CreateEffect(symbolDestination, origin.position, new Vector3(0, 0, 0), symbolDooberPrefab, burstPrefab));
                yield return new WaitForSeconds( 0.05f );
            }
        }
		
		if( symbolDooberPrefab != null )
			yield return StartCoroutine(CreateEffect(symbolDestination, origin.position, new Vector3(0,0,0), symbolDooberPrefab, burstPrefab));
	}
	
	#endregion
	
	/// <summary>
	/// Missing effect prefabs are loaded from the main bundle, and each load is awaited before the
	/// fields are assigned. The assignments read the parameters, which the load callbacks
	/// overwrite.
	/// </summary>
	public IEnumerator coInitializeReelSymbols(SlotsQuestController controller, int numReelSlots, CustomUIGameObject insertPrefab, GameObject dooberPrefab, GameObject burstPrefab, string currentGameName)
	{
		QuestController = controller;
		insertSymbolPrefab = insertPrefab != null ? insertPrefab : null;
		if (dooberPrefab == null) {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "InsertSymbol/symbolEffect", (GameObject prefab) => {
					dooberPrefab = prefab;
			});
		}
		if (burstPrefab == null) {
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "InsertSymbol/symbolburstEffect", (GameObject prefab) => {
				burstPrefab = prefab;
			});
		}
		symbolDooberPrefab = dooberPrefab;
		this.burstPrefab = burstPrefab;
		gameName = currentGameName;
	}
	
	// Register each reel upon start
	public void RegisterReel( SlotReel reel, int index )
	{
		// Index 0 starts a fresh registration pass, so reels must register in order from index 0.
		if( index == 0 )
		{
			this.registeredReels.Clear();
		}
		this.registeredReels.Add(reel);
	}
	
	/// <summary>
	/// Replaces rather than adds to any pending amount.
	/// </summary>
	public void AddAccumulationToDisplay( int amount )
	{
		accumulationAcquired = amount;
	}
	
	/// <summary>
	/// This method adds the symbols back into the reels at a random reel and row
	/// </summary>
	/// <param name="numSymbols">Number symbols.</param>
	public void AddSymbolToReels( int numSymbols )
	{
		// Only one location is kept per call, because earlier ones are cleared. Integer
		// Random.Range excludes its maximum, so the last reel and the last two rows are never
		// chosen. Example: 5 reels picks reel 0 to 3.
		ClearSymbolLocations();
		int reelIndex = UnityEngine.Random.Range(0, registeredReels.Count - 1);
		int rowIndex = registeredReels [reelIndex].symbolControllers.Length-2;
		
		int symbolIndex  = UnityEngine.Random.Range(0, rowIndex);
		symbolLocations.Add( new SubSymbolDefinition ( reelIndex, symbolIndex, numSymbols ));
	}
	
	/// <summary>
	/// Clears the symbol locations
	/// </summary>
	public void ClearSymbolLocations()
	{
		symbolLocations.Clear();
	}
	
	/// <summary>
	/// Calculates the symbols to show at index. Used when a SlotReel goes to create a SymbolController. It calculates if the symbols should be on that reel and index
	/// and then returns the numbers to create as multiple may exist on the same index
	/// </summary>
	/// <returns>The symbols to show at index.</returns>
	/// <param name="reelIndex">Reel index.</param>
	/// <param name="symbolIndex">Symbol index.</param>
	public int SymbolsToShowAtIndex( int reelIndex, int symbolIndex )
	{
		int symbolsToShow = 0;
		// Counts are summed across matching definitions, which are consumed on read.
		for (int i = 0; i < symbolLocations.Count(); i++) 
		{
			if (reelIndex == symbolLocations [i].ReelIndex && symbolIndex == symbolLocations [i].SymbolIndex) {
				int numSymbols = symbolLocations [i].consumeSymbolDefinition ();
				symbolsToShow += numSymbols;
			}
		}
		return symbolsToShow;
	}
	
	/// <summary>
	/// Prepares the symbols for the SlotController. Take note of the origin. This will determine where the symbols are placed relative to the origin's transforms and childs
	/// </summary>
	/// <param name="reelIndex">Reel index.</param>
	/// <param name="symbolIndex">Symbol index.</param>
	/// <param name="Origin">Origin.</param>
	public void prepareSymbolsAtIndex( int reelIndex, int symbolIndex, GameObject Origin )
	{
		for (int i = 0; i < symbolLocations.Count(); i++) 
		{
			if (reelIndex == symbolLocations [i].ReelIndex && symbolIndex == symbolLocations [i].SymbolIndex) 
			{
				QueueSymbolEffect ( symbolLocations [i], Origin );
			}
		}
	}
	
	/// <summary>
	/// For text its material shader _Apha for other object it is Renderer.Color
	/// </summary>
	/// <returns>The symbol.</returns>
	/// <param name="go">Go.</param>
	/// <param name="alphaVal">Alpha value.</param>
	/// <param name="duration">Duration.</param>
	public IEnumerator fadeSymbol(GameObject go, float alphaVal, float duration = 0f) 
	{
		float time = 0f;
		
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
		
		// The lerp factor is elapsed seconds, not a fraction of duration. For durations under 1
		// the jump to the target comes at the end.
		while (time < duration)
		{
			time += Time.deltaTime;

			if (sprite != null) {
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Lerp(1.0f, alphaVal, time));
			}
			
			if (text != null) {
				go.GetComponent<Renderer>().material.SetFloat("_Alpha", Mathf.Lerp(1.0f, alphaVal, time));	
			}

			yield return null;
		}
		
		if (sprite != null) {
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alphaVal);	
		}
		
		if (text != null) {
			go.GetComponent<Renderer>().material.SetFloat("_Alpha", alphaVal);	
		}
	}
	
	/// <summary>
	/// Sets the symbol destination based off the accumulator
	/// </summary>
	public void SetSymbolDestination() {
		symbolDestination = QuestController.QuestAccumulator.transform.position;
	}
	
	/// <summary>
	/// Queues the symbol effect.
	/// </summary>
	/// <param name="symbol">Symbol.</param>
	/// <param name="origin">Origin.</param>
	public void QueueSymbolEffect(SubSymbolDefinition symbol, GameObject origin)
	{
		// Marks that coIterateList has work to play this spin.
		addedSymbols = true;
		symbol.Origin = origin;
	}
	
	/// <summary>
	/// Iterates through accumulated progress
	/// </summary>
	/// <returns>The through accumulated progress.</returns>
	public IEnumerator IterateThroughAccumulatedProgress()
	{
		// Waits for both the accumulation routine and the meter's own animation flag before
		// clearing the amount.
		if(accumulationAcquired > 0)
		{
			// First, animate the progress meter based off what the user got
			IEnumerator accumulationRoutine = QuestController.QuestAccumulator.StartAdventureAccumulation ( accumulationAcquired );
			yield return QuestController.QuestAccumulator.StartCoroutine( accumulationRoutine );
			
			while (QuestController.QuestAccumulator.IsAnimatingProgress) {
				yield return null;
			}
			
			accumulationAcquired = 0;
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	/// <summary>
	/// Iterates the list.
	/// </summary>
	public IEnumerator coIterateList()
	{
		if(addedSymbols)
		{
			// Cleared before the yields so symbols queued during playback trigger the next pass.
			addedSymbols = false; // Reset this as multiple symbols can be in the same queue for step collection
			yield return QuestController.QuestAccumulator.StartCoroutine( QuestController.QuestAccumulator.StartQuestAccumulation( ));
			// Effects for each location play one after another.
			foreach (SubSymbolDefinition s in symbolLocations) 
			{
				yield return StartCoroutine( showQueuedSymbolEffect(s) );
			}

			yield return new WaitForSeconds(0.25f);
		}
	}
	
	/// <summary>
	/// Creates the effect.
	/// </summary>
	/// <returns>The effect.</returns>
	/// <param name="destination">Destination.</param>
	/// <param name="origin">Origin.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="dooberPrefab">Doober prefab.</param>
	/// <param name="roundelBurstPrefab">Roundel burst prefab.</param>
	/// <param name="popsicle">Popsicle.</param>
	public IEnumerator CreateEffect( Vector3 destination, Vector3 origin, Vector3 offset, GameObject dooberPrefab, GameObject roundelBurstPrefab = null, Popsicle popsicle = null )
	{
		// Delays instantiation by one frame.
		yield return null;
		
		GameObject doober = GameObject.Instantiate( dooberPrefab, Vector3.zero, Quaternion.identity );
				
		doober.transform.position = origin + offset;
		// Pulls the effect toward the camera so it draws above the reels.
		doober.transform.Translate( new Vector3(0,0,-20) );
				
		Transform symbolObj = doober.transform.FindChild ("IconSprite/symbol");
		if(symbolObj != null)
		{
			int currMilestone = QuestController.QuestAccumulator.GetCurrentAccumulatorMilestome();
			QuestMilestoneConfig[] milestoneConfig = QuestController.GetCurrentQuest (string.Empty).UIConfig.MilestoneConfig;
			if(currMilestone < milestoneConfig.Length)
			{
				CustomUIObjectController symbolObjCntr = symbolObj.gameObject.GetComponent<CustomUIObjectController>();
				CustomUIBase baseMPF = milestoneConfig[currMilestone].MPFSymbol;
				symbolObjCntr.SetupController(baseMPF, "main", string.Empty);
			}
		}
		
		ReelSymbolEffectFlyScript flyScript = doober.GetComponent<ReelSymbolEffectFlyScript>();
		if(flyScript != null)
		{
			QuestController.QuestAccumulator.StartCoroutine(QuestController.QuestAccumulator.Bounce( 0.4f ));      
			
			flyScript.flyTimes = 0.3f;
			flyScript.startDelay = 0.1f;
			flyScript.InitParams( doober.transform.position, destination + Vector3.back * 10, Vector3.left, roundelBurstPrefab, popsicle );
			// The fly script is expected to destroy itself on arrival. Unity's null comparison
			// then ends this wait.
			while(flyScript != null)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// The controller is remembered even when no insert prefab exists, so a later milestone update
	/// still reaches it.
	/// </summary>
	public void CreateSymbol( SlotSymbolController SlotSymbol, Action<GameObject> completionCallback = null )
	{
		insertSymbols.Add (SlotSymbol);
		
		if (insertSymbolPrefab != null) 
		{
			CustomUIGameObjectController InsertSymbol = new GameObject("insertSymbol").AddComponent<CustomUIGameObjectController>();
			InsertSymbol.gameObject.transform.parent = SlotSymbol.transform;
			InsertSymbol.gameObject.transform.localPosition = Vector3.zero;
			InsertSymbol.SetupController(insertSymbolPrefab, "main", 
		                             "InsertSymbol/insertSymbol", 
		                             (GameObject insertSymbol) => 
		                             {
				if (insertSymbol != null)
				{
					CustomUIObjectController symbol = GameObjectUtils.GetChildGameObjectByName(insertSymbol, "prePlacedGameObject/symbol").GetComponent<CustomUIObjectController> ();
					Quest quest = QuestController.GetCurrentQuest (string.Empty);
					int milestone = quest.QuestProgress.CurrentMilestone ();				
					symbol.SetupController (quest.UIConfig.MilestoneConfig [milestone].MPFSymbol, 
					                        "main",
					                        string.Empty);
				}
				if (completionCallback != null) {
					completionCallback(insertSymbol);
				}
			}
			);
		}
	}
	
	/// <summary>
	/// Updates the symbol texture for a given milestone
	/// </summary>
	/// <param name="milestone">Milestone.</param>
	public void UpdateSymbolTextureForMilestone(int milestone = -1)
	{
		foreach (SlotSymbolController symbolCtrl in insertSymbols) 
		{
			// Each update adds a new insert object under the symbol.
			CustomUIGameObjectController InsertSymbol = new GameObject("insertSymbol").AddComponent<CustomUIGameObjectController>();
			CameraUtils.SetLayerRecursively(InsertSymbol.gameObject, symbolCtrl.gameObject.layer);

			InsertSymbol.gameObject.transform.parent = symbolCtrl.transform;
			InsertSymbol.gameObject.transform.localPosition = Vector3.zero;
			
			InsertSymbol.SetupController(insertSymbolPrefab, "main", 
			                         "InsertSymbol/insertSymbol", 
			                         (GameObject insertSymbol) => 
			                         {
				if (insertSymbol != null)
				{
					CustomUIObjectController symbol = GameObjectUtils.GetChildGameObjectByName(insertSymbol, "prePlacedGameObject/symbol").GetComponent<CustomUIObjectController> ();
					Quest quest = QuestController.GetCurrentQuest (string.Empty);
					// A milestone of -1 is resolved once from quest progress. The captured
					// variable is then reused by the remaining controllers.
					if (milestone == -1) {
						milestone = quest.QuestProgress.CurrentMilestone ();				
					}
					symbol.SetupController (quest.UIConfig.MilestoneConfig [milestone].MPFSymbol, 
					                        "main",
					                        string.Empty);
				}
				symbolCtrl.UpdateInsertSymbol(insertSymbol);
			}
			);
		}
	}
}
