/*
 * Drives one slot reel whose symbols scroll downward and also shift in depth, so a symbol's z
 * grows with its distance from y = 0. CreateReel records the base depth and the vertical span of
 * the symbols. SpinSymbols is the per-frame mover that every spin coroutine uses, and it wraps
 * fallen symbols back to the top through a callback. SpinReel fills wrapped symbols until
 * normalSpinning is cleared. One of the two finish coroutines then feeds in the result symbols,
 * stops on a marker symbol, bounces into place and fires ReelStopCallback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.ReelAmigos
{

   public class DepthShiftingReel : SlotReel
   {
      /// <summary>
      /// Read from the reel's own z once the base reel is built; each symbol's z is set to this
      /// plus a depth offset.
      /// </summary>
      float StartingZ;
      /// <summary>
      /// The y gap between the last and first symbol controllers. Every depth calculation divides
      /// by it to turn a y position into a fraction of EndingZOffset.
      /// </summary>
      float yDistance;

      public float EndingZOffset = 1.0f;

      public override void CreateReel( SlotsSubView parentSubView, GameObject symbolPrefab, List<string> indexedSymbols, int totalVisibleSymbols, int reelIndex, float symbolHeight, string[] AvailableSpinningSymbols, int[] visibleSymbolIndices = null, ReelStrip reelstrip = null )
      {
         base.CreateReel( parentSubView, symbolPrefab, indexedSymbols, totalVisibleSymbols, reelIndex, symbolHeight, AvailableSpinningSymbols, visibleSymbolIndices, reelstrip );

         StartingZ = transform.localPosition.z;

         float TopZ = symbolControllers[symbolControllers.Length - 1].transform.localPosition.y;
         float BottomZ = symbolControllers[0].transform.localPosition.y;

         yDistance = TopZ-BottomZ;

         Vector3 tempPos;
         
         // The initial depth is spread evenly across the controllers, for example 4 controllers
         // with EndingZOffset 1.0 give offsets 0, 0.333, 0.667 and 1.0.
         float Inc = EndingZOffset / ( symbolControllers.Length - 1 );

         for ( int i = 0; i < symbolControllers.Length; i++ )
         {
            tempPos = symbolControllers[i].transform.localPosition;
            symbolControllers[i].transform.localPosition = new Vector3( tempPos.x, tempPos.y, tempPos.z + Inc * i );
         }
      }

      public override IEnumerator SpinReel( float spinSpeed )
      {
         normalSpinning = true;

         if ( reelStrip != null )
         {
             reelStrip.Reset();
             reelStrip.SetPointerRandom();
         }

         // Each frame advances every symbol once. The loop ends only when normalSpinning is
         // cleared outside this coroutine.
         while ( normalSpinning )
         {
            SpinSymbols( sc =>
            {
               if ( reelStrip != null )
               {
                  int nextIndex = reelStrip.FetchNext();
                  sc.SetSymbol( nextIndex, -1, reelIndex, true );
               }
               else
               {
                  sc.SetFakeSymbol( ref AvailableSpinningSymbols, false );
               }
            } );

            yield return null;
         }
      }

      public override IEnumerator FinishSpinToVisibleIndices( int[] visibleSymbolIndices )
      {
         if ( reelStrip != null )
         {
             yield return StartCoroutine( FinishReelSpinToVisibleIndices( visibleSymbolIndices ) );
             yield break;
         }
         
         // The first visible symbols are at the bottom
         Queue<int> symbolQueue = new Queue<int>( visibleSymbolIndices.Reverse() );

         // We insert our new symbols on a lagging timestep, so we need to track how many symbols have passed the
         // insertion threshold before we insert the new symbols
         int symbolsPassedThreshold = 0;

         // Keep track of a single symbol for our fudge calculations            
         SlotSymbolController markerSymbol = null;

         float fudgeDelta = 0;

         while ( true )
         {
            SpinSymbols( sc =>
            {
               // Insert next symbol off screen while there are still symbols in the queue
               if ( symbolQueue.Count > 0 && symbolsPassedThreshold > 0 )
               {
                  // The second SetSymbol argument is the number of results still queued after this
                  // one, so three visible indices pass 2, 1 and then 0.
                  int newSymbolIndex = symbolQueue.Dequeue();
                  
                  sc.SetSymbol( newSymbolIndex, symbolQueue.Count, reelIndex, false );

                  if ( null == markerSymbol )
                     markerSymbol = sc; // This is now the marker symbol, we will fudge off this symbol

               }
               else
               {
                  sc.SetFakeSymbol( ref AvailableSpinningSymbols, true );

               }

               // This counts every wrap, so the first symbol to wrap after the finish starts still
               // gets a fake symbol, and results begin with the second wrap.
               symbolsPassedThreshold++;

            } );

            // The marker is the first result symbol inserted. When it falls to symbolHeight or
            // lower, the leftover gap is passed to bounceToStop, for example symbolHeight 2 and y
            // 1.7 give a fudgeDelta of 0.3.
            if ( null != markerSymbol && markerSymbol.transform.localPosition.y <= symbolHeight )
            {
               fudgeDelta =  symbolHeight - markerSymbol.transform.localPosition.y;
               break;
            }

            yield return null;
         }

         yield return StartCoroutine( bounceToStop( fudgeDelta, 1.2f, 0.15f, 0.13f ) );

         normalSpinning = false;
         isSpinning = false;
         anticipationState = AnticipationState.NONE;

         // Depth is recomputed from the settled y positions so the stopped layout matches the
         // formula used while spinning.
         foreach ( var sc in symbolControllers )
         {
             sc.transform.localPosition = new Vector3( sc.transform.localPosition.x, sc.transform.localPosition.y, StartingZ + Mathf.Abs( sc.transform.localPosition.y ) / yDistance  * EndingZOffset );
         }

         if ( ReelStopCallback != null )
             ReelStopCallback( this );
      }

      protected override IEnumerator FinishReelSpinToVisibleIndices( int[] visibleSymbolIndices )
      {
          SlotSymbolController markerSymbol = null;
          
          float fudgeDelta = 0;

          int symbolsPassedThreshold = 0;
          
          reelStrip.Reset();
          reelStrip.InsertSymbols( visibleSymbolIndices );
          // The strip is rebuilt with the result indices so that FetchNext walks into them as the
          // reel keeps wrapping.
          reelStrip.SetPointerLast( OffsetReelResultIndex );
          
          // We need to track indices after the threshold is passed
          int IndicesCount = OffsetReelResultIndex == 0 ? visibleSymbolIndices.Length : visibleSymbolIndices.Length + 2;

          while ( true )
          {
              SpinSymbols( sc =>
              {
                  // A strip entry is fetched on every wrap, including non-result ones, so the
                  // strip stays in step with the symbols.
                  int nextIndex = reelStrip.FetchNext();
                  
                  // Insert next symbol off screen while result indices remain
                  if ( IndicesCount > 0 && symbolsPassedThreshold > 0 )
                  {
                     // For example, 3 results with a zero offset give switch indices 0, -1 and -2.
                     // A non-zero offset adds 2 to the count, giving 2, 1, 0, -1 and -2.
                     int symbolSwitchIndex = IndicesCount - 3;
                      
                     sc.SetSymbol( nextIndex, symbolSwitchIndex, reelIndex, false );

                     if ( null == markerSymbol )
                        markerSymbol = sc; // This is now the marker symbol, we will fudge off this symbol
                     
                     IndicesCount--;
                  }
                  else
                  {
                     sc.SetSymbol( nextIndex, -1, reelIndex, false );
                  }

                  symbolsPassedThreshold++;
              } );
              
              if ( null != markerSymbol && markerSymbol.transform.localPosition.y <= symbolHeight )
              {
                 fudgeDelta =  symbolHeight - markerSymbol.transform.localPosition.y;
                 break;
              }

              yield return null;
          }

          yield return StartCoroutine( bounceToStop( fudgeDelta, 1.2f, 0.15f, 0.13f ) );

          normalSpinning = false;
          isSpinning = false;
          anticipationState = AnticipationState.NONE;

          foreach ( var sc in symbolControllers )
          {
              sc.transform.localPosition = new Vector3( sc.transform.localPosition.x, sc.transform.localPosition.y, StartingZ + Mathf.Abs( sc.transform.localPosition.y ) / yDistance  * EndingZOffset );
          }

          if ( ReelStopCallback != null )
              ReelStopCallback( this );
      }

      private void SpinSymbols( System.Action<SlotSymbolController> func )
      {
         float delta = Time.deltaTime;
         // minimumTimestep caps the step, so a long frame cannot move symbols more than that step
         // times ReelSpeed.
         delta = delta > minimumTimestep ? minimumTimestep : delta;

         foreach ( SlotSymbolController sc in symbolControllers )
         {
            //these are in reverse order, are we at the top or the bottom yet?
            float newY = sc.transform.localPosition.y - ( delta * ReelSpeed );

            // A symbol more than one symbolHeight below zero is moved up by reelHeight, for
            // example -2.1 becomes 7.9 when reelHeight is 10, and the callback then gives it a new
            // face.
            if ( newY < -symbolHeight )
            {
               //adding the reelHeight moves this symbol to the top of the reel
               newY += reelHeight;
               func( sc );
            }

            // Depth grows with the distance from y = 0 on either side, for example y 3 with
            // yDistance 6 and EndingZOffset 1 gives a z offset of 0.5.
            float zOffset = Mathf.Abs( newY ) / yDistance * EndingZOffset;

            //and only the Y position needs to change
            sc.transform.localPosition = new Vector3( sc.transform.localPosition.x, newY, StartingZ + zOffset );
         }
      }
   }
}
