/*
 * Writes and removes entries of the game's writable model from string parameters. ClearValue
 * removes the key given first, if it is present. AddValue takes a key and a value text and stores
 * the value with a type chosen from the text: a Vector3 for "<...>", a list for "(...)", and
 * otherwise an int, a float or a string.
 */
using System;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public class WritableModelUtilityStrategy : AWritableModelUtilityStrategy
    {
		public WritableModelUtilityStrategy()
		{
			
		}

        public override void ClearValue(string[] parameters)
        {
            // With no parameters, the empty string is used as the key.
            string key = string.Empty;
			if (parameters.Length > 0)
			{
				key = parameters[0];
			}

			if (GE2GameManager.GetInstance().GameModel.writableModel.Data.ContainsKey(key))
			{
				GE2GameManager.GetInstance().GameModel.writableModel.Data.Remove(key);
			}
        }

		public override void AddValue(string[] parameters)
		{
			// Any count other than two, or an empty key or value, stores nothing.
			if (parameters.Length == 2)
			{
				string key = parameters[0];
				string value = parameters[1];
				if (value.Length == 0 || key.Length == 0)
				{
					return;
				}
                
				switch (value[0])
				{
					case '<':
					{
						// The first and last characters are dropped without checking what the last
						// one is.
						value = value.Substring(1, value.Length - 2);
						string[] splitValues = value.Split(',');
                        float[] elements = new float[3];
						for (int index = 0; index < splitValues.Length; ++index)
						{
							// TryParse writes 0 when it fails, so "<1,,3>" gives (1, 0, 3), and
							// missing parts stay 0.
							float.TryParse(splitValues[index], out elements[index]);
						}
						GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<Vector3>(key, new Vector3(elements[0], elements[1], elements[2]));
						break;
					}
					case '(':
					{
						value = value.Substring(1, value.Length - 2);
                        string[] splitValues = value.Split(',');
						// An empty list such as "()" stores nothing.
						if (splitValues.Length > 0 && splitValues[0] != null && splitValues[0] != string.Empty)
						{
							int intValue = 0;
    	                	float floatValue = 0f;
							// The first element picks the list type, and later elements that don't
							// parse as that type are dropped; "(1,2.5,3)" gives the ints 1 and 3,
							// and "(1.5,2,x)" gives the floats 1.5 and 2.
							if (int.TryParse(splitValues[0], out intValue))
							{
								List<int> elements = new List<int>{ intValue };
                                for (int index = 1; index < splitValues.Length; ++index)
                                {
                                    int element;
                                    if (int.TryParse(splitValues[index], out element))
                                    {
                                        elements.Add(element);
                                    }
                                }
								GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<List<int>>(key, elements);
							}
							else if (float.TryParse(splitValues[0], out floatValue))
						    {
								List<float> elements = new List<float>{ floatValue };
                                for (int index = 1; index < splitValues.Length; ++index)
                                {
                                    float element;
                                    if (float.TryParse(splitValues[index], out element))
                                    {
                                        elements.Add(element);
                                    }
                                }
								GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<List<float>>(key, elements);
							}
							else
							{
								// String lists keep every element as written, including any spaces
								// after the commas.
								List<string> elements = new List<string>();
                                for (int index = 0; index < splitValues.Length; ++index)
                                {
									elements.Add(splitValues[index]);
                                }
								GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<List<string>>(key, elements);
							}
						}
						break;
					}
					default:
					{
                        int intValue = 0;
                        float floatValue = 0f;
                        // Int is tried before float, so "7" is stored as an int and "7.5" as a
                        // float; float parsing here and in the list branch uses the current
                        // culture's decimal separator.
                        if (int.TryParse(value, out intValue))
                        {
	                        GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>(key, intValue);
                        }
						else if (float.TryParse(value, out floatValue))
						{
							GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<float>(key, floatValue);
						}
                        else
                        {
                            GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<string>(key, value);
                        }
						break;
					}
				}
			}
		}

		public void AddValueFromModel(string[] parameters)
		{
		}
    }
}
