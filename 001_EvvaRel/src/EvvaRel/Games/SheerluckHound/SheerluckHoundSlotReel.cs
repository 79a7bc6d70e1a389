/*
 * Stops a reel on given symbol indices. SheerluckStopSpin waits until the reel is spinning, stops
 * the running spin coroutine and then finishes the spin. When a reel strip exists, the base strip
 * stop is used. Otherwise symbols are moved frame by frame, and the target indices are assigned as
 * symbols wrap to the top. Movement stops once the first assigned symbol reaches symbolHeight.
 * BONUS symbols may play a landing animation, the reel bounces into place, and the spin flags are
 * cleared.
 */
using EvvaRel.Framework;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvvaRel.Games.SheerluckHound
{
    public class SheerluckHoundSlotReel : SlotReel
    {
        public virtual IEnumerator SheerluckStopSpin(int[] visibleSymbolIndices, bool AnimateSymbol = false)
        {
            normalSpinning = false;

            while (!isSpinning)
            {
                yield return null;
            }

            StopCoroutine(this.SpinRef);
            
            yield return StartCoroutine(SheerluckFinishSpinToVisibleIndices(visibleSymbolIndices, AnimateSymbol));
        }

        public virtual IEnumerator SheerluckFinishSpinToVisibleIndices(int[] visibleSymbolIndices, bool AnimateSymbol = false)
        {
            if (this.reelStrip != null)
            {
                yield return StartCoroutine(FinishReelSpinToVisibleIndices(visibleSymbolIndices));
                yield break;
            }
            
            // The queue is reversed, so the first symbol to wrap gets the last index. For [a,b,c],
            // c is set with position 2, then b with 1, then a with 0.
            Queue<int> symbolQueue = new Queue<int>(visibleSymbolIndices.Reverse());
            float dTime = Time.deltaTime;

            SlotSymbolController markerSymbol = null;
            float fudgeDelta = 0f;
            int symbolsPassedThreshold = 0;

            while (true)
            {
                dTime = Time.deltaTime;
                // The frame step is clamped to minimumTimestep so a slow frame cannot move symbols
                // far past their targets.
                dTime = (dTime > minimumTimestep) ? minimumTimestep : dTime;

                foreach (SlotSymbolController sc in this.symbolControllers)
                {
                    float newY = sc.transform.localPosition.y - (dTime * this.ReelSpeed);

                    if (newY < -symbolHeight)
                    {
                        newY += reelHeight;
                        // The first symbol that wraps after the stop call gets a fake symbol. Real
                        // indices start from the second wrap.
                        if (symbolQueue.Count > 0 && symbolsPassedThreshold > 0)
                        {
                            int symbolIndex = symbolQueue.Dequeue();
                            sc.SetSymbol(symbolIndex, symbolQueue.Count, this.reelIndex, false);
                            if (null == markerSymbol)
                            {
                                markerSymbol = sc;
                            }
                        }

                        else
                        {
                            sc.SetFakeSymbol(ref this.AvailableSpinningSymbols);
                        }

                        symbolsPassedThreshold += 1;
                    }

                    sc.transform.localPosition = new Vector3(sc.transform.localPosition.x, newY, sc.transform.localPosition.z);
                }

                if (null != markerSymbol)
                {

                    // fudgeDelta is how far the marker has overshot symbolHeight. bounceToStop
                    // uses it to settle the reel exactly in place.
                    if (markerSymbol.transform.localPosition.y <= this.symbolHeight)
                    {
                        fudgeDelta = this.symbolHeight - markerSymbol.transform.localPosition.y;
                        break;
                    }
                }

                yield return null;
            }
            if (AnimateSymbol)
            {
                foreach (SlotSymbolController sc in this.symbolControllers)
                {
                    // Controllers whose yPosition is -1 are skipped.
                    if ((sc.GetActiveSymbol().name == "BONUS") && ((sc.yPosition != -1)))
                    {
                        sc.transform.Find("BONUS").GetComponent<Animator>().CrossFade("Land", 0.05f);
                    }
                }
            }
            yield return StartCoroutine(this.bounceToStop(fudgeDelta, 1.2f, .15f, .13f));

            // The flags are cleared only after the bounce finishes, so isSpinning stays true until
            // the reel has settled.
            this.normalSpinning = false;
            this.isSpinning = false;
            this.anticipationState = AnticipationState.NONE;
        }
    }
}
