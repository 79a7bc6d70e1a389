/*
 * Turns analytics log events from the game's event bus into tracking calls. Init registers one
 * handler for ANALYTICS_LOG_EVENT, and that handler reads the Handler field of the
 * AnalyticsEventData payload and calls the matching Log method. Each Log method fills a fresh
 * AnalyticsEventData with a tracking event from the analytics config and some string parameters,
 * then passes it to LogEventWithParameters. That method turns the non-empty fields into the st1,
 * st2, st3, n and v keys and sends them to the universal analytics manager. Spin events read the
 * current bet from PlayerPrefs and the line-bet unlocks, and switch to progressive variants when a
 * progressive strategy is set and qualified.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

using DorveRo.Analytics;

namespace GameEngine2.Strategies
{
	public class AnalyticsAdapterStrategy : AAnalyticsAdapterStrategy
	{
		/// <summary>
		/// Optional; while null, every spin and win event falls back to the non-progressive
		/// tracking event.
		/// </summary>
		protected AProgressiveAdapterStrategy progressiveAdapterStrategy = null;

		public AnalyticsAdapterStrategy() : base()
		{
		}
		
		#region IGE2ActionStrategy implementation
		
		public override IEnumerator Init()
		{		
		    // This registration is the single entry point for analytics logging; until Init runs,
		    // no Log method is reached through the event bus.
		    GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.ANALYTICS_LOG_EVENT, Handle_ANALYTICS_LOG_EVENT);
			yield return null;
		}
        
		#endregion

        public void OnDestroy()
        {
            // Skips unregistering while the application is quitting, so the game manager is not
            // asked for its instance during shutdown.
            if (!GE2GameManager.isApplicationQuitting)
            {
                // Removes every handler this object registered, including the one added in Init.
                GE2GameManager.GetInstance().Events.UnRegisterAll(this);
            }
        }

        #region Event Handling

        /// <summary>
        /// Only the auto-spin-select and loyalty-award branches read eData.Value, and only the
        /// LogEventWithParameters branch uses the payload's own tracking event and string
        /// parameters.
        /// </summary>
        protected void Handle_ANALYTICS_LOG_EVENT(System.Object eventData)
        {
            AnalyticsEventData eData = eventData as AnalyticsEventData;
            // A null or wrongly typed payload is logged as an error and dropped.
            if (eData == null)
            {
                Trace.TraceError("Event ANALYTICS_LOG_EVENT Requires eventData in the form of a AnalyticsEventData");
                return;
            }

            // A Handler value with no matching case falls through with nothing logged.
            switch (eData.Handler)
            {
                case AnalyticsEventData.AnalyticsEventHandler.LogEventWithParameters:
                    LogEventWithParameters(eData);
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogManualSpin:
                    LogManualSpin();
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogStopSpin:
                    LogStopSpin();
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogAutoSpinSelect:
                    LogAutoSpinSelect(eData.Value);
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogAutoSpin:
                    LogAutoSpin();
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogFreeSpin:
                    LogFreeSpin();
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogSpinResult:
                    LogSpinResult();
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogChallengeRondelClick:
                    LogChallengeRondelClick();
                    break;
                case AnalyticsEventData.AnalyticsEventHandler.LogGameLoyaltyAward:
                    LogGameLoyaltyAward(eData.Value);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Plain accessor over the field; setting it to null turns off the progressive event
        /// variants.
        /// </summary>
        public override AProgressiveAdapterStrategy ProgressiveAdapterStrategy { 
            get{
                return progressiveAdapterStrategy;
            }
            set{
                progressiveAdapterStrategy = value;
            }
        }
        
        /// <summary>
        /// Builds the parameter dictionary from the five string fields, adding a key only when its
        /// field differs from string.Empty, so fields left at their defaults are omitted. For
        /// example, LogStopSpin sets only ST2Parameter, so the dictionary holds just the st2 key. A
        /// null eventData logs nothing.
        /// </summary>
        public override void LogEventWithParameters(AnalyticsEventData eventData)
        {
            if(eventData == null)
            {
                return;
            }
            
            Dictionary<string, string> eventParameters = new Dictionary<string, string>();
            
            if(eventData.ST1Parameter != string.Empty)
                eventParameters.Add("st1", eventData.ST1Parameter);
            
            if(eventData.ST2Parameter != string.Empty)
                eventParameters.Add("st2", eventData.ST2Parameter);
            
            if(eventData.ST3Parameter != string.Empty)
                eventParameters.Add("st3", eventData.ST3Parameter);
            
            if(eventData.NParameter != string.Empty)
                eventParameters.Add("n", eventData.NParameter);
            
            if(eventData.VParameter != string.Empty)
                eventParameters.Add("v", eventData.VParameter);

			// The third argument is passed as null.
			UniversalAnalyticsManager.Instance.LogEventWithParameters(eventData.TrackingEvent, eventParameters, null);
        }

        /// <summary>
        /// Log game event for manual spin
        /// </summary>
        public override void LogManualSpin()
        {
            // The PlayerPrefs key LastBet holds an index into the line-bet unlock list and
            // defaults to 0; the index must be below the list's count, or the list indexer throws.
            int lastBetIndex = UnityEngine.PlayerPrefs.GetInt("LastBet", 0);
            List<MetaInfoUnlock> unlocks = GE2GameManager.GetInstance().GetLineBetUnlocks();

            long lastLineBet = unlocks[lastBetIndex].value;
            int baseBet = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
            // The total bet is the line bet times BaseBet; for example, an unlock value of 5 at
            // the stored index with BaseBet 25 gives 125, which is sent as v = "125".
            long bet = (lastLineBet * baseBet);

            AnalyticsEventData spinData = new AnalyticsEventData();
            SlotsAnalyticsConfig slotsTrackingConfig = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();

            // The progressive variant is chosen only when a progressive strategy is assigned and
            // reports that it is qualified.
            if(ProgressiveAdapterStrategy != null && ProgressiveAdapterStrategy.ProgressiveIsQualified())
            {
                spinData.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_SpinManualProgreessive);
            }
            else
            {
                spinData.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_SpinManual);
            }
            
            // st2 carries the game's endpoint key on every slots event built here.
            spinData.ST2Parameter = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
            spinData.VParameter = bet.ToString();
            LogEventWithParameters(spinData);
            
            // The first spin of a session, manual or auto, also sends a first-level slots spin
            // event with the game key and the chip bet. The flag is set before tracking, so later
            // spins skip this block until something resets firstSessionSpin.
            if(PlayerProgressManager.GetInstance().firstSessionSpin == false)
            {
                PlayerProgressManager.GetInstance().firstSessionSpin = true;
				Dictionary<string, object> leanplumData = new Dictionary<string, object>()
				{ 
					{ "game", GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey },
					{ "chips", bet }
				};

				DorveRo.Segmentation.LeanplumManager.Instance.Track(DorveRo.Segmentation.LeanplumEventId.FirstLevelSlotsSpinId, leanplumData);
            }
        }

        /// <summary>
        /// Log game event for stop spin
        /// </summary>
        public override void LogStopSpin()
        {
            AnalyticsEventData spinData = new AnalyticsEventData();
            SlotsAnalyticsConfig slotsTrackingConfig = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();
            // A stop-spin event carries only the endpoint key; no bet value is attached.
            spinData.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_StopSpin);
            spinData.ST2Parameter = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
            LogEventWithParameters(spinData);
        }

        /// <summary>
        /// Log game event for auto spin select
        /// </summary>
        public override void LogAutoSpinSelect(int value)
        {
            // Uses the same bet derivation as LogManualSpin, with the same precondition that
            // LastBet is a valid index.
            int lastBetIndex = UnityEngine.PlayerPrefs.GetInt("LastBet", 0);
            List<MetaInfoUnlock> unlocks = GE2GameManager.GetInstance().GetLineBetUnlocks();
            
            long lastLineBet = unlocks[lastBetIndex].value;
            int baseBet = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
            long bet = (lastLineBet * baseBet);

            AnalyticsEventData data = new AnalyticsEventData();
            SlotsAnalyticsConfig slotsTrackingConfig = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();
            data.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_SpinAutoSelect);
            data.ST2Parameter = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
            // The selected auto-spin count goes into st3 with an auto prefix; a value of 25 gives
            // "auto25".
            data.ST3Parameter = "auto" + value.ToString();
            data.VParameter = bet.ToString();
            LogEventWithParameters(data);
        }

        /// <summary>
        /// Log game event for auto spin
        /// </summary>
        public override void LogAutoSpin()
        {
            // Same bet derivation and progressive choice as LogManualSpin. The first-session block
            // below is shared with it, so either kind of spin can claim the one-time event.
            int lastBetIndex = UnityEngine.PlayerPrefs.GetInt("LastBet", 0);
            List<MetaInfoUnlock> unlocks = GE2GameManager.GetInstance().GetLineBetUnlocks();
            
            long lastLineBet = unlocks[lastBetIndex].value;
            int baseBet = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
            long bet = (lastLineBet * baseBet);

            AnalyticsEventData data = new AnalyticsEventData();
            SlotsAnalyticsConfig slotsTrackingConfig = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();

            if(ProgressiveAdapterStrategy != null && ProgressiveAdapterStrategy.ProgressiveIsQualified())
            {
                data.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_SpinAutoProgressive);
            }
            else
            {
                data.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_SpinAuto);
            }
			
            data.ST2Parameter = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
            data.VParameter = bet.ToString();
            LogEventWithParameters(data);

			if(PlayerProgressManager.GetInstance().firstSessionSpin == false)
			{
				PlayerProgressManager.GetInstance().firstSessionSpin = true;
				Dictionary<string, object> leanplumData = new Dictionary<string, object>()
				{ 
					{ "game", GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey },
					{ "chips", bet }
				};

				DorveRo.Segmentation.LeanplumManager.Instance.Track(DorveRo.Segmentation.LeanplumEventId.FirstLevelSlotsSpinId, leanplumData);
			}
        }

        /// <summary>
        /// Log game event for free spin
        /// </summary>
        public override void LogFreeSpin()
        {
            AnalyticsEventData spinData = new AnalyticsEventData();
            SlotsAnalyticsConfig slotsTrackingConfig = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();

            spinData.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin);
            spinData.ST2Parameter = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
            // v is the literal "0" here rather than the current bet.
            spinData.VParameter = "0";
            LogEventWithParameters(spinData);
        }

        /// <summary>
        /// Log game event for spin result
        /// </summary>
        public override void LogSpinResult()
        {
            // TotalPayout is read from the writable model with 0 as the default, so a missing
            // value counts as no win.
            long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
            
            // Losing spins produce no event at all.
            if(totalPayout == 0)
                return;

            AnalyticsEventData spinData = new AnalyticsEventData();
            SlotsAnalyticsConfig slotsTrackingConfig = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();

            if(ProgressiveAdapterStrategy != null && ProgressiveAdapterStrategy.ProgressiveIsQualified())
            {
                spinData.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive);
            }
            else
            {
                spinData.TrackingEvent = slotsTrackingConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin);
            }
            
            spinData.ST2Parameter = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.EndpointKey;
            // v holds the payout here, not the bet.
            spinData.VParameter = totalPayout.ToString();
            LogEventWithParameters(spinData);
        }

        public override void LogChallengeRondelClick()
        {
            AnalyticsEventData analyticsEvent = new AnalyticsEventData();
            // Uses the common tracking config instead of the slots one, and sends no endpoint key.
            analyticsEvent.TrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Common_ChallengeInRealMoneyGamePressed);
            // st1 is the active journey, and st2 is the name of the topmost view at click time.
            analyticsEvent.ST1Parameter = MetaControllers.GetInstance().JourneyController.getActiveJourney();
            analyticsEvent.ST2Parameter = ViewManager.GetInstance().GetTopViewName();
            LogEventWithParameters(analyticsEvent);
        }

        public override void LogGameLoyaltyAward(int value)
        {
            AnalyticsEventData analyticsEvent = new AnalyticsEventData();
            analyticsEvent.TrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Common_GameLoyaltyAwardPayout);
            // Only v is set, from the awarded amount passed in through eData.Value.
            analyticsEvent.VParameter = value.ToString();
            LogEventWithParameters(analyticsEvent);
        }

	}
    
    /// <summary>
    /// Payload of ANALYTICS_LOG_EVENT. Handler picks the branch in Handle_ANALYTICS_LOG_EVENT;
    /// TrackingEvent and the string fields are read only by LogEventWithParameters, and Value feeds
    /// the auto-spin-select count and the loyalty award.
    /// </summary>
    public class AnalyticsEventData
    {
        /// <summary>
        /// One member per case of the dispatch switch; a new member needs a matching case there, or
        /// its events are ignored.
        /// </summary>
        public enum AnalyticsEventHandler
        {
            LogEventWithParameters,
            LogManualSpin,
            LogStopSpin,
            LogAutoSpinSelect,
            LogAutoSpin,
            LogFreeSpin,
            LogSpinResult,
            LogChallengeRondelClick,
            LogGameLoyaltyAward,
        }

        public AnalyticsEventHandler Handler;

		public ITrackingEvent TrackingEvent;

        /// <summary>
        /// The string parameters default to string.Empty, which LogEventWithParameters treats as
        /// absent; they map to the keys st1, st2, st3, n and v.
        /// </summary>
        public string ST1Parameter = string.Empty;

        public string ST2Parameter = string.Empty;

        public string ST3Parameter = string.Empty;

        public string NParameter = string.Empty;

        public string VParameter = string.Empty;

        /// <summary>
        /// Integer argument for the handlers that take one; the other handlers ignore it.
        /// </summary>
        public int Value = 0;
    }
}
