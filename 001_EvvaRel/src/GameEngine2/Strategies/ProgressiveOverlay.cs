/*
 * Keeps one hidden progressive symbol per slot symbol and shows it when the progressive adapter
 * says the slot's position qualifies. Init asks the adapter to build the object through a
 * coroutine, and the coroutine's callback caches it by slot. ShowSymbolOverlay and
 * HideSymbolOverlay only toggle cached objects, so a slot whose object has not arrived yet is
 * skipped. Highlights only yield one frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;

namespace GameEngine2.Strategies
{
		class ProgressiveOverlay : ASlotSymbolSubStrategy
		{
			protected AProgressiveAdapterStrategy progressiveAdapter;
			/// <summary>
			/// Filled only by the Init callback and keyed by slot symbol, so a second Init for the
			/// same slot throws on Add.
			/// </summary>
			protected Dictionary<ASlotSymbolStrategy, GameObject> cachedProgressiveSymbols = new Dictionary<ASlotSymbolStrategy, GameObject>();
			protected string progressiveSymbolName = "ProgressiveSymbol";
			protected List<string> reelSpinIgnoreSymbols = new List<string>();

			public AProgressiveAdapterStrategy ProgressiveAdapter
			{
				get { return progressiveAdapter; }
				set { progressiveAdapter = value; }
			}

			public string ProgressiveSymbolName
			{
				get { return progressiveSymbolName; }
				set { progressiveSymbolName = value; }
			}

			public List<string> ReelSpinIgnoreSymbols
			{
				get { return reelSpinIgnoreSymbols; }
				set { reelSpinIgnoreSymbols = value; }
			}


			public override void Init(ASlotSymbolStrategy slotSymbol)
			{
				if (ProgressiveAdapter.GetProgressiveActiveOnGame())
				{
					// Prefers the slot's overlay object as the source, falling back to its symbol
					// object.
					GameObject sourceObject = (slotSymbol.OverlayObject != null) ? slotSymbol.OverlayObject : slotSymbol.SlotSymbolObject;
					StartCoroutine(ProgressiveAdapter.coCreateSymbol(sourceObject, delegate(GameObject symbol)
					{
						if (symbol != null)
						{
							symbol.SetActive(false);
							symbol.name = ProgressiveSymbolName;
							cachedProgressiveSymbols.Add(slotSymbol, symbol);
						}
					})
					);

				}
			}

			public override void ShowSymbolOverlay(ASlotSymbolStrategy slotSymbol)
			{
				if (ProgressiveAdapter != null && ProgressiveAdapter.GetProgressiveActiveOnGame())
				{
					int reelIndex = (slotSymbol.GetParentStrategy as ASlotReelStrategy).ReelIndex;
					// The reel comes from the parent reel strategy. When the slot's own ReelIndex
					// is -1, the row is passed as -1 as well, and symbols named in
					// ReelSpinIgnoreSymbols are skipped.
					if (ProgressiveAdapter.ShouldShowSymbolAtIndex(reelIndex, ((slotSymbol.ReelIndex == -1)? -1: slotSymbol.RowIndex) ) && !IsIgnoreSymbolOnSpin(slotSymbol))
					{
						ShowProgressiveSymbol(slotSymbol, slotSymbol.ReelIndex);
					}
				}
			}

			public override void HideSymbolOverlay(ASlotSymbolStrategy slotSymbol)
			{
				HideProgressiveSymbol(slotSymbol);
			}

			public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
			{
				yield return null;
			}

			public override IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
			{
				yield return null;
			}

			protected virtual void ShowProgressiveSymbol(ASlotSymbolStrategy slotSymbol, int reelIndex = -1)
			{
				GameObject symbol;
				if (cachedProgressiveSymbols.TryGetValue(slotSymbol, out symbol))
				{
					symbol.SetActive(true);
					// Only an index of 0 or more triggers the adapter's effect; -1 just activates
					// the object.
					if (reelIndex > -1)
					{
						ProgressiveAdapter.ShowSymbolEffect(symbol, reelIndex);
					}
				}
			}

			protected void HideProgressiveSymbol(ASlotSymbolStrategy slotSymbol)
			{
				GameObject symbol;
				if (cachedProgressiveSymbols.TryGetValue(slotSymbol, out symbol))
				{
					symbol.SetActive(false);
				}
			}

			protected bool IsIgnoreSymbolOnSpin(ASlotSymbolStrategy slotSymbol)
			{
				return ReelSpinIgnoreSymbols.Contains(slotSymbol.CurrentSymbolName) && slotSymbol.ReelIndex == -1;
			}

		}
}
