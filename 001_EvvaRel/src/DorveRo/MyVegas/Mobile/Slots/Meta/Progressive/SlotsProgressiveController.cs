/*
 * Keeps slot-game progressive jackpots in step with server data and draws them in the lobby and on
 * the reels. Incoming jackpot lists are merged into parsedProgressiveData, keyed by normalized
 * game id. Card views, reel containers and counters then read that shared table. A spin runs in a
 * fixed order: setSpinStarted clears the per-spin state, setSpinResult fills symbolIndices and
 * queues wins, and coCreateSymbol and ShowSymbolEffect build and light the reel subsymbols.
 * LoadProgressiveSymbol, usually started through PrepareProgressiveForView, must run first so the
 * symbol prefab exists. Card setup is driven by static events wired in Awake.
 */
using GameEngine2.ModelStrategies;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using DorveRo.Network.Models;
using DorveRo.Network;

namespace DorveRo.MyVegas.Mobile.Slots.Meta.Progressive
{
	/// <summary>
	/// Adds the slot-specific parts to the shared progressive controller: card and container
	/// prefabs, spin-result parsing and reel subsymbol effects.
	/// </summary>
	public class SlotsProgressiveController : ProgressiveController
	{
		#region Constants
		private const string CARD_VIEW_PATH = "Prefabs/Meta/Progressives/ProgressiveCardView";
		private const string CARD_MYSTERY_VIEW_PATH = "Prefabs/Meta/Progressives/MysteryProgressiveCardView";
		private const string CARD_MULTILEVEL_VIEW_PATH = "Prefabs/Meta/Progressives/MultiProgressiveCardView";
		private const string CARD_MULTIGAME_VIEW_PATH = "Prefabs/Meta/Progressives/MultiGameProgressiveCardView";
		#endregion
		#region Variables/Properties

		/// <summary>
		/// Holds the last raw jackpot list passed to parseIncomingProgressiveData, replaced whole
		/// on each update.
		/// </summary>
		public List<GameJackpot> progressiveData { get; protected set; }

		/// <summary>
		/// The subsymbol prefab that coCreateSymbol clones for each progressive reel symbol.
		/// LoadProgressiveSymbol fills it and Cleanup drops it.
		/// </summary>
		[SerializeField] private GameObject slotsSymbol;

		protected int SymbolHeight = 300;
		protected List<tk2dTextMesh> updateTextMeshes;

		/// <summary>
		/// Subsymbols lit during the current spin, so the next spin can hide exactly those. Stays
		/// null until SetupProgressiveController runs.
		/// </summary>
		protected List<SlotsProgressiveSubsymbol> currentSpinSubsymbols;

		private static Dictionary<string, int> fuo;
		/// <summary>
		/// Size of the previous multi-game jackpot list. -1 means no list of more than one game has
		/// been seen yet, so the removal step in parseIncomingProgressiveData skips its first such
		/// list.
		/// </summary>
		private int LastSize = -1;

		#endregion



		#region SetupAndTearDown
		/// <summary>
		/// Subscribes to static events. Because they are static, each one is removed again in
		/// OnDestroy so a destroyed controller is not called.
		/// </summary>
		private void Awake()
		{
			SlotsGameCard.GameCardInitialized += OnGameCardInitialized;

			JackpotDataWrapper.NewJackpotWinner += OnNewJackpotWinner;

			ProgressiveCounterView.OnProgressiveCounterDestroyed += UpdateProgressiveData;
			ProgressiveCounterView.OnProgressiveCounterInit += SetProgressiveCounterView;
		}

		private void OnDestroy()
		{
			SlotsGameCard.GameCardInitialized -= OnGameCardInitialized;

			ProgressiveCounterView.OnProgressiveCounterDestroyed -= UpdateProgressiveData;
			ProgressiveCounterView.OnProgressiveCounterInit -= SetProgressiveCounterView;

			JackpotDataWrapper.NewJackpotWinner -= OnNewJackpotWinner;
		}


		/// <summary>
		/// Passes a winner broadcast to the shared remote-win queue. The amount is cast to long,
		/// which drops any fractional part.
		/// </summary>
		private void OnNewJackpotWinner(GameJackpotWinEvent newWinnerData)
		{
			if (newWinnerData == null)
			{
				return;
			}
            queueRemoteWinEvent (newWinnerData.FacebookId, (long)newWinnerData.AmountWon);
		}

		#endregion

		#region Class Functions

		/// <summary>
		/// Reports whether the progressive can trigger on a given reel. Simple jackpots count on
		/// every reel. MultiLevel jackpots widen with the qualifying level: at level 3 or above
		/// every reel counts, at level 2 only reels up to 3, at level 1 only reels up to 2, and
		/// below that none. For example, level 2 with reel 4 returns false. Other types and unknown
		/// games return false.
		/// </summary>
		public override bool getIsProgressiveActiveOnReel(int reel)
		{
			ProgressiveDataElement currentGame = GetProgressiveDataElement(currentGameId);
			if(currentGame!=null)
			{
				ProgressiveType progressionType = currentGame.TypeOfProgressive;
				switch(progressionType)
				{
					case ProgressiveType.Simple:
						return true;
					case ProgressiveType.MultiLevel:
						int level = progressiveQualifyingLevel(currentGameId);
						if(level>=3)
						{
							return true;
						}
						else if(level>=2)
						{
							if(reel<=3)
							{
								return true;
							}
						}
						else if(level>=1)
						{
							if(reel<=2)
							{
								return true;
							}
						}
						break;
				}
			}
			return false;
		}
			
