/*
 * A view strategy that only stores a settable list of extra reel-spin sub-strategies and does not
 * run them itself.
 */
using UnityEngine;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class AdditionalReelSpinSubStrategiesStrategy : AViewStrategy
    {
        private List<AReelSpinSubStrategy> additionalSubStrategies;
        public List<AReelSpinSubStrategy> AdditionalSubStrategies
        {
            get
            {
                return additionalSubStrategies;
            }
            set
            {
                additionalSubStrategies = value;
            }
        }
    }
}
