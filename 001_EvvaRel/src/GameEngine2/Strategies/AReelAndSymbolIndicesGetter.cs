/*
 * Abstract view strategy that turns a starting symbol and a reveal-outcome result into a list of
 * Vector2 reel and symbol indices.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GameEngine2.ModelStrategies;
using GameEngine2;

namespace GameEngine2.Strategies
{
    public abstract class AReelAndSymbolIndicesGetter : AViewStrategy
    {
        public abstract List<Vector2> GetReelAndSymbolIndices(ASlotSymbolStrategy startingSymbol, RevealOutcomesModelStrategy result);
    }
}
