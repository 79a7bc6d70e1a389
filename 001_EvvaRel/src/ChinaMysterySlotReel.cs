/*
 * Ends a spin by feeding result symbols into the reel as symbols wrap past its bottom. Each frame
 * moves every symbol down by a capped time step; once the first result symbol reaches the top
 * slot, two animateToDelta steps settle the reel and the spin flags reset.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using EvvaRel.Framework;

public class ChinaMysterySlotReel : SlotReel
{
	public override IEnumerator FinishSpinToVisibleIndices (int[] visibleSymbolIndices)
	{

		// Reversed so the last visible index is placed first; SetSymbol gets the count left after
		// dequeuing, e.g. [a,b,c] gives c 2, b 1, a 0.
		Queue<int> symbolQueue = new Queue<int>(visibleSymbolIndices.Reverse());
		float dTime = Time.deltaTime;

		SlotSymbolController markerSymbol = null;
		float fudgeDelta = 0;

		int symbolsPassedThreshold = 0;
		while (true)
		{
			dTime =  Time.deltaTime;
			dTime = (dTime > minimumTimestep) ? minimumTimestep : dTime;

			foreach (var sc in symbolControllers)
			{
				float newY = sc.transform.localPosition.y - dTime * ReelSpeed;

				if (newY < -symbolHeight)
				{
					newY = newY + reelHeight;
					// The first wrap of any symbol gets a fake symbol, so results start from the
					// second wrap.
					if (symbolQueue.Count > 0 && symbolsPassedThreshold > 0)
					{
						int symbolIndex = symbolQueue.Dequeue();

						sc.SetSymbol(symbolIndex, symbolQueue.Count, reelIndex, false);

						if (null == markerSymbol)
						{
							markerSymbol = sc;
						}
					}
					else
					{
						sc.SetFakeSymbol(ref AvailableSpinningSymbols, false);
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
		// With symbolHeight 100 and the marker stopped at 90, fudgeDelta is 10, gotoPos -40 and
		// the second delta 50, which sum back to fudgeDelta.
		float gotoPos = (symbolHeight/2) - markerSymbol.transform.localPosition.y;

		// ReelSpeed / magicNumber is 0.1 for any nonzero ReelSpeed, so the two steps get 0.1 and
		// 0.2.
		float magicNumber = ReelSpeed/.1f;
		yield return StartCoroutine(animateToDelta(gotoPos,ReelSpeed / magicNumber));

		yield return StartCoroutine(animateToDelta(fudgeDelta-gotoPos,2*(ReelSpeed / magicNumber)));
			

		isSpinning=false;
		anticipationState=AnticipationState.NONE;
	}
}
