using System;
using GameEngine2.ModelStrategies;
using UnityEngine;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// A class that provides a data driven string with dotted attribute names or specific properties being serviced from a writable model.
    /// </summary>
    [AddComponentMenu("GameEngine2/TextStrategies/Models/WritableModelTextStrategy")]
    public class WritableModelTextStrategy : AWritableModelTextStrategy
    {
        /// <summary>
        /// Gets the model value from the property name.
        /// </summary>
        /// <returns>The model value.</returns>
        /// <param name="propertyName">Property name.</param>
        protected override string GetModelValue(string propertyName)
        {
            // get a reference to the model
            WritableModel writableModel = GE2GameManager.GetInstance().GameModel.writableModel;

            if (writableModel == null)
            {
                Trace.TraceError("WritableModelTextStrategy.GetModelValue, Writable model error.");
                return base.GetModelValue(propertyName);
            }

            // propertyName could be the desired element or an element with a property requested
            string modelAttribute = propertyName;
            // Without a dot, the same name is used both as the element key and as the property
            // read on that element.
            string modelProperty = propertyName;
            
            // find if the property is in the writable attribute, for instance $root.[parent model].[property object]
            if (propertyName.Contains("."))
            {
                // The text before the first dot picks the writable-model element, and the rest is
                // resolved as a property path on it, e.g. "Bonus.Count".
                string[] substrings = propertyName.Split(new char[] {'.'}, 2);
                
                if (substrings.Length > 0)
                {
                    modelAttribute = substrings[0];
                }
                
                if (substrings.Length > 1)
                {
                    modelProperty = substrings[1];
                }
            }
            
            // A missing element gives null, which GetPropertyValue passes on as null, so the name
            // is shown as the fallback.
            object modelObject = writableModel.GetElement(modelAttribute);

            object referenceObject = GetPropertyValue(modelObject, modelProperty);
			if (referenceObject != null)
			{
				// return the string value
				return referenceObject.ToString();
			}
			else
			{
				Trace.TraceWarning("GameModelTextStrategy.GetModelValue, Unable to locate property in model.");
				return base.GetModelValue(propertyName);
			}
        }
    }
}
