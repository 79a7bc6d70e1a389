using UnityEngine;
using EvvaRel.Framework;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
/// <summary>
/// Reel whose stop places a given list of symbols by recycling symbols as they wrap past the
/// bottom.
/// </summary>
public class MaskedBallNightsSlotReel : SlotReel
{
	/// <summary>
	/// Runs a coroutine that finishes the spin by moving as many symbols as are in the visible symbols array past
	/// the hidden zone (top) of the reel so that they will be displayed in the center row of the reel.
	/// In this way, you can force a particular result.
	/// 
	/// <example>Pattern of symbols on reel: A,B,C <br/> symbols = 'A,B', resulting visible pattern from top to bottom: C,A,B</example>
	/// </summary>
	/// <param name="visibleSymbolIndices">An array of symbol indices that will be visible from top to bottom</param>
	public override IEnumerator FinishSpinToVisibleIndices(int[] visibleSymbolIndices)
	{
		// Reversed because the first recycled symbol ends up lowest, e.g. {A, B, C} is dequeued C,
		// B, A.
		Queue<int> symbolQueue = new Queue<int>(visibleSymbolIndices.Reverse());
		
		// The first symbol placed from the queue is used as a marker. The reel keeps moving until
		// this marker symbol has reached the center of the reel.
		float dTime = Time.deltaTime;
		SlotSymbolController markerSymbol = null;
		float fudgeDelta = 0.0f;
		int symbolsPassedThreshold = 0;
		
		while (true)
		{
			dTime = Time.deltaTime;
			// Frame time is capped at minimumTimestep so a long frame cannot jump symbols past the
			// wrap check.
			dTime = (dTime > minimumTimestep) ? minimumTimestep : dTime;
			
			foreach (var sc in symbolControllers)
			{
				// Handle "Normal" scrolling
				float newY = sc.transform.localPosition.y - dTime * ReelSpeed;
				if (newY < -symbolHeight)
				{
					newY += reelHeight;
					// If we've still got symbols to change, do so
					if (symbolQueue.Count > 0 && symbolsPassedThreshold > 0)
					{
						int symbolIndex = symbolQueue.Dequeue();
						sc.SetSymbol(symbolIndex, symbolQueue.Count, reelIndex, false);
						// The first symbol placed from the queue is the marker whose position
						// decides the stop.
						if (null == markerSymbol)
						{
							markerSymbol = sc;
						}
					}
					// Else, just keep rotating
					else
					{
						sc.SetFakeSymbol(ref AvailableSpinningSymbols, false);
					}
					++symbolsPassedThreshold;
				}
				sc.transform.localPosition = new Vector3(sc.transform.localPosition.x, newY, sc.transform.localPosition.z);
			}
			
			if (null != markerSymbol)
			{
				// First check if the marker symbol is anywhere near the middle of the screen
				if (markerSymbol.transform.localPosition.y <= symbolHeight)
				{
					// How far the marker is below symbolHeight when the loop stops; the second
					// pass moves by this amount less gotoPos.
					fudgeDelta = symbolHeight - markerSymbol.transform.localPosition.y;
					break;
				}
			}
			yield return null;
		}
		
		// markerSymbol cannot be null here, because the loop only exits after it has been set.
		float gotoPos = symbolHeight / 2.0f - markerSymbol.transform.localPosition.y;
		
		// Now get that last bit
		float magicNumber = ReelSpeed / (1.0f / 10.0f);
		// Ends any running SpinReel loop so it stops moving the same symbols.
		normalSpinning = false;
		
		// Move into center position
		yield return StartCoroutine(animateToDelta(gotoPos, ReelSpeed / magicNumber));
		// Do the fudge pass
		yield return StartCoroutine(animateToDelta(fudgeDelta - gotoPos, 2.0f * (ReelSpeed / magicNumber)));
		
		// Lock things down
		isSpinning = false;
		// Anticipation is reset only after both settle passes finish.
		anticipationState = AnticipationState.NONE;
	}
	
	
	/// <summary>
	/// Runs the loop that makes it seem like the reel is spinning, showing fake symbols as they wrap around.
	/// This runs until normal spinning is turned off.
	/// </summary>
	public override IEnumerator SpinReel(float spinSpeed)
	{
		// Runs until FinishSpinToVisibleIndices clears normalSpinning; spinSpeed is not read,
		// movement uses ReelSpeed.
		normalSpinning = true;
		float dTime = Time.deltaTime;
		
		while (normalSpinning)
		{
			dTime = Time.deltaTime;
			dTime = (dTime > minimumTimestep) ? minimumTimestep : dTime;
			
			foreach (var sc in symbolControllers)
			{
				float newY = sc.transform.localPosition.y - dTime * ReelSpeed;
				if (newY < -symbolHeight)
				{
					newY += reelHeight;
					sc.SetFakeSymbol(ref AvailableSpinningSymbols,false);
				}
				sc.transform.localPosition = new Vector3(sc.transform.localPosition.x, newY, sc.transform.localPosition.z);
			}
			yield return null;
		}
	}
}
}
