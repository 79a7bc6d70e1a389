using System;
using GameEngine2.ModelStrategies;
using UnityEngine;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// A class that provides a data driven string with specific properties being serviced in a GE2 game project.
    /// </summary>
    ///  DynamicModelTextStrategy takes a formatted string of properties and provides the data layer which
    /// services these properties to the instantiated prefab object.  This strategy is agnostic of any platform and is only
    /// concerned with the static model implementations.
    /// 
    /// The string that is provided via the Editor should contain a valid property name.
    public class DynamicModelTextStrategy : DynamicTextStrategy
    {
        #region protected member declarations

        /// <summary>
		/// A flag to dynamically concat a value. For instance 1234 becomes 1k displayed.
        /// </summary>
		protected bool concatValueDisplay = false;
        /// <summary>
		/// A flag to dynamically punctuate a value that does not match the current FormatString. For instance 1,000,000 displayed.
        /// </summary>
		protected bool punctuateValueDisplay = false;
        /// <summary>
        /// A string name the represents the default implementation for model name replacement.
        /// </summary>
		protected string DEFAULT_TAG = "<model>";
		#endregion

		#region public member declarations

		/// <summary>
		/// Is this display going to concat
		/// </summary>
		public virtual bool ConcatValueDisplay
		{
			get 
			{
				return concatValueDisplay;
			} 
			set 
			{
				concatValueDisplay = value;
			}
		}

		/// <summary>
		/// Is this display supposed to punctuate?
		/// </summary>
		public virtual bool PunctuateValueDisplay
		{
			get 
			{
				return punctuateValueDisplay;
			} 
			set 
			{
				punctuateValueDisplay = value;
			}
		}

		/// <summary>
		/// Format to be used for concat values
		/// </summary>
		public string FormatStringMinK { get; set; }

		/// <summary>
		/// Format to be used for punctuated values
		/// </summary>
		public string FormatStringMinM { get; set; }
		#endregion

		#region helpers

		/// <summary>
		/// Gets the name of the property from incomingString.
		/// </summary>
		/// <returns>The delimited property name.</returns>
		/// <param name="incomingString">Incoming string.</param>
		protected virtual string GetPropertyName(string incomingString)
        {
			string returnString = string.Empty;
            // Everything after the last "<model>" becomes the property name, e.g. "Win
            // <model>Balance" gives "Balance"; a tag at the very end gives an empty name.
            if (incomingString.Contains(DEFAULT_TAG))
            {
                // this is so we always get the last possible occurrence of the default tag within the string
                int index = incomingString.LastIndexOf(DEFAULT_TAG) + DEFAULT_TAG.Length;
                if (index < incomingString.Length)
                {
                    returnString = incomingString.Substring(index);
                }
            }
            return returnString;
        }

        /// <summary>
        /// Gets the property value from the source object using reflection
        /// </summary>
        /// <returns>The property value.</returns>
        /// <param name="sourceObject">Source object.</param>
        /// <param name="propertyName">Property name.</param>
		protected virtual object GetPropertyValue(object sourceObject, string propertyName)
        {
			if (sourceObject == null)
			{
				return null;
			}

            // Split property name with a "." to get sub properties for an object
            if (propertyName.Contains("."))
            {
                // Splitting only once resolves paths from the left, e.g. "A.B.C" reads A first and
                // then resolves "B.C" on that result.
                string[] substrings = propertyName.Split(new char[] {'.'}, 2);
                return GetPropertyValue(GetPropertyValue(sourceObject, substrings[0]), substrings[1]);
            }
                
			if (propertyName.Contains("["))
			{
				// An indexer like "Items[2]" reads the array property Items and returns element 2,
				// or null when the index is past the end.
				string strippedName = propertyName.Substring(0, propertyName.IndexOf('['));
				string[] splitParts = propertyName.Split(new[] {'[', ']'});
				if (splitParts != null)
				{
					// int.Parse throws on a non-numeric index, and a missing property fails on the
					// Array cast or GetValue, so these cases do not come back as null.
					int offset = int.Parse(splitParts[1]);

					// use reflection to get the property value
					var stringProperty = sourceObject.GetType().GetProperty(strippedName);
					var arrayValue = (Array) stringProperty.GetValue(sourceObject, null);

					// get the index value
					if (arrayValue != null && arrayValue.Length > offset)
					{
						return arrayValue.GetValue(offset);
					}
				}
				return	null;
			}

			// use reflection to get the property value
			var property = sourceObject.GetType().GetProperty(propertyName);
			if (property != null)
			{
				return property.GetValue(sourceObject, null);
			}
			else
			{
				return null;
			}
        }

        /// <summary>
        /// Gets the string model value from the property name.
        /// </summary>
        /// <returns>The model value.</returns>
        /// <param name="propertyName">Property name.</param>
        protected virtual string GetModelValue(string propertyName)
        {
            // The base implementation returns the property name itself, and subclasses fall back
            // to it when a lookup fails, so the raw name shows up in the text.
            return propertyName;
        }

		/// <summary>
		/// Gets the property value.
		/// </summary>
		/// <returns>The property value.</returns>
		/// <param name="propertyObject"></param>
		protected virtual string GetPropertyValueString(object propertyObject)
		{
			if (ConcatValueDisplay || PunctuateValueDisplay)
			{
				try
				{
					// default format is a nice integer, since we are not supporting money concat types here string.Empty
					long totalToFormat = (long) propertyObject;

					long minK = long.MaxValue;
					long minM = long.MaxValue;
					bool punctuate = PunctuateValueDisplay;

					if (ConcatValueDisplay)
					{
						// Unset thresholds default to 10000 and 1000000; a non-numeric threshold
						// string throws and also falls back to ToString.
						minK = (FormatStringMinK != null && FormatStringMinK.Length > 0) ? Convert.ToInt32(FormatStringMinK) :  10000;
						minM = (FormatStringMinM != null && FormatStringMinM.Length > 0) ? Convert.ToInt32(FormatStringMinM) :  1000000;

						if (PunctuateValueDisplay)
						{
							punctuate = totalToFormat >= minK;
						}
					}

					// The value is formatted the same way whatever thresholds and punctuation were
					// worked out above.
					return NumberFormatter.FormatNumber(totalToFormat, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
				}
				catch
				{
					return propertyObject.ToString();
				}
			}
			else
			{
				return propertyObject.ToString();
			}
		}

		/// <summary>
		/// Stringses the contains tags.
		/// </summary>
		/// <returns><c>true</c>, if contains tags was stringsed, <c>false</c> otherwise.</returns>
		/// <param name="currentString">Current string.</param>
		protected virtual bool StringContainsTags(string currentString)
		{
			return (currentString != null) && currentString.Contains(DEFAULT_TAG);
		}
		#endregion

        /// <summary>
        /// Sets the display string.
        /// </summary>
        /// <param name="stringParams">String parameters.</param>
        protected override void DoSetTextDisplayString(string[] stringParams)
        {
            if ((TextMesh == null) && (TextMeshPro == null))
            {
                Trace.TraceWarning("DynamicModelTextStrategy.DoSetTextString: Invalid TextMesh configuration for gameObject: " + gameObject.name);
                return;
            }

            // Nothing is written to the text when there are no parameters, so the previous display
            // stays as it was.
            if ((stringParams == null) || (stringParams.Length <= 0))
            {
                Trace.TraceWarning("DynamicModelTextStrategy.DoSetTextString: Invalid string parameters received: " + gameObject.name);
                return;
            }

			// clear the display string
			TextDisplayString = string.Empty;

            // iterate over the localized string and replace the string with what is expected from the model
            for (int i = 0; i < stringParams.Length; ++i)
            {
                string currentString = stringParams [i];

                // Each parameter is either a tagged model lookup or literal text, and the pieces
                // are joined with single spaces.
                if (StringContainsTags(currentString))
                {
                    string propertyName = GetPropertyName(currentString);
                    string propertyValue = GetModelValue(propertyName);

					// add the (possibly) modified property value
					TextDisplayString += propertyValue;
				}
				else
				{
					// add the plain string
					TextDisplayString += currentString;
				}

				// do not add a space to an empty string
				if (TextDisplayString.Length != 0)
				{
					// No space is added after the last piece; while the text is still empty no
					// space is added either, so leading empty pieces leave no spaces in front.
					if (i != (stringParams.Length - 1))
					{
						TextDisplayString += " ";
					}
				}
            }

            // set the new string
			if (TextMesh != null)
			{
				tk2dTextMeshUtils.SetText(TextMesh, TextDisplayString);
			}

			if (TextMeshPro != null)
			{
				TextMeshPro.SetText(TextDisplayString);
			}
        }
    }
}
