using System;
using System.Collections.Generic;

using UnityEngine;

namespace GameEngine2
{
    /// <summary>
    /// A string-keyed event bus; enum events are registered under their names, with art events
    /// prefixed "ArtEvent_" so the two enums never clash.
    /// </summary>
    public partial class GameEvents
    {
        public GameEvents()
        {

        }

        public delegate void EventDelegate(object data);
        //Dictionary of strings (event names) to a list of delegates
        private Dictionary<string, List<EventDelegate>> RegisteredEvents = new Dictionary<string, List<EventDelegate>>();
        
        public enum ArtEvent
        {
            TEST,
            // Generic event template with just strings as arguments
            CUSTOM,
            
            // Reel events
            REELS_EVENTS_STARTING_MARKER = 100,
            REEL_STARTED,
            REEL_STOPPING,
            REEL_STOPPED,
            REEL_ANTICIPATING,
            REEL_CUSTOM,
            REELS_EVENTS_ENDING_MARKER,

            // Symbol Events
            SYMBOL_EVENTS_STARTING_MARKER = 200,
            PRE_SYMBOL_LANDED,
            SYMBOL_LANDED,
            SYMBOL_PAYLINE_ACTIVE,
            SYMBOL_PAYLINE_INACTIVE,
            SYMBOL_CUSTOM,
            SYMBOL_LANDED_TRIGGERED,
            SYMBOL_FREESPIN_TRIGGER,
            SYMBOL_EVENTS_ENDING_MARKER,

            // Spin Events
            BEGIN_SPIN = 300,
            MID_SPIN,
            END_SPIN,

            // Win Celebrations
            WINCELEBRATION_EVENTS_STARTING_MARKER = 400,
            START_WIN_CELEBRATION,
            MID_WIN_CELEBRATION,
            END_WIN_CELEBRATION,
            WIN_CELEBRATION_TYPE,
            WINCELEBRATION_EVENTS_ENDING_MARKER,

            // Free Spins
            FREESPIN_TRIGGER = 500,
            FREESPIN_ENTER,
            FREESPIN_LEAVE,

            // Autospin
            AUTOSPIN_ENTER = 600,
            AUTOSPIN_LEAVE,

            // Button Events
            BUTTON_PRESSED = 700,

            // Events the strategies raise by these names
            ART_EVT_REEL_SYMBOL_ANIMATE,
            AUTOSPIN_BUTTON_STATE_ENTER,
            AUTOSPIN_BUTTON_STATE_EXIT,
            AutoSpinsStop,
            DISABLE_AUTOSPIN,
            END_DISPLAY_SYMBOL,
            FreeSpinCompleted,
            GAMECORE_SPECIFIC,
            GAMESKIN_END_TRACERSFROMCENTERTOSYMBOL_ONE,
            GAMESKIN_START_TRACERS_FROMCENTERTOSYMBOL_ONE,
            NOTIFY_FINISH_FREE_SPIN,
            PICKBONUS_TRIGGERED,
            PaylineSpinActivation,
            PaylineSpinDeactivation,
            START_DISPLAY_SYMBOL,
            ShowAutoSpinsBanner,
            ShowFreeSpinStartBanner,
            ShowFreeSpinsBanner,
            SlotReelRemovePlug,
            UI_BUTTON_SPECIFIC
        }

        // List of events for the v2 GE
        public enum CoreEvents
        {
            // Global STATE Management
            VIEW_READY,
            MODEL_READY,
            INIT_COMPLETE,
            GET_METADATA,
            PARSE_STRATEGY_DATA,
            PARSED_STRATEGY_DATA,

            // GE Asset Events
            LOAD_VIEW_ASSETS,
            LOAD_VIEW_ASSETS_READY,
            UNLOAD_VIEW_ASSETS,
            UNLOAD_VIEW_ASSETS_COMPLETE,
            LOAD_TRANSITION_ASSETS,
            LOAD_TRANSITION_ASSETS_READY,
            UNLOAD_TRANSITION_ASSETS,
            UNLOAD_TRANSITION_ASSETS_COMPLETE,
            PARSE_TRANSITION_STRATEGY_DATA,
            PARSED_TRANSITION_STRATEGY_DATA,
            SPIN_RESULT_RECEIVED,
            FREE_SPIN_PACKAGE_RECEIVED,
            SYMBOL_REMAPS_RECEIVED,

