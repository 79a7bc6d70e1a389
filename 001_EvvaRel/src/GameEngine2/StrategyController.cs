/*
 * Builds the view strategies for a stage from its configuration. For each entry it resolves a type
 * by name in the GameEngine2.Strategies namespace, adds that type as a component on a new
 * GameObject under rootTransform, and writes config values into the component's public writable
 * properties by name. Tags become scene GameObjects looked up through TagComponent, MetaData
 * become typed values, and Strategies become references to other strategies built in the same
 * call. Linking runs as a second pass once every strategy exists. The tagged-object cache is
 * cleared at the end of the call, so tags can only be resolved during it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GameEngine2.Strategies;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GameEngine2
{
	public class StrategyController : AController
	{

		/// <summary>
		/// Parent for every strategy GameObject. If Init has not set it, the objects are created at
		/// the scene root.
		/// </summary>
		public Transform rootTransform;
		#region Methods

		public StrategyController()
		{
		}

		public void Init(Transform rootTransform)
		{
			this.rootTransform = rootTransform;
		}

		public Dictionary<string, AViewStrategy> ProcessStrategies(StageConfig stageToProcess)
		{
			Dictionary<string, AViewStrategy> generatedStrategies = new Dictionary<string, AViewStrategy>();

			// Falls back to an empty map, so a null stage logs an error and returns an empty
			// result.
			Dictionary<string, StrategyConfig> strategyConfig = new Dictionary<string, StrategyConfig>();

			if(stageToProcess != null)
			{
				strategyConfig = stageToProcess.Strategies;
			}
			else
			{
				PSLog.LogError("StageToProcess is null - you may not have initilized the current stage yet", true, false);
			}


			// loop over each strategy that must be created
			foreach(KeyValuePair<string, StrategyConfig> pair in strategyConfig)
			{
				string key = pair.Key;
				StrategyConfig config = pair.Value;


				// Type.GetType with a namespace-qualified name searches only the calling assembly
				// and the core library. An unresolved type is skipped silently, and no GameObject
				// is created for it.
				Type type = Type.GetType("GameEngine2.Strategies." + config.Type);

				if(type != null)
				{
					// Create a new game object with the stragy attached
					GameObject strategyObject = new GameObject();
					strategyObject.transform.parent = this.rootTransform;
					strategyObject.name = key;
					AViewStrategy viewStrategy = null;

					// check if our strategy script is a child of the base type - then component it
					if(type.IsSubclassOf(typeof(AViewStrategy)) == true)
					{
						// The component is named after its config key, which is also its key in
						// the result and the name that other strategies use to link to it.
						viewStrategy = (AViewStrategy)strategyObject.AddComponent(type);
						if(viewStrategy != null)
						{
							// Process Tags
							ProcessTags(ref viewStrategy, config);							

							// Process Meta Data
							ProcessMetaData(ref viewStrategy, config);

							// Save off our newly attached strategy
							generatedStrategies.Add(key, viewStrategy);
						}
						else
						{
							PSLog.LogError("Error Attaching Script to Game Object: [" + config.Type + "] Is this script Abstract?", true, false);
						}
					}
					else
					{
						PSLog.LogError("Strategy [" + config.Type + "] is not a child of type [AViewStrategy] - this is a required base class for all strategies", true, false);
					}
				}
			}

			

			// we want to Process Strategy links at the end so that they have reference to all strategies that were processed
			foreach(KeyValuePair<string, AViewStrategy> pair in generatedStrategies)
			{
				// This lookup always succeeds because every generated key was taken from
				// strategyConfig.
				StrategyConfig config = strategyConfig[pair.Key];
				AViewStrategy viewStrategy = pair.Value;
				// Process Links to other Strategies (this must be processed after the creation of this strategy and all other strategies)
				ProcessStrategyLinkage(ref viewStrategy, config, generatedStrategies);
			}

			// Clean up any tagged Objects that where cached from the scene view
			TagComponent.ClearAllTaggedObjects();


			return generatedStrategies;
		}

		/// <summary>
		/// Accepts a tag value as a JArray of names, a single string, or anything else, including
		/// null. Anything else becomes an empty list and leaves the property unchanged.
		/// </summary>
		protected void ProcessTags(ref AViewStrategy ViewStrategy, StrategyConfig Config)
		{
			// Process Tags
			if(Config.Tags != null)
			{
				foreach(KeyValuePair<string, System.Object> pair in Config.Tags)
				{
					string key = pair.Key;
					List<string> tags;

					if(pair.Value != null && pair.Value.GetType() == typeof(JArray))
					{
						tags = (pair.Value as JArray).ToObject<List<string>>();
					}
					else if(pair.Value != null && pair.Value.GetType() == typeof(string))
					{
						string tag = (pair.Value as string);
						tags = new List<string>();
						tags.Add(tag);
					}
					else
					{
						tags = new List<string>();
					}


					// The lookup is case-sensitive and covers public instance properties only. A
					// config key with no writable property of that exact name is logged and
					// ignored.
					PropertyInfo property = ViewStrategy.GetType().GetProperty(key, BindingFlags.Public|BindingFlags.Instance);
					if(property != null && property.CanWrite == true)
					{
						if(tags.Count > 0)
						{
							// For a generic collection property, a new List<T> is built with T
							// taken from the property type's generic argument. For example, a
							// List<GameObject> property receives a List<GameObject> holding the
							// objects that were found.
							if(property.PropertyType.GetInterface(typeof(IEnumerable<>).FullName) != null)
							{
								// Magic code to create a generic type
								var genericListType = typeof(List<>);
								var genericArgs = property.PropertyType.GetGenericArguments();
								var concreteType = genericListType.MakeGenericType(genericArgs);
								object newInstance = Activator.CreateInstance(concreteType);

								foreach(string tag in tags)
								{
									GameObject gameObject = TagComponent.GetObjectByTag(tag);
									if(gameObject != null)
									{
										(newInstance as System.Collections.IList).Add(gameObject);
									}
									else
									{
										// A missing tag is skipped, and the list is still assigned
										// with the tags that were found.
										PSLog.LogError("Tag Could not be found in Scene: [" + tag + "]", true, false);
									}
								}

								property.SetValue(ViewStrategy, newInstance, null);
							}
							else
							{
								// On a single-valued property each found tag overwrites the last,
								// so ["A","B"] with both tags present leaves B assigned.
								foreach(string tag in tags)
								{
									GameObject gameObject = TagComponent.GetObjectByTag(tag);
									if(gameObject != null)
									{
										property.SetValue(ViewStrategy, gameObject, null);
									}
									else
									{
										PSLog.LogError("Tag Could not be found in Scene: [" + tag + "]", true, false);
									}
								}
							}
						}
					}
					else
					{
						PSLog.LogError("Member (Tag) Not Found in Strategy (Do you have a Property By Name?) " + "Strategy: [" + ViewStrategy.GetType() + "] " + "Member: [" + key + "]", true, false);
					}
				}
			}
		}
		

		/// <summary>
		/// Unlike tags, any non-null value that is not an array, such as a number, bool or string,
		/// is wrapped as a one-element list. The property's type then decides how each element is
		/// converted.
		/// </summary>
		protected void ProcessMetaData(ref AViewStrategy ViewStrategy, StrategyConfig Config)
		{
			// Process Meta Data
			if(Config.MetaData != null)
			{
				foreach(KeyValuePair<string, System.Object> pair in Config.MetaData)
				{
					string key = pair.Key;
					List<System.Object> metas;

					if(pair.Value != null && pair.Value.GetType() == typeof(JArray))
					{
						metas = (pair.Value as JArray).ToObject<List<System.Object>>();
					}
					else if(pair.Value != null)
					{
						System.Object meta = pair.Value;
						metas = new List<System.Object>();
						metas.Add(meta);
					}
					else
					{
						metas = new List<System.Object>();
					}


					PropertyInfo property = ViewStrategy.GetType().GetProperty(key, BindingFlags.Public|BindingFlags.Instance);
					if(property != null && property.CanWrite == true)
					{
						Type type = property.PropertyType;
						// Strings are excluded because string implements IEnumerable<char> and
						// would otherwise be treated as a list.
						if(type != typeof(string) && type.GetInterface(typeof(IEnumerable<>).FullName) != null)
						{
							// Magic code to create a generic type
							var genericListType = typeof(List<>);
							// The element handling below compares the property type against exact
							// List<T> types. A property typed IList<float> therefore logs an error
							// for each entry and is still assigned an empty List<float>.
							var genericArgs = property.PropertyType.GetGenericArguments();
							var concreteType = genericListType.MakeGenericType(genericArgs);
							object newInstance = Activator.CreateInstance(concreteType);


							foreach(System.Object meta in metas)
							{
								// handle strings
								if(type == typeof(List<string>))
								{
									(newInstance as System.Collections.IList).Add(meta);
								}
								// handle floats
								else if(type == typeof(List<float>))
								{
									(newInstance as System.Collections.IList).Add((float)Convert.ChangeType(meta, typeof(float)));
								}
								// handle ints
								else if(type == typeof(List<int>))
								{
									(newInstance as System.Collections.IList).Add((int)Convert.ChangeType(meta, typeof(int)));
								}
								// handle Vector3
								else if(type == typeof(List<Vector3>))
								{
								
									// A non-string entry for a Vector3 list is ignored silently.
									if(meta is string)
									{
										// Convert string to vector XYZ values
										string[] split = (meta as string).Split(new char[]{','}); // split at comma delimiters
										// Components missing from the string default to 0, so
										// "1,2" becomes (1, 2, 0). Parsing uses the invariant
										// culture, so the decimal separator is always '.'.
										float r = 0f;
										float g = 0f;
										float b = 0f;

										if(split.Length > 0)
										{
											r = float.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 1)
										{
											g = float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 2)
										{
											b = float.Parse(split[2], System.Globalization.CultureInfo.InvariantCulture);
										}

										Vector3 vector3Value = new Vector3(r, g, b);
										(newInstance as System.Collections.IList).Add(vector3Value);
									}
								}
								// Handle color
								else if(type == typeof(List<Color>))
								{
									if(meta is string)
									{
										// Convert string to color RGB values
										string[] split = (meta as string).Split(new char[]{','}); // split at comma delimiters
										float r = 0f;
										float g = 0f;
										float b = 0f;

										if(split.Length > 0)
										{
											r = float.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 1)
										{
											g = float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 2)
										{
											b = float.Parse(split[2], System.Globalization.CultureInfo.InvariantCulture);
										}

										// Components are given on a 0–255 scale and divided down,
										// so "255,128,0" becomes about (1, 0.502, 0). The
										// three-argument Unity Color constructor sets alpha to 1.
										Color colorValue = new Color(r/255f, g/255f, b/255f);
										(newInstance as System.Collections.IList).Add(colorValue);
									}
								}
								// Handle Booleans
								else if(type == typeof(List<bool>))
								{
									(newInstance as System.Collections.IList).Add((bool)Convert.ChangeType(meta, typeof(bool)));
								}
								else
								{
									PSLog.LogError("Property [" + key + "] is of Type [" + type.ToString() + "], type is not supported", true, false);
								}
							}

							property.SetValue(ViewStrategy, newInstance, null);
						}
						else
						{
							// On a single-valued property each entry is assigned in turn, so the
							// last array element wins.
							foreach(System.Object meta in metas)
							{
								// handle strings
								if(type == typeof(string))
								{
									property.SetValue(ViewStrategy, meta, null);
								}
								// handle floats
								else if(type == typeof(float))
								{
									// Convert.ChangeType turns JSON numbers into the property's
									// numeric type. For example, an integer 3 becomes 3f.
									property.SetValue(ViewStrategy, (float)Convert.ChangeType(meta, typeof(float)), null);
								}
								// Handle ints
								else if(type == typeof(int))
								{
									property.SetValue(ViewStrategy, (int)Convert.ChangeType(meta, typeof(int)), null);
								}
								// Handle Vector3
								else if(type == typeof(Vector3))
								{
									if(meta is string)
									{
										// Convert string to vector XYZ values
										string[] split = (meta as string).Split(new char[]{','}); // split at comma delimiters
										float r = 0f;
										float g = 0f;
										float b = 0f;

										if(split.Length > 0)
										{
											r = float.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 1)
										{
											g = float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 2)
										{
											b = float.Parse(split[2], System.Globalization.CultureInfo.InvariantCulture);
										}

										// Built as (x, y, z) from the same comma-separated parsing
										// that the list branch uses.
										Vector3 vector3Value = new Vector3(r, g, b);
										property.SetValue(ViewStrategy, vector3Value, null);
									}
								}
								// Handle color
								else if(type == typeof(Color))
								{
									if(meta is string)
									{
										// Convert string to color RGB values
										string[] split = (meta as string).Split(new char[]{','}); // split at comma delimiters
										float r = 0f;
										float g = 0f;
										float b = 0f;

										if(split.Length > 0)
										{
											r = float.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 1)
										{
											g = float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture);
										}
										if(split.Length > 2)
										{
											b = float.Parse(split[2], System.Globalization.CultureInfo.InvariantCulture);
										}

										// Uses the same 0–255 scaling as the list branch, with
										// alpha fixed at 1.
										Color colorValue = new Color(r/255f, g/255f, b/255f);
										property.SetValue(ViewStrategy, colorValue, null);
									}
								}
								// Handle Booleanss
								else if(type == typeof(bool))
								{
									property.SetValue(ViewStrategy, (bool)Convert.ChangeType(meta, typeof(bool)), null);
								}
								else
								{
									PSLog.LogError("Property [" + key + "] is of Type [" + type.ToString() + "], type is not supported", true, false);
								}
							}
						}
					}
					else
					{
						PSLog.LogError("Member (MetaData) Not Found in Strategy (Do you have a Property By Name?) " + "Strategy: [" + ViewStrategy.GetType() + "] " + "Member: [" + key + "]", true, false);
					}
				}
			}
		}

		/// <summary>
		/// Links resolve only against ParsedStrategies, meaning the strategies successfully created
		/// in the same ProcessStrategies call. A key naming a strategy whose type failed to resolve
		/// is therefore reported as not found.
		/// </summary>
		protected void ProcessStrategyLinkage(ref AViewStrategy ViewStrategy, StrategyConfig Config, Dictionary<string, AViewStrategy> ParsedStrategies)
		{
			// Process Links to other Strategies
			if(Config.Strategies != null)
			{
				foreach(KeyValuePair<string, System.Object> pair in Config.Strategies)
				{
					string key = pair.Key;
					List<string> strategyKeys;

					if(pair.Value.GetType() == typeof(JArray))
					{
						// Accepts a JArray of strategy keys or a single key string. Any other
						// value type yields no links.
						strategyKeys = (pair.Value as JArray).ToObject<List<string>>();
					}
					else if(pair.Value.GetType() == typeof(string))
					{
						string strategyKey = (pair.Value as string);
						strategyKeys = new List<string>();
						strategyKeys.Add(strategyKey);
					}
					else
					{
						strategyKeys = new List<string>();
					}

					PropertyInfo property = ViewStrategy.GetType().GetProperty(key, BindingFlags.Public|BindingFlags.Instance);
					if(property != null && property.CanWrite == true)
					{
						if(strategyKeys.Count > 0)
						{
							if(property.PropertyType.GetInterface(typeof(IEnumerable<>).FullName) != null)
							{
								// Magic code to create a generic type
								var genericListType = typeof(List<>);
								var genericArgs = property.PropertyType.GetGenericArguments();
								var concreteType = genericListType.MakeGenericType(genericArgs);
								object newInstance = Activator.CreateInstance(concreteType);

								foreach(string strategyKey in strategyKeys)
								{
									if(ParsedStrategies.ContainsKey(strategyKey) == true)
									{
										(newInstance as System.Collections.IList).Add(ParsedStrategies[strategyKey]);
									}
									else
									{
										// An unknown key is skipped, and the collection is still
										// assigned with the links that did resolve.
										PSLog.LogError("Element Not found in parsed strategies list: [" + Config.Strategies + "][" + strategyKey + "][" + key + "]", true, false);
									}
								}
								property.SetValue(ViewStrategy, newInstance, null);
							}
							else
							{
								foreach(string strategyKey in strategyKeys)
								{
									if(ParsedStrategies.ContainsKey(strategyKey) == true)
									{
										// On a single-valued property the last resolvable key
										// wins.
										property.SetValue(ViewStrategy, ParsedStrategies[strategyKey], null);
									}
									else
									{
										PSLog.LogError("Element Not found in parsed strategies list: [" + key + "]", true, false);
									}
								}
							}
						}
					}
					else
					{
						PSLog.LogError("Member (Strategy) Not Found in Strategy (Do you have a Property By Name?) " + "Strategy: [" + ViewStrategy.GetType() + "] " + "Member: [" + key + "]", true, false);
					}
				} 
			}
		}

		/// <summary>
		/// Releases nothing. The strategy GameObjects remain children of rootTransform.
		/// </summary>
		public override void Destroy()
		{
		}


		#endregion
	}
}
