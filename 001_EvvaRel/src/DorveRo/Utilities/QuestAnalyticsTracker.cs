/*
 * Reports quest started, milestone completed and quest completed events by comparing each incoming
 * quest state with the last one held. The id of a quest whose start was logged is stored in prefs,
 * so a start is not logged twice for the same quest across sessions. ToggleTracking flips the
 * in-game flag and can log a start only on entering. UpdateState replaces the held state when the
 * quest id matches and progress changed, then decides between a milestone and a completion event.
 * Every event goes to the injected analytics manager, if present, and to a second tracker.
 */
using System.Collections.Generic; 
using DorveRo.Analytics;
using DorveRo.DI.Utils;
using DorveRo.Network.Models;
using DorveRo.Segmentation;
using System.Diagnostics;
using System;

namespace DorveRo.Utilities
{
    public class QuestAnalyticsTracker
    {
        /// <summary>
        /// Prefs key holding the id of the quest whose start was last logged; UpdateState deletes
        /// it on completion so the next quest can log its own start.
        /// </summary>
        private const string CURRENT_QUEST_KEY = "CURRENT_QUEST_STARTED_KEY";

        private PlayerQuestState _questState;
        private PlayerPrefsAdapter _prefs;
        private IUniversalAnalyticsManager _analytics;
        /// <summary>
        /// Starts false; only the false-to-true flip in ToggleTracking can lead to a start event.
        /// </summary>
        private bool _isInGame;

        /// <summary>
        /// The values index _trackingEvents by position (STARTED 0, MILESTONE_COMPLETED 1,
        /// COMPLETED 2). NONE is -1, so the "&gt; NONE" check in GetTrackingEvent keeps it out of
        /// the array.
        /// </summary>
        private enum TrackingEvent
        {
            STARTED,
            MILESTONE_COMPLETED,
            COMPLETED,
            NONE = -1
        }

        /// <summary>
        /// A null analytics manager is logged but accepted; SendTrackingEvent then skips that sink
        /// and still sends to the second tracker.
        /// </summary>
        public QuestAnalyticsTracker(PlayerQuestState questState, IUniversalAnalyticsManager analytics)
        {
            _prefs = new PlayerPrefsAdapter();
            _questState = questState;
            _analytics = analytics;

            if (_analytics == null)
            {
                Trace.TraceError("IUniversalAnalyticsManager was NULL");
            }
        }

        /// <summary>
        /// Entry order must match the TrackingEvent values, because GetTrackingEvent indexes this
        /// array with the enum cast to int.
        /// </summary>
        private static TrackingCommon[] _trackingEvents = new TrackingCommon[]
        {
            TrackingCommon.Quest_Started,
            TrackingCommon.Quest_MilestoneCompleted,
            TrackingCommon.Quest_Completed
        };

        public bool IsInGame
        {
            get { return _isInGame; }
        }

        /// <summary>
        /// Leaving sets the flag false and does nothing else. Entering logs a start only if
        /// ShouldLogQuestStarted agrees and the stored id differs from the held quest id.
        /// </summary>
        public void ToggleTracking()
        {
            if (!_isInGame)
            {
                _isInGame = true;

                if (ShouldLogQuestStarted())
                {
                    bool keyExists = _prefs.KeyExists(CURRENT_QUEST_KEY);
                    // This is a case-sensitive string comparison, while ShouldLogQuestStarted uses
                    // the case-insensitive IsSameQuest, so a start is logged only when both checks
                    // see a different quest.
                    bool sameQuest = keyExists && _questState.QuestId == _prefs.GetString(CURRENT_QUEST_KEY);

                    if (!keyExists || (keyExists && !sameQuest))
                    {
                        // The id is stored before the event is sent, so a later re-entry into the
                        // game finds it and does not log the start again.
                        _prefs.SetString(CURRENT_QUEST_KEY, _questState.QuestId);
                        HandleTrackingEvent(TrackingEvent.STARTED);
                    }
                }
            }
            else
            {
                _isInGame = false;
            }
        }

        /// <summary>
        /// Example with targets [5,5] and held accrued [3,0]: incoming [4,0] changes progress but
        /// not the completed count, so the held state is replaced and no event is sent. Incoming
        /// [5,0] logs MILESTONE_COMPLETED. Incoming [5,5] skips the milestone event, deletes the
        /// key and logs COMPLETED.
        /// </summary>
        public void UpdateState(PlayerQuestState questState)
        {
            bool sameQuest = IsSameQuest(questState.QuestId);
            bool sameProgress = HasSameProgress(questState.Milestones);
            bool sameCompletedMilestones = HasCompletedSameMilestones(questState.Milestones);
            // Completion counts only when progress changed, so receiving the same completed state
            // again does not log COMPLETED a second time.
            bool completedQuest = sameQuest && !sameProgress && HasCompletedQuest(questState.Milestones);

            if (sameQuest && !sameProgress)
            {
                // The held state is replaced before any event is sent, so the event parameters
                // read from the new state, and the next call compares against it.
                _questState = questState;

                if (!sameCompletedMilestones && !completedQuest)
                {
                    HandleTrackingEvent(TrackingEvent.MILESTONE_COMPLETED);
                }
            }

            if (completedQuest)
            {
                _prefs.DeleteKey(CURRENT_QUEST_KEY);
                HandleTrackingEvent(TrackingEvent.COMPLETED);
            }
        }

