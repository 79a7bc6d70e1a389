using UnityEngine;

namespace GameEngine2
{
    /// <summary>
    /// The struct holds information for overriding a value in a model strategy along with the value to override it to
    /// </summary>
    public class ModelOverride
    {
        /// <summary>
        /// the strategy type
        /// </summary>
        public System.Type StrategyType;

        /// <summary>
        /// value to override
        /// </summary>
        public string Value;

        /// <summary>
        /// overriden value
        /// </summary>
        public string OverrideValue;

        /// <summary>
        /// Holds the strategy type, the value to be replaced and its replacement, stored as given.
        /// </summary>
        public ModelOverride(System.Type strategyType, string value, string overrideValue)
        {
            this.StrategyType = strategyType;
            this.Value = value;
            this.OverrideValue = overrideValue;
        }
    }
}
