/*
 * Slot reel for this game that swaps marked symbols for alternate indices during free spins and
 * can carry one attached object on a result row. CreateReel fixes the offset at half the symbol
 * list. During free spins, GetNextReelStripSymbol moves each fetched index whose bit is set in the
 * wild mask by that offset. AttachObject records an object and a row, and the stopping routine
 * parents the object to the symbol that lands on that row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using EvvaRel.Games.ReelChef;

namespace EvvaRel.Games.MirageWildlife
{
	public class MirageWildlifeSlotReel : SlotReel
	{
		protected GameObject attachedObject;
		/// <summary>
		/// -2 is also the value DetachObject restores after removing an attachment.
		/// </summary>
		protected int attachedRowIndex = -2;
		
		BitMask<int> wildSymbolMask;
		bool isFreeSpinMode;
		int FreeSpinSymIndexOffset;
		
		public void SetFreeSpinMode(bool isFree)
		{
			isFreeSpinMode = isFree;
			// fakingSymbol is off during free spins and on otherwise.
			fakingSymbol = !isFree;
		}
		
		public void SetWildSymbolMask(BitMask<int> mask)
		{
			wildSymbolMask = mask;
		}
		
		public void AttachObject(GameObject go, int index)
		{
			attachedObject = go;
			attachedRowIndex = index;
		}
		
		public void DetachObject(bool destroying = false)
		{
			if(attachedObject != null)
			{
				attachedObject.SetActive(false);
				// Reparented to the reel so it no longer follows the symbol it was on; it is
				// destroyed only when destroying is true.
				attachedObject.transform.parent = transform;
				
				if(destroying)
				{
					GameObject.Destroy(attachedObject);
				}
			}
			attachedRowIndex = -2;
		}
		
		public void ApplyAttachment()
		{
			GameObject symbol = getSymbolByLocation(attachedRowIndex);
			
			// Needs attachedObject set; local position and scale are reset so the object sits
			// centred on the symbol.
			attachedObject.transform.parent = symbol.transform;
			attachedObject.transform.localPosition = Vector3.zero;
			attachedObject.transform.localScale = Vector3.one;
			attachedObject.gameObject.SetActive(true);
		}
		
		protected int MapFreeSpinIndex(int index)
		{
			if (isFreeSpinMode && wildSymbolMask == null)
			{
				Debug.LogError("wildSymbolMask null");
				return index;
			}
			// Only marked indices move. For example, with 20 indexed symbols the offset is 10, so
			// marked index 3 becomes 13 and unmarked 4 stays 4.
			if(!wildSymbolMask.IsSet(index))
			{
				return index;
			}
			return index + FreeSpinSymIndexOffset;
		}
		
		protected override int GetNextReelStripSymbol()
		{
			int symIndex = reelStrip.FetchNext();
			if (isFreeSpinMode)
			{
				symIndex = MapFreeSpinIndex(symIndex);
			}
			return symIndex;
		}
		

		public override void CreateReel(SlotsSubView parentSubView, GameObject symbolPrefab,
		              List<string> indexedSymbols, int totalVisibleSymbols, int reelIndex, float symbolHeight, string[] AvailableSpinningSymbols, int[] visibleSymbolIndices, ReelStrip reelstrip)
		{
			// Computed from the full symbol list before base.CreateReel runs.
			FreeSpinSymIndexOffset = indexedSymbols.Count / 2;
			base.CreateReel(parentSubView, symbolPrefab, indexedSymbols, totalVisibleSymbols, reelIndex, symbolHeight, AvailableSpinningSymbols, visibleSymbolIndices, reelstrip);
		}
		
		//thsi function is purely here for anticipation reasons.
		protected override IEnumerator FinishReelSpinToVisibleIndices(int[] visibleSymbolIndices)
		{
			int IndicesCount = visibleSymbolIndices.Length;
			float dTime = UnityEngine.Time.deltaTime;
			SlotSymbolController markerSymbol = null; //this used to mark the first symbol we need to look at the end of each frame.
			float fudgeDelta = 0;
			int symbolsPassedThreshold = 0;
			// Reloads the strip with the result indices before any wrap below fetches from it.
			reelStrip.Reset();
			reelStrip.InsertSymbols(visibleSymbolIndices);
			reelStrip.SetPointerLast(OffsetReelResultIndex);
			
			while (true)
			{
				dTime = UnityEngine.Time.deltaTime;
				// Caps each step at minimumTimestep, so a long frame moves a symbol at most
				// minimumTimestep * ReelSpeed.
				dTime = dTime > minimumTimestep ? minimumTimestep : dTime; // check to make sure timestep isn't too small
				foreach (SlotSymbolController sc in symbolControllers)
				{
					float newY = sc.transform.localPosition.y - dTime * ReelSpeed;
					if (newY < -symbolHeight)
					{
						// Wrap symbol from bottom of reel to top of reel
						int symbolIndex = GetNextReelStripSymbol();
						newY += reelHeight;
						// The first wrap after this point gets no result row. Each later wrap
						// takes the next row, counting down from IndicesCount - 3, e.g. 5 indices
						// give rows 2, 1, 0, -1, -2.
						if (IndicesCount > 0 && symbolsPassedThreshold > 0)
						{
							int rowIndex = IndicesCount - 3;
							sc.SetSymbol(symbolIndex, rowIndex, reelIndex);
							
							if(rowIndex == attachedRowIndex && attachedObject != null)
							{
								ApplyAttachment();
							}
							
							// markerSymbol is the first symbol given a result row. The loop stops
							// once it reaches symbolHeight, and the overshoot becomes fudgeDelta
							// for the bounce.
							if (null == markerSymbol)
							{
								markerSymbol = sc;
							}
							
							IndicesCount--;
						}
						else
						{
							sc.SetSymbol(symbolIndex, -1, reelIndex, true);
						}
						symbolsPassedThreshold++;
					}
					sc.transform.localPosition = new Vector3(sc.transform.localPosition.x, newY, sc.transform.localPosition.z);
				}
				
				if (null != markerSymbol)
				{
					if (markerSymbol.transform.localPosition.y <= symbolHeight)
					{
						fudgeDelta = symbolHeight - markerSymbol.transform.localPosition.y;						
						break;
					}
				}
				
				yield return null;
			}
			normalSpinning = false;
			yield return StartCoroutine(bounceToStop(fudgeDelta, 1.2f, 0.15f, 0.13f)); // magix numbers!
			// The reel is marked stopped and anticipation cleared only after the bounce finishes.
			isSpinning = false;
			anticipationState = AnticipationState.NONE;
		}
	}
}
