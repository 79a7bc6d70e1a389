/*
 * A slot reel carries one extra GameObject and pins it to the symbol that lands on a chosen result
 * row when a spin finishes. AttachObject records the object and the row.
 * FinishReelSpinToVisibleIndices calls ApplyAttachment when it assigns that row to a symbol.
 * DetachObject hides the object, returns it under the reel and resets the row to the sentinel, and
 * destroys it only when asked. The stop sequence loads the result indices into the strip and
 * scrolls symbols down until the first result symbol reaches symbolHeight. It then bounces the
 * reel to rest and clears the spinning flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Framework;

namespace EvvaRel.Games.Beanstalk
{
    /* A SlotReel that has an attached object */
    public class BeanstalkSlotReel : SlotReel
    {
        /// <summary>
        /// Stays null while nothing is attached. ApplyAttachment dereferences it without a check,
        /// so it must be set first.
        /// </summary>
        protected GameObject attachedObject = null;
        /// <summary>
        /// int.MinValue means nothing is attached; it cannot match a row index, since those are counted down
        /// from IndicesCount - 3, and non-result symbols use -1.
        /// </summary>
        protected int attachedRowIndex = int.MinValue;

        public BeanstalkSlotReel()
        {
        }
        
        /// <summary>
        /// The index has to equal a row assigned while the spin finishes. With three visible
        /// indices those rows are 0, -1 and -2, in landing order.
        /// </summary>
        public void AttachObject (GameObject go, int index) {
            attachedObject = go;
            attachedRowIndex = index;
        }
        public void DetachObject (bool destroying = false) {
            if (attachedObject != null) {
                attachedObject.SetActive(false);
                // Re-parenting to the reel moves the object off its symbol, so it no longer
                // travels with that symbol.
                attachedObject.transform.parent = transform;
                if (destroying) {
                    GameObject.Destroy(attachedObject);
                }
            }
            attachedRowIndex = int.MinValue;
        }
        
        /// <summary>
        /// Finds the symbol at attachedRowIndex through getSymbolByLocation and centers the object
        /// on it at unit scale. This needs both the object and that symbol to exist.
        /// </summary>
        public void ApplyAttachment () {
            GameObject symbol = getSymbolByLocation(attachedRowIndex);
            attachedObject.transform.parent = symbol.transform;
            attachedObject.transform.localPosition = Vector3.zero;
            attachedObject.transform.localScale = Vector3.one;
            attachedObject.gameObject.SetActive(true);
        }
        
        // Adjusted to apply attachment of the attachedObject as appropriate
        protected override IEnumerator FinishReelSpinToVisibleIndices (int[] visibleSymbolIndices)
        {
            int IndicesCount = visibleSymbolIndices.Length;
            float dTime = Time.deltaTime;
            SlotSymbolController markerSymbol = null;
            float fudgeDelta = 0f;

            int symbolsPassedThreshold = 0;

            reelStrip.Reset();
            reelStrip.InsertSymbols(visibleSymbolIndices);
            reelStrip.SetPointerLast(OffsetReelResultIndex);
            while(true)
            {
                dTime = Time.deltaTime;
                // The clamp caps any frame's movement at minimumTimestep * ReelSpeed, so a slow
                // frame cannot skip symbols past the threshold.
                if (dTime > minimumTimestep)
                    dTime = minimumTimestep;

                foreach(SlotSymbolController sc in symbolControllers)
                {
                    float newY = sc.transform.localPosition.y - dTime * ReelSpeed;

                    // A symbol falling below -symbolHeight wraps up by reelHeight and takes the
                    // next index from the strip.
                    if(newY < -symbolHeight)
                    {
                        newY += reelHeight;
                        int symbolIndex = reelStrip.FetchNext();
                        
                        // The first wrap always gets a filler symbol, because
                        // symbolsPassedThreshold is still 0. Later wraps take result rows until
                        // IndicesCount reaches 0, then fillers again. For 3 indices the rows go:
                        // filler, 0, -1, -2, filler and so on.
                        if (IndicesCount > 0 && symbolsPassedThreshold > 0)
                        {
                            int rowIndex = IndicesCount - 3;
                            sc.SetSymbol(symbolIndex, rowIndex, reelIndex);
                            // If we need to move an attached object this is where to apply it
                            if (rowIndex == attachedRowIndex && attachedObject != null) {
                                ApplyAttachment();
                            }
                            if(null == markerSymbol)
                            {
                                // The marker is the first result symbol placed, and its position
                                // decides when scrolling stops.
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
                if(null != markerSymbol)
                {
                    // Scrolling stops once the marker reaches symbolHeight or drops below it.
                    // fudgeDelta holds the overshoot that bounceToStop makes up.
                    if(markerSymbol.transform.localPosition.y <= symbolHeight)
                    {
                        fudgeDelta = symbolHeight - markerSymbol.transform.localPosition.y;
                        break;
                    }
                }
                yield return null;
            }

            yield return StartCoroutine(bounceToStop(fudgeDelta, 1.2f, .15f, .13f));

            // The flags are cleared only after the bounce coroutine has finished.
            normalSpinning = false;
            isSpinning = false;
            anticipationState = AnticipationState.NONE;
        }
    }
}
