/*
 * Configuration tree for a game, laid out for Newtonsoft.Json deserialization: stages and
 * transitions keyed by name, each holding metadata, strategies, states and external sequences,
 * plus model lists and game data settings. The lookup helpers log a missing key and return null
 * rather than throwing, so callers must check the result. ReelStrips turns comma-separated reel
 * strings into nested lists while the JSON is read.
 */
using System.Collections.Generic;
using System.Linq;
using GameEngine2;

namespace GameEngine2
{
    public class GameConfiguration
    {
        public GameConfiguration()
        {
        }

        public Dictionary<string, StageConfig> Stages { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, StageConfig> Transitions { get; set; }

        public List<string> ExternalConfiguration { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public ModelConfig Models { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public GameDataConfig GameData { get; set; }

        /// <summary>
        /// Requires Stages to be set; TryGetValue leaves ret null on a miss, which is what gets
        /// returned.
        /// </summary>
        public StageConfig GetStage(string stage)
        {
            StageConfig ret = null;

            if (!Stages.TryGetValue(stage, out ret))
            {
                PSLog.LogError("Missing Stage Info For : " + stage);
            }

            return ret;
        }

        public StageConfig GetTransition(string transition)
        {
            StageConfig ret = null;

            if (!Transitions.TryGetValue(transition, out ret))
            {
                // The log text matches the stage lookup, so a missing transition is reported as
                // missing stage info.
                PSLog.LogError("Missing Stage Info For : " + transition);
            }

            return ret;
        }

        /// <summary>
        /// Unlike GetStage this does not log, so callers can test before looking up.
        /// </summary>
        public bool HasStage(string stage)
        {
            return Stages.ContainsKey(stage);
        }
    }

    public class GameDataConfig
    {
        public GameDataConfig()
        {
        }

        [Newtonsoft.Json.JsonProperty]
        public string EndpointKey { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public int NumberOfPaylines { get; set; }
    }

    public class ModelConfig
    {
        public ModelConfig()
        {
        }

        public List<string> ModelStrategies { get; set; }

        public List<string> Triggers { get; set; }

        public List<string> Overrides { get; set; }
    }


    public class StageConfig
    {
        public StageConfig()
        {
        }

        /// <summary>
        /// Ordered values for the parsingStage field; every new StageConfig starts at eUnparsed.
        /// </summary>
        public enum ParsingStage
        {
            eUnparsed,
            eParsingInheritance,
            eParsingInheritanceComplete,
            eParsingRunCommands,
            eParsingComplete
        }

        [Newtonsoft.Json.JsonProperty]
        public List<string> InheritStages { get; set; }

        public ParsingStage parsingStage = ParsingStage.eUnparsed;

        public StageMetaDataConfig MetaData { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, StrategyConfig> Strategies { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, StateConfig> States { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, List<string>> ExternalSequences { get; set; }

        /// <summary>
        /// Same contract as GameConfiguration.GetStage: logs and returns null when the state is
        /// absent, and requires States to be set.
        /// </summary>
        public StateConfig GetState(string state)
        {
            StateConfig ret = null;

            if (!States.TryGetValue(state, out ret))
            {
                PSLog.LogError("Missing State Info For : " + state);
            }

            return ret;
        }

        public bool HasState(string state)
        {
            return States.ContainsKey(state);
        }
    }

    public class StageMetaDataConfig
    {

        [Newtonsoft.Json.JsonProperty]
        public string EntryState;

        [Newtonsoft.Json.JsonProperty]
        public ReelStrips ReelStrips { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string [] TransformSymbolName { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public ReelPaylines Paylines { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, List<string>> SoundList { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string BundleToLoad { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string PrefabToLoad { get; set; }
    }

    public class StrategyConfig
    {
        [Newtonsoft.Json.JsonProperty]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, object> Tags { get; set; }

        /// <summary>
        /// Stays false when the JSON omits it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public bool ForceOverride = false;

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, object> Strategies { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, object> MetaData { get; set; }
    }

    public class ControllerConfig
    {
        public ControllerConfig()
        {
        }
    }

    public class ReelStrips
    {
        public ReelStrips()
        {
        }

        /// <summary>
        /// Write-only private property used only during deserialization: JsonProperty lets
        /// Newtonsoft.Json call the private setter, which rebuilds ReelStripsDictionary from
        /// scratch. Each string is one reel split on commas with no trimming, e.g. {"base": ["A,B",
        /// "C"]} becomes base → [[A, B], [C]].
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private Dictionary<string, List<string>> Strips
        {
            set
            {
                ReelStripsDictionary = new Dictionary<string, List<List<string>>>();
                foreach (KeyValuePair<string, List<string>> kvp in value)
                {
                    List<List<string>> newList = new List<List<string>>();
                    kvp.Value.ForEach(reel =>
                    {
                        newList.Add(reel.Split(',').ToList<string>());
                    });

                    ReelStripsDictionary.Add(kvp.Key, newList);
                }
            }
        }
        public Dictionary<string, List<List<string>>> ReelStripsDictionary { get; set; }

        /// <summary>
        /// ReelStripsDictionary is only created by the Strips setter, so this requires Strips to
        /// have been read; an unknown name is logged and gives null.
        /// </summary>
        public List<List<string>> GetStrip(string name)   
        {
            if (!ReelStripsDictionary.ContainsKey(name))
            {
                PSLog.LogError("No strip with name [" + name + "]");
                return null;
            }
            return ReelStripsDictionary[name];
        }
    }
}
