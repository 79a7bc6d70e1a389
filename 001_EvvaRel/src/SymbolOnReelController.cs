/*
 * Places quest symbols on slot reels and plays their collect effect. InitializeReelSymbols must
 * run first to set the quest controller and prefabs, and RegisterReel builds the reel list.
 * AddSymbolToReels picks a reel and slot, stored as a SubSymbolDefinition. Callers then match spun
 * positions through SymbolsToShowAtIndex and prepareSymbolsAtIndex, which attach an origin object
 * and flag pending work. coIterateList plays the quest accumulation, then each queued definition's
 * effect in turn. CreateSymbol and UpdateSymbolTextureForMilestone build the insert graphic under
 * slot symbols, taking the sprite from the quest milestone config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Framework;
using EvvaRel.Audio;

/// <summary>
/// This manages placing symbols on reel symbols and creating the effect needed for it, used for quests and collections
/// </summary>
public class SymbolOnReelController : MonoBehaviour
{
	protected Vector3 symbolDestination;
	protected GameObject symbolDooberPrefab;
	protected bool addedSymbols = false;
	protected CustomUIGameObject insertSymbol;
	protected List<SubSymbolDefinition> symbolLocations = new List<SubSymbolDefinition>();
	protected int numberOfReelSlots = 15;
	protected List<SlotReel> registeredReels = new List<SlotReel>();
	/// <summary>
	/// Every slot symbol passed to CreateSymbol, kept so UpdateSymbolTextureForMilestone can
	/// rebuild their graphics later.
	/// </summary>
	protected List<SlotSymbolController> insertSymbols = new List<SlotSymbolController>();
	public GameObject burstPrefab;
	protected SlotsQuestController QuestController;
	protected string gameName;

	/// <summary>
	/// Runs pulse, fly and fade for one definition; it does nothing beyond refreshing the
	/// destination when no origin was attached.
	/// </summary>
	IEnumerator showQueuedSymbolEffect(SubSymbolDefinition symbolDef)
	{
		SetSymbolDestination();
	
		if (symbolDef.Origin != null)
		{
			Transform OriginTransform = symbolDef.Origin.transform;
			int numAtOrigin = (symbolDef.TotalSymbols);
			Vector3 currentScale = new Vector3(OriginTransform.localScale.x, OriginTransform.localScale.y, OriginTransform.localScale.z);

			// Scales x and y to an absolute 1.5 while z grows from its current value.
			GoTween grow = OriginTransform.scaleTo(0.12f, new Vector3(1.5f, 1.5f, currentScale.z * 1.5f), false);
			grow.easeType = GoEaseType.BackInOut;
			grow.play();
			yield return StartCoroutine(grow.waitForCompletion());

			GameObject symbol = GameObjectUtils.GetChildGameObjectByName(symbolDef.Origin, "prePlacedGameObject/symbol");
			GameObject text = GameObjectUtils.GetChildGameObjectByName(symbolDef.Origin, "prePlacedGameObject/text");
			StartCoroutine(showSymbolEffect(symbol.transform, numAtOrigin));
			// The wait grows with the count; for 5 symbols it is 0.10 + 0.04 × 5 = 0.30 seconds,
			// overlapping the flying effects started just before.
			yield return new WaitForSeconds(.10f + .04f * numAtOrigin);

			GoTween shrink = OriginTransform.scaleTo(0.12f, new Vector3(1f, 1f, currentScale.z * 1f), false);
			shrink.easeType = GoEaseType.BackOut;
			shrink.play();
			// fadeSymbol's duration defaults to 0, so text and symbol drop straight to alpha 0.35
			// without a gradual fade.
			StartCoroutine(fadeSymbol(text, 0.35f));
			yield return StartCoroutine(fadeSymbol(symbol, 0.35f));
		}
	}

	/// <summary>
	/// Plays the milestone's collect sound through a freshly added AudioSource, or the shared
	/// sparkle effect when the milestone has none, then launches one flying effect per symbol.
	/// </summary>
	IEnumerator showSymbolEffect(Transform origin, int numAtOrigin)
	{
		Quest quest = this.QuestController.GetCurrentQuest();

		if (quest.UIConfig.MilestoneConfig[this.QuestController.QuestAccumulator.GetCurrentAccumulatorMilestome()].SymbolCollectedSound != null)
		{
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			audioSource.PlayOneShot(quest.UIConfig.MilestoneConfig[this.QuestController.QuestAccumulator.GetCurrentAccumulatorMilestome()].SymbolCollectedSound);		
		}
		else
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_intro_sparkle);
		}

		// Start all but the last effect without waiting for them to finish.
		for (int i = 0; i < numAtOrigin-1; i++)
		{
			if (symbolDooberPrefab != null)
			{
				StartCoroutine(CreateEffect(symbolDestination, origin.position, new Vector3(0, 0, 0), symbolDooberPrefab, burstPrefab));
				yield return new WaitForSeconds(.05f);
			}
		}

		// Wait for the last effect to finish.
		if (symbolDooberPrefab != null)
		{
			yield return StartCoroutine(CreateEffect(symbolDestination, origin.position, new Vector3(0, 0, 0), symbolDooberPrefab, burstPrefab));
		}
	}

	/// <summary>
	/// Null prefabs fall back to assets loaded from Resources paths under "insertSymbol".
	/// </summary>
	public void InitializeReelSymbols(SlotsQuestController controller, int numReelSlots, CustomUIGameObject insertPrefab, GameObject dooberPrefab, GameObject burstPrefab, string currentGameName)
	{
		this.QuestController = controller;
		insertSymbol = insertPrefab;

		if (dooberPrefab == null)
		{
			dooberPrefab = Resources.Load(string.Format("insertSymbol/symbolEffect")) as GameObject;
		}

		if (burstPrefab == null)
		{
			burstPrefab = Resources.Load(string.Format("insertSymbol/symbolburstEffect")) as GameObject;
		}

		symbolDooberPrefab = dooberPrefab;
		this.burstPrefab = burstPrefab;
		gameName = currentGameName;
	}

	public void RegisterReel(SlotReel reel, int index)
	{
		// Index 0 resets the list, so registering reels in order 0..n rebuilds it each time.
		if (index == 0)
		{
			registeredReels.Clear();
		}
		registeredReels.Add(reel);
	}

	/// <summary>
	/// Adds a given number of symbols to the reels
	/// </summary>
	/// <param name="numSymbols">total number of symbols to add</param>
	public void AddSymbolToReels(int numSymbols)
	{
		// Only one definition exists at a time; any earlier one is dropped.
		ClearSymbolLocations();

		// Pick any of the reels at random
		int reelIndex = UnityEngine.Random.Range(0, registeredReels.Count - 1);

		// -2 here so the symbol is never on the last position of the reel.
		int numSlots = registeredReels[reelIndex].symbolControllers.Length - 2;

		// Pick any of the symbols in a reel at random
		int symbolIndex = UnityEngine.Random.Range(0, (numSlots));

		// Now set locations
		symbolLocations.Add(new SubSymbolDefinition(reelIndex, symbolIndex, numSymbols));
	}

	public void ClearSymbolLocations()
	{
		symbolLocations.Clear();
	}

	/// <summary>
	/// Sums consumeSymbolDefinition over every definition matching the reel and slot, and returns 0
	/// when none match.
	/// </summary>
	public int SymbolsToShowAtIndex(int reelIndex, int symbolIndex)
	{
		int symbolCount = 0;
		for (int i = 0; i < symbolLocations.Count(); i++)
		{
			if (reelIndex == symbolLocations[i].ReelIndex &&
				symbolIndex == symbolLocations[i].SymbolIndex)
			{
				symbolCount += symbolLocations[i].consumeSymbolDefinition();
			}
		}

		return symbolCount;
	}

	/// <summary>
	/// Each matching definition gets the given object as its origin and sets addedSymbols, which
	/// coIterateList checks.
	/// </summary>
	public void prepareSymbolsAtIndex(int reelIndex, int symbolIndex, GameObject Origin)
	{
		for (int i = 0; i < symbolLocations.Count(); i++)
		{
			if (reelIndex == symbolLocations[i].ReelIndex &&
				symbolIndex == symbolLocations[i].SymbolIndex)
			{
				QueueSymbolEffect(symbolLocations[i], Origin);
			}
		}
    }

	/// <summary>
	/// Lerps sprite color alpha and, when a tk2dTextMesh is present, the material's "_Alpha" float
	/// from 1 toward alphaVal, then sets the final value. With duration 0, only the final
	/// assignment runs.
	/// </summary>
	public IEnumerator fadeSymbol(GameObject go, float alphaVal, float duration = 0f)
	{
		float time = 0;
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();

		while (time < duration)
		{
			time += Time.deltaTime;
			if (sprite != null) 
			{
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Lerp(1, alphaVal, time));
			}

			if(text != null)
			{
				go.GetComponent<Renderer>().material.SetFloat("_Alpha", Mathf.Lerp(1, alphaVal, time));
			}

			yield return null;
		}

		if (sprite != null)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alphaVal);
		}

		if (text != null)
		{
			go.GetComponent<Renderer>().material.SetFloat("_Alpha", alphaVal);
		}
	}

	public void SetSymbolDestination()
	{
		// Targets where the quest accumulator currently sits; showQueuedSymbolEffect reads it
		// again on each run.
		symbolDestination = QuestController.QuestAccumulator.transform.position;
	}

	public void QueueSymbolEffect(SubSymbolDefinition symbol, GameObject origin)
	{
		addedSymbols = true;
		symbol.Origin = origin;
	}

	/// <summary>
	/// The flag is cleared before any yield, so a second call during playback does not replay the
	/// list. Accumulation runs on the accumulator's own object, then each definition plays one
	/// after another, followed by a 0.25 s pause.
	/// </summary>
	public IEnumerator coIterateList()
	{
		if (addedSymbols)
		{
			addedSymbols = false;

			yield return QuestController.QuestAccumulator.StartCoroutine(QuestController.QuestAccumulator.StartQuestAccumulation());

			foreach (SubSymbolDefinition s in symbolLocations)
			{
				yield return StartCoroutine(showQueuedSymbolEffect(s));
			}

			yield return new WaitForSeconds(.25f);
		}
	}

	/// <summary>
	/// Yields one frame, spawns the doober at origin + offset moved 20 units toward negative z, and
	/// skins its "IconSprite/symbol" child from the accumulator's current milestone.
	/// </summary>
	public IEnumerator CreateEffect(Vector3 destination, Vector3 origin, Vector3 offset, GameObject dooberPrefab, GameObject roundelBurstPrefab = null, Popsicle popsicle = null)
	{
		yield return null;
		GameObject doober = (UnityEngine.Object.Instantiate(dooberPrefab, Vector3.zero, Quaternion.identity));
		doober.transform.position = origin + offset;
		doober.transform.Translate(new Vector3(0f, 0f, -20f));
		Transform symbolObj = doober.transform.FindChild("IconSprite/symbol");

		if (symbolObj != null)
		{
			CustomUIObjectController symbolObjCntr = symbolObj.gameObject.GetComponent<CustomUIObjectController>();
			int currMilestone = QuestController.QuestAccumulator.GetCurrentAccumulatorMilestome();
			CustomUIBase baseMPF = QuestController.GetCurrentQuest().UIConfig.MilestoneConfig[currMilestone].MPFSymbol;
			symbolObjCntr.SetupController(baseMPF);
		}

		ReelSymbolEffectFlyScript flyScript = doober.GetComponent<ReelSymbolEffectFlyScript>();
		if (flyScript != null)
		{
			// The accumulator bounce is started on the accumulator, independent of this flight.
			QuestController.QuestAccumulator.StartCoroutine(QuestController.QuestAccumulator.Bounce(0.4f));
			flyScript.flyTimes = .3f;
			flyScript.startDelay = 0.1f;
			// The target is the destination pushed 10 units along Vector3.back.
			flyScript.InitParams(doober.transform.position, destination + Vector3.back * 10f, Vector3.left, roundelBurstPrefab, popsicle);

			// Unity reports a destroyed component as null, so this waits until the fly script's
			// object is gone; without a fly script the coroutine ends right away.
			while (flyScript != null)
			{
				yield return null;
			}
		}
	}

	public GameObject CreateSymbol(SlotSymbolController SlotSymbol)
	{
		// The slot symbol is recorded even when no insert prefab is set, so later milestone
		// updates still visit it.
		insertSymbols.Add(SlotSymbol);
		if (insertSymbol != null)
		{
			GameObject outGameObject = null;
			if (insertSymbol != null)
			{
				// add the symbol on the controller itself
				GameObject go = new GameObject("insertSymbol");
				CustomUIGameObjectController symbolInstanceController = go.AddComponent<CustomUIGameObjectController>();
				symbolInstanceController.gameObject.transform.parent = SlotSymbol.transform;
				symbolInstanceController.gameObject.transform.localPosition = Vector3.zero;
				symbolInstanceController.SetupController(insertSymbol, "insertSymbol/insertSymbol");
				outGameObject = symbolInstanceController.GetInstantiatedGameObject();

				if (outGameObject != null)
				{
					CustomUIObjectController symbol = GameObjectUtils.GetChildGameObjectByName(outGameObject, "prePlacedGameObject/symbol").GetComponent<CustomUIObjectController>();
					Quest quest = this.QuestController.GetCurrentQuest();

					// Takes the milestone from quest progress, whereas CreateEffect uses the
					// accumulator's milestone.
					int milestoneIndex = quest.QuestProgress.CurrentMilestone();
					symbol.SetupController(quest.UIConfig.MilestoneConfig[milestoneIndex].MPFSymbol);
				}
			}

			return outGameObject;
		}
		else
		{
			return null;
		}
	}

	public void UpdateSymbolTextureForMilestone(int milestone = -1)
	{
		// The loop variable shadows the insertSymbol field; the prefab is reached through
		// this.insertSymbol below.
		foreach (SlotSymbolController insertSymbol in insertSymbols)
		{
			GameObject outGameObject = null;

			// add the symbol on the controller itself
			GameObject go = new GameObject("insertSymbol");
			CustomUIGameObjectController symbolInstanceController = go.AddComponent<CustomUIGameObjectController>();
			// Copies the slot symbol's layer onto the new object and its children so it draws with
			// the slot symbol.
			CameraUtils.SetLayerRecursively(symbolInstanceController.gameObject, insertSymbol.gameObject.layer);
			symbolInstanceController.gameObject.transform.parent = insertSymbol.transform;
			symbolInstanceController.gameObject.transform.localPosition = Vector3.zero;
			symbolInstanceController.SetupController(this.insertSymbol, "insertSymbol/insertSymbol");
			outGameObject = symbolInstanceController.GetInstantiatedGameObject();

			if (outGameObject != null)
			{
				CustomUIObjectController symbol = GameObjectUtils.GetChildGameObjectByName(outGameObject, "prePlacedGameObject/symbol").GetComponent<CustomUIObjectController>();
				Quest quest = this.QuestController.GetCurrentQuest();

				// Once -1 is replaced by the current milestone, that value is reused for all later
				// symbols in the loop.
				if(milestone == -1)
				{
					milestone = quest.QuestProgress.CurrentMilestone();
				}
				symbol.SetupController(quest.UIConfig.MilestoneConfig[milestone].MPFSymbol);
			}

			// Called for each slot symbol, with null when setup produced no instance.
			insertSymbol.UpdateInsertSymbol(outGameObject);
		}
	}
}
