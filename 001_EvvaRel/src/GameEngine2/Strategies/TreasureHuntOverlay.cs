/*
 * Shows a treasure hunt insert on the slot at the adapter's triggered reel and row, and
 * occasionally a decoy on slots whose reel index is -1. CreateSymbol builds an insert whose icon
 * is chosen by multiplier; its load callback replaces and hides the slot's cached insert.
 * ShowTreasureHuntSymbol rebuilds the insert with the current multiplier before revealing it and
 * records it as the adapter's CurrentTreasureSymbol. Only slots that already have a cached insert
 * are ever shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2;

namespace GameEngine2.Strategies
{
	public class TreasureHuntOverlay: ASlotSymbolSubStrategy
	{
		protected int consumedTreasureHuntSymbolRefreshes = 0;
		/// <summary>
		/// Overwritten by each Init, so it holds the last slot symbol initialised.
		/// </summary>
		protected ASlotSymbolStrategy slotSymbol;
		protected ATreasureHuntAdapterStrategy treasureHuntAdapter;

		protected TreasureHunt currentTreasureHunt;
		protected CustomUIGameObject insertSymbolCustomObject;
		protected Dictionary<ASlotSymbolStrategy, GameObject> cachedTreasureHuntSymbols = new Dictionary<ASlotSymbolStrategy, GameObject>();
		protected Vector3 treasureHuntSymbolOffset = Vector3.zero;
		/// <summary>
		/// The decoy chance is one in this value; the default of 45 gives about 2.2%.
		/// </summary>
		protected int _fakeReelRandomRange = 45;

		public  ATreasureHuntAdapterStrategy TreasureHuntAdapter
		{
			get { return treasureHuntAdapter;}
			set { treasureHuntAdapter = value;}
		}
		public Vector3 TreasureHuntSymbolOffset
		{ 
			get { return treasureHuntSymbolOffset; }
			set { treasureHuntSymbolOffset = value; }
		}

		public int FakeReelRandomRange
		{
			get { return _fakeReelRandomRange;}
			set { _fakeReelRandomRange = value;}
		}

		public override void Init(ASlotSymbolStrategy slotSymbol)
		{
			this.slotSymbol = slotSymbol;
			if (TreasureHuntAdapter.CurrentTreasureHuntActive())
			{
				CreateSymbol(slotSymbol);
			}
		}

		public override void ShowSymbolOverlay(ASlotSymbolStrategy slotSymbol)
		{
			if (TreasureHuntAdapter.CurrentTreasureHuntActive())
			{			
				HideTreasureHuntSymbol(slotSymbol);					
				ShowTreasureHuntSymbol(slotSymbol);
			}
		}

		public override void HideSymbolOverlay(ASlotSymbolStrategy slotSymbol)
		{
			if (TreasureHuntAdapter.CurrentTreasureHuntActive())
			{
				HideTreasureHuntSymbol(slotSymbol);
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
		
		protected void CreateSymbol(ASlotSymbolStrategy slotSymbol, int multiplier = -1, Action<GameObject>completionCallback = null)
		{
			currentTreasureHunt = TreasureHuntAdapter.CurrentTreasureHunt();
			CustomUIGameObjectController goController =  new GameObject( "insertTreasure").AddComponent<CustomUIGameObjectController>();
			GameObject sourceObject =(slotSymbol.OverlayObject!=null)? slotSymbol.OverlayObject: slotSymbol.SlotSymbolObject;
			goController.gameObject.transform.parent = sourceObject.transform;
			goController.gameObject.transform.localPosition = TreasureHuntSymbolOffset;
			// The asset bundle name comes from the current hunt. The custom object passed is
			// whatever insertSymbolCustomObject holds at the time of the call.
			goController.SetupController(insertSymbolCustomObject, currentTreasureHunt.GetAssetBundleName(), "InsertSymbol/treasureSymbol", delegate(GameObject insertSymbol)
			{				
				CustomUIObjectController controller = GameObjectUtils.GetChild(insertSymbol, "prePlacedGameObject/symbol").GetComponent<CustomUIObjectController>();
				TreasureHuntUIConfig uiConfig = currentTreasureHunt.UIConfig;
				int multiplierIconIndex = GetMultiplierIconIndex(multiplier);
				if (multiplierIconIndex >= 0)
				{
					controller.SetupController(uiConfig.TreasureIcon[multiplierIconIndex], "main", string.Empty);
					controller.gameObject.transform.localPosition = uiConfig.TreasureInsertPosition;
					controller.gameObject.transform.localScale = uiConfig.TreasureInsertScale;

					// Destroys the previous insert for this slot before replacing it, so repeated
					// rebuilds keep one cached object per slot.
					if(cachedTreasureHuntSymbols.ContainsKey(slotSymbol))
						GameObject.Destroy(cachedTreasureHuntSymbols[slotSymbol]);

					cachedTreasureHuntSymbols[slotSymbol] = insertSymbol;
					// Hidden here so that the completion callback, which runs next when
					// ShowTreasureHuntSymbol asked for it, is what reveals the insert.
					HideTreasureHuntSymbol(slotSymbol);
				}
				else
				{
					// When no icon matches, the new insert is not cached and the old one stays,
					// but the completion callback still receives the new object.
					System.Diagnostics.Trace.TraceError("Could not find appropiate Icon for Treasure Symbol!");
				}

				if (completionCallback != null)
					completionCallback(insertSymbol);
			}
			);
		}

		/// <summary>
		/// Returns a random index for -1, otherwise the position of multiplier in Multipliers,
		/// otherwise -1. For example, Multipliers {2, 5, 10} gives 1 for 5 and -1 for 3; a null
		/// config also gives -1.
		/// </summary>
		protected int GetMultiplierIconIndex(int multiplier)
		{
			TreasureHuntUIConfig uiConfig = currentTreasureHunt.UIConfig;
			
			if (uiConfig != null)
			{
				int i = 0;
				if (multiplier == -1)
				{
					return UnityEngine.Random.Range(0, uiConfig.Multipliers.Length);
				}
				else
				{
					for (; i < uiConfig.Multipliers.Length; ++i)
					{
						if (multiplier == uiConfig.Multipliers[i])
						{
							break;
						}
					}

					if (i < uiConfig.Multipliers.Length)
					{
						return i;
					}
				}
			}

			return -1;
		}

		protected void ShowTreasureHuntSymbol(ASlotSymbolStrategy slotSymbol)
		{
			GameObject treasureHuntSymbolObject;
			if (cachedTreasureHuntSymbols.TryGetValue(slotSymbol, out treasureHuntSymbolObject))
			{
				// Reel index -1 takes the decoy path; any other slot shows its insert only at the
				// triggered position.
				if (slotSymbol.ReelIndex == -1)
				{
					if (ShouldShowFakeTreasureHuntSymbol(slotSymbol))
					{
						ShowSymbol(treasureHuntSymbolObject);
					}
				}
				else
				{
					if (ShouldShowTreasureHuntSymbolAtIndex(slotSymbol.ReelIndex, slotSymbol.RowIndex))
					{
						int multiplier = TreasureHuntAdapter.CurrentMultiplier();
						// A positive multiplier rebuilds the insert with that multiplier's icon
						// and reveals it once loaded. Otherwise the cached insert, built in Init
						// with a random icon, is shown at once.
						if (multiplier > 0)
						{
							CreateSymbol(slotSymbol, multiplier, delegate(GameObject instantiatedGo)
							{
								treasureHuntAdapter.CurrentTreasureSymbol = instantiatedGo;
								ShowSymbol(instantiatedGo);
							}
							);
						}
						else
						{
							treasureHuntAdapter.CurrentTreasureSymbol = treasureHuntSymbolObject;
							ShowSymbol(treasureHuntSymbolObject);
						}
					}
				}
			}
		}

		protected void HideTreasureHuntSymbol(ASlotSymbolStrategy slotSymbol)
		{
			GameObject treasureHuntSymbolObject;
			if (cachedTreasureHuntSymbols.TryGetValue(slotSymbol, out treasureHuntSymbolObject))
			{
				if (treasureHuntSymbolObject != null)
				{
					treasureHuntSymbolObject.SetActive(false);
				}
			}
		}

		protected bool ShouldShowFakeTreasureHuntSymbol(ASlotSymbolStrategy slotSymbol)
		{
			// The slot's own ReelIndex is -1 on this path, so the reel comes from the parent reel
			// strategy.
			int reelIndex = (slotSymbol.GetParentStrategy as ASlotReelStrategy).ReelIndex;
			if (TreasureHuntAdapter.IsValidDisplayPosition(reelIndex,slotSymbol.RowIndex))
			{
				// Range excludes the upper bound, so with 45 rand runs from 0 to 44 and one value
				// in 45 shows the decoy.
				int rand = UnityEngine.Random.Range(0, FakeReelRandomRange);
				return rand == 0;
			}
			return false;
		}

		protected void ShowSymbol(GameObject treasureHuntSymbolObject)
		{
			if (treasureHuntSymbolObject != null)
			{	
				treasureHuntSymbolObject.SetActive(true);
			}
		}


		protected bool ShouldShowTreasureHuntSymbolAtIndex(int reelIndex, int rowIndex)
		{
			if (!TreasureHuntAdapter.CurrentTreasureHuntActive())
			{
				return false;
			}
			else if ((reelIndex== TreasureHuntAdapter.TriggeredReel) && (rowIndex== TreasureHuntAdapter.TriggeredYPos))
			{
				// Reached only when both the reel and the row equal the adapter's triggered
				// position.
				return true;
			}
		
			return false;
		}
	}
}
