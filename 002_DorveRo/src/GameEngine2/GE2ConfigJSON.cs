/*
 * Plain data classes that Json.NET fills from the game's configuration JSON. A game holds named
 * stages and transitions, model declarations and game data, and each stage holds strategies,
 * states and metadata such as reel strips and paylines. The lookup helpers trace an error and
 * return null for a missing key instead of throwing. ReelStrips and ReelPaylines accept
 * comma-separated strings through private write-only properties and expose the parsed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameEngine2
{
    public class GameConfiguration
    {
        public Dictionary<string, StageConfig> Stages { get; set; }

        [JsonProperty]
        public Dictionary<string, StageConfig> Transitions { get; set; }

        public List<string> ExternalConfiguration { get; set; }

        [JsonProperty]
        public ModelConfig Models { get; set; }

        [JsonProperty]
        public GameDataConfig GameData { get; set; }

        /// <summary>
        /// A missing stage is traced and returns null, so callers must null-check; HasStage tests
        /// for a stage without tracing.
        /// </summary>
        public StageConfig GetStage(string stage)
        {
            StageConfig result = null;
            if (!Stages.TryGetValue(stage, out result))
            {
                System.Diagnostics.Trace.TraceError("Missing Stage Info For : " + stage);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as GetStage, but it reads the Transitions map.
        /// </summary>
        public StageConfig GetTransition(string transition)
        {
            StageConfig result = null;
            if (!Transitions.TryGetValue(transition, out result))
            {
                System.Diagnostics.Trace.TraceError("Missing Stage Info For : " + transition);
            }
            return result;
        }

        public bool HasStage(string stage)
        {
            return Stages.ContainsKey(stage);
        }
    }

    public class GameDataConfig
    {
        [JsonProperty]
        public string EndpointKey { get; set; }

        [JsonProperty]
        public int NumberOfPaylines { get; set; }

        [JsonProperty]
        public string EntryStage { get; set; }

        [JsonProperty]
        public int SideWager { get; set; }

        /// <summary>
        /// Derived on every read. For example, 20 paylines plus a side wager of 5 gives 25. The
        /// setter discards any assigned or deserialized value.
        /// </summary>
        public int BaseBet
        {
            get { return NumberOfPaylines + SideWager; }
            set { }
        }
    }

    public class ModelConfig
    {
        /// <summary>
        /// Each entry is one space-separated string that GameModel.processInternalModels splits,
        /// for example "Name path alias" for a model strategy.
        /// </summary>
        public List<string> ModelStrategies { get; set; }

        public List<string> Triggers { get; set; }

        public List<string> Overrides { get; set; }

        public List<string> Translations { get; set; }
    }
    
    public class StageConfig
    {
        public enum ParsingStage
        {
            eUnparsed,
            eParsingInheritance,
            eParsingInheritanceComplete,
            eParsingRunCommands,
            eParsingRunCommandsComplete,
            eParsingMetaData,
            eParsingMetaDataComplete,
            eParsingComplete
        }

        public ParsingStage parsingStage;

        [JsonProperty]
        public List<string> InheritStages { get; set; }

        public bool ReadOnly;

        public StageMetaDataConfig MetaData { get; set; }

        [JsonProperty]
        public Dictionary<string, StrategyConfig> Strategies { get; set; }

        [JsonProperty]
        public Dictionary<string, StateConfig> States { get; set; }

        [JsonProperty]
        public Dictionary<string, List<string>> ExternalSequences { get; set; }

        /// <summary>
        /// A missing state is traced and returns null, so callers must null-check.
        /// </summary>
        public StateConfig GetState(string state)
        {
            StateConfig result = null;
            if (!States.TryGetValue(state, out result))
            {
                System.Diagnostics.Trace.TraceError("Missing State Info For : " + state);
            }
            return result;
        }

        public bool HasState(string state)
        {
            return States.ContainsKey(state);
        }
    }

    public class StageMetaDataConfig
    {
        [JsonProperty]
        public string EntryState;

        [JsonProperty]
        public ReelStrips ReelStrips { get; set; }

        [JsonProperty]
        public string[] TransformSymbolName { get; set; }

        [JsonProperty]
        public ReelPaylines Paylines { get; set; }

        [JsonProperty]
        public Dictionary<string, List<string>> SoundList { get; set; }

        [JsonProperty]
        public string BundleToLoad { get; set; }

        [JsonProperty]
        public string PrefabToLoad { get; set; }
    }

    public class StrategyConfig
    {
        [JsonProperty]
        public string Type { get; set; }

        [JsonProperty]
        public Dictionary<string, object> Tags { get; set; }

        [JsonProperty]
        public Dictionary<string, object> Strategies { get; set; }

        [JsonProperty]
        public Dictionary<string, object> MetaData { get; set; }

        [JsonProperty]
        public bool ForceOverride;
    }

    public class ControllerConfig
    {

    }

    public class ReelStrips
    {
        /// <summary>
        /// JsonProperty lets Json.NET write this private setter. Each reel string is split on
        /// commas and not trimmed, so {"base":["A,B,C","D,E"]} becomes base → [[A,B,C],[D,E]], and
        /// "A, B" would give " B". Each assignment replaces the whole dictionary.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, List<string>> Strips
        {
            set
            {
                ReelStripsDictionary = new Dictionary<string, List<List<string>>>();
                foreach (KeyValuePair<string, List<string>> keyValue in value)
                {
                    List<List<string>> newList = new List<List<string>>();
                    keyValue.Value.ForEach((string reel) => 
                    {
                        newList.Add(reel.Split(',').ToList<string>());
                    });
                    ReelStripsDictionary.Add(keyValue.Key, newList);
                }
            }
        }

        public Dictionary<string, List<List<string>>> ReelStripsDictionary { get; set; }

        /// <summary>
        /// An unknown name is traced and returns null rather than throwing.
        /// </summary>
        public List<List<string>> GetStrip(string name)
        {
            if (!ReelStripsDictionary.ContainsKey(name))
            {
                System.Diagnostics.Trace.TraceError("No strip with name [" + name + "]");
                return null;
            }

            return ReelStripsDictionary[name];
        }
    }

    public class ReelPaylines
    {
        /// <summary>
        /// Each line is split on commas and every part is parsed with int.Parse. "1,1,1,1,1"
        /// becomes [1,1,1,1,1], and a non-numeric part makes deserialization throw FormatException.
        /// </summary>
        [JsonProperty]
        private List<string> Paylines
        {
            set
            {
                PaylineList = new List<List<int>>();
                value.ForEach((string line) =>
                {
                    PaylineList.Add(line.Split(',').Select(str => int.Parse(str)).ToList<int>());
                });
            }
        }

        public List<List<int>> PaylineList { get; set; }
    }

    public class StateConfig
    {
        [JsonProperty]
        public Dictionary<string, string> MetaData { get; set; }

        [JsonProperty]
        public List<string> EnterSequence { get; set; }

        [JsonProperty]
        public List<string> LeaveSequence { get; set; }

        [JsonProperty]
        public Dictionary<string, string> Transition { get; set; }
    }
}