            // Global Main Controller Events
            ON_DESTROY,
            // This events should be packaged as either:
            // - Enum         - Specified Enum value
            // - String       - Specified Name of the state
            CHANGE_STATE,
            CHANGE_STAGE,
            CHANGE_TRANSITION_STATE,
            // Generic Transition State Events that can be triggered by states/stages
            TRANSITION_STATE_INIT_COMPLETE,
            TRANSITION_STATE_ENTER_COMPLETE,
            TRANSITION_STATE_LEAVE_COMPLETE,

            // Wager Controller Events
            CHANGE_WAGER, // Arg is a WagerController.eWagerType or an int total wager
            CHANGE_WAGER_ATOMIC,
            CHANGE_WAGER_COMPLETE,
            
            // Game CONTROLLER EVENTS
            DO_SPIN,

            // Sound events
            SOUND_EVENT,

            // UI Events
            PROGRESSIVE_COLLECT_PRESSED,
            PROGRESSIVE_WIN_CELEBRATION_HIDDEN,
            SHOW_UI_CONTROLS,
            HIDE_UI_CONTROLS,
            LOCK_UI_CONTROLS,
            UNLOCK_UI_CONTROLS,
            HIDDEN_UI_CONTROLS,

            // Analytics Events
            ANALYTICS_LOG_EVENT,

            PROGRESSIVE_WIN_ROLLUP_BEGIN,
            PROGRESSIVE_WIN_ROLLUP_END,
            PROGRESSIVE_HIDE_WIN_CELEBRATION,

            ADD_TO_SIDEBAR_COLLECTION,
            LEAVE_GAME,
            CLEAR_MODEL_DATA,

            // Sending a cheat code
            SEND_CHEAT,

            // Network
            NETWORK_REQUEST_FAILED,

            // Tutorial Events
            TUTORIAL_STATE_BETMAX,

            // Reel Lifecycle events we expose to Game code
            REEL_STOPPING,
            REEL_STOPPED,

            // Events the views and strategies raise by these names
            ADJUST_RANGE_SPIN_INDEX,
            AUTO_SPIN_CANCELED,
            AnalyticsChallengeRondelClick,
            BACK_BUTTON_PRESSED,
            DESTROY_DEFAULT_ASSETS,
            GamePresented_FreeSpinRequiredWager,
            GameTransitionOut,
            LOAD_NEW_SCENE,
            OutcomeDisplayFinished,
            PICKER_BUTTON_PRESSED,
            PPGEndFTUE,
            PROGRESSIVE_CELEBRATION_HIDE_COMPLETE,
            PROGRESSIVE_CELEBRATION_HIDE_STARTED,
            PROGRESSIVE_COLLECT_ITEMS_FAST_TICK,
            PROGRESSIVE_COLLECT_ITEMS_TICK_COMPLETE,
            QUICK_SPIN_NOW,
            RETRIEVE_OUTCOME,
            SET_WAGER_CHANGED,
            SLIDER_CLOSED,
            START_NEW_BETLINE_FLOW,
            TRANSITION_COMMAND,
            TRANSITION_STATE_COMPLETE,
            TRANSITION_STATE_STAGE_NAME,
            UPDATE_BUTTONS,
            WRITE_DATA
        }

        /// <summary>
        /// Register an event with the system
        /// </summary>
        /// <param name="EventName">The name of the event to create</param>
        /// <param name="del">The Delegate function to respond to the event</param>
        public void RegisterEvent(string EventName, EventDelegate del)
        {
            //If it doesn't already exist, create the dictionary element for it
            if (RegisteredEvents.ContainsKey(EventName) == false)
            {
                // Each delegate is stored once per event; registering the same delegate again does
                // nothing.
                RegisteredEvents[EventName] = new List<EventDelegate>();
                RegisteredEvents[EventName].Add(del);
            }
            else if (RegisteredEvents[EventName].Contains(del) == false)
            {
                RegisteredEvents[EventName].Add(del);
            }
        }
        /// <summary>
        /// Register an event with the system using one of the core events specified
        /// </summary>
        /// <param name="EventName">The event enumeration to register</param>
        /// <param name="del">The Delegate function to respond to the event</param>
        public void RegisterEvent(CoreEvents EventName, EventDelegate del)
        {
            RegisterEvent(EventName.ToString(), del);
        }
        public void RegisterEvent(ArtEvent EventName, EventDelegate del)
        {
            RegisterEvent("ArtEvent_" + EventName.ToString(), del);
        }