        /// <summary>
        /// A start is worth logging only when no milestone has accrued anything yet, and the stored
        /// id is missing or names another quest (compared case-insensitively).
        /// </summary>
        private bool ShouldLogQuestStarted()
        {
            bool alreadyProgressed = HasProgress(_questState.Milestones);
            bool keyExists = _prefs.KeyExists(CURRENT_QUEST_KEY);
            bool hasStartedNewQuest = !keyExists || (keyExists && !IsSameQuest(_prefs.GetString(CURRENT_QUEST_KEY)));

            return !alreadyProgressed && hasStartedNewQuest;
        }

        /// <summary>
        /// An empty milestone list returns false, which counts as no progress.
        /// </summary>
        private bool HasProgress(List<PlayerQuestState.PlayerMilestoneState> milestones)
        {
            for (int i = 0; i < milestones.Count; i++)
            {
                PlayerQuestState.PlayerMilestoneState milestone = milestones[i];

                if (milestone.GoalAccrued > 0)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsSameQuest(string questID)
        {
            string currentQuestID = _questState.QuestId.ToLowerInvariant();
            string questIDToCompare = questID.ToLowerInvariant();

            return currentQuestID == questIDToCompare;
        }

        /// <summary>
        /// A different number of milestones counts as changed progress. Otherwise GoalAccrued is
        /// compared at each index.
        /// </summary>
        private bool HasSameProgress(List<PlayerQuestState.PlayerMilestoneState> milestones)
        {
            int count = _questState.Milestones.Count;

            if (count != milestones.Count)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                PlayerQuestState.PlayerMilestoneState milestone = _questState.Milestones[i];                
                PlayerQuestState.PlayerMilestoneState milestone2 = milestones[i];
                
                if (milestone.GoalAccrued != milestone2.GoalAccrued)
		{
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares how many milestones are at goal. Each list is counted over its own length.
        /// </summary>
        private bool HasCompletedSameMilestones(List<PlayerQuestState.PlayerMilestoneState> milestones)
        {
            return CountCompletedMilestones(_questState.Milestones) == CountCompletedMilestones(milestones);
        }

        /// <summary>
        /// A milestone counts only when accrued equals target exactly; accrued above target is not
        /// counted.
        /// </summary>
        private static int CountCompletedMilestones(List<PlayerQuestState.PlayerMilestoneState> milestones)
        {
            int completed = 0;

            foreach (PlayerQuestState.PlayerMilestoneState milestone in milestones)
            {
                if (milestone.GoalAccrued == milestone.GoalTarget)
                {
                    completed++;
                }
            }

            return completed;
        }

        /// <summary>
        /// An empty list returns true, because no milestone falls short of its target.
        /// </summary>
        private bool HasCompletedQuest(List<PlayerQuestState.PlayerMilestoneState> milestones)
        {
            for (int i = 0; i < milestones.Count; i++)
            {
                PlayerQuestState.PlayerMilestoneState milestone = milestones[i];

                if (milestone.GoalAccrued != milestone.GoalTarget)
                {
                    return false;
                }
            }

            return true;
        }

        private void HandleTrackingEvent(TrackingEvent eventType)
        {
            CommonTrackingEvent trackingEvent = GetTrackingEvent(eventType);
            Dictionary<string, string> parameters = GetTrackingParameters(eventType);
            
            SendTrackingEvent(trackingEvent, parameters);
        }

        /// <summary>
        /// Any value other than NONE maps through _trackingEvents to the configured common event.
        /// NONE logs an error and returns null.
        /// </summary>
        private CommonTrackingEvent GetTrackingEvent(TrackingEvent eventType)
        {
            if (eventType > TrackingEvent.NONE)
            {
                return ConfigManager.Analytics.GetCommonTrackingEvent(_trackingEvents[(int)eventType]);
            }

            Trace.TraceError("EVENT TYPE DOESN'T EXIST, RETURNING NULL");

            return null;
        }

        private Dictionary<string, string> GetTrackingParameters(TrackingEvent eventType)
        {
            // "n" carries the lower-cased enum name, for example "milestone_completed". "st3"
            // carries the held quest id at send time.
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "n", System.Enum.GetName(typeof(TrackingEvent), eventType).ToLowerInvariant() },
                { "st3", _questState.QuestId }
            };

            return parameters;
        }

        private void SendTrackingEvent(CommonTrackingEvent trackingEvent, Dictionary<string, string> parameters)
        {
            if (_analytics != null)
            {
                _analytics.LogEventWithParameters(trackingEvent, parameters);
            }
            
            // LEANPLUM
            LeanplumEventId eventId = LeanplumEventId.UNKNOWN;
            
            // Maps the common event id to the second tracker's ids. Any other id stays UNKNOWN and
            // skips the second send.
            switch(trackingEvent.eventId)
            {
                case TrackingCommon.Quest_Started:
                    eventId = LeanplumEventId.QUEST_STARTED;
                    break;
                case TrackingCommon.Quest_MilestoneCompleted:
                    eventId = LeanplumEventId.QUEST_MILESTONE_COMPLETED;
                    break;
                case TrackingCommon.Quest_Completed:
                    eventId = LeanplumEventId.QUEST_COMPLETED;
                    break;
            }

            if (eventId != LeanplumEventId.UNKNOWN)
            {
                // The second tracker gets both the numeric quest id and the string quest id.
                LeanplumManager.Instance.Track(
                    eventId,
                    new Dictionary<string, object>()
                    {
                        { "questId", _questState.NumericId },
                        { "questName", _questState.QuestId }
                    });
            }
        }
    }
}
