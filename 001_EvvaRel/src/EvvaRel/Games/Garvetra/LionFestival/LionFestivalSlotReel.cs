/*
 * Reel with index 2 holds twice as many half-height symbols and sits 20 units lower than the other
 * reels. CreateReel builds the symbol objects from the bottom up, seeds them with the given
 * visible indices or with fake symbols, and registers the reel with the quest and treasure-hunt
 * controllers. SpinReel scrolls symbols down and wraps them to the top as new fakes until
 * normalSpinning is cleared. FinishSpinToVisibleIndices then feeds in the real results as symbols
 * wrap and eases the reel to rest. Both loops reroll a fake symbol while it and the previously
 * wrapped symbol are both index 11.
 */
using EvvaRel.Framework;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalSlotReel : SlotReel
	{
		private int lionHeadIndexInSymbols = 11;

		public override void CreateReel(SlotsSubView parentSubView, GameObject symbolPrefab, List<string> indexedSymbols, int totalVisibleSymbols, int reelIndex, float symbolHeight, string[] AvailableSpinningSymbols, int[] visibleSymbolIndices = null, ReelStrip rs = null)
		{
			// For example, a 3-symbol reel of height 200 becomes 6 symbols of height 100, which is
			// why the checks against 6 below pick out this reel.
			if (reelIndex == 2)
			{
				symbolHeight /= 2f;
				totalVisibleSymbols *= 2;
			}
			if (symbolPrefab == null)
			{
				Trace.TraceError("Symbol Prefab is null and won't be able to instantiate.  [ParentSubView: " + parentSubView + " ParentSubviewName: " + parentSubView.GameID);
			}
			this.parentSubView = parentSubView;
			this.symbolHeight = symbolHeight;
			lowerWrapTrigger = 0f - symbolHeight * 2f - 53f;
			// One spare symbol above and one below the visible ones; 6 symbols of height 100 give
			// a reelHeight of 800.
			reelHeight = symbolHeight * (totalVisibleSymbols + 2);
			this.AvailableSpinningSymbols = AvailableSpinningSymbols;
			this.totalVisibleSymbols = totalVisibleSymbols;
			this.reelIndex = reelIndex;
			Queue<int> queue = new Queue<int>();
			// The queue holds totalVisibleSymbols + 2 entries, bottom first, with -1 meaning a
			// fake symbol. A 3-index reel gets -1, the three indices reversed, then -1; a 6-index
			// reel gets the six indices reversed, then two -1s.
			if (visibleSymbolIndices != null)
			{
				if (totalVisibleSymbols != 6)
				{
					queue.Enqueue(-1);
				}
				foreach (int item in visibleSymbolIndices.AsEnumerable().Reverse())
				{
					queue.Enqueue(item);
				}
				if (totalVisibleSymbols == 6)
				{
					queue.Enqueue(-1);
				}
				queue.Enqueue(-1);
			}
			else
			{
				for (int j = 0; j < totalVisibleSymbols + 2; j++)
				{
					queue.Enqueue(-1);
				}
			}
			symbolControllers = new SlotSymbolController[totalVisibleSymbols + 2];
			for (int k = 0; k < totalVisibleSymbols + 2; k++)
			{
				GameObject symbolObject = parentSubView.InstantiateAndAnchorPrefab(symbolPrefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
				if (symbolObject != null)
				{
					symbolObject.transform.parent = base.transform;
					// k = 0 sits at y = 0, and each next symbol is one symbolHeight higher, while
					// the names count down from totalVisibleSymbols + 2.
					symbolObject.transform.localPosition = new Vector3(0f, k * symbolHeight, 0f);
					symbolObject.name = "symbol-" + (totalVisibleSymbols + 2 - k);
					symbolControllers[k] = symbolObject.GetComponent<SlotSymbolController>();
					if (symbolControllers[k] != null)
					{
						symbolControllers[k].Initialize(indexedSymbols, totalVisibleSymbols);
						int symbolIndex = queue.Dequeue();
						if (symbolIndex > -1)
						{
							symbolControllers[k].SetSymbol(symbolIndex, queue.Count);
						}
						else
						{
							symbolControllers[k].SetFakeSymbol(ref AvailableSpinningSymbols, false);
						}
					}
					else
					{
						Trace.TraceWarning("Symbol gameobject didn't have the component SlotSymboldController. Check the prefab!");
					}
				}
				if (reelIndex == 2)
				{
					symbolControllers[k].shouldShowQuestSymbol = false;
				}
			}
			if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController != null)
			{
				SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController.RegisterReel(this, reelIndex);
			}
			if (SlotsMetaControllers.GetInstance().SlotsTreasureHuntController.SymbolController != null)
			{
				SlotsMetaControllers.GetInstance().SlotsTreasureHuntController.SymbolController.RegisterReel(this, reelIndex);
			}
			float yOffset = ((reelIndex == 2) ? 20 : 0);
			// With a reelHeight of 800, the reel at index 2 ends at a local y of 800 - 300 - 20 =
			// 480.
			base.transform.localPosition = new Vector3(base.transform.localPosition.x, reelHeight - 300f - yOffset, base.transform.localPosition.z);
			CameraUtils.SetLayerRecursively(base.gameObject, 9);
		}

		public override IEnumerator FinishSpinToVisibleIndices(int[] visibleSymbolIndices)
		{
			yield return null;
			// A result set of any length other than 3 marks this as the tall center reel.
			bool IsCenterReel = visibleSymbolIndices.Count() != 3;
			Queue<int> symbolQueue = new Queue<int>(visibleSymbolIndices.Reverse());
			float dTime = Time.deltaTime;
			SlotSymbolController markerSymbol = null;
			float fudgeDelta = 0f;
			int symbolsPassedThreshold = 0;
			int previousSymbolIndex = -1;
			while (true)
			{
				dTime = Time.deltaTime;
				dTime = ((dTime > minimumTimestep) ? minimumTimestep : dTime);
				foreach (SlotSymbolController slotSymbolController in symbolControllers)
				{
					float newY = slotSymbolController.transform.localPosition.y - dTime * ReelSpeed;
					if (newY < 0f - symbolHeight)
					{
						newY += reelHeight;
						// The symbolsPassedThreshold > 0 check makes the first symbol to wrap a
						// fake, so real results start with the second wrap; the first real symbol
						// becomes markerSymbol.
						if (symbolQueue.Count > 0 && symbolsPassedThreshold > 0)
						{
							int slotID = symbolQueue.Dequeue();
							slotSymbolController.SetSymbol(slotID, symbolQueue.Count, reelIndex, false);
							if (null == markerSymbol)
							{
								markerSymbol = slotSymbolController;
							}
						}
						else
						{
							do
							{
								slotSymbolController.SetFakeSymbol(ref AvailableSpinningSymbols, IsCenterReel);
							}
							while (slotSymbolController.currentSymbolIndex == lionHeadIndexInSymbols && previousSymbolIndex == lionHeadIndexInSymbols);
						}
						previousSymbolIndex = slotSymbolController.currentSymbolIndex;
						symbolsPassedThreshold++;
					}
					slotSymbolController.transform.localPosition = new Vector3(slotSymbolController.transform.localPosition.x, newY, slotSymbolController.transform.localPosition.z);
				}
				// Stops once the marker has scrolled down to symbolHeight; fudgeDelta is the
				// distance from there to 0 on the center reel, or to symbolHeight on the others.
				if ((null != markerSymbol) && (markerSymbol.transform.localPosition.y <= symbolHeight))
				{
					fudgeDelta = symbolHeight * (IsCenterReel ? 0 : 1) - (markerSymbol.transform.localPosition.y);
					break;
				}
				yield return null;
			}
			normalSpinning = false;
			// The first move takes the marker past its resting place, to -symbolHeight on the
			// center reel or symbolHeight/2 on the others. The second move covers fudgeDelta -
			// gotoPos, so the net move equals fudgeDelta.
			float gotoPos = symbolHeight / (IsCenterReel ? -1 : 2) - (markerSymbol.transform.localPosition.y);
			// ReelSpeed / magicNumber always works out to 0.1, so the two animations receive 0.1
			// and 0.2 whatever ReelSpeed is.
			float magicNumber = ReelSpeed / 0.1f;
			yield return StartCoroutine(animateToDelta(gotoPos, ReelSpeed / magicNumber));
			yield return StartCoroutine(animateToDelta((float)(fudgeDelta - gotoPos), 2f * (ReelSpeed / magicNumber)));
			isSpinning = false;
			anticipationState = AnticipationState.NONE;
		}

		public override IEnumerator SpinReel(float spinSpeed)
		{
			normalSpinning = true;
			float dTime = Time.deltaTime;
			int previousSymbolIndex = -1;
			while (normalSpinning)
			{
				dTime = Time.deltaTime;
				dTime = ((dTime > minimumTimestep) ? minimumTimestep : dTime);
				foreach (SlotSymbolController slotSymbolController in symbolControllers)
				{
					float newY = slotSymbolController.transform.localPosition.y - dTime * spinSpeed;
					if (newY < 0f - symbolHeight)
					{
						newY += reelHeight;
						do
						{
							slotSymbolController.SetFakeSymbol(ref AvailableSpinningSymbols, false);
						}
						while (slotSymbolController.currentSymbolIndex == lionHeadIndexInSymbols && previousSymbolIndex == lionHeadIndexInSymbols);
						previousSymbolIndex = slotSymbolController.currentSymbolIndex;
					}
					slotSymbolController.transform.localPosition = new Vector3(slotSymbolController.transform.localPosition.x, newY, slotSymbolController.transform.localPosition.z);
				}
				yield return null;
			}
		}
	}
}