		/// <summary>
		/// Runs when any lobby game card finishes setting up and ignores cards whose game has no
		/// progressive entry. Simple and MultiLevel both start the same generic loader. Whether the
		/// card shows a single or multi-level view depends on the prefab that loader finds.
		/// </summary>
		private void OnGameCardInitialized(string gameName, GameObject gameCardObj)
		{
			ProgressiveDataElement checkIfCurEventIsForElem = GetProgressiveDataElement(gameName);

			if(checkIfCurEventIsForElem==null)
				return;

			ProgressiveType curType = GetProgressiveDataElement(gameName).TypeOfProgressive;

			// The card component may be null here. LoadProgressiveCardView then only instantiates
			// a prefab if the card reports it is not coming soon.
			SlotsGameCard gameCard = (gameCardObj != null) ? gameCardObj.GetComponent<SlotsGameCard>() : null;

			if(curType == ProgressiveType.Simple)
			{
				StartCoroutine(InitProgressiveCardView<ProgressiveSingleJackpotGameData>(gameName, gameCard,checkIfCurEventIsForElem));
			}
			else if(curType == ProgressiveType.MultiLevel)
			{
				StartCoroutine(InitProgressiveCardView<ProgressiveSingleJackpotGameData>(gameName, gameCard,checkIfCurEventIsForElem));
			}
		}
			
		/// <summary>
		/// Loads the game's progressive asset, makes sure it has jackpot level data, then places
		/// and fills the card view the level data names. If the first read gives no level data,
		/// LoadProgressiveData runs and the read is tried once more. If there is still none, the
		/// coroutine stops and no view is built.
		/// </summary>
		private IEnumerator InitProgressiveCardView<T>(string gameName, SlotsGameCard gameCard, ProgressiveDataElement progData) where T : ProgressiveGameData
		{
			string actionStr = "_menus/_progressive/" + gameName;
			Coroutine<T> gameCor = AssetBundleManager.GetAssetFromBundle<T>(actionStr, "progressivegamedata");
			yield return gameCor.coroutine;

			if(gameCor.Value != null && MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(gameName))
			{
				ProgressiveLevelData jackpotLevelData = gameCor.Value.getJackpotLevel();
				if (jackpotLevelData == null)
				{
					yield return StartCoroutine(LoadProgressiveData<T>(gameCor.Value, gameName));
					jackpotLevelData = gameCor.Value.getJackpotLevel();
					if (jackpotLevelData == null)
					{
						yield break;
					}
				}

				GameObject temp = null;
				// Only the first level data seen for a game is cached, so later loads reuse the
				// cached CardViewPath rather than the new asset's.
				if(!progressiveLevelData.ContainsKey(gameName))
				{
					progressiveLevelData[gameName] = jackpotLevelData;
				}
				string cardviewPath = progressiveLevelData[gameName].CardViewPath;
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", cardviewPath, (prefab) => { temp = LoadProgressiveCardView(prefab, gameCard); });

				// The prefab's component decides the branch. A single view is initialized from the
				// level data and colour, then bound to the single-jackpot wrapper. A multi view is
				// bound to the list of multi-jackpot wrappers.
				if (temp != null && temp.GetComponent<ProgressiveCardView>() != null)
				{
					ProgressiveCardView cardView = temp.GetComponent<ProgressiveCardView>();
					if (cardView != null)
					{
						ProgressiveGameData gameData = gameCor.Value;
						Color menucolor = gameData!=null ? gameData.menuCard : gameCard.GetCardData().colorBottom;
						yield return StartCoroutine(cardView.coInitialize(jackpotLevelData, menucolor));
						cardView.GetProgressiveCounterView().Initialize(progData.GetSingleJackpotDataWrapper());
					}
				}
				else if (temp != null && temp.GetComponent<MultiProgressiveCardView>() != null)
				{
					MultiProgressiveCardView cardView = temp.GetComponent<MultiProgressiveCardView>();
					if(cardView != null)
					{
						cardView.Initialize(progData.GetMultiJackpotDataWrappers());
					}
				}
			}
		}

		/// <summary>
		/// Clones the card-view prefab and moves it under the card's jackpot parent at the card's
		/// chosen position and unit scale. Returns null if the prefab is missing or the card is
		/// coming soon.
		/// </summary>
		private GameObject LoadProgressiveCardView(GameObject prefab, SlotsGameCard gameCard)
		{
			if(prefab != null && !gameCard.IsComingSoon())
			{
				GameObject temp = Instantiate(prefab);
				// Places the fresh clone far off-screen so it is not seen in the scene root before
				// it is reparented below.
				temp.gameObject.transform.localPosition = new Vector3 (-1000, -1000, 1000);

				if(temp != null && gameCard != null)
				{
					gameCard.SetJackpotViewObject(temp);
					temp.transform.parent = gameCard.ProgressiveViewParent;
					temp.transform.localPosition = gameCard.GetProgressiveViewPosition();
					temp.transform.localScale = Vector3.one;
					return temp;
				}
				else
				{
					GameObject.Destroy(temp);
				}
			}
			return null;
		}