        /// <summary>
        /// Unregister a specific event
        /// </summary>
        /// <param name="EventName">The string name of the event to unregister</param>
        /// <param name="del">The function delegate associated with the event name</param>
        public void UnRegisterEvent(string EventName, EventDelegate del)
        {
            if (RegisteredEvents.ContainsKey(EventName) && RegisteredEvents[EventName].Contains(del))
            {
                RegisteredEvents[EventName].Remove(del);
                if (RegisteredEvents[EventName].Count == 0)
                {
                    // Empty event entries are removed so the dictionary holds only events with
                    // listeners.
                    RegisteredEvents.Remove(EventName);
                }
            }

        }
        /// <summary>
        /// Unregister an event by its core enumeration value
        /// </summary>
        /// <param name="EventName">The enumeration name of the event</param>
        /// <param name="del">The event delegate to run</param>
        public void UnRegisterEvent(CoreEvents EventName, EventDelegate del)
        {
            UnRegisterEvent(EventName.ToString(), del);
        }
        public void UnRegisterEvent(ArtEvent EventName, EventDelegate del)
        {
            UnRegisterEvent("ArtEvent_" + EventName.ToString(), del);
        }

        /// <summary>
        /// Unregister any event associated with a game object to free up memory
        /// </summary>
        /// <param name="target">The game object of the invoking script</param>
        public void UnRegisterAll(object target)
        {
            // Matches are collected first because removing while iterating the dictionary would
            // throw.
            List<KeyValuePair<string, EventDelegate>> toRemove = new List<KeyValuePair<string, EventDelegate>>();

            foreach (var E in RegisteredEvents)
            {
                foreach (var D in E.Value)
                {
                    // Matches by delegate target, so static handlers with a null target are only
                    // removed when null is passed.
                    if (D.Target == target)
                    {
                        toRemove.Add(new KeyValuePair<string, EventDelegate>(E.Key, D));
                    }
                }
            }
            foreach (var RE in toRemove)
            {
                UnRegisterEvent(RE.Key, RE.Value);
            }
        }

        public void UnRegisterAll()
        {
            RegisteredEvents.Clear();
        }

        /// <summary>
        /// Unregister ArtEvents, so that Leanplum Events can be added again to be reset the Animations or sound for the next game
        /// </summary>
        public void UnRegisterAllArtEvents()
        {
            List<string> toRemove = new List<string>();

            foreach (KeyValuePair<string, List<EventDelegate>> RE in RegisteredEvents)
            {
                // Contains, not StartsWith, so any key holding the prefix anywhere is removed.
                if (RE.Key.Contains("ArtEvent_"))
                {
                    toRemove.Add(RE.Key);
                }
            }

            foreach (string item in toRemove)
            {
                RegisteredEvents.Remove(item);
            }
        }

        /// <summary>
        /// Dispatches an event to all delegates subcribed to that event
        /// </summary>
        /// <param name="EventName">Event identifier</param>
        public void DispatchEvent(string EventName, object data = null)
        {
            // A constant's value ("ModelReady") reaches the delegates of its CoreEvents member.
            EventName = MapName(coreNames, EventName);

            // Events with no listeners are dropped silently.
            if (RegisteredEvents.ContainsKey(EventName))
            {
                // Copy the list so the delegates can change when inside DispatchEvent
                List<EventDelegate> copiedCollection = new List<EventDelegate>(RegisteredEvents[EventName]);
                foreach (EventDelegate del in copiedCollection)
                {
                    //Make the delegate call and pass along the data
                    del(data);
                }
            }
            // Listeners of the whole bus (EventDispatched) hear every event too.
            EventDispatched(MapName(listenerNames, EventName), data);
        }
        /// <summary>
        /// Calls a core event delegate with a possible argument
        /// </summary>
        /// <param name="EventName">The enumerated value of the dispatched event</param>
        /// <param name="data">An optional argument for the event</param>
        public void DispatchEvent(CoreEvents EventName, object data = null)
        {
            DispatchEvent(EventName.ToString(), data);
        }
        public void DispatchEvent(ArtEvent EventName, object data = null)
        {
            DispatchEvent("ArtEvent_" + EventName.ToString(), data);
        }
    }

}
