/*
 * Highlights one payline's winning symbols by moving each masked symbol to a highlight depth,
 * offset per reel. It steps through the reels over resolveSpeed seconds, holds, then returns every
 * moved symbol to its saved depth.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GameEngine2;
using GameEngine2.Strategies;
using static GameEngine2.GameEvents;
using EvvaRel.Framework;

using Application = UnityEngine.Application;
using Object = UnityEngine.Object;

namespace GameEngine2.Strategies
{
    class NorviroBlockingPanelStrategy : BlockingPanelStrategy
    {
        public float Adjust_FactorZ  { get; set; }

        protected override IEnumerator TraceSinglePayline(int paylineIndex, int paylineMask)
        {
            Dictionary<GameObject, float> symDict = new Dictionary<GameObject, float>();
            List<int> symbolIndecies = parsedPaylines[paylineIndex];

            for (int i = 0; i < symbolIndecies.Count; ++i)
            {
                // Tests bit i of the mask. Mask 5 (binary 101) highlights reels 0 and 2.
                if (((paylineMask & (1 << i)) >> i) == 1)
                {                    
                    var slot = SlotReelStrategies[i].GetSlotSymbol(symbolIndecies[i]);
					Vector3 pos = slot.SlotSymbolObject.transform.localPosition;
					// The original z is saved for the restore loop below.
					symDict[slot.SlotSymbolObject] = pos.z;
					// Later reels are pushed further by Adjust_FactorZ. With HighlightingSymbolZ
					// -5 and a factor of 0.1, reel 2 gets z -5.2.
					slot.SlotSymbolObject.transform.localPosition = new Vector3(pos.x, pos.y, this.HighlightingSymbolZ  - (i * Adjust_FactorZ));
                }

                // Waits after every reel, masked or not, so the full trace spans resolveSpeed. For
                // example, 1.0 over 5 reels is 0.2 s each.
                yield return new WaitForSeconds(resolveSpeed / symbolIndecies.Count * 1f);
            }

            // resolveSpeed * 1f - resolveSpeed is zero, so this waits WaitTime.
            yield return new WaitForSeconds(this.WaitTime - (this.resolveSpeed * 1f - this.resolveSpeed));

			foreach(var sym in symDict.Keys)
			{
				Vector3 pos = sym.transform.localPosition;
				sym.transform.localPosition = new Vector3(pos.x, pos.y, symDict[sym]);
			}
        }
    }
}
