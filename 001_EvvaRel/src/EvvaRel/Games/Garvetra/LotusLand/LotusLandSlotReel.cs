/*
 * Stops a spinning reel so that it lands on the result symbols. Each frame moves every symbol down
 * by ReelSpeed times the clamped frame time. A symbol that drops below -symbolHeight wraps up by
 * reelHeight and gets either the next result symbol or a filler. When the first result symbol
 * reaches symbolHeight, two animateToDelta steps settle the reel, and then the spinning flags are
 * cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.LotusLand
{
    public class LotusLandSlotReel : SlotReel
    {
        public override IEnumerator FinishSpinToVisibleIndices(int[] visibleSymbolIndices)
        {
            // Reversed because wrapped symbols enter from the top and the first one placed ends up
            // lowest: [A,B,C] dequeues C first, so C lands at the bottom.
            Queue<int> symbolQueue = new Queue<int>(visibleSymbolIndices.Reverse());

            float dTime = Time.deltaTime;
            SlotSymbolController markerSymbol = null;
            float fudgeDelta = 0;

            int symbolsPassedThreshold = 0;
            while (true)
            {
                dTime = Time.deltaTime;
                // Clamps the step so a long frame moves symbols at most ReelSpeed *
                // minimumTimestep.
                dTime = dTime > minimumTimestep ? minimumTimestep : dTime;

                foreach (SlotSymbolController sc in symbolControllers)
                {
                    float newY = sc.transform.localPosition.y - dTime * ReelSpeed;
                    if (newY < -symbolHeight)
                    {
                        newY += reelHeight;
                        // The first symbol to wrap always gets a filler; result symbols start from
                        // the second wrap, since the counter increments on every wrap.
                        if (symbolQueue.Count > 0 && symbolsPassedThreshold > 0)
                        {
                            int symbolIndex = symbolQueue.Dequeue();
                            sc.SetSymbol(symbolIndex, symbolQueue.Count, reelIndex, false);
                            // The first result symbol placed, which is the lowest one, decides
                            // when the spin stops.
                            if (null == markerSymbol)
                                markerSymbol = sc;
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
                        // Overshoot past symbolHeight: marker at y=95 with symbolHeight 100 gives
                        // fudgeDelta 5.
                        fudgeDelta = symbolHeight - markerSymbol.transform.localPosition.y;
                        break;
                    }
                }
                yield return null;
            }

            normalSpinning = false;

            float gotoPos = (symbolHeight) / 2 - markerSymbol.transform.localPosition.y;
            // ReelSpeed / magicNumber works out to 0.1, so the two settle steps get 0.1 and 0.2 as
            // their second argument.
            float magicNumber = ReelSpeed / .1f;
            yield return StartCoroutine(animateToDelta(gotoPos, ReelSpeed / magicNumber));
            // The two deltas add up to fudgeDelta: with gotoPos -45 and fudgeDelta 5, the second
            // delta is 50.
            yield return StartCoroutine(animateToDelta(fudgeDelta - gotoPos, (2 * (ReelSpeed / magicNumber))));
            isSpinning = false;
            anticipationState = AnticipationState.NONE;
        }
    }
}
