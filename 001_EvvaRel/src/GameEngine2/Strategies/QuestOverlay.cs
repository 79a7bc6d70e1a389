/*
 * Overlays a quest insert symbol on slot symbols while the adapter reports an active quest.
 * CreateSymbol builds one object per slot from the current milestone's config and caches it
 * hidden. ShowSymbolOverlay hides the object, then shows it again when the adapter's
 * SymbolLocations name that slot's reel and row, or at random for slots with reel index -1.
 * HideSymbolOverlay also applies a pending milestone reset by re-skinning every cached symbol once
 * and clearing the adapter's flag. currentQuest and insertSymbolCustomObject are overwritten on
 * every create or refresh and are read later by the load callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;

namespace GameEngine2.Strategies
{
	public class QuestOverlay: ASlotSymbolSubStrategy
	{
		protected int consumedQuestSymbolRefreshes = 0;
		protected AQuestAdapterStrategy questAdapter;
		protected int questSymbolLayerIndex;
		protected bool useSymbolShader = false;

		protected Quest currentQuest;
		protected CustomUIGameObject insertSymbolCustomObject;
		/// <summary>
		/// Maps each slot to its loaded insert object. Entries are added only inside the load
		/// callback, so show and hide skip slots whose insert is not there yet.
		/// </summary>
		protected Dictionary<ASlotSymbolStrategy, GameObject> cachedQuestSymbols = new Dictionary<ASlotSymbolStrategy, GameObject>();
		protected Vector3 questSymbolOffset = Vector3.zero;

		public AQuestAdapterStrategy QuestAdapter
		{ 
			get { return questAdapter; }
			set { questAdapter = value; }
		}

		public Vector3 QuestSymbolOffset
		{ 
			get { return questSymbolOffset; }
			set { questSymbolOffset = value; }
		}


		public int QuestSymbolLayerIndex
		{
			get { return questSymbolLayerIndex; }
			set { questSymbolLayerIndex = value; }
		}

        public bool UseSymbolMaterial
        {
            get { return useSymbolShader; }
            set { useSymbolShader = value;}
        }

		public override void Init(ASlotSymbolStrategy slotSymbol)
		{
			if (QuestAdapter.CurrentQuestActive())
			{
                CreateSymbol(slotSymbol);
			}
		}

		public override void ShowSymbolOverlay(ASlotSymbolStrategy slotSymbol)
		{
			if (QuestAdapter.CurrentQuestActive())
			{
				HideQuestSymbol(slotSymbol);
				ShowQuestSymbol(slotSymbol);
			}
		}

		public override void HideSymbolOverlay(ASlotSymbolStrategy slotSymbol)
		{
			if (QuestAdapter.CurrentQuestActive())
			{
				// Every iterated key is already cached, so RefreshSymbol updates those objects in
				// place rather than creating new ones. Clearing the flag makes the reset run only
				// on the first hide after it is set.
				if (QuestAdapter.ResetForNewMilestone == true)
				{
					foreach (KeyValuePair<ASlotSymbolStrategy, GameObject> _cachedQuestSymbols in cachedQuestSymbols)
					{
						RefreshSymbol(_cachedQuestSymbols.Key);
					}
					QuestAdapter.ResetForNewMilestone = false;
				}
								
				HideQuestSymbol(slotSymbol);
			}
		}

		public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
		{
			yield return null;
		}
		public override IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
		{
			yield return null;
		}


		protected virtual void CreateSymbol(ASlotSymbolStrategy slotSymbol)
		{
            currentQuest = QuestAdapter.CurrentQuest();
			// If the milestone's insert object carries no CustomUIGameObject, nothing is built and
			// the slot stays uncached.
			insertSymbolCustomObject = currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].InsertObject.GetValueFromFieldOfType("CustomUIGameObject") as CustomUIGameObject;
			if (insertSymbolCustomObject != null)
			{
				CustomUIGameObjectController goController =  new GameObject( "insertSymbol").AddComponent<CustomUIGameObjectController>();
                // Parents the insert under the overlay object when the slot has one, otherwise
                // under the symbol object.
                GameObject sourceObject =(slotSymbol.OverlayObject!=null)?slotSymbol.OverlayObject: slotSymbol.SlotSymbolObject;
                goController.gameObject.transform.parent = sourceObject.transform;
				goController.gameObject.transform.localPosition = QuestSymbolOffset;
				goController.SetupController(insertSymbolCustomObject, "main", "InsertSymbol/insertSymbol", delegate(GameObject insertSymbol)
				{
					if (insertSymbol != null)
					{
						GameObjectUtils.SetLayerRecursively(insertSymbol, QuestSymbolLayerIndex);
						GameObject prePlacedGO = GameObjectUtils.GetChildGameObjectByName(insertSymbol, "prePlacedGameObject/symbol");
                        // Copies the material of the child sprite renderer named after the current
                        // symbol. If no child matches, mphRend stays the insert's own renderer and
                        // its material is assigned back to itself.
                        if (UseSymbolMaterial)
                        {
                            SpriteRenderer renderer = prePlacedGO.GetComponent<SpriteRenderer>();
                            SpriteRenderer mphRend = renderer;
                            foreach (SpriteRenderer render in slotSymbol.SlotSymbolObject.GetComponentsInChildren<SpriteRenderer>())
                            {
                                if (render.gameObject.name.CompareTo(slotSymbol.CurrentSymbolName) == 0)
                                {
                                    mphRend = render;
                                    break;
                                }
                            }
                            renderer.material = mphRend.material;
                        }
						CustomUIObjectController controller = prePlacedGO.GetComponent<CustomUIObjectController>();
						int level = currentQuest.QuestProgress.CurrentMilestone();
						// The milestone is read again at load time, so the skin matches the
						// milestone current when the callback runs.
						controller.SetupController(currentQuest.UIConfig.MilestoneConfig[level].MPFSymbol, "main", string.Empty);
						// Add throws if this slot is already cached; RefreshSymbol calls
						// CreateSymbol only for slots that are not cached.
						cachedQuestSymbols.Add(slotSymbol, insertSymbol);
					}
					// Runs even when the load returned null, hiding any object already cached for
					// the slot.
					HideQuestSymbol(slotSymbol);
				}
				);
			}
		}

		protected void RefreshSymbol(ASlotSymbolStrategy slotSymbol)
		{
			GameObject questSymbolObject;
			if (cachedQuestSymbols.TryGetValue(slotSymbol, out questSymbolObject))
			{
				currentQuest = QuestAdapter.CurrentQuest();
				insertSymbolCustomObject = currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].InsertObject.GetValueFromFieldOfType("CustomUIGameObject") as CustomUIGameObject;
				if (insertSymbolCustomObject != null)
				{
					// Looks for the controller on the cached object's parent. If it is missing,
					// the symbol is neither re-skinned nor hidden.
					CustomUIGameObjectController goController = questSymbolObject.transform.parent.GetComponent<CustomUIGameObjectController>();
					if (goController != null)
					{
						GameObject instantiatedGO = goController.GetInstantiatedGameObject();
						if(instantiatedGO!= null)
						{
							CustomUIObjectController controller = GameObjectUtils.GetChildGameObjectByName(instantiatedGO, "prePlacedGameObject/symbol").GetComponent<CustomUIObjectController>();
							int level = currentQuest.QuestProgress.CurrentMilestone();
							controller.SetupController(currentQuest.UIConfig.MilestoneConfig[level].MPFSymbol, "main", string.Empty);
						}
						HideQuestSymbol(slotSymbol);
					}
				}
			
			}
			else
			{
				CreateSymbol(slotSymbol);
			}
		}

		protected void ShowQuestSymbol(ASlotSymbolStrategy slotSymbol)
		{
			GameObject questSymbolObject;
			if (cachedQuestSymbols.TryGetValue(slotSymbol, out questSymbolObject))
			{
				// A slot with reel index -1 gets a decoy insert about one time in ten, with the
				// multiplier text blanked.
				if (slotSymbol.ReelIndex == -1)
				{
                    if (ShouldShowFakeQuestSymbol())
                    {
                        ShowSymbol(questSymbolObject);
                        ShowQuestSymbolMultiplier(questSymbolObject, 0);
                    }
				}
				else
				{
					// Consumes the matching location entries. For example, two entries at reel 2,
					// row 1 that each return 1 give 2, which shows as "x2"; a result of 0 leaves
					// the object hidden.
					int symbolsToShow = ShouldShowQuestSymbolAtIndex(slotSymbol.ReelIndex, slotSymbol.RowIndex);
					if (symbolsToShow != 0)
					{
						ShowSymbol(questSymbolObject);
						ShowQuestSymbolMultiplier(questSymbolObject, symbolsToShow);
						// Stores this object as Origin on every location entry matching the slot's
						// reel and row.
						PrepareSymbolsAtIndex(slotSymbol.ReelIndex, slotSymbol.RowIndex, questSymbolObject);
					}
				}
			}
		}

		protected void HideQuestSymbol(ASlotSymbolStrategy slotSymbol)
		{
			GameObject questSymbolObject;
			if (cachedQuestSymbols.TryGetValue(slotSymbol, out questSymbolObject))
			{
				if (questSymbolObject != null)
				{
					questSymbolObject.SetActive(false);
				}
			}
		}

		protected bool ShouldShowFakeQuestSymbol()
		{
				// The integer Range excludes the upper bound, so rand runs from 0 to 9 and the
				// result is true one time in ten.
				int rand = UnityEngine.Random.Range(0, 10);
				return rand== 0;
		}

		protected void ShowSymbol(GameObject questSymbolObject)
		{
			if (questSymbolObject != null)
			{	
				questSymbolObject.SetActive(true);
				GameObject symbol = questSymbolObject.transform.Find("prePlacedGameObject/symbol").gameObject;
				GameObject symbolText = questSymbolObject.transform.Find("prePlacedGameObject/text").gameObject;
				if (symbol != null)
				{
					StartCoroutine(QuestAdapter.FadeSymbol(symbol, 1f, 0f));
				}

				if (symbolText != null)
				{
					StartCoroutine(QuestAdapter.FadeSymbol(symbolText, 1f, 0f));			
				}				
			}
		}

		protected void ShowQuestSymbolMultiplier(GameObject questSymbolObject, int symbolsToShow)
		{
				// A count above 1 shows "x" plus the count and activates the text object. A count
				// of 0 or 1 only blanks the text and does not deactivate it.
				if (symbolsToShow > 1)
				{
					if (questSymbolObject != null && (questSymbolObject.transform != null))
					{
						tk2dTextMesh textMesh = questSymbolObject.transform.GetComponentInChildren<tk2dTextMesh>();
						if (textMesh)
						{
							textMesh.gameObject.SetActive(true);
							tk2dTextMeshUtils.SetText(textMesh, "x" + symbolsToShow);
						}
					}
				}
				else
				{
					if (questSymbolObject != null && (questSymbolObject.transform != null))
					{
						tk2dTextMesh textMesh = questSymbolObject.transform.GetComponentInChildren<tk2dTextMesh>();
						if (textMesh)
						{
							tk2dTextMeshUtils.SetText(textMesh, string.Empty);
						}
					}
				}
		}

		protected void PrepareSymbolsAtIndex(int reelIndex, int symbolIndex, GameObject Origin)
		{
			for (int i =0; i < QuestAdapter.SymbolLocations.Count; i ++)
			{
				if (reelIndex == QuestAdapter.SymbolLocations[i].ReelIndex && symbolIndex == QuestAdapter.SymbolLocations[i].SymbolIndex)
				{										
					QuestAdapter.SymbolLocations[i].Origin  = Origin;
				}
			}
		}

		/// <summary>
		/// Sums consumeSymbolDefinition over every location at this reel and row, so each call
		/// consumes those entries again.
		/// </summary>
		protected int ShouldShowQuestSymbolAtIndex(int reelIndex, int rowIndex)
		{
			int symbolsToShow = 0;
			for (int i =0; i < QuestAdapter.SymbolLocations.Count; i ++)
			{
				if (reelIndex == QuestAdapter.SymbolLocations[i].ReelIndex && rowIndex == QuestAdapter.SymbolLocations[i].SymbolIndex)
				{
					symbolsToShow += QuestAdapter.SymbolLocations[i].consumeSymbolDefinition();
				}
			}
			return symbolsToShow;
		}


	}
}
