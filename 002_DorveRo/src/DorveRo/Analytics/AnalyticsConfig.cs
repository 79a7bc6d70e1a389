/*
 * Maps tracking-event enum ids to their analytics configuration. The configuration is an in-memory
 * list of CommonTrackingEvent entries, and each entry pairs an id with an event name, a
 * TrackingEventTypes category, optional subtype key/value pairs and ThirdParty destination flags.
 * The class is abstract and both the list and the lookup are instance members, so a lookup runs on
 * an instance of a derived class. GetCommonTrackingEvent returns the result of CreateCopy on the
 * matching entry, or traces an error and returns null. Two static helpers format numbers as
 * strings for event payloads. No call order is needed, because the list is filled by its field
 * initializer before any constructor body runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;

namespace DorveRo.Analytics
{
	/// <summary>
	/// Provides a pseudo-static mapping between internal enum IDs <see cref="TrackingCommon"/> and
	/// event configuration data.
	/// </summary>    
	public abstract class AnalyticsConfig
	{
		/// <summary>
		/// Public and static, so there is one value shared by every instance and caller, and any
		/// code can overwrite it at any time. It starts as "Home_Card". Nothing in this class reads
		/// or assigns it after the initializer, so whatever it holds at a given moment is simply
		/// what the last assignment left there.
		/// </summary>
		public static string LastStoreViewSource = "Home_Card";

	    /// <summary>
	    /// Per-instance lookup table built by the field initializer, with one row per configured
	    /// event. The event name alone does not identify a row: "view" and "home_view" each appear
	    /// under several ids, and the category and subtype pairs tell them apart. For example,
	    /// Coupon_View and Coupon_Error both use "view" and st2 "Coupon" but differ in category
	    /// (Dialog versus Error). Rows with no subtype pairs either pass null or use the shorter
	    /// constructor overload. Destinations are combined with the bitwise OR operator, so one row
	    /// can target two or three ThirdParty flags at once. Any id not listed here cannot be
	    /// looked up.
	    /// </summary>
	    private List<CommonTrackingEvent> commonEvents = new List<CommonTrackingEvent>()
		{
            new CommonTrackingEvent(TrackingCommon.AdventureQuest_NodeAccrual, "Node_Accrual", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AdventureQuest_NodeComplete, "Node_Complete", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AdventureQuest_StageComplete, "Stage_Complete", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AdventureQuest_StageStarted, "Stage_Started", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AppLoad_Authenticate, "load_authenticate", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AppLoad_Complete, "loaded", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AppLoad_DeviceInfo, "load_deviceinfo", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AppLoad_PromoAssets, "load_promoassets", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AppLoad_Start, "loading", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.AppLoad_StartupInfo, "load_startupinfo", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Balance_InitialChips, "initial_chip_balance", TrackingEventTypes.Navigation, new Dictionary<string, string>(){{"st2", "First_Session"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Balance_InitialLP, "initial_loyalty_balance", TrackingEventTypes.Navigation, new Dictionary<string, string>(){{"st2", "First_Session"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Coupon_Attempt, "validate", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Coupon"} }, ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Coupon_Error, "view", TrackingEventTypes.Error, new Dictionary<string, string>(){{"st2", "Coupon"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Coupon_SuccessChips, "chips_award", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Coupon"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Coupon_SuccessLP, "loyalty_award", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Coupon"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Coupon_View, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Coupon"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DailyBonus_Collect, "collect", TrackingEventTypes.Games, new Dictionary<string, string>(){{"st2", "DailyBonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DailyBonus_Loaded, "loaded", TrackingEventTypes.Games, new Dictionary<string, string>(){{"st2", "DailyBonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DailyBonus_Loading, "loading", TrackingEventTypes.Games, new Dictionary<string, string>(){{"st2", "DailyBonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DailyBonus_Spin, "spin", TrackingEventTypes.Games, new Dictionary<string, string>(){{"st2", "DailyBonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DailyBonus_View, "view", TrackingEventTypes.Games, new Dictionary<string,string>(){{"st2", "DailyBonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Deeplink_Entry, "deeplink", TrackingEventTypes.Other, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DoubleXP_Balances, "DoubleXP", TrackingEventTypes.DoubleXP, new Dictionary<string, string>(){{"st2", "2XPSpin"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DoubleXP_BarTap, "DoubleXP_BarTap", TrackingEventTypes.DoubleXP, new Dictionary<string,string>(){{"st2", "BarTap"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DoubleXP_Price, "Price", TrackingEventTypes.DoubleXP, new Dictionary<string,string>(){{"st2", "Price"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DoubleXP_Time, "DoubleXP_Time", TrackingEventTypes.DoubleXP, new Dictionary<string,string>(){{"st2", "Time"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.DoubleXP_View, "View", TrackingEventTypes.DoubleXP, new Dictionary<string,string>(){{"st2", "Dialog"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Error_ConnectionErrorBegin, "connection_error_begin", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Error_ConnectionErrorEnd, "connection_error_end", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Error_NetworkDelay, "view", TrackingEventTypes.Error, new Dictionary<string, string>() {{"st2", "Network_Delay"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Error_NetworkDelayRestart, "restart", TrackingEventTypes.Error, new Dictionary<string, string>() {{"st2", "Network_Delay"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Error_NetworkDelayWait, "wait", TrackingEventTypes.Error, new Dictionary<string, string>() {{"st2", "Network_Delay"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Error_View, "view", TrackingEventTypes.Dialog, new Dictionary<string,string>(){{"st2", "Error"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Error_WaitingForNetwork, "view", TrackingEventTypes.Error, new Dictionary<string, string>(){{"st2", "Waiting_For_Network"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Facebook_LoginClick, "FB_connect_click", TrackingEventTypes.FBConnect, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Facebook_LoginView, "FB_connect_view", TrackingEventTypes.FBConnect, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Facebook_LogoutClick, "FB_connect_logout", TrackingEventTypes.FBConnect, new Dictionary<string, string>(){{"st2", "Settings"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.FireballFever_Awarded, "chips_awarded_per_treasure", TrackingEventTypes.FireballFever, new Dictionary<string, string>(){{"st1", "Games"}, {"st2", "FireballFever"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.FireballFever_Blocker, "FireballFever_Blocker", TrackingEventTypes.FireballFever, new Dictionary<string, string>(){{"st1", "Dialog"}, {"st2", "FireballFever"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Accepted, "Accepted", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_AutoCollect, "Auto-Collect", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Collect, "Collect", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Help, "Help", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Lost, "Lost", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Tutorial, "Tutorial", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_View, "View", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Wager, "Wager", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Wash, "Wash", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Gamble_Won, "Won", TrackingEventTypes.Gamble, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_AwardLP, "loyalty_award", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Loyalty_Meter"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_BonusPayout, "paid", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_Exit, "exit", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_Loaded, "loaded", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_Loading, "loading", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_OpenedViaLocalNotification, "click", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_PickBonusPick, "bonus_game_pick", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Game_WheelBonusSpin, "bonus_game_spin", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Help_View, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Help"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.HourlyBonus_Collect, "collect", TrackingEventTypes.Games, new Dictionary<string, string>() {{"st2", "Hourly_Bonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LevelUp_AwardChips, "chips_award", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Level_Up"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LevelUp_AwardLP, "loyalty_award", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Level_Up"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LevelUp_BenefitsView, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Level_Benefits"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LevelUp_View, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Level_Up"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Location_ServiceAccept, "location_service_accept", TrackingEventTypes.Rewards, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Location_ServiceShown, "location_service_view", TrackingEventTypes.Rewards, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LowFunds_Chips, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Low_Funds"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LowFunds_ChipsGoToStore, "go_to_store", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Low_Funds"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LowFunds_HighRollerChips, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "High_Roller"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LowFunds_HighRollerChipsGoToStore, "go_to_store", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "High_Roller"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LowFunds_HighRollerChipsReduceBet, "reduce_bet", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "High_Roller"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.LowFunds_LP, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>() {{"st2", "Insufficient_Loyalty"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_Cancel, "fe_transact_cancel", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_CelebrationCollect, "celebration_collect", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_CelebrationView, "celebration_view", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_Error, "fe_transact_error", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_Success, "fe_transact", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_SuccessFirst, "fe_first_transact", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_UnibillFailure, "failure", TrackingEventTypes.Error, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_UnibillInitialize, "initialize", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_UnibillSuccess, "success", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Monetization_ValidationAttempt, "fe_validation_attempt", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_ApplicationFocus, "focus", TrackingEventTypes.Navigation, new Dictionary<string, string>(){{"st2", "application_focus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_BackButton, "back", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_BuyButtonClick, "click", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_CrossPromoMenuCardClick, "MenuCard_click", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_GameCardClick, "game_card_click", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_GamesView, "home_view", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_HomeView, "home_view", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_MainMenuView, "menu", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Navigation_PlayOnFacebookMenuCardClick, "PlayOnFB_MenuCard_Click", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Notification_AppOpened, "click", TrackingEventTypes.Notification, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Notification_CouponRedeemed, "click", TrackingEventTypes.Notification, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Progressive_Help, "progressive_help", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Progressive_Win, "progressive_win_event", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Promo_BannerClick, "click", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Promo_BlockerClick, "click", TrackingEventTypes.MarketingBlocker, new Dictionary<string, string>(){{"st1", "Dialog"}, {"st2", "Marketing_Blocker"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Promo_BlockerClose, "close", TrackingEventTypes.MarketingBlocker, new Dictionary<string, string>(){{"st1", "Dialog"}, {"st2", "Marketing_Blocker"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Promo_BlockerView, "view", TrackingEventTypes.MarketingBlocker, new Dictionary<string, string>(){{"st1", "Dialog"}, {"st2", "Marketing_Blocker"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PurchaseBonusWheel_Click, "offer_yes", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st1", "Store"}, {"st2", "Bonus_Purchase_Wheel"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PurchaseBonusWheel_Close, "offer_no", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st1", "Store"}, {"st2", "Bonus_Purchase_Wheel"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PurchaseBonusWheel_Collect, "offer_collect", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st1", "Store"}, {"st2", "Bonus_Purchase_Wheel"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PurchaseBonusWheel_Error, "offer_cancel", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st1", "Store"}, {"st2", "Bonus_Purchase_Wheel"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PurchaseBonusWheel_Success, "offer_spin", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st1", "Store"}, {"st2", "Bonus_Purchase_Wheel"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PurchaseBonusWheel_View, "offer_view", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st1", "Store"}, {"st2", "Bonus_Purchase_Wheel"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Quest_Completed, "Quest_Completed", TrackingEventTypes.Quest, new Dictionary<string, string>(){{"st1", "Games"}, {"st2", "Events"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Quest_ItemCollect, "item_collect", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Quest_MilestoneAchieved, "milestone_achieved", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Quest_MilestoneAward, "milestone_award", TrackingEventTypes.Games, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Quest_MilestoneCompleted, "Quest_Milestone_Completed", TrackingEventTypes.Quest, new Dictionary<string, string>(){{"st1", "Games"}, {"st2", "Events"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Quest_Started, "Quest_Started", TrackingEventTypes.Quest, new Dictionary<string, string>(){{"st1", "Games"}, {"st2", "Events"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Stage_Started, "Stage_Started", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Node_Accrual, "Node_Accrual", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Stage_Complete, "Stage_Complete", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Node_Complete, "Node_Complete", TrackingEventTypes.Adventure, new Dictionary<string, string>(){{"st1", "Adventure Quest"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Benefits_Closed, "VIP_Benefits_Closed", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Benefits_Shown, "VIP_Benefits_Shown", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Collect_Daily, "VIP_Collect_Daily", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Collect_Hourly, "VIP_Collect_Hourly", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Collect_Purchase, "VIP_Collect_Purchase", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_HowTo_Closed, "VIP_HowTo_Closed", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_HowTo_Shown, "VIP_HowTo_Shown", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_LevelUp_Closed, "VIP_LevelUp_Closed", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_LevelUp_Shown, "VIP_LevelUp_Shown", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_LevelUp_Status_Click, "VIP_LevelUp_Status_Click", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Maintain_Closed, "VIP_Maintain_Closed", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Maintain_Shown, "VIP_Maintain_Shown", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_Maintain_Status_Click, "VIP_Maintain_Status_Click", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_PeriodEnd_Closed, "VIP_PeriodEnd_Closed", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_PeriodEnd_Shown, "VIP_PeriodEnd_Shown", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_PeriodEnd_Status_Click, "VIP_PeriodEnd_Status_Click", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_StatusScreen_Closed, "VIP_StatusScreen_Closed", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_StatusScreen_Shown, "VIP_StatusScreen_Shown", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_StatusScreen_HowTo_Click, "VIP_StatusScreen_HowTo_Click", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VIP_StatusScreen_Benefits_Click, "VIP_StatusScreen_Benefits_Click", TrackingEventTypes.VIP, new Dictionary<string, string>(){{"st1", "VIP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Rating_Later, "Rate_Us_Later", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Rating_No, "Rate_Us_No", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Rating_Yes, "Rate_Us_Yes", TrackingEventTypes.Navigation, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PanhandlingFriendsView, "Panhandle_FriendPicker_Viewed", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Panhandling"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PanhandlingSend, "Panhandle_FriendPicker_Send", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Panhandling"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PanhandlingInboxView, "Panhandle_Inbox_Viewed", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Panhandling"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PanhandlingGiftAccept, "Panhandle_Gifts_Accepted", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Panhandling"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.PanhandlingHelpReply, "Panhandle_Help_Replied", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Panhandling"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.ShareRewardPurchased, "ShareRewardPurchased", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.ShareRewardFromWallet, "ShareRewardFromWallet", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.ShareFreeSpin, "ShareFreeSpin", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.ShareBonusGame, "ShareBonusGame", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Rewards_Click, "rewards_click", TrackingEventTypes.Rewards, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Rewards_InfoView, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Rewards_Info"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Rewards_Purchase, "rewards_purchase", TrackingEventTypes.Rewards, new Dictionary<string, string>(){{"st2", "Rewards_Purchase"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Rewards_View, "lobby_view", TrackingEventTypes.Rewards, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Settings_Music, "music", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Settings"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Settings_Sound, "sound", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Settings"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Settings_View, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "Settings"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Share_BonusGame, "ShareBonusGame", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Share_FreeSpin, "ShareFreeSpin", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Share_RewardFromWallet, "ShareRewardFromWallet", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Share_RewardPurchased, "ShareRewardPurchased", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.SPP_BundleClick, "Bundle_Click", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "SPP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.SPP_View, "view", TrackingEventTypes.Dialog, new Dictionary<string, string>(){{"st2", "SPP"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Social_ShareRewardFromWallet, "ShareRewardFromWallet", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Social_ShareRewardPurchased, "ShareRewardPurchased", TrackingEventTypes.Dialog, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Store_BundleClick, "chip_bundle_click", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Store_View, "view", TrackingEventTypes.Store, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_CardClick, "strip_card_click", TrackingEventTypes.Strip, new Dictionary<string, string>(){{"st2", "StripNavigation"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeAwardChips, "challenge_chips_award", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeAwardLP, "challenge_loyalty_award", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeClose, "challenge_dialog_close", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeComplete, "challenge_complete", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeRoundelClick, "roundel_click", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeSkip, "challenge_skip", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeStart, "challenge_start", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_ChallengeView, "challenge_view", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_Loaded, "strip_loaded", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_Loading, "strip_loading", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Strip_NodeClick, "strip_node_click", TrackingEventTypes.Strip, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Tutorial_FirstSession, "first_session", TrackingEventTypes.Tutorial, new Dictionary<string, string>(){{"st2", "First_Session"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Tutorial_FirstSpin, "tutorial_first_spin", TrackingEventTypes.Tutorial, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Tutorial_Step, "tutorial_step", TrackingEventTypes.Tutorial, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VideoAdBonus_Click, "view", TrackingEventTypes.Games, new Dictionary<string, string>() {{"st2", "VideoAd_Bonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VideoAdBonus_Collect, "collect", TrackingEventTypes.Games, new Dictionary<string, string>() {{"st2", "VideoAd_Bonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VideoAdBonus_WatchNo, "watch_Ad_No", TrackingEventTypes.Games, new Dictionary<string, string>() {{"st2", "VideoAd_Bonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.VideoAdBonus_WatchYes, "watch_Ad_Yes", TrackingEventTypes.Games, new Dictionary<string, string>() {{"st2", "VideoAd_Bonus"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Wallet_ItemClick, "item_click", TrackingEventTypes.Wallet, null, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Wallet_MenuClick, "MenuCard_click", TrackingEventTypes.Navigation, new Dictionary<string, string>(){{"st2", "Home"}, {"st3", "RewardsWallet"} }, ThirdParty.KONTAGENT),
			new CommonTrackingEvent(TrackingCommon.Wallet_View, "lobby_view", TrackingEventTypes.Wallet, null, ThirdParty.KONTAGENT),                                    
			new CommonTrackingEvent(TrackingCommon.Adjust_BundleClick, "Bundle_Click", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Adjust_BuyButtonClick, "Buy_Button", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Adjust_DailyBonus, "Daily_Bonus", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Adjust_FirstHourlyBonusCollect, "Ret_1hr", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Adjust_FirstSpin, "First_Spin", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Adjust_PurchaseView, "Purchase_view", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Adjust_Sale, "Sale", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.Adjust_Startup, "Startup", TrackingEventTypes.None, ThirdParty.ADJUST | ThirdParty.KONTAGENT | ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_ChallengeComplete, "challenge_complete", TrackingEventTypes.Strip, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_CouponRedeem, "coupon_push", TrackingEventTypes.Rewards, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_GameLoaded, "loaded", TrackingEventTypes.Games, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_LevelUp, "Level_Up", TrackingEventTypes.Rewards, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_PushError, "NotifError", TrackingEventTypes.Navigation, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_PushNotification, "Notificaiton", TrackingEventTypes.Navigation, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_RewardsDetailView, "view", TrackingEventTypes.Rewards, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_RewardsView, "lobby_view", TrackingEventTypes.Rewards, ThirdParty.OTHERLEVELS),
			new CommonTrackingEvent(TrackingCommon.OtherLevels_RewardsPurchase, "rewards_purchase", TrackingEventTypes.Rewards, ThirdParty.OTHERLEVELS)                      
		};

		/// <summary>
		/// Returns the CommonTrackingEvent for the given tracking event ID.
		/// </summary>
		/// <returns>The common tracking event.</returns>
		/// <param name="eventId">Event identifier.</param>
		public CommonTrackingEvent GetCommonTrackingEvent(TrackingCommon eventId)
		{
			// This guard is needed because List<T>.Find returns null for a reference type when
			// nothing matches. CommonTrackingEvent must be a reference type, since this method can
			// return null. Without the check, calling CreateCopy on that null would throw a
			// NullReferenceException instead of reaching the logged null return below. The cost is
			// two linear passes over the list for every successful lookup: one here, then one in
			// Find.
			if (commonEvents.Any(x => x.eventId == eventId))
			{				
				// Find scans in list order and stops at the first row whose eventId matches. If
				// the same id were ever listed twice, the earlier row would win and the later one
				// would never be returned. For example, asking for TrackingCommon.Coupon_Error
				// yields the row named "view" with category Error and st2 "Coupon". The caller
				// receives whatever CreateCopy produces from that row, not the list element
				// reference itself.
				return commonEvents
					.Find(x => x.eventId == eventId ? true : false).CreateCopy();

			}
			else
			{
				// Reached for any TrackingCommon value that has no row in commonEvents.
				// Concatenating the enum into the message uses its ToString, which gives the
				// member name, or the number if the value is not a defined member. Output goes to
				// whatever trace listeners are configured. The method does not throw here.
				System.Diagnostics.Trace.TraceError("Unable to find Anaylytics tracking event with eventId=" + eventId);
				// Callers must check for null before using the result. This is the only way a
				// missing configuration is signalled to them.
				return null;	
			}			
		}
					
		/// <summary>
		/// Gets the analytics time, which is the given time in whole milliseconds.
		/// This is a common convert that many events do.
		/// </summary>
		/// <returns>Time in milliseconds</returns>
		/// <param name="timeInSeconds">Time in seconds</param>
		public static String GetAnalyticsTime(float timeInSeconds)
		{
			// The seconds are scaled to milliseconds and then cast to int, which truncates toward
			// zero rather than rounding. For example, 1.2345f becomes 1234.5 after scaling and
			// then "1234", and -0.0015f becomes -1.5 and then "-1". Float precision limits how
			// exact the millisecond count is for large inputs. Once the product exceeds
			// int.MaxValue (2147483647 ms, about 2147483.6 seconds), the cast in an unchecked
			// context does not give a meaningful number.
			return ((int)(timeInSeconds*1000)).ToString();
        }

		/// <summary>
		/// We need to have seconds since install in some events
		/// </summary>
		/// <returns>The install date.</returns>
		public static String GetInstallDate()
		{
			// Filled by long.TryParse below. It is only read when parsing succeeds.
			long installFileTime;
			// Every path assigns this before the return, either the elapsed-seconds text or the
			// fallback "0".
			String secondsSinceInstall;
			// Because && short-circuits, the range check runs only after a successful parse. A
			// missing key, or text that is not a whole number, makes TryParse fail and leads to
			// the fallback. The > 0L test also sends zero and negative stored values to the
			// fallback. DateTime.FromFileTimeUtc would reject a negative value with an exception.
			if (long.TryParse(PlayerPrefs.GetString("InstallDate"), out installFileTime) && installFileTime > 0L)
			{
				// The stored number is read as a Windows file time: 100-nanosecond ticks counted
				// from the file-time epoch, in UTC. That is 10,000,000 ticks per second. So a
				// stored value exactly 36,000,000,000 ticks below the current file time means an
				// install one hour ago.
				DateTime installDate = DateTime.FromFileTimeUtc(installFileTime);
				// UtcNow is used so both sides of the subtraction are UTC, which keeps the local
				// time zone and daylight-saving shifts out of the result. TotalSeconds is a
				// double, and the int cast truncates it. For example, an install 90 minutes and
				// 0.9 seconds ago gives 5400.9, which becomes "5400". If the stored time is later
				// than the current clock, the difference is negative, and the text starts with a
				// minus sign.
				secondsSinceInstall = ((int)DateTime.UtcNow.Subtract(installDate).TotalSeconds).ToString();
			}
			else
			{
				// A fallback of zero seconds. Callers cannot tell it apart from an install that
				// happened less than a second ago.
				secondsSinceInstall = "0";
			}
			// Despite the method name, the value returned is elapsed seconds as decimal text, not
			// a date. It is built by int.ToString, so events can place it straight into a string
			// payload.
			return secondsSinceInstall;
		}
	}
}
