/*
 * Variant of the quest overlay that builds each slot's quest insert under the slot's own symbol
 * object, ignoring any overlay object. It gives the insert that symbol's layer instead of the
 * configured layer index.
 */
using UnityEngine;
using GameEngine2;

namespace GameEngine2.Strategies
{
	public class MultiSlotsQuestOverlay: QuestOverlay
	{
		protected override void CreateSymbol(ASlotSymbolStrategy slotSymbol)
		{
			currentQuest = QuestAdapter.CurrentQuest();
			insertSymbolCustomObject = currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].InsertObject.GetValueFromFieldOfType("CustomUIGameObject") as CustomUIGameObject;
			if (insertSymbolCustomObject != null)
			{
				CustomUIGameObjectController goController = new GameObject("insertSymbol").AddComponent<CustomUIGameObjectController>();
				goController.gameObject.transform.parent =  slotSymbol.SlotSymbolObject.transform;
				goController.gameObject.transform.localPosition = QuestSymbolOffset;
				// Unlike the base callback, this one loads from the lowercase
				// "insertSymbol/insertSymbol" path, copies the parent symbol's layer onto the
				// whole insert, resets its scale to one and skips the material copy. A second load
				// for an already cached slot throws on the dictionary Add.
				goController.SetupController(insertSymbolCustomObject, "main", "insertSymbol/insertSymbol", delegate(GameObject insertSymbol)
				{
					if (insertSymbol != null)
					{
						CustomUIObjectController controller = GameObjectUtils.GetChild(insertSymbol, "prePlacedGameObject/symbol").GetComponent<CustomUIObjectController>();
						int level = currentQuest.QuestProgress.CurrentMilestone();
						controller.SetupController(currentQuest.UIConfig.MilestoneConfig[level].MPFSymbol, "main", string.Empty);
                        GameObjectUtilities.SetLayerRecursively(goController.gameObject, goController.transform.parent.gameObject.layer);
                        goController.transform.localScale = Vector3.one;
                        cachedQuestSymbols.Add(slotSymbol, insertSymbol);
					}
					HideQuestSymbol(slotSymbol);
				}
				);
			}
		}

	}
}
