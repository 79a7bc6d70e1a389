using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace GameEngine2
{
    /// <summary>
    /// A class that describes a specific value in the game model,
    /// and what value that should allow that trigger to controll
    /// a strategy, so that if conditions are met, a strategy will not
    /// be sent data from the initial GE2Transaction object asociated
    /// with any generated model data
    /// </summary>
    public class ModelTrigger
    {
        /// <summary>
        /// The key that specifies the model value to check
        /// </summary>
        public string triggerKey = null;
        /// <summary>
        /// The value to check the model value against
        /// </summary>
        public string triggerValue = null;
        public List<string> pathComponents = null;
        /// <summary>
        /// The used dynamically for strategies to determine if their strategy is allowed
        /// to process data during processStrategiesData, and by ConfigurationStrategy 
        /// to determine if it's strategy is not allowed to overwrite the game model
        /// </summary>
        public bool isTriggered = false;

        /// <summary>
        /// Components must not be null, since Split is called on it; "a/b" gives parts "a" and "b".
        /// </summary>
        public ModelTrigger(string Key, string Components, string Value)
        {
            this.triggerKey = Key;
            this.pathComponents = Components.Split('/').ToList();
            this.triggerValue = Value;
        }

    }
}