		/// <summary>
		/// Loads the multi-level card prefab from its fixed path and binds it to the game's
		/// multi-jackpot wrappers. It yields one frame and does nothing when no card is given.
		/// </summary>
		private IEnumerator InitMultiProgressiveCardView(string gameName, SlotsGameCard gameCard, ProgressiveDataElement progrData)
		{
			if (gameCard == null)
			{
				yield return null;
				yield break;
			}

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", CARD_MULTILEVEL_VIEW_PATH, (prefab) => {
				GameObject temp = LoadProgressiveCardView(prefab, gameCard);

				if(temp != null)
				{
					gameCard.SetJackpotViewObject(temp);
					MultiProgressiveCardView cardView = temp.GetComponent<MultiProgressiveCardView>();

					if(cardView != null)
					{
						cardView.Initialize(progrData.GetMultiJackpotDataWrappers());
					}
				}
			});
		}

		/// <summary>
		/// Called when a counter view is destroyed. Keeps the counter's last value and writes its
		/// wrapper back into the matching game entry, so a counter made later starts from that
		/// state and not the older server balance.
		/// </summary>
		private void UpdateProgressiveData(long newCachedValue, JackpotDataWrapper updatedData)
		{
			cachedProgressiveValue = newCachedValue;
			if(parsedProgressiveData != null && parsedProgressiveData.GameJackpots!=null && updatedData != null && parsedProgressiveData.GameJackpots.ContainsKey(updatedData.GameId)){
				parsedProgressiveData.GameJackpots [updatedData.GameId].UpdateSingleJackpotData (updatedData);
			}
		}

		/// <summary>
		/// Gives each new counter the same display bounds and change rate that setProgressiveData
		/// took from the server.
		/// </summary>
		private void SetProgressiveCounterView(ProgressiveCounterView counterView)
		{
			if(counterView != null)
			{
				counterView.SetJackpotInfoData(BoundHigherPercentage, BoundLowerPercentage, CounterChangeRate);
			}
		}
		/// <summary>
		/// Returns the controller found on the parent's child named "SlotsProgressiveController". A
		/// found component is returned without setup. Otherwise a new child with the component is
		/// created and SetupProgressiveController is called, which is what makes
		/// currentSpinSubsymbols non-null.
		/// </summary>
		public static SlotsProgressiveController CreateSlotsProgressiveController(GameObject parent)
		{
			GameObject curController = GameObjectUtils.GetChildGameObjectByName(parent, "SlotsProgressiveController");

			SlotsProgressiveController progressiveSlotsControllerSlot = null; 

			if (curController != null) {
				progressiveSlotsControllerSlot = curController.GetComponent<SlotsProgressiveController> ();

				if (progressiveSlotsControllerSlot == null) {
					progressiveSlotsControllerSlot = GameObjectUtils.CreateChildObjectWithComponent<SlotsProgressiveController> (parent, "SlotsProgressiveController");
					progressiveSlotsControllerSlot.SetupProgressiveController ();
				}
			} else {
				progressiveSlotsControllerSlot = GameObjectUtils.CreateChildObjectWithComponent<SlotsProgressiveController> (parent, "SlotsProgressiveController");
				progressiveSlotsControllerSlot.SetupProgressiveController ();
			}

			return progressiveSlotsControllerSlot;
		}

		public override void SetupProgressiveController()
		{
			base.SetupProgressiveController ();
			currentSpinSubsymbols = new List<SlotsProgressiveSubsymbol>();
		}

		/// <summary>
		/// Hides the effects lit on the last spin and empties symbolIndices. setSpinResult only
		/// appends, so without this clear the reel indices of old spins would pile up.
		/// </summary>
		public override void setSpinStarted()
		{
			base.setSpinStarted();
			HideAllPreviousSymbolEffects();
			symbolIndices.Clear();
		}

		/// <summary>
		/// Reads a spin's progressive payload from loose dictionaries. For each reel the first row
		/// holding the symbol is added to symbolIndices, or -1 if the reel has none. If the first
		/// OnWin2 entry's first Conventional entry carries a win amount, that amount is queued with
		/// its level.
		/// </summary>
		public override void setSpinResult(object[] progressiveObjects)
		{
			didWinProgressive = false;
            base.setSpinResult(progressiveObjects);
			if (progressiveObjects.Length > 0)
            {
                IDictionary<string, object> progressiveDictionary = progressiveObjects[0].AsObjectDictionary();
                if (progressiveDictionary.ContainsKey("Active")) 
                {
					// Only the first active progressive entry is read. Any further ones in the
					// payload are ignored.
					object[] activeProgressiveWonDict = (progressiveDictionary.GetEnumerable("Active")).ToArray();
					if(activeProgressiveWonDict.Length > 0)
					{
						IDictionary<string, object> activeProgressiveWon = activeProgressiveWonDict[0].AsObjectDictionary();
						if(activeProgressiveWon.ContainsKey("PerReelRowNumbersContainingSymbols")) 
						{
							object[] reelRowsContainingSymbols = (activeProgressiveWon.GetEnumerable("PerReelRowNumbersContainingSymbols")).ToArray();
							foreach(object reelRow in reelRowsContainingSymbols)
							{
								IList<object> reelSymbol = reelRow.AsList();
								
								if(reelSymbol.Count() > 0) 
								{
									symbolIndices.Add(reelSymbol[0].AsInt());
								} 
								else 
								{
									symbolIndices.Add(-1);
								}
							}
						}
						if(activeProgressiveWon.ContainsKey("OnWin2"))
						{
							object[] onWins = (activeProgressiveWon.GetEnumerable("OnWin2")).ToArray();
							if(onWins.Length > 0)
							{
								IDictionary<string, object> onWin = onWins[0].AsObjectDictionary();
								object[] conv=(onWin.GetEnumerable("Conventional")).ToArray();
								if(conv.Length > 0)
								{
									IDictionary<string, object> conventional = conv[0].AsObjectDictionary();
									if(conventional.ContainsKey("JackpotWinAmount"))
									{
										int level = -1;
										if(conventional.ContainsKey("PossibleWinLevel"))
										{
											object[] levelWons = (conventional.GetEnumerable("PossibleWinLevel")).ToArray();
											// The loop keeps the last listed level. For
											// PossibleWinLevel [1, 3] the queued level is 3. When
											// the key is missing the level stays -1.
											foreach(object level2 in levelWons)
											{
												level = level2.AsInt();
											}
										}
										queueWinEvent((conventional.GetDecimal("JackpotWinAmount").AsLong()), level);
									}
								}
							}
						}
					}
				}
            }
        }

		/// <summary>
		/// Typed form of the same parse for ProgressiveInternal results; any other object is
		/// ignored. Unlike the dictionary form, it queues a win for every Conventional entry of
		/// every OnWin2 item, and it takes the first listed level, so [1, 3] gives level 1.
		/// </summary>
		public override void setSpinResult(object progressiveObject)
		{
			if (progressiveObject is ProgressiveInternal) 
			{

				base.setSpinResult(progressiveObject);

				var progressiveInternal = (ProgressiveInternal)progressiveObject;
				if (progressiveInternal != null && progressiveInternal.Active != null && progressiveInternal.Active.Length > 0) {
					foreach(int[] reelSymbol in progressiveInternal.Active[0].PerReelRowNumbersContainingSymbols) {
						if(reelSymbol.Count() > 0) {
							symbolIndices.Add(reelSymbol[0].AsInt());
						} else {
							symbolIndices.Add(-1);
						}
					}
					foreach(ProgressiveWon2 win2 in progressiveInternal.Active[0].OnWin2) {
						foreach(ProgressiveWon conventional in win2.Conventional) {
							if(conventional.JackpotWinAmount.HasValue) {
								int level = -1;
								if(conventional.PossibleWinLevel.Length > 0) {
									level = conventional.PossibleWinLevel[0];
								}
								queueWinEvent(conventional.JackpotWinAmount.Value, level);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For Simple jackpots, stores the current game's progressive asset in progressiveGameData
		/// under the game id. Then it loads the reel subsymbol prefab named by the current level
		/// data. If that prefab cannot be loaded, an error is logged and slotsSymbol keeps its
		/// previous value.
		/// </summary>
		public IEnumerator LoadProgressiveSymbol()
		{
			ProgressiveDataElement dataElement = GetProgressiveDataElement(currentGameId);
			if(dataElement!=null && dataElement.TypeOfProgressive == ProgressiveType.Simple)
			{
				string actionStr = "_menus/_progressive/" + GameManager.GetInstance().GameID;
				Coroutine<ProgressiveSingleJackpotGameData> gameLogoCor = AssetBundleManager.GetAssetFromBundle<ProgressiveSingleJackpotGameData>(actionStr, "progressivegamedata", true, true);

				yield return gameLogoCor.coroutine;

				if (gameLogoCor.Value != null)
				{
					progressiveGameData[GameManager.GetInstance ().GameID] = gameLogoCor.Value;
				}
			}

			if (currentProgressiveLevelData != null)
			{
				string prefab_path = currentProgressiveLevelData.SymbolPath;
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", prefab_path, (prefab) => {
					if (prefab == null)
					{
						Trace.TraceError("Couldn't load progressive subsymbol at path: " + prefab_path);
						return;
					}
					slotsSymbol =  prefab;
				});
			}
		}

		/// <summary>
		/// Applies a server jackpot snapshot. The disabled flag, bounds and counter rate are always
		/// taken. The game list is parsed only while the feature stays enabled.
		/// </summary>
		public  void setProgressiveData(JackpotInfo info,bool shouldClearWinEvents)
		{
			if (info != null)
			{
				shouldDisableFeature(info.Disabled);
				BoundLowerPercentage = info.BoundLowPercent;
				BoundHigherPercentage = info.BoundHighPercent;

				// The server rate is scaled down by ten before it reaches the counters. A rate of
				// 50 becomes 5.
				CounterChangeRate = info.ClientChangeRate / 10;

				if (isEnabled) {
					processUnparsedProgressiveData (info.GameJackpots, info.JackpotIDToWinEvents,shouldClearWinEvents);
				}
			}
		}

		#region Container Stuff
		/// <summary>
		/// Builds the Simple container inside a view controller. It is anchored bottom-centre,
		/// offset 500 up and 150 forward, initialized, registered as the active container, and
		/// moved to the top UI layer.
		/// </summary>
		private IEnumerator InitializeSingleJackpotContainer(ViewController view, ProgressiveDataElement progrData)
		{
			SlotsProgressiveContainerController ctrl = null;
			string prefab_path = currentProgressiveLevelData.ContainerPath;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", prefab_path, (prefab) => {
				// Only the component is taken from the prefab. The instance is made below through
				// the view's anchoring call.
				ctrl = prefab.GetComponent<SlotsProgressiveContainerController>();
			});
			if (ctrl != null)
			{
				GameObject container = view.InstantiateAndAnchorPrefab(ctrl.gameObject, NinePointAnchor.Location.BottomCenter, new Vector3(0, 500, -150));
				yield return this.StartCoroutine(container.GetComponent<SlotsProgressiveContainerController>().initilize(progrData,false));
				setProgressiveContainer(container.GetComponent<SlotsProgressiveContainerController>());
				Util.SetLayerRecursively(container, UILayers.ShowAboveMost);
			}
		}

		/// <summary>
		/// Anchor-based Simple container. It is placed at the prefab HUDItem's showing position, or
		/// at (0, -227, 0) if there is none. After it is initialized and registered, any
		/// BoxCollider is re-centred and sized to the child "Body" renderer's bounds, so its hit
		/// area matches what is drawn.
		/// </summary>
		private IEnumerator InitializeSingleJackpotContainer(NinePointAnchor anchor, ProgressiveDataElement progrData)
		{
			GameObject containerPrefab = null;
			string prefab_path = currentProgressiveLevelData.ContainerPath;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject> ("main", prefab_path, (prefab) => {
				containerPrefab = prefab;
			});
			
			
			if (containerPrefab != null) {
				GameObject instanceOfContainer = GameObject.Instantiate (containerPrefab);
				if (instanceOfContainer != null) {
					anchor.SetParent (instanceOfContainer, NinePointAnchor.Location.BottomCenter);
					HUDItem item = instanceOfContainer.GetComponent<HUDItem> ();
					if(item != null)
					{
						instanceOfContainer.transform.localPosition = item.showingPosition;
					}
					else
					{
						instanceOfContainer.transform.localPosition = new Vector3 (0, -227, 0);
					}

					SlotsProgressiveContainerController controller = instanceOfContainer.GetComponent<SlotsProgressiveContainerController> ();

					if (controller != null) {
						yield return this.StartCoroutine(controller.initilize(progrData,false));
						setProgressiveContainer (controller);

						BoxCollider boxCollider = instanceOfContainer.GetComponent<BoxCollider> ();
						if (boxCollider != null) {
							
							GameObject body = GameObjectUtils.FindChildRecursive(instanceOfContainer.gameObject, "Body");
							Bounds objectBounds = body.gameObject.GetComponent<MeshRenderer>().bounds;

							boxCollider.center = new Vector3(0f,0f,0f);
							boxCollider.size = objectBounds.size;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as the view-based Simple container, but anchored with no vertical offset, at (0, 0,
		/// -150).
		/// </summary>
		private IEnumerator InitializeMysteryJackpotContainer(ViewController view, ProgressiveDataElement progrData)
		{
			SlotsProgressiveContainerController ctrl = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject> ("main", currentProgressiveLevelData.ContainerPath, (prefab) => {
				ctrl = prefab.GetComponent<SlotsProgressiveContainerController> ();
			});
			if (ctrl != null) {
				GameObject container = view.InstantiateAndAnchorPrefab (ctrl.gameObject, NinePointAnchor.Location.BottomCenter, new Vector3 (0, 0, -150));
				yield return this.StartCoroutine (container.GetComponent<SlotsProgressiveContainerController> ().initilize(progrData,false));
				setProgressiveContainer (container.GetComponent<SlotsProgressiveContainerController> ());
				Util.SetLayerRecursively (container, UILayers.ShowAboveMost);
			}
		}

		/// <summary>
		/// Matches the anchor-based Simple container step for step, including the default position
		/// and the collider resize to "Body".
		/// </summary>
		private IEnumerator InitializeMysteryJackpotContainer(NinePointAnchor anchor, ProgressiveDataElement progrData)
		{
			GameObject containerPrefab = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject> ("main", currentProgressiveLevelData.ContainerPath, (prefab) => {
				containerPrefab = prefab;
			});


			if (containerPrefab != null) {
				GameObject instanceOfContainer = GameObject.Instantiate (containerPrefab);
				if (instanceOfContainer != null) {
					anchor.SetParent (instanceOfContainer, NinePointAnchor.Location.BottomCenter);
					HUDItem item = instanceOfContainer.GetComponent<HUDItem> ();
					if(item != null)
					{
						instanceOfContainer.transform.localPosition = item.showingPosition;
					}
					else
					{
						instanceOfContainer.transform.localPosition = new Vector3 (0, -227, 0);
					}

					SlotsProgressiveContainerController controller = instanceOfContainer.GetComponent<SlotsProgressiveContainerController> ();

					if (controller != null) {
						yield return this.StartCoroutine(controller.initilize(progrData,false));
						setProgressiveContainer (controller);

						BoxCollider boxCollider = instanceOfContainer.GetComponent<BoxCollider> ();
						if (boxCollider != null) {
							
							GameObject body = GameObjectUtils.FindChildRecursive(instanceOfContainer.gameObject, "Body");
							Bounds objectBounds = body.gameObject.GetComponent<MeshRenderer>().bounds;

							boxCollider.center = new Vector3(0f,0f,0f);
							boxCollider.size = objectBounds.size;
						}
					}
				}
			}
		}

		/// <summary>
		/// Anchor-based MultiLevel container. It uses the same placement rules but a
		/// MultiLevelProgressiveContainerController and no collider resize.
		/// </summary>
		private IEnumerator InitializeMultiJackpotContainer(NinePointAnchor anchor, ProgressiveDataElement progrData)
		{
			UnityEngine.GameObject prefabRef = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject> ("main", currentProgressiveLevelData.ContainerPath, (prefab) => {
				prefabRef = prefab;
			});

			if (prefabRef != null) {
				GameObject instanceOfContainer = GameObject.Instantiate (prefabRef);
				if (instanceOfContainer != null) {
					anchor.SetParent (instanceOfContainer, NinePointAnchor.Location.BottomCenter);
					HUDItem item = instanceOfContainer.GetComponent<HUDItem>();
					if(item != null)
					{
						instanceOfContainer.transform.localPosition = item.showingPosition;
					}
					else
					{
						instanceOfContainer.transform.localPosition = new Vector3 (0, -227, 0);
					} 
					MultiLevelProgressiveContainerController controller = instanceOfContainer.GetComponent<MultiLevelProgressiveContainerController> ();

					yield return StartCoroutine(controller.initilize(progrData,false));
					setProgressiveContainer (instanceOfContainer.GetComponent<MultiLevelProgressiveContainerController> ());
				}
			}
		}

		#endregion

		/// <summary>
		/// View-based container creation. The id is normalized first, and nothing is built when the
		/// feature is off or the game has no progressive. Only Simple jackpots get a container
		/// here.
		/// </summary>
		public override IEnumerator CreateProgressiveContainer(ViewController view, string gameId, bool inGame = false)
		{
            gameId = ParseClientNames(gameId);
			if (!isEnabled || !getGameHasProgressive(gameId)) {
				yield break;
			}
			ProgressiveDataElement dataElement = GetProgressiveDataElement(gameId);
			
			if (dataElement != null) {
				if(inGame)
				{
					// In game, the bet unlock levels are refreshed and the game id is recorded, so
					// a later call can tell whether the game changed.
					betLevels = GameManager.GetInstance().GetLineBetUnlocks().Values;
					inGame = previousGameId != gameId;
					previousGameId = gameId;
				}

				if(dataElement.TypeOfProgressive == ProgressiveType.Simple)
				{
					yield return StartCoroutine (InitializeSingleJackpotContainer (view, dataElement));
				}
			}
		}

		/// <summary>
		/// Anchor-based container creation that covers both Simple and MultiLevel. Unlike the
		/// view-based form it uses gameId as given, so callers pass an already normalized id.
		/// </summary>
		public IEnumerator CreateProgressiveContainer(NinePointAnchor ViewAnchor, string gameId, bool inGame = false)
		{
			if (!isEnabled || !getGameHasProgressive(gameId)) {
				yield break;
			}
			ProgressiveDataElement dataElement = GetProgressiveDataElement(gameId);
			
			if (dataElement != null) {
				if(inGame)
				{
					betLevels = GameManager.GetInstance().GetLineBetUnlocks().Values;
					inGame = previousGameId != gameId;
					previousGameId = gameId;
				}

				if(dataElement.TypeOfProgressive == ProgressiveType.Simple)
				{
					yield return StartCoroutine (InitializeSingleJackpotContainer(ViewAnchor,dataElement));
				}
				else if(dataElement.TypeOfProgressive == ProgressiveType.MultiLevel)
				{
					yield return StartCoroutine (InitializeMultiJackpotContainer(ViewAnchor,dataElement));
				}
			}
		}

		/// <summary>
		/// Clones slotsSymbol under the base reel symbol, slightly in front of it, scaled by
		/// symbolSizeWidth on x and y. It then initializes the clone with the game colours and
		/// level data and hands it to the callback. With a null base it logs, passes a new empty
		/// object instead and stops, so callers still receive an object.
		/// </summary>
		public override IEnumerator coCreateSymbol(GameObject BaseSymbol, Action<GameObject> callback)
		{
			if (BaseSymbol == null) {
				Trace.TraceError("Can't initialize slots symbol with null base symbol");
				if (callback != null)
				{
					callback(new UnityEngine.GameObject("empty"));
				}
				yield break;
			}

			GameObject SymbolObj = UnityEngine.Object.Instantiate (slotsSymbol);
            SymbolObj.transform.parent = BaseSymbol.transform;
            SymbolObj.transform.localPosition = new Vector3(0, 0, -10);
            SlotsProgressiveSubsymbol subSymbol = SymbolObj.GetComponent<SlotsProgressiveSubsymbol>();
			if (subSymbol != null)
			{
				subSymbol.gameObject.transform.localScale = new Vector3(subSymbol.gameObject.transform.localScale.x * symbolSizeWidth, subSymbol.gameObject.transform.localScale.y * symbolSizeWidth, subSymbol.gameObject.transform.localScale.z);
				// When progressiveGameData is null both gradient colours fall back to black.
				yield return StartCoroutine (subSymbol.coInitialize (progressiveGameData!=null ? currentProgressiveGameData.colorTop : Color.black, progressiveGameData!=null ? currentProgressiveGameData.colorBottom : Color.black, symbolSize,currentProgressiveLevelData));
			}

			if (callback != null)
			{
				callback(SymbolObj);
			}
		}

		/// <summary>
		/// Lights one subsymbol and records it for hiding on the next spin. A reel index of -1, the
		/// value setSpinResult stores for reels without the symbol, shows the fake effect instead
		/// of a real one.
		/// </summary>
		public void ShowSymbolEffect(GameObject symbol, int reelIndex)
		{
			if(symbol == null) {
				Trace.TraceError("Can't show symbol effect, symbol object is null!");
				return;
			}
			SlotsProgressiveSubsymbol subsymbol = symbol.GetComponent<SlotsProgressiveSubsymbol>();
			if(subsymbol != null) {
				if(reelIndex != -1) {
					subsymbol.showEffect(reelIndex);
				} else {
					subsymbol.showFakeEffect();
				}
				currentSpinSubsymbols.Add(subsymbol);
			}
		}

		public void HideSymbolEffect(GameObject symbol)
		{
			if (symbol.GetComponent<SlotsProgressiveSubsymbol>() != null)
			{
				symbol.GetComponent<SlotsProgressiveSubsymbol>().hideEffect();
			}
		}

		/// <summary>
		/// Hides every subsymbol lit this spin, then forgets them so each is hidden only once.
		/// </summary>
		public void HideAllPreviousSymbolEffects()
		{
			foreach(SlotsProgressiveSubsymbol symbol in currentSpinSubsymbols) {
				symbol.hideEffect();
			}
			currentSpinSubsymbols.Clear();
		}

		/// <summary>
		/// Replays the effect on every recorded subsymbol with index -1. handleWinEvent calls it
		/// once a win has been handled.
		/// </summary>
		public void ShowAllSymbolEffects()
		{
			foreach(SlotsProgressiveSubsymbol symbol in currentSpinSubsymbols) {
				symbol.showEffect(-1);
			}
		}

		/// <summary>
		/// Sets the current game from the game manager's name, normalized, then waits for the
		/// symbol prefab to load so coCreateSymbol can run afterwards.
		/// </summary>
		public override IEnumerator PrepareProgressiveForView(SubViewController ctrl)
		{
            currentGameId = ParseClientNames (GameManager.GetInstance ().GetGameName ());
			yield return StartCoroutine (LoadProgressiveSymbol());
		}

		public override void handleWinEvent(long Amount, int jackpotLevel = -1)
		{
			base.handleWinEvent(Amount, jackpotLevel);
			ShowAllSymbolEffects();
		}

		/// <summary>
		/// Merges a jackpot list and then raises the jackpot-updated event, so listeners see the
		/// merged values.
		/// </summary>
		protected void processUnparsedProgressiveData(List<GameJackpot> elements, Dictionary<int, GameJackpotIndex> jackpotIndexes, bool shouldClearWinEvents)
		{
			parseIncomingProgressiveData(elements, jackpotIndexes,shouldClearWinEvents);
			EventManager.OnJackpotValueUpdated ();
		}

		/// <summary>
		/// Asks the server for the progressive state only while the feature is enabled.
		/// </summary>
		public override void updateProgressiveData()
		{
			if(isEnabled)
			{
				DotNetMobileServer.GetInstance().ProgressiveGetState();
			}
		}

		/// <summary>
		/// Merges a server jackpot list into parsedProgressiveData. Known games update their single
		/// or multi-level balances, unknown games are added as new elements, and entries for games
		/// that left the list are then pruned. Null entries and entries with empty ids are skipped.
		/// </summary>
		protected void parseIncomingProgressiveData(List<GameJackpot> elements, Dictionary<int, GameJackpotIndex> jackpotIndexes,bool shouldClearWinEvents)
		{
			// Maps a balance to the wrapper of the first single jackpot seen with it. A later
			// jackpot with the same balance gets that wrapper passed in, so the two can share one
			// value.
			Dictionary<decimal, JackpotDataWrapper> duplicateDict = new Dictionary<decimal, JackpotDataWrapper> ();
			progressiveData = elements;
			foreach (GameJackpot gameJackpot in elements)
			{
				if(gameJackpot!=null && !string.IsNullOrEmpty(gameJackpot.GameId)){
				// Renames this id in place to the same server name that ParseClientNames gives, so
				// the table keys match.
				gameJackpot.GameId =  gameJackpot.GameId=="JBSTurbo" ? "Beanstalk" : gameJackpot.GameId;
				if (parsedProgressiveData.GameJackpots.ContainsKey(gameJackpot.GameId))
				{
					if (parsedProgressiveData.GameJackpots[gameJackpot.GameId] is ProgressiveDataElement)
					{
						ProgressiveDataElement currentValue = parsedProgressiveData.GameJackpots[gameJackpot.GameId];
						// Only the first single category is used, and only the first multi-level
						// group. When both are present the single one wins.
						SingleJackpot singleJackpot = gameJackpot.CatIfSingle != null ? (gameJackpot.CatIfSingle.Length > 0 ? gameJackpot.CatIfSingle[0] : null) : null;
							
						MultiLevelJackpot[] jackpots = gameJackpot.CatsIfMLP != null ? (gameJackpot.CatsIfMLP.Length > 0 ? gameJackpot.CatsIfMLP[0] : null) : null;
						if (singleJackpot != null)
						{
							if (jackpotIndexes.ContainsKey(singleJackpot.JackpotID))
							{
								GameJackpotIndex jackpotIndex = jackpotIndexes[singleJackpot.JackpotID];
								if(duplicateDict.ContainsKey(jackpotIndex.Balance)){
									currentValue.SetSingleJackpotBalance(singleJackpot, jackpotIndex, BoundLowerPercentage,duplicateDict[jackpotIndex.Balance]);
								}else{
									currentValue.SetSingleJackpotBalance(singleJackpot, jackpotIndex, BoundLowerPercentage,null);
									duplicateDict.Add(jackpotIndex.Balance,currentValue.GetSingleJackpotDataWrapper());
								}

								// Win events are copied only for the game being played, and only
								// when the caller does not want them cleared.
								if (!shouldClearWinEvents && gameJackpot.GameId == currentGameId)
								{
									currentValue.SetWinEvents(jackpotIndex.WinEvents);
								}
							}
						}
						else if (jackpots !=null)
						{
							currentValue.SetMultiJackpotBalance(jackpots, jackpotIndexes, BoundLowerPercentage,shouldClearWinEvents);
						}
					}
					else
					{
						Trace.TraceInformation ("Progressive data of incorrect type, expected type is ProgressiveDataElement");
					}
				}
				else
				{
					parsedProgressiveData.GameJackpots.Add (gameJackpot.GameId, new ProgressiveDataElement (gameJackpot, jackpotIndexes, BoundLowerPercentage));
				}
				}
			}

			//Removal step
			List<string> itemsToRemove = new List<string>();
			// Pruning depends on the list size. An empty list drops only the current game. A
			// one-item list prunes nothing and leaves LastSize unchanged. A larger list prunes
			// only when its size differs from the last larger list; for example, going from 5 to 4
			// games removes every key not among the 4.
			if (elements.Count == 0)
			{
				if (parsedProgressiveData.GameJackpots.ContainsKey(currentGameId))
				{
					parsedProgressiveData.GameJackpots.Remove(currentGameId);
				}
			}
			else if (elements.Count > 1)
			{
				if (LastSize != -1)
				{
					if (elements.Count != LastSize)
					{
						foreach (KeyValuePair<string, ProgressiveDataElement> G in parsedProgressiveData.GameJackpots)
						{
							bool found = false;
							foreach (GameJackpot gj in elements)
							{
								if (gj.GameId == G.Key)
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								itemsToRemove.Add(G.Key);
							}
						}
					}
				}
				LastSize = elements.Count;
			}
			// Keys are collected first and removed afterwards, because a dictionary cannot be
			// changed while it is enumerated.
			foreach (string item in itemsToRemove)
			{
				parsedProgressiveData.GameJackpots.Remove(item);
			}
		}
			
        /// <summary>
        /// Maps client game names to the ids used for jackpot data. Matching ignores case, so
        /// "PIRATES" gives "Piratescove". Unknown names are returned unchanged, with their casing
        /// kept.
        /// </summary>
        public override string ParseClientNames (string id)
        {
            switch (id.ToLower())
            {
            case "jbsturbo":
                return "Beanstalk";
            case "newyork":
                return "Melribex";
            case "pirates":
                return "Piratescove";
            case "monstermaniacs":
                return "MonsterManiacs";
            case "reelchef":
                return "Reelchef";
            case "pandarama":
                return "Panda";
            case "mgmgrand":
                return "Valralin";
            case "chinamystery":
            	return "Chinamystery";
            case "gleemusketeers":
            	return "Glee";
            case "crystalplanet":
            	return "Crystalplanet";
            case "lotusland":
            	return "Lotusland";
            case "maskedballnights":
            	return "Maskedballnights";
            default:
                return id;
            }
        }

		/// <summary>
		/// Drops the symbol prefab, forgets the recorded subsymbols without hiding them, and
		/// detaches the active container.
		/// </summary>
		public void Cleanup()
		{
			slotsSymbol = null;
			currentSpinSubsymbols.Clear();
			setProgressiveContainer(null);
		}
		#endregion
	}
}
