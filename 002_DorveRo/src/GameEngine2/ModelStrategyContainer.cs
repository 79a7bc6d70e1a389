using System;
using System.Collections.Generic;

using GameEngine2.ModelStrategies;

namespace GameEngine2
{
    /// <summary>
    /// Pairs a model strategy with its cached type, optional serialize and overwrite overrides, and
    /// the model paths it feeds.
    /// </summary>
    public class ModelStrategyContainer
    {
        public AModelStrategy modelStrategy;
        public Type cachedType;
        // This is used to keep track of if there is an override for the serialization of this strategy
        public eSerializeType serializeTypeOverride = eSerializeType.eEmpty;
        // This is used to keep track of if there is an override for the overwrite procedure of this strategy
        public eOverwriteType overwriteTypeOverride = eOverwriteType.eEmpty;
        public List<path> modelPaths;
    }
}
