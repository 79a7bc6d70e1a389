/*
 * Holds a tree of model strategies rebuilt from each JSON game response. addModel registers
 * strategy types by class name, either directly or under a slash-separated path that gets its own
 * child GE2ComponentModel, and addTrigger registers paths whose presence or value is checked.
 * Deserialize rebuilds every direct strategy from the whole response, walks each nested path and
 * recurses into the child with the sub-object found there, then re-evaluates all triggers.
 * getModel searches children and direct strategies, keeps the most recently deserialized match
 * using a counter shared by all instances, and caches the result until the next Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameEngine2;
using GameEngine2.ModelStrategies;
using Newtonsoft.Json;
using DorveRo.Network;
using UnityEngine;

namespace GameEngine2
{
    /// <summary>
    /// Per-alias slot: the strategy type is stored at registration, while the live instance is set
    /// by Deserialize and is null before the first response or after a no-data response.
    /// </summary>
    public class ModelStrategyContainer
    {
        public AModelStrategy modelStrategy;
        public Type cachedType;
        /// <summary>
        /// Both overrides start as eEmpty and are passed to the strategy during Deserialize.
        /// </summary>
        public eSerializeType serializeTypeOverride = eSerializeType.eEmpty;
        public eOverwriteType overwriteTypeOverride = eOverwriteType.eEmpty;
    }

    /// <summary>
    /// Child model fed the sub-object found at pathComponents, e.g. "Bonus/Data" walks response →
    /// Bonus → Data.
    /// </summary>
    public class NestedModelStrategyContainer
    {
        public GE2ComponentModel internalComponentModel;
        public List<string> pathComponents;
    }

    /// <summary>
    /// isTriggered is rebuilt on every Deserialize by walking pathComponents from the response
    /// root, the same way nested model paths are walked.
    /// </summary>
    public class ModelTrigger
    {
        public string triggerKey;
        public string triggerValue;
        public List<string> pathComponents;
        public bool isTriggered;

        public ModelTrigger(string Key, string Components, string Value)
        {
            triggerKey = Key;
            // Components must not be null; addTrigger substitutes the key when none is given.
            pathComponents = Components.Split('/').ToList<string>();
            triggerValue = Value;
        }
    }

    public class GE2ComponentModel
    {
        /// <summary>
        /// Keyed by alias, so two registrations of the same strategy class need different aliases.
        /// </summary>
        private Dictionary<string, ModelStrategyContainer> modelStrategies;
        /// <summary>
        /// Keyed by the full path string, so every model added under the same path shares one
        /// child.
        /// </summary>
        private Dictionary<string, NestedModelStrategyContainer> nestedComponentModels;
        private List<ModelTrigger> modelTriggers;
        private JsonSerializer serializer;
        /// <summary>
        /// getModel results by model name, cleared at the start of each Deserialize; a null result
        /// is cached as well.
        /// </summary>
        private Dictionary<string, AModelStrategy> cachedModelStrategies;

        public GE2ComponentModel()
        {
            modelStrategies = new Dictionary<string, ModelStrategyContainer>();
            nestedComponentModels = new Dictionary<string, NestedModelStrategyContainer>();
            modelTriggers = new List<ModelTrigger>();
            serializer = new JsonSerializer();
            cachedModelStrategies = new Dictionary<string, AModelStrategy>();
        }

        /// <summary>
        /// Static, so one counter is shared by every GE2ComponentModel, including nested children,
        /// which lets getModel compare models from different levels.
        /// </summary>
        protected static int deserializeTime = 0;

        /// <summary>
        /// With a nested path, the child for that path is created on first use and the model is
        /// registered inside it; otherwise the name is resolved as GameEngine2.ModelStrategies plus
        /// modelName, and since no assembly is named, Type.GetType looks only in the calling
        /// assembly and the core library. Only the type is stored; no instance exists until
        /// Deserialize. Failures are logged, and the method returns true in every branch.
        /// </summary>
        public bool addModel(string modelName, string nestedModel = "", string modelAlias = "")
        {
            if (modelAlias == string.Empty)
            {
                modelAlias = modelName;
            }
            if (nestedModel != string.Empty)
            {
                if (nestedComponentModels.ContainsKey(nestedModel))
                {
                    nestedComponentModels[nestedModel].internalComponentModel.addModel(modelName, string.Empty, modelAlias);
                }
                else
                {
                    nestedComponentModels[nestedModel] = new NestedModelStrategyContainer();
                    nestedComponentModels[nestedModel].internalComponentModel = new GE2ComponentModel();
                    nestedComponentModels[nestedModel].internalComponentModel.addModel(modelName, string.Empty, modelAlias);
                    nestedComponentModels[nestedModel].pathComponents = nestedModel.Split('/').ToList<string>();
                }
            }
            else if (!modelStrategies.ContainsKey(modelAlias))
            {
                Type t = Type.GetType("GameEngine2.ModelStrategies." + modelName);
                if (t != null)
                {
                    if (t.IsSubclassOf(typeof(AModelStrategy)))
                    {
                        modelStrategies[modelAlias] = new ModelStrategyContainer();
                        modelStrategies[modelAlias].cachedType = t;
                    }
                    else
                        PSLog.LogError("GE2ComponentModel [" + modelName + "] is not a child of type [AModelStrategy] - this is a required base class for all model strategies");
                }
                else
                    PSLog.LogError("GE2ComponentModel [" + modelName + "] has not been placed under the namespace [GameEngine2.NetworkStrategies] - this is a required namespace for all network strategies");
            }
            else
                PSLog.LogError("GE2ComponentModel [" + modelAlias + "] already found in modelStratgies, choose a new alias. you may have two models of the same type - this may cause throttling if you do not have alias for at least one");
            return true;
        }

        /// <summary>
        /// When triggerComponents is omitted the key doubles as the path, so
        /// addTrigger("FreeSpins") tests the top-level FreeSpins field.
        /// </summary>
        public void addTrigger(string triggerKey, string triggerComponents = null, string triggerValue = null)
        {
            if (triggerComponents == null)
            {
                triggerComponents = triggerKey;
            }
            modelTriggers.Add(new ModelTrigger(triggerKey, triggerComponents, triggerValue));
        }

        /// <summary>
        /// Resolves the type the same way addModel does and registers the override on the
        /// serializer Deserialize uses, so it applies to all later deserializations of that type;
        /// an unresolvable name is ignored without logging.
        /// </summary>
        public void addOverride(string model, string value, string overrideValue)
        {
            Type t = Type.GetType("GameEngine2.ModelStrategies." + model);
            if (t != null)
            {
                if (t.IsSubclassOf(typeof(AModelStrategy)))
                {
                    serializer.addPropertyOverride(t, value, overrideValue);
                }
                else
                    PSLog.LogError("GE2ComponentModel:AddOverride [" + model + "] is not a child of type [AModelStrategy] - this is a required base class for all model strategies");
            }
        }

        /// <summary>
        /// modelName defaults to T's class name, so a model registered under an alias must be
        /// requested by that alias.
        /// </summary>
        public T getModel<T>(string modelName = "", string internalModel = "", bool shouldCache = true) where T : AModelStrategy
        {
            T model = null;
            // If no model name is provided, this is just trying to get the name of the class
            if (modelName == string.Empty)
            {
                modelName = typeof(T).Name;
            }
            // If no internal model is provided, we will go through all external and internal models to extract the model we are trying to get
            if (internalModel == string.Empty)
            {
                // First we need to check and see if we have cached this property before, when this gets triggered it will be wiped on the next deserialization.
                // Otherwise just wipe when you need to.
                AModelStrategy cachedModel = null;
                // A hit returns at once, even when the cached value is null, and skips all
                // searching.
                if (cachedModelStrategies.TryGetValue(modelName, out cachedModel))
                {
                    // Just return immediately as we found the cached model.
                    return (T)cachedModel;
                }

                // Cycle through nested component models recursively to get the model we need
                foreach (var k in nestedComponentModels)
                {
                    cachedModel = k.Value.internalComponentModel.getModel<T>(modelName, string.Empty, false);
                    if (cachedModel != null)
                    {
                        model = (T)sanitizeModelByTime(model, (T)cachedModel);
                    }
                }
                // And lastly see if its Externally represented
                if (modelStrategies.ContainsKey(modelName))
                {
                    cachedModel = modelStrategies[modelName].modelStrategy;
                    if (cachedModel != null && cachedModel is T)
                    {
                        model = (T)sanitizeModelByTime(model, (T)cachedModel);
                    }
                }
            }
            // If we do have an internal model we are just going to search for this specific model name inside this component model
            else if (nestedComponentModels.ContainsKey(internalModel))
            {
                // The child's getModel runs with caching on, so the child caches too; the cache
                // entry here is keyed by modelName only.
                model = (T)sanitizeModelByTime(model, nestedComponentModels[internalModel].internalComponentModel.getModel<T>(modelName));
            }

            // So we can find this model without the type
            if (shouldCache)
            {
                cachedModelStrategies[modelName] = model;
            }

            return model;
        }

        /// <summary>
        /// Returns whichever non-null model has the larger deserializeTime; on a tie, or when only
        /// modelB is set, modelB wins. Example: times 3 and 5 give the second, 5 and 5 also give
        /// the second, null and null give null.
        /// </summary>
        protected AModelStrategy sanitizeModelByTime(AModelStrategy modelA, AModelStrategy modelB)
        {
            if (modelA != null && modelB != null)
            {
                if (modelA.deserializeTime > modelB.deserializeTime)
                {
                    return modelA;
                }
                return modelB;
            }
            else if (modelA != null)
            {
                return modelA;
            }
            else if (modelB != null)
            {
                return modelB;
            }
            else
                return null;
        }

        /// <summary>
        /// True if any trigger with this key fired on the last Deserialize; several triggers may
        /// share a key.
        /// </summary>
        public bool getTriggered(string triggerKey)
        {
            foreach (ModelTrigger mt in modelTriggers)
            {
                if (mt.triggerKey == triggerKey && mt.isTriggered)
                {
                    return true;
                }
            }
            return false;
        }

        public bool getAnyTriggered()
        {
            foreach (ModelTrigger mt in modelTriggers)
            {
                if (mt.isTriggered)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Drops only this level's direct strategies whose shouldClear reports eWhenNotNecessary;
        /// its children are untouched. Deserialize calls it on a child whose sub-object is missing
        /// from the response.
        /// </summary>
        public void clearNeccessaryModels()
        {
            foreach (KeyValuePair<string, ModelStrategyContainer> ms in modelStrategies)
            {
                if (ms.Value.modelStrategy != null && ms.Value.modelStrategy.shouldClear() == eShouldClear.eWhenNotNecessary)
                {
                    ms.Value.modelStrategy = null;
                }
            }
        }

        /// <summary>
        /// The cache is cleared and the counter bumped before anything is rebuilt, so no stale
        /// getModel result survives and every model built in this pass gets the new stamp.
        /// </summary>
        public void Deserialize(Newtonsoft.Json.Linq.JObject response)
        {
            cachedModelStrategies.Clear();
            ++deserializeTime;

            foreach (KeyValuePair<string, ModelStrategyContainer> ms in modelStrategies)
            {
                // Each direct strategy reads the full response, not a sub-object; a fresh reader
                // is needed per strategy because a JsonReader is forward-only.
                AModelStrategy m = serializer.Deserialize(response.CreateReader(), ms.Value.cachedType) as AModelStrategy;
                // eDataRecieved merges in the previous instance and replaces it; eNoDataRecieved
                // drops it; any other response keeps the previous instance with its old timestamp.
                eDataRecievedResponse response_type = m.determineDataResponse(ms.Value.overwriteTypeOverride);
                if (response_type == eDataRecievedResponse.eDataRecieved)
                {
                    // The previous instance is handed over before processData so the new model can
                    // draw on it; it is null on the first response.
                    m.insertPreviousData(modelStrategies[ms.Key].modelStrategy, ms.Value.serializeTypeOverride);
                    m.processData();
                    modelStrategies[ms.Key].modelStrategy = m;
                    modelStrategies[ms.Key].modelStrategy.deserializeTime = deserializeTime;
                }
                else if (response_type == eDataRecievedResponse.eNoDataRecieved)
                {
                    modelStrategies[ms.Key].modelStrategy = null;
                }
            }

            // nested models push
            foreach (KeyValuePair<string, NestedModelStrategyContainer> ncm in nestedComponentModels)
            {
                // Each nested path starts from the response root; a missing intermediate level
                // stops the walk and leaves the child untouched.
                Newtonsoft.Json.Linq.JToken token = response;
                foreach (var pathComponent in ncm.Value.pathComponents)
                {
                    // The component equal to the path's last entry is the target: an object is
                    // passed whole, an array passes only its first element when that is an object,
                    // and a missing target clears the child's clearable models.
                    if (pathComponent == ncm.Value.pathComponents.Last())
                    {
                        var localToken = findTokenByName(pathComponent, token);
                        if (localToken != null)
                        {
                            if (localToken.Type == Newtonsoft.Json.Linq.JTokenType.Object)
                            {
                                Newtonsoft.Json.Linq.JObject j = (Newtonsoft.Json.Linq.JObject)localToken;
                                ncm.Value.internalComponentModel.Deserialize(j);
                            }
                            else if (localToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
                            {
                                Newtonsoft.Json.Linq.JArray a = (Newtonsoft.Json.Linq.JArray)localToken;
                                if (a.HasValues)
                                {
                                    Newtonsoft.Json.Linq.JToken first = a.ToList<Newtonsoft.Json.Linq.JToken>().First();
                                    if (first.Type == Newtonsoft.Json.Linq.JTokenType.Object)
                                    {
                                        Newtonsoft.Json.Linq.JObject j = (Newtonsoft.Json.Linq.JObject)first;
                                        ncm.Value.internalComponentModel.Deserialize(j);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ncm.Value.internalComponentModel.clearNeccessaryModels();
                        }
                    }
                    else
                    {
                        token = findTokenByName(pathComponent, token);
                        if (token == null)
                            break;
                    }
                }
            }

            // Triggers
            foreach (ModelTrigger mt in modelTriggers)
            {
                Newtonsoft.Json.Linq.JToken token = response;
                // Reset first so a trigger stays false unless this response sets it.
                mt.isTriggered = false;
                foreach (var pathComponent in mt.pathComponents)
                {
                    if (pathComponent == mt.pathComponents.Last())
                    {
                        var localToken = findTokenByName(pathComponent, token);
                        if (localToken != null)
                        {
                            // With a triggerValue the token is matched by evaluateTriggerValue;
                            // without one any non-array value triggers, and an array triggers only
                            // when its first element is an object.
                            if (mt.triggerValue != null)
                            {
                                mt.isTriggered = evaluateTriggerValue(localToken, mt.triggerValue);
                            }
                            else if (localToken.Type != Newtonsoft.Json.Linq.JTokenType.Array)
                            {
                                mt.isTriggered = true;
                            }
                            else
                            {
                                Newtonsoft.Json.Linq.JArray a = (Newtonsoft.Json.Linq.JArray)localToken;
                                if (a.HasValues)
                                {
                                    Newtonsoft.Json.Linq.JToken first = a.ToList<Newtonsoft.Json.Linq.JToken>().First();
                                    if (first.Type == Newtonsoft.Json.Linq.JTokenType.Object)
                                    {
                                        mt.isTriggered = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        token = findTokenByName(pathComponent, token);
                        if (token == null)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves one path step. On an array a numeric name is an index ("2" gives the third
        /// element, out of range gives null); any other name is looked up in each element in order,
        /// recursing into nested arrays, and the first match wins. On an object it is a direct
        /// property lookup; any other token type gives null.
        /// </summary>
        protected Newtonsoft.Json.Linq.JToken findTokenByName(string TokenName, Newtonsoft.Json.Linq.JToken token)
        {
            Newtonsoft.Json.Linq.JToken ret = null;
            if (token.Type == Newtonsoft.Json.Linq.JTokenType.Array)
            {
                Newtonsoft.Json.Linq.JArray a = (Newtonsoft.Json.Linq.JArray)token;
                if (a.HasValues)
                {
                    int index = 0;
                    if (Int32.TryParse(TokenName, out index))
                    {
                        if (a.Count > index)
                        {
                            ret = a[index];
                        }
                    }
                    else
                    {
                        foreach (var v in a)
                        {
                            ret = findTokenByName(TokenName, v);
                            if (ret != null)
                                break;
                        }
                    }
                }
            }
            else if (token.Type == Newtonsoft.Json.Linq.JTokenType.Object)
            {
                Newtonsoft.Json.Linq.JObject j = (Newtonsoft.Json.Linq.JObject)token;
                if (j.TryGetValue(TokenName, out token))
                {
                    ret = token;
                }
            }
            return ret;
        }

        /// <summary>
        /// "any" matches a non-empty array, any string, and any integer or float.
        /// </summary>
        public bool evaluateTriggerValue(Newtonsoft.Json.Linq.JToken token, string triggerValue)
        {
            // Tokens other than non-empty arrays, strings, integers and floats never match.
            // Strings compare case-sensitively while "any" is case-insensitive; numbers match when
            // triggerValue parses to the same value, e.g. token 5 with "5" is true, but with "5.0"
            // false because Int32.TryParse rejects it.
            if (token.Type == Newtonsoft.Json.Linq.JTokenType.Array)
            {
                Newtonsoft.Json.Linq.JArray a = (Newtonsoft.Json.Linq.JArray)token;
                if (a.HasValues)
                {
                    if (triggerValue.ToLower() == "any")
                    {
                        return true;
                    }
                }
            }
            else if (token.Type == Newtonsoft.Json.Linq.JTokenType.String)
            {
                Newtonsoft.Json.Linq.JValue j = (Newtonsoft.Json.Linq.JValue)token;
                if ((string)j == triggerValue)
                {
                    return true;
                }
                else if (triggerValue.ToLower() == "any")
                {
                    return true;
                }
            }
            else if (token.Type == Newtonsoft.Json.Linq.JTokenType.Integer)
            {
                int triggerValueInt = -1;
                if (triggerValue.ToLower() == "any")
                {
                    return true;
                }
                if (Int32.TryParse(triggerValue, out triggerValueInt))
                {
                    Newtonsoft.Json.Linq.JValue j = (Newtonsoft.Json.Linq.JValue)token;
                    if ((int)j == triggerValueInt)
                    {
                        return true;
                    }
                    else if (triggerValue.ToLower() == "any")
                    {
                        return true;
                    }
                }
            }
            else if (token.Type == Newtonsoft.Json.Linq.JTokenType.Float)
            {
                float triggerValueFloat = -1f;
                if (triggerValue.ToLower() == "any")
                {
                    return true;
                }
                if (float.TryParse(triggerValue, out triggerValueFloat))
                {
                    Newtonsoft.Json.Linq.JValue j = (Newtonsoft.Json.Linq.JValue)token;
                    if ((float)j == triggerValueFloat)
                    {
                        return true;
                    }
                    else if (triggerValue.ToLower() == "any")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
