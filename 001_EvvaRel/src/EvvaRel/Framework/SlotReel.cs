/*
 * Runs one reel column in Unity. It creates totalVisibleSymbols + 2 symbol objects stacked
 * symbolHeight apart, with a spare below and above the visible rows, and scrolls them down each
 * frame. A symbol that falls below -symbolHeight jumps up by reelHeight and gets a new face,
 * either the next value from an optional ReelStrip or a random fake one. Spin starts an endless
 * scroll. StopSpin ends it and feeds the result into wrapping symbols until the first real one
 * reaches the lowest visible slot, then bounces into place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace EvvaRel.Framework
{
public class SlotReel : MonoBehaviour
{
    /// <summary>
    /// Caps each frame's step: at the default ReelSpeed of 7000 a slow frame moves symbols at most
    /// about 233 units.
    /// </summary>
    protected const float minimumTimestep = 1f / 30f;
	
	public SlotsSubView parentSubView;

	public enum AnticipationState
	{
		NONE,
		ANTICIPATION_FAIL,
		ANTICIPATION_HIT
	}
	
	protected float symbolHeight;
	public float ReelSpeed = 7000f;
	protected float reelHeight;
	protected float lowerWrapTrigger;
    protected int totalVisibleSymbols;
    /// <summary>
    /// Passed to ReelStrip.SetPointerLast; with the default 1 the first value read is the strip
    /// head, followed by the inserted results in reverse.
    /// </summary>
    protected int OffsetReelResultIndex = 1;

    public SlotSymbolController[] symbolControllers;
	public int reelIndex;
	protected IEnumerator SpinRef;

	public Action<SlotReel> ReelStopCallback;

	public AnticipationState anticipationState = AnticipationState.NONE;

	public bool isSpinning
	{
		get;
		protected set;
	}

	public bool isExpandedWild = false;

    protected bool normalSpinning = false;
    protected bool fakingSymbol = true;
    protected string[] AvailableSpinningSymbols;
	protected ReelStrip reelStrip = null;
	public void SetReelStrip(ReelStrip newStrip)
	{
		reelStrip = newStrip;
	}
	public float GetReelHeight()
	{
		return reelHeight;
	}
	public int GetTotalVisibleSymbols()
	{
		return totalVisibleSymbols;
	}
	protected virtual int GetNextReelStripSymbol()
	{
		return reelStrip.FetchNext();
	}

    public virtual void CreateReel(SlotsSubView parentSubView, GameObject symbolPrefab, List<string> indexedSymbols, int totalVisibleSymbols, int reelIndex, float symbolHeight, string[] AvailableSpinningSymbols, int[] visibleSymbolIndices = null, ReelStrip reelstrip = null)
	{
        if ((symbolPrefab == null))
        {
            Trace.TraceError("Symbol Prefab is null and won't be able to instantiate.  [ParentSubView: " + parentSubView + " ParentSubviewName: " + parentSubView.GameID);
        }

        this.parentSubView = parentSubView;
        this.symbolHeight = symbolHeight;

		// For symbolHeight 100 this gives -253, and reelHeight is 500 with three visible rows;
		// IntroAnimation and SkipIntro park the reel near this offset.
		lowerWrapTrigger = -(symbolHeight * 2) - 53;
		reelHeight = symbolHeight * (totalVisibleSymbols + 2);
		
        this.AvailableSpinningSymbols = AvailableSpinningSymbols;

	    this.totalVisibleSymbols = totalVisibleSymbols;
		this.reelIndex = reelIndex;

		reelStrip = reelstrip;
        
		// Values fill controllers from the bottom up; -1 means show a random fake symbol.
		var symbolsOnReel = new Queue<int>();

	    if (visibleSymbolIndices != null)
	    {
			if (reelStrip != null)
			{
				reelStrip.InsertSymbols(visibleSymbolIndices.AsEnumerable());
				// Reads totalVisibleSymbols + 2 values so the spares above and below also come
				// from the strip.
				reelStrip.SetPointerLast(OffsetReelResultIndex);
				for (int i = 0; i < totalVisibleSymbols + 2; ++i)
				{
					symbolsOnReel.Enqueue(GetNextReelStripSymbol());
				}
			}
			else
			{
				// Without a strip, the indices go in reversed between two fake spares: for [a, b,
				// c] the controllers from bottom to top show fake, c, b, a, fake, so the array's
				// first index is the top row. visibleSymbolIndices needs at least
				// totalVisibleSymbols entries, or a later Dequeue finds the queue empty.
				symbolsOnReel.Enqueue(-1);
				foreach (int visibleSymbol in visibleSymbolIndices.AsEnumerable().Reverse())
				{
					symbolsOnReel.Enqueue(visibleSymbol);
				}
				symbolsOnReel.Enqueue(-1);
			}
	    }
	    else
	    {
		    for (int j = 0; j < totalVisibleSymbols + 2; j++)
		    {
			    symbolsOnReel.Enqueue(-1);
		    }
	    }

		symbolControllers = new SlotSymbolController[totalVisibleSymbols + 2];

	    for (int j = 0; j < totalVisibleSymbols + 2; j++)
	    {
		    GameObject symbol = parentSubView.InstantiateAndAnchorPrefab(symbolPrefab,
			    NinePointAnchor.Location.MiddleCenter, Vector3.zero);

		    if ((symbol != null))
		    {
			    symbol.transform.parent = transform;
			    symbol.transform.localPosition = new Vector3(0, j * symbolHeight, 0);
			    symbol.transform.localScale = Vector3.one;
				// Names count down from the bottom: with three visible rows the bottom object is
				// symbol-5.
				symbol.name = "symbol-" + (totalVisibleSymbols + 2 - j).ToString();

			    symbolControllers[j] = symbol.GetComponent<SlotSymbolController>();

			    if ((symbolControllers[j] != null))
			    {
			        symbolControllers[j].Initialize(indexedSymbols,totalVisibleSymbols);

			        int symbolIndex = symbolsOnReel.Dequeue();
				    if (symbolIndex > -1)
				    {
					    // Row is the queue length after this dequeue minus the trailing spare: in
					    // the example above, c gets row 2 and a gets row 0.
					    symbolControllers[j].SetSymbol(symbolIndex, symbolsOnReel.Count - 1, reelIndex);
				    }
				    else
				    {
					    symbolControllers[j].SetFakeSymbol(ref AvailableSpinningSymbols);
				    }
		        }
		        else
		        {
		            Trace.TraceWarning("Symbol gameobject didn't have the component SlotSymboldController. Check the prefab!");
		        }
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

		// Starts the reel reelHeight - 300 units up, the point IntroAnimation slides down from.
		transform.localPosition = new Vector3(transform.localPosition.x, reelHeight - 300, transform.localPosition.z);
		
		CameraUtils.SetLayerRecursively(gameObject, 9);
	}
	public void SetReelStripReadIndexStart(int val)
	{
		OffsetReelResultIndex = val;
	}
	public void SkipIntro()
	{
		// Jumps straight to where the intro ends. When the visible count is even,
		// (totalVisibleSymbols + 1) % 2 is 1 and the reel drops another half symbol: four rows of
		// 100 give -303 instead of -253.
		transform.localPosition = new Vector3(transform.localPosition.x, lowerWrapTrigger - ((totalVisibleSymbols + 1) % 2 * (symbolHeight / 2)),
			transform.localPosition.z);
	}

	public IEnumerator IntroAnimation()
	{
		yield return null;

		// Slides over 0.65 to the same spot SkipIntro uses, starting one frame later.
		transform.localPositionTo(.65f,
			new Vector3(transform.localPosition.x,
				lowerWrapTrigger - ((totalVisibleSymbols + 1) % 2 * (symbolHeight / 2)), transform.localPosition.z), false);
	}

    private void randomizeSymbols()
    {
        foreach (SlotSymbolController ssController in symbolControllers)
        {
            ssController.SetFakeSymbol(ref AvailableSpinningSymbols);
        }
    }

	/// <summary>
	/// Returns the last controller whose yPosition matches, or null.
	/// </summary>
	public GameObject getSymbolByLocation(long yVal)
	{
		GameObject retVal = null;

		foreach (SlotSymbolController ssController in symbolControllers)
		{
			if (ssController.yPosition == yVal)
			{
				retVal = ssController.gameObject;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Only controllers flagged usingRealIndex count, so fake symbols with the same index are
	/// skipped; the last match wins.
	/// </summary>
	public GameObject getSymbolByIndex(int index)
	{
		GameObject retVal = null;

		foreach (SlotSymbolController ssController in symbolControllers)
		{
			if (ssController.currentSymbolIndex == index && ssController.usingRealIndex)
			{
				retVal = ssController.gameObject;
			}
		}

		return retVal;
	}

	public void PrimeReel()
	{
		// Nudges every symbol 85 units up over 0.25 through animateToDelta.
		StartCoroutine(animateToDelta(85, .25f));
	}

    /**
	 * Function: Spin
	 * -------------
	 * Starts the regular infinite wrapping spinning coroutine.
	 */
    public void Spin()
	{
		// The enumerator is kept so StopSpin can stop this exact coroutine.
		SpinRef = SpinReel(ReelSpeed);
		StartCoroutine(SpinRef);
		isSpinning = true;
	}

	public IEnumerator StopSpin(int[] visibleSymbolIndices)
	{
		// Clearing the flag also ends SpinReel's loop at its next check.
		normalSpinning = false;

		// Waits while Spin has not yet marked the reel as spinning, so SpinRef is set before it is
		// stopped.
		while (isSpinning == false)
		{
			yield return null;
		}

		StopCoroutine(SpinRef);

		yield return StartCoroutine(FinishSpinToVisibleIndices(visibleSymbolIndices));
	}

	// Default implementation that reshuffles symbols onto reel.
	public virtual IEnumerator FinishSpinToVisibleIndices(int[] visibleSymbolIndices)
	{
		if (reelStrip != null)
		{
			yield return StartCoroutine(FinishReelSpinToVisibleIndices(visibleSymbolIndices));
			yield break;
		}
		// Reversed so the last index comes out first and lands in the bottom row.
		Queue<int> symbolQueue = new Queue<int>(visibleSymbolIndices.Reverse());
		float dTime = Time.deltaTime;
		SlotSymbolController markerSymbol = null;
		float fudgeDelta = 0f;
		int symbolsPassedThreshold = 0;
		while (true)
		{
			dTime = Time.deltaTime;

			dTime = dTime > minimumTimestep ? minimumTimestep : dTime;

			foreach (SlotSymbolController sc in symbolControllers)
			{
				float newY = sc.transform.localPosition.y - (dTime * ReelSpeed);

				if (newY < -symbolHeight)
				{
					newY += reelHeight;

					// The first symbol to wrap always gets a fake face; results start with the
					// second. Row is the count left after dequeuing: for [a, b, c], c gets row 2
					// and a gets row 0.
					if (symbolQueue.Count > 0 && symbolsPassedThreshold > 0)
					{
						int symbolIndex = symbolQueue.Dequeue();
						sc.SetSymbol(symbolIndex, symbolQueue.Count, reelIndex);
						if (null == markerSymbol)
						{
							// The first real symbol placed, the bottom row, decides when the
							// finish stops.
							markerSymbol = sc;
						}
					}
					else
					{
						sc.SetFakeSymbol(ref AvailableSpinningSymbols, true);
					}
					symbolsPassedThreshold++;
				}
				sc.transform.localPosition = new Vector3(sc.transform.localPosition.x, newY, sc.transform.localPosition.z);
			}

			if (null != markerSymbol)
			{
				// Stops once the marker reaches or passes symbolHeight, the lowest visible slot;
				// fudgeDelta is how far it went past, which the bounce makes up.
				if (markerSymbol.transform.localPosition.y <= symbolHeight)
				{
					fudgeDelta = symbolHeight - markerSymbol.transform.localPosition.y;
					break;
				}
			}
			yield return null;
		}

		yield return StartCoroutine(bounceToStop(fudgeDelta, 1.2f, .15f, .13f));

		normalSpinning = false;
		isSpinning = false;
		anticipationState = AnticipationState.NONE;

		// Fires only after the bounce has settled.
		if (ReelStopCallback != null)
		{
			ReelStopCallback(this);
		}
	}
	protected virtual IEnumerator FinishReelSpinToVisibleIndices(int[] visibleSymbolIndices)
	{
		float dTime = Time.deltaTime;
		SlotSymbolController markerSymbol = null;
		float fudgeDelta = 0f;
		int symbolsPassedThreshold = 0;
		// Drops the previous result nodes before appending this result and aiming the pointer
		// again.
		reelStrip.Reset();
		reelStrip.InsertSymbols(visibleSymbolIndices);
		reelStrip.SetPointerLast(OffsetReelResultIndex);
		var IndicesCount = (OffsetReelResultIndex == 0) ? visibleSymbolIndices.Length : visibleSymbolIndices.Length + 2;
		while (true)
		{
			dTime = Time.deltaTime;
			dTime = dTime > minimumTimestep ? minimumTimestep : dTime;
			foreach (SlotSymbolController sc in symbolControllers)
			{
				float newY = sc.transform.localPosition.y - (dTime * ReelSpeed);

				if (newY < -symbolHeight)
				{
					newY += reelHeight;
					// Every wrap reads from the strip, so the faces keep following strip order
					// after the result too.
					var symbolIndex = reelStrip.FetchNext();
					if (IndicesCount > 0 && symbolsPassedThreshold > 0)
					{
						// With results [x, y, z] and offset 1, IndicesCount is 5: the first wrap
						// reads the strip head with row -1, then z gets row 2 and becomes the
						// marker, y row 1, x row 0, and two strip symbols get rows -1 and -2.
						var rowIndex = IndicesCount - 3;
						sc.SetSymbol(symbolIndex, rowIndex, reelIndex);
						if (null == markerSymbol)
						{
							markerSymbol = sc;
						}
						IndicesCount--;
					}else{
						sc.SetSymbol(symbolIndex, -1, reelIndex);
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
		yield return StartCoroutine(bounceToStop(fudgeDelta, 1.2f, .15f, .13f));
		normalSpinning = false;
		isSpinning = false;
		anticipationState = AnticipationState.NONE;
	}

	protected IEnumerator bounceToStop(float targetDelta, float overshoot, float bounceOutDuration, float bounceBackDuration)
	{
		// With overshoot 1.2 and targetDelta 20 the reel moves 24 and then -4, ending 20 from
		// where it started.
		float overshootDelta = targetDelta * overshoot;
		float returnDelta = targetDelta - overshootDelta;

		float stopTime = 1;
		// Durations are divided by timeScale, so at 2 they are halved; a timeScale of 0 leaves
		// them as given and avoids dividing by zero.
		if (Time.timeScale > 0)
		{
			stopTime = 1f/Time.timeScale;
		}

		yield return StartCoroutine(animateToDelta(overshootDelta, bounceOutDuration * stopTime));
		yield return StartCoroutine(animateToDelta(returnDelta, bounceBackDuration * stopTime));
	}

	protected IEnumerator animateToDelta(float targetDelta, float duration)
	{
		// Deltas are relative to where each symbol is now, so the second bounce step starts from
		// the overshoot.
		setStartY();
		float timeElapsed = 0;
		float dTime = Time.deltaTime;
		while (timeElapsed < duration)
		{
			dTime = Time.deltaTime;
			float percent = timeElapsed/duration < 1 ? timeElapsed/duration : 1;

			foreach (SlotSymbolController sc in symbolControllers)
			{
				sc.transform.localPosition = new Vector3(sc.transform.localPosition.x,
					Mathf.SmoothStep(sc.startY, sc.startY + targetDelta, percent), sc.transform.localPosition.z);
			}
			timeElapsed += dTime;
			yield return null;
		}
		// percent is taken before this frame's time is added, so it stays below 1 inside the loop;
		// this pass snaps each symbol to the exact target, at once when duration is 0.
		foreach (SlotSymbolController sc in symbolControllers)
		{
			sc.transform.localPosition = new Vector3(sc.transform.localPosition.x,
				sc.startY + targetDelta, sc.transform.localPosition.z);
		}
	}

	private void setStartY()
	{
		foreach (SlotSymbolController ssc in symbolControllers)
		{
			ssc.startY = ssc.transform.localPosition.y;
		}
	}

	public virtual IEnumerator SpinReel(float spinSpeed)
	{
        normalSpinning = true;
		float dTime = Time.deltaTime;
		if (reelStrip != null)
		{
			// Removes the last result and starts from a random SetSingles node, so SetSingles must
			// have matched something.
			reelStrip.Reset();
			reelStrip.SetPointerRandom();
		}
        while (normalSpinning)
        {
			dTime = Time.deltaTime;
			dTime = dTime > minimumTimestep ? minimumTimestep : dTime;
            foreach (SlotSymbolController sc in symbolControllers)
            {
                float newY = sc.transform.localPosition.y - (dTime * spinSpeed);

                // With symbolHeight 100 and five controllers, a symbol moved to -110 jumps to 390,
                // the top spare slot.
                if (newY < -symbolHeight)
                {
                    newY += reelHeight;

					if (reelStrip != null)
					{
                        var symbol = reelStrip.FetchNext();
                        // Row -1 is the same value the finish passes give to symbols outside the
                        // result.
                        sc.SetSymbol(symbol, -1, reelIndex, fakingSymbol);
					}
					else
					{
                        sc.SetFakeSymbol(ref AvailableSpinningSymbols);
					}
                }

                sc.transform.localPosition = new Vector3(sc.transform.localPosition.x, newY, sc.transform.localPosition.z);
            }
            yield return null;
        }
	}
}
}
