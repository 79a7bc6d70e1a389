using System;
using System.Reflection;
using DorveRo.Analytics;
using UnityEngine;
using Xunit;

namespace Game.Tests.DorveRo
{
	/// <summary>
	/// The rules the social jobs rest on: the VIP event names the server sends, the VIP tracking events' table
	/// ids, and the gamble offer handed on to the gamble game.
	/// </summary>
	[Collection("EngineLoop")]
	public class SocialRulesTests
	{
		[Fact]
		public void A_VIP_event_is_read_by_its_enum_name_and_an_unknown_name_is_no_event()
		{
			Assert.Equal(VIPEventEnum.Up, new VIPEventType("Up").EventType);
			Assert.Equal(VIPEventEnum.NoChange, new VIPEventType("nochange").EventType);
			Assert.Equal(VIPEventEnum.RetainEndOfStatus, new VIPEventType("RetainEndOfStatus").EventType);
			// An unknown name is no level-up.
			Assert.Equal(VIPEventEnum.UNASSIGNED, new VIPEventType("None").EventType);
		}

		[Fact]
		public void Each_VIP_tracking_event_is_the_table_event_of_its_own_name()
		{
			// The analytics table, as the scene's config manager holds it.
			ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();
			var tracker = new VIPAnalyticsTracker(null);
			MethodInfo get = typeof(VIPAnalyticsTracker).GetMethod("GetTrackingEvent", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<VIP_TRACKING_EVENT, TrackingCommon> tableId = e => ((CommonTrackingEvent)get.Invoke(tracker, new object[] { e })).eventId;

			Assert.Equal(TrackingCommon.VIP_StatusScreen_Shown, tableId(VIP_TRACKING_EVENT.STATUS_SHOWN));
			Assert.Equal(TrackingCommon.VIP_LevelUp_Shown, tableId(VIP_TRACKING_EVENT.LEVEL_UP_SHOWN));
			Assert.Equal(TrackingCommon.VIP_PeriodEnd_Status_Click, tableId(VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_STATUS_CLICK));
			Assert.Equal(TrackingCommon.VIP_Collect_Hourly, tableId(VIP_TRACKING_EVENT.COLLECT_HOURLY));
			Assert.Equal(TrackingCommon.VIP_Collect_Purchase, tableId(VIP_TRACKING_EVENT.COLLECT_PURCHASE));
			Assert.Null(get.Invoke(tracker, new object[] { VIP_TRACKING_EVENT.UNKNOWN }));
		}

		[Fact]
		public void The_offer_reaches_the_gamble_game_with_its_host_game_and_bundle()
		{
			global::DorveRo.Meta.Gamble.GambleManager gamble = global::DorveRo.Meta.Gamble.GambleManager.GetInstance();
			gamble.SetGambleButtonAnchor(new GameObject("WinAnchor").transform, Vector3.zero, 16);
			// As GambleTrigger.Build reads a spin's answer: the gamble game and stake, no host game or bundle.
			var offer = new global::DorveRo.Network.Models.Gamble.RedBlackSuit_GambleTrigger { GambleGameName = "RedBlackSuit", BaseWager = 500 };
			gamble.SetGambleTrigger(offer);
			try
			{
				Assert.True(gamble.CheckGambleTrigger("Luxor"));

				Assert.Equal("Luxor", offer.HostGameName);
				Assert.Equal(gamble.GetBundleForGambleGame(offer.GambleGameName), offer.GambleGameBundle);
			}
			finally
			{
				gamble.HideGambleButton();
			}
		}
	}
}
