/*
 * Registers model strategy types named in configuration and, for each server response, turns the
 * matching parts of the JSON into strategy objects. It merges each one with the previous strategy
 * and then checks triggers against the same response. The setup calls addModel, addTrigger,
 * addOverride and addTranslatedModel fill the registries. Deserialize then runs three passes in
 * order: deserialize per alias, overwrite or clear the stored strategies, and evaluate triggers.
 * Callers read the results through getModel and getTriggered. Path lookups and getModel results
 * are cached only until the next Deserialize, and a static counter stamps every accepted strategy
 * with the pass that produced it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace GameEngine2
{
    public class GE2ComponentModel
    {
        /// <summary>
        /// Fetched from the game manager the first time addModel or addOverride needs to resolve a
        /// type.
        /// </summary>
        private IReflectionHandler reflectionHandler = null;
        /// <summary>
        /// Keyed by alias. Each container holds the resolved type, the candidate paths in
        /// registration order and the strategy currently in force.
        /// </summary>
        private Dictionary<string, ModelStrategyContainer> modelStrategies = new Dictionary<string, ModelStrategyContainer>();
        /// <summary>
        /// Maps a path string to its resolved JObject for one pass. Misses are stored as null so
        /// that a failed lookup is not walked twice; Deserialize clears it first.
        /// </summary>
        private Dictionary<string, JObject> cachedObjectPaths = new Dictionary<string, JObject>();
        private List<ModelTrigger> modelTriggers = new List<ModelTrigger>();
        private List<ModelOverride> modelOverrides = new List<ModelOverride>();
        
        /// <summary>
        /// Holds getModel results by name until the next Deserialize clears it. Null results are
        /// stored too when caching is on.
        /// </summary>
        private Dictionary<string, ModelStrategies.AModelStrategy> cachedModelStrategies = new Dictionary<string, ModelStrategies.AModelStrategy>();

        /// <summary>
        /// Maps a base alias to a translated alias. When the base receives data, the translated
        /// entry receives the result of translateData.
        /// </summary>
        private Dictionary<string, string> modelTranslations = new Dictionary<string, string>();

        /// <summary>
        /// Static, so every instance shares one counter. It goes up once per Deserialize, and a
        /// strategy with a higher stamp is newer.
        /// </summary>
        protected static int deserializeTime = 0;

        /// <summary>
        /// The alias defaults to modelName. Repeat calls with the same alias only append a path,
        /// and Deserialize tries these paths in registration order, keeping the first that yields
        /// data. A type outside GameEngine2.ModelStrategies, or one not derived from
        /// AModelStrategy, is traced and not registered, yet the method still returns true.
        /// </summary>
        public bool addModel(string modelName, string nestedModel = "", string modelAlias = "")
        {
            if (modelAlias == string.Empty) { modelAlias = modelName; }

            if (!modelStrategies.ContainsKey(modelAlias))
            {
                if (reflectionHandler == null)
                {
                    reflectionHandler = GE2GameManager.GetInstance().ReflectionHandler;
                }

                // Config strings give only the class name; the namespace is fixed here.
                Type modelType = reflectionHandler.GetType("GameEngine2.ModelStrategies." + modelName);
                if (modelType != null)
                {
                    if (modelType.IsSubclassOf(typeof(ModelStrategies.AModelStrategy)))
                    {
                        modelStrategies[modelAlias] = new ModelStrategyContainer();
                        modelStrategies[modelAlias].cachedType = modelType;
                        modelStrategies[modelAlias].modelPaths = new List<path>();
                        modelStrategies[modelAlias].modelPaths.Add(new path(nestedModel));
                    }
                    else
                    {
                        Trace.TraceError("GE2ComponentModel [" + modelName + "] is not a child of type [AModelStrategy] - this is a required base class for all model strategies");
                    }
                }
                else
                {
                    Trace.TraceError("GE2ComponentModel [" + modelName + "] has not been placed under the namespace [GameEngine2.ModelStrategies] - this is a required namespace for all model strategies");
                }
            }
            else
            {
                // modelName is not resolved again on this branch. A second call that reuses an
                // alias with a different type name therefore adds a path for the type registered
                // first.
                modelStrategies[modelAlias].modelPaths.Add(new path(nestedModel));
            }

            return true;
        }

        /// <summary>
        /// When no path is given, the key itself is passed as the trigger's path.
        /// </summary>
        public void addTrigger(string triggerKey, string triggerComponents = null, string triggerValue = null)
        {
            if (triggerComponents == null) { triggerComponents = triggerKey; }
            modelTriggers.Add(new ModelTrigger(triggerKey, triggerComponents, triggerValue)); 
        }

        /// <summary>
        /// Unlike addModel, a name that resolves to no type is ignored without tracing. The
        /// override applies to the type itself, not to an alias.
        /// </summary>
        public void addOverride(string model, string value, string overrideValue)
        {
            if (reflectionHandler == null)
            {
                reflectionHandler = GE2GameManager.GetInstance().ReflectionHandler;
            }

            Type modelType = reflectionHandler.GetType("GameEngine2.ModelStrategies." + model);
            if (modelType != null)
            {
                if (modelType.IsSubclassOf(typeof(ModelStrategies.AModelStrategy)))
                {
                    modelOverrides.Add(new ModelOverride(modelType, value, overrideValue));
                }
                else
                {
                    Trace.TraceError("GE2ComponentModel:AddOverride [" + model + "] is not a child of type [AModelStrategy] - this is a required base class for all model strategies");
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws if baseModelName already has a translation. The translated type is
        /// registered under its own name with the default path. Translation only runs when
        /// baseModelName is also registered with addModel, because Deserialize translates only keys
        /// that received a response.
        /// </summary>
        public void addTranslatedModel(string baseModelName, string translatedModelName)
        {
            modelTranslations.Add(baseModelName, translatedModelName);
            addModel(translatedModelName);
        }

        /// <summary>
        /// The name defaults to T's class name. A cache hit is returned at once. Otherwise the
        /// stored strategy is returned if it is a T, and an unknown name, no strategy or a strategy
        /// of another type yields null.
        /// </summary>
        public T getModel<T>(string modelName = "", string internalModel = "", bool shouldCache = true) where T : ModelStrategies.AModelStrategy
        {
            T model = null;

            if (modelName == string.Empty)
                modelName = typeof(T).Name;

            ModelStrategies.AModelStrategy strategy = null;
            if (cachedModelStrategies.TryGetValue(modelName, out strategy))
            {
                return (T)strategy;
            }

            if (modelStrategies.ContainsKey(modelName))
            {
                strategy = modelStrategies[modelName].modelStrategy;

                if (strategy != null && strategy is T)
                {
                    // model is still null here, so sanitizeModelByTime simply returns the stored
                    // strategy.
                    model = (T)sanitizeModelByTime(model, (T)strategy);
                }
            }

            // A null result is cached as well. It stays null until Deserialize clears the cache,
            // which is also the only place strategies change.
            if (shouldCache)
            {
                cachedModelStrategies[modelName] = model;
            }

            return model;
        }

        /// <summary>
        /// Returns the non-null argument, or of two the one with the higher deserializeTime. Ties
        /// go to modelB: with stamps 3 and 3, modelB is returned.
        /// </summary>
        protected ModelStrategies.AModelStrategy sanitizeModelByTime(ModelStrategies.AModelStrategy modelA, ModelStrategies.AModelStrategy modelB)
        {
            if (modelA != null && modelB != null)
            {
                if (modelA.deserializeTime > modelB.deserializeTime)
                {
                    return modelA;
                }
                else
                {
                    return modelB;
                }
            }
            else if (modelA != null)
            {
                return modelA;
            }
            else if(modelB != null)
            {
                return modelB;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Several triggers may share a key; the result is true if any of them fired in the last
        /// pass. An unknown key gives false.
        /// </summary>
        public bool getTriggered(string triggerKey)
        {
            foreach(ModelTrigger trigger in modelTriggers)
            {
                if(trigger.triggerKey == triggerKey)
                {
                    if (trigger.isTriggered)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool getAnyTriggered()
        {
            foreach (ModelTrigger trigger in modelTriggers)
            {
                if (trigger.isTriggered)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs at the start of each pass and drops strategies whose own overwrite type is
        /// eOverwriteClear, so they only ever hold data from the latest response.
        /// </summary>
        public void clearNeccessaryModels()
        {
            foreach(KeyValuePair<string, ModelStrategyContainer> keyValue in modelStrategies)
            {
                if(keyValue.Value.modelStrategy != null)
                {
                    if(keyValue.Value.modelStrategy.shouldClear() == ModelStrategies.eOverwriteType.eOverwriteClear)
                    {
                        keyValue.Value.modelStrategy = null;
                    }
                }
            }
        }

        /// <summary>
        /// Each override is applied to the serializer as (Value, OverrideValue), the response is
        /// deserialized, and the same call is made again with the pair swapped. If Deserialize
        /// throws, the swapped calls do not run. Calling Deserialize directly skips the overrides
        /// altogether.
        /// </summary>
        public void BeginDeserialize(JObject response, JsonSerializer serializer)
        {
            foreach (ModelOverride modelOverride in modelOverrides)
            {
                serializer.addPropertyOverride(modelOverride.StrategyType, modelOverride.Value, modelOverride.OverrideValue);
            }

            Deserialize(response, serializer);

            foreach (ModelOverride modelOverride in modelOverrides)
            {
                serializer.addPropertyOverride(modelOverride.StrategyType, modelOverride.OverrideValue, modelOverride.Value);
            }
        }

        public void Deserialize(JObject response, JsonSerializer serializer)
        {
            Dictionary<string, RecievedStrategy> recievedDataResponses = new Dictionary<string, RecievedStrategy>();

            // Clearing both caches first limits cached lookups and getModel results to this
            // response.
            cachedObjectPaths.Clear();

            cachedModelStrategies.Clear();

            clearNeccessaryModels();

            // Incremented before any strategy is stamped, so every strategy accepted in this pass
            // carries the same new value.
            deserializeTime++;

            //Deserialization Loop
            foreach (KeyValuePair<string, ModelStrategyContainer> keyValue in modelStrategies)
            {
                foreach (path modelPath in keyValue.Value.modelPaths)
                {
                    JObject responseByPath = getResponseByPath(response, modelPath.pathComponents, modelPath.stringPath);
                    if (responseByPath != null)
                    {
                        RecievedStrategy strategy = new RecievedStrategy();

                        strategy.modelStrategy = serializer.Deserialize(responseByPath.CreateReader(), keyValue.Value.cachedType) as ModelStrategies.AModelStrategy;
                        strategy.modelKey = keyValue.Key;
                        strategy.dataResponse = strategy.modelStrategy.determineDataResponse(keyValue.Value.overwriteTypeOverride);

                        // The first path with data replaces any no-data entry from earlier paths
                        // and stops the search for this alias.
                        if (strategy.dataResponse == ModelStrategies.eDataRecievedResponse.eDataRecieved)
                        {
                            if (!recievedDataResponses.ContainsKey(keyValue.Key))
                            {
                                recievedDataResponses.Add(keyValue.Key, strategy);
                            }
                            else
                            {
                                recievedDataResponses[keyValue.Key] = strategy;
                            }
                            break;//We Found A Valid List Of Paths To Obtain Data From So We Stop Iterating When We Find One Of The Previous Paths That Produces A Data Response
                        }
                        else
                        {
                            // A no-data result is kept only if nothing is recorded yet. For
                            // example, path 1 reporting clear and path 2 reporting data ends as
                            // data, while path 1 reporting clear and path 2 reporting leave ends
                            // as clear.
                            if (!recievedDataResponses.ContainsKey(keyValue.Key))
                            {
                                recievedDataResponses.Add(keyValue.Key, strategy);
                            }
                        }
                    }
                }
            }

            //Overwriting And Clearing Loop
            foreach (KeyValuePair<string, RecievedStrategy> reponse in recievedDataResponses)
            {
                if (reponse.Value.dataResponse == ModelStrategies.eDataRecievedResponse.eDataRecieved)
                {
                    // The previous strategy may be null on first receipt or after a clear;
                    // insertPreviousData then copies nothing. The merge happens before processData
                    // so the hook sees the combined values.
                    reponse.Value.modelStrategy.insertPreviousData(modelStrategies[reponse.Value.modelKey].modelStrategy, reponse.Value.serializeTypeOverride);
                    reponse.Value.modelStrategy.processData();
                    modelStrategies[reponse.Value.modelKey].modelStrategy = reponse.Value.modelStrategy;
                    modelStrategies[reponse.Value.modelKey].modelStrategy.deserializeTime = deserializeTime;

                    // The translated alias must itself be registered, and translateData must
                    // return non-null, because its deserializeTime is set on the next line.
                    if (modelTranslations.ContainsKey(reponse.Value.modelKey))
                    {
                        modelStrategies[modelTranslations[reponse.Value.modelKey]].modelStrategy = reponse.Value.modelStrategy.translateData();
                        modelStrategies[modelTranslations[reponse.Value.modelKey]].modelStrategy.deserializeTime = modelStrategies[reponse.Value.modelKey].modelStrategy.deserializeTime;
                    }                                       
                }
                else if(reponse.Value.dataResponse == ModelStrategies.eDataRecievedResponse.eNoDataRecievedClear)
                {
                    // eNoDataRecievedClear wipes the stored strategy. eNoDataRecievedLeave matches
                    // neither branch, so the previous strategy and its stamp stay.
                    modelStrategies[reponse.Value.modelKey].modelStrategy = null;

                    if (modelTranslations.ContainsKey(reponse.Value.modelKey))
                    {
                        modelStrategies[modelTranslations[reponse.Value.modelKey]].modelStrategy = null;
                    }
                }              
            }

            //Trigger Loop
            foreach (ModelTrigger trigger in modelTriggers)
            {
                JToken triggerToken = response;
                // Reset before the walk, so a trigger whose path is missing from this response
                // reads as not triggered.
                trigger.isTriggered = false;
                foreach (string item in trigger.pathComponents)
                {
                    if (item == trigger.pathComponents.Last()) //Last Item Is Our Value To Check
                    {
                        JToken property = findTokenByName(item, triggerToken);

                        if (property != null)
                        {
                            // With an explicit value, evaluateTriggerValue decides. Otherwise
                            // presence alone decides.
                            if(trigger.triggerValue != null)//we are looking for a specific value
                            {
                                trigger.isTriggered = evaluateTriggerValue(property, trigger.triggerValue);
                            }
                            else if(property.Type != JTokenType.Array)
                            {
                                // Without a value, an object fires only if it has members, and a
                                // scalar fires unless it is JSON null. For example, {} gives false
                                // and 0 gives true.
                                if(property.Type == JTokenType.Object)
                                {
                                    trigger.isTriggered = property.HasValues;
                                }
                                else
                                {
                                    trigger.isTriggered = property.Type != JTokenType.Null;
                                }
                            }
                            else
                            {
                                // An empty array leaves the trigger false. For a non-empty array,
                                // property.Type is Array, so an array of scalars always fires,
                                // while an array of objects fires only if its first object has
                                // members.
                                JArray arr = (JArray)property;
                                if (arr.HasValues)
                                {
                                    JToken first = arr.ToList().First();
                                    if(first.Type == JTokenType.Object)
                                    {
                                        trigger.isTriggered = first.HasValues;
                                    }
                                    else
                                    {
                                        trigger.isTriggered = property.Type != JTokenType.Null;
                                    }
                                }
                            }                            
                        }
                    }
                    else
                    {
                        // Intermediate components descend through findTokenByName; a missing step
                        // ends the walk with the trigger still false.
                        triggerToken = findTokenByName(item, triggerToken);
                        if(triggerToken == null)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a path to a JObject. The final property must be an object, or an array whose
        /// first element is an object; anything else yields null. Both hits and misses are cached
        /// under cacheKey for this pass. Example: {"spins":[{"win":5}]} with path ["spins"] returns
        /// {"win":5}.
        /// </summary>
        protected JObject getResponseByPath(JObject response, List<string> pathComponents, string cacheKey)
        {
            // No components means the whole response, and that result is not cached.
            if (pathComponents == null) { return response; } //This Response Path Is The Actual Response This Just Simplifies Nested Model Components When They Only Target The Actual Response

            if (cachedObjectPaths.ContainsKey(cacheKey))
            {
                return cachedObjectPaths[cacheKey];
            }

            JToken token = response;
            foreach (string item in pathComponents)
            {
                if (item == pathComponents.Last()) //Last Item Is Our Response
                {
                    JToken property = findTokenByName(item, token);

                    if (property != null)
                    {
                        if (property.Type == JTokenType.Object)
                        {
                            JObject jsonResponse = (JObject)property;
                            cachedObjectPaths[cacheKey] = jsonResponse;
                            return jsonResponse;
                        }
                        else if (property.Type == JTokenType.Array)
                        {
                            JArray arr = (JArray)property;
                            if (arr.HasValues)
                            {
                                JToken first = arr.ToList().First();
                                if (first.Type == JTokenType.Object)
                                {
                                    JObject jsonResponse = (JObject)first;
                                    cachedObjectPaths[cacheKey] = jsonResponse;
                                    return jsonResponse;
                                }
                            }
                        }
                    }
                }
                else
                {
                    token = findTokenByName(item, token);
                    if (token == null)
                    {
                        break;
                    }
                }
            }
            
            cachedObjectPaths[cacheKey] = null;
            return null;
        }

        /// <summary>
        /// On an object, looks up the property by exact name. On an array, a numeric name is an
        /// index, and an out-of-range index gives null. A non-numeric name is searched in each
        /// element recursively, and the first match wins. Scalars give null. Example: on
        /// [{"a":1},{"a":2}], "a" gives 1 and "1" gives {"a":2}.
        /// </summary>
        protected JToken findTokenByName(string TokenName, JToken token)
        {
            JToken foundToken = null;
            if (token.Type == JTokenType.Array)
            {
                JArray arr = (JArray)token;
                if (arr.HasValues)
                {
                    int index = 0;
                    if (int.TryParse(TokenName, out index))
                    {
                        if (arr.Count > index)
                        {
                            foundToken = arr[index];
                        }
                    }
                    else
                    {
                        foreach (JToken item in arr)
                        {
                            foundToken = findTokenByName(TokenName, item);
                            if (foundToken != null) { break; }
                        }
                    }
                }
            }
            else if (token.Type == JTokenType.Object)
            {
                JObject jsonResponse = (JObject)token;

                JToken prop;
                if (jsonResponse.TryGetValue(TokenName, out prop))
                {
                    foundToken = prop;
                }
            }

            return foundToken;
        }

        /// <summary>
        /// "any" in any case matches a non-empty array or any string, integer, float or boolean
        /// token. Other values must equal the token after being parsed into its type. Arrays match
        /// only "any". Objects, nulls and other token types never match. Example: token 3 with "3"
        /// gives true.
        /// </summary>
        public bool evaluateTriggerValue(JToken token, string triggerValue)
        {
            if (token.Type == JTokenType.Array)
            {
                JArray arr = (JArray)token;
                if (arr.HasValues)
                {
                    if (triggerValue.ToLower() == "any")
                    {
                        return true;
                    }
                }
            }
            else if (token.Type == JTokenType.String)
            {
                JValue val = (JValue)token;
                // An ordinal, case-sensitive comparison: "Bonus" does not match "bonus".
                if ((string)val == triggerValue)
                {
                    return true;
                }
                if (triggerValue.ToLower() == "any")
                {
                    return true;
                }
            }
            else if (token.Type == JTokenType.Integer)
            {
                int result = -1;
                if (int.TryParse(triggerValue, out result))
                {
                    JValue val = (JValue)token;
                    if ((int)val == result)
                    {
                        return true;
                    }
                }
                if (triggerValue.ToLower() == "any")
                {
                    return true;
                }
            }
            else if (token.Type == JTokenType.Float)
            {
                // float.TryParse uses the current culture. The JSON number is cast to float before
                // comparing, so both sides have single precision.
                float result = -1;
                if (float.TryParse(triggerValue, out result))
                {
                    JValue val = (JValue)token;
                    if ((float)val == result)
                    {
                        return true;
                    }
                }
                if (triggerValue.ToLower() == "any")
                {
                    return true;
                }
            }
            else if(token.Type == JTokenType.Boolean)
            {
                bool result = false;
                // bool.TryParse accepts "true" or "false" in any case.
                if (bool.TryParse(triggerValue, out result))
                {
                    JValue val = (JValue)token;
                    if ((bool)val == result)
                    {
                        return true;
                    }
                }
                if (triggerValue.ToLower() == "any")
                {
                    return true;
                }
            }

            return false;
        }
    }
}
