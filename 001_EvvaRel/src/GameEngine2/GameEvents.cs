/*
 * Event names for the game engine's event bus, declared as string constants, plus two
 * reflection-built maps that translate between a constant's field name and its value.
 * EventDispatched and the OnDispatchEvent overloads are the dispatch entry points, the overloads
 * forwarding to DispatchEvent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GameEngine2
{
    public partial class GameEvents
    {
        /// <summary>
        /// Field names and values must each stay unique: the maps below key on both, and
        /// ToDictionary throws on a duplicate, which surfaces as a TypeInitializationException the
        /// first time GameEvents is used.
        /// </summary>
        public const string VIEW_READY = "ViewReady";
        public const string MODEL_READY = "ModelReady";
        public const string INIT_COMPLETE = "InitComplete";
        public const string GET_METADATA = "GetMetaData";
        public const string METADATA_RESPONSE = "MetaDataResponse";
        public const string PARSE_STRATEGY_DATA = "ParseStrategyData";
        public const string PARSED_STRATEGY_DATA = "ParsedStrategyData";
        public const string LOAD_VIEW_ASSETS = "LoadViewAssets";
        public const string LOAD_VIEW_ASSETS_READY = "LoadViewAssetsReady";
        public const string UNLOAD_VIEW_ASSETS = "UnloadAssets";
        public const string UNLOAD_VIEW_ASSETS_COMPLETE = "UnloadAssetsComplete";
        public const string LOAD_TRANSITION_ASSETS = "LoadTransitionAssets";
        public const string LOAD_TRANSITION_ASSETS_READY = "LoadTransitionAssetsReady";
        public const string UNLOAD_TRANSITION_ASSETS = "UnloadTransitionAssets";
        public const string UNLOAD_TRANSITION_ASSETS_COMPLETE = "UnloadTransitionAssetsComplete";
        public const string PARSE_TRANSITION_STRATEGY_DATA = "ParseTransitionStrategyData";
        public const string PARSED_TRANSITION_STRATEGY_DATA = "ParsedTransitionStrategyData";
        public const string SPIN_RESULT_RECEIVED = "SpinResultReceived";
        public const string FREE_SPIN_PACKAGE_RECEIVED = "FreeSpinPackageReceived";
        public const string SYMBOL_REMAPS_RECEIVED = "SymbolRemapsReceived";
        public const string ON_DESTROY = "OnDestroy";
        public const string CHANGE_STATE = "ChangeState";
        public const string CHANGE_STAGE = "ChangeStage";
        public const string CHANGE_TRANSITION_STATE = "ChangeTransitionState";
        public const string TRANSITION_STATE_INIT_COMPLETE = "TransitionStateInitComplete";
        public const string TRANSITION_STATE_ENTER_COMPLETE = "TransitionStateEnterComplete";
        public const string TRANSITION_STATE_LEAVE_COMPLETE = "TransitionStateLeaveComplete";
        public const string CHANGE_WAGER = "ChangeWager";
        public const string CHANGE_WAGER_COMPLETE = "ChangeWagerComplete";
        public const string DO_SPIN = "DoSpin";
        public const string SOUND_EVENT = "SoundEvent";
        public const string PROGRESSIVE_COLLECT_PRESSED = "ProgressiveCollectPressed";
        public const string PROGRESSIVE_WIN_CELEBRATION_HIDDEN = "ProgressiveWinCelebrationHidden";
        public const string SHOW_UI_CONTROLS = "ShowUIControls";
        public const string HIDE_UI_CONTROLS = "HideUIControls";
        public const string HIDDEN_UI_CONTROLS = "HiddenUIControls";
        public const string ANALYTICS_LOG_EVENT = "AnalyticsLogEvent";
        public const string ADD_TO_SIDEBAR_COLLECTION = "AddToSideBarCollection";
        public const string LEAVE_GAME = "LeaveGame";
        public const string NETWORK_REQUEST_FAILED = "NetworkRequestFailed";
        public const string CLEAR_MODEL_DATA = "ClearModelData";
        public const string SEND_CHEAT = "SendCheat";

        /// <summary>
        /// Each constant above is named after its CoreEvents member: delegates are registered under
        /// the member's name ("MODEL_READY"), while the whole-bus listeners compare the constant's
        /// value ("ModelReady"). These map one name to the other.
        /// </summary>
        private static readonly Dictionary<string, string> listenerNames = typeof(GameEvents)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(field => field.IsLiteral && field.FieldType == typeof(string))
            .ToDictionary(field => field.Name, field => (string)field.GetRawConstantValue());

        /// <summary>
        /// Inverse of listenerNames, e.g. "ModelReady" → "MODEL_READY". It must stay declared after
        /// listenerNames, because static initializers run in textual order and this one reads that
        /// map. Only public const strings are picked up, so a static readonly string would be
        /// absent from both maps.
        /// </summary>
        private static readonly Dictionary<string, string> coreNames = listenerNames.ToDictionary(pair => pair.Value, pair => pair.Key);

        /// <summary>
        /// Names not in the map pass through unchanged, e.g. MapName(coreNames, "Custom") returns
        /// "Custom", so custom events keep their own name.
        /// </summary>
        private static string MapName(Dictionary<string, string> names, string eventName)
        {
            string mapped;
            return names.TryGetValue(eventName, out mapped) ? mapped : eventName;
        }

        public delegate void DispatchEventHandler(string eventName, object data);
        /// <summary>
        /// Starts with an empty delegate, so raising it needs no null check even with no
        /// subscribers.
        /// </summary>
        public event DispatchEventHandler EventDispatched = delegate { };

        /// <summary>
        /// Forwards with null data.
        /// </summary>
        public void OnDispatchEvent(string eventName)
        {
            DispatchEvent(eventName, null);
        }

        public void OnDispatchEvent(string eventName, object data)
        {
            DispatchEvent(eventName, data);
        }
    }
}
