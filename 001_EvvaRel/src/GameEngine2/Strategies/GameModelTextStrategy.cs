using System;
using GameEngine2.ModelStrategies;
using UnityEngine;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// A class that provides a data driven string with specific properties being serviced from an underlying series of models.
    /// </summary>
    [AddComponentMenu("GameEngine2/TextStrategies/Models/GameModelTextStrategy")]
    public class GameModelTextStrategy : AGameModelTextStrategy
    {
        #region public member declarations

        /// <summary>
        /// Gets or sets the name of the game model.
        /// </summary>
        /// <value>The name of the game model.</value>
        protected string gameModelName { get; set; }

        /// <summary>
        /// Gets the name of the game model.
        /// </summary>
        /// <value>The name of the game model.</value>
        public string GameModelName
        {
            get
            {
                return gameModelName;
            }
            set
            {
                gameModelName = value;
            }
        }
        #endregion

        #region helpers

        /// <summary>
        /// Gets the model value from the property name.
        /// </summary>
        /// <returns>The model value.</returns>
        /// <param name="propertyName">Property name.</param>
        protected override string GetModelValue(string propertyName)
        {
            // get a reference to the model
            Type modelType = Type.GetType("GameEngine2.ModelStrategies." + GameModelName);
            // GameModelName must name a type in GameEngine2.ModelStrategies; if it does not,
            // Type.GetType returns null and the base value is used.
            AModelStrategy modelStrategy = modelType == null ? null : GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<AModelStrategy>(modelType.Name, string.Empty, true);

            if (modelStrategy == null)
            {
                Trace.TraceWarning("GameModelTextStrategy.GetModelValue, Game model error.");
                return base.GetModelValue(propertyName);
            }

            object propertyValue = GetPropertyValue(modelStrategy, propertyName);
			if (propertyValue != null)
			{
				// Only game-model values go through the concat and punctuate formatting;
				// writable-model values are shown through ToString.
				return GetPropertyValueString(propertyValue);
			}
			else
			{
				Trace.TraceWarning("GameModelTextStrategy.GetModelValue, Unable to locate property in model.");
				return base.GetModelValue(propertyName);
			}
        }

        #endregion
    }
}
