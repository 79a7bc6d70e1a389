using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Analytics;
using Game.Tests.Start;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.Views
{
	/// <summary>
	/// The settings, support, Facebook, VIP, double XP, jackpot and gamble jobs as a new player reaches them
	/// from the main view, each from a first start of the program (as TimedBonusJobTests starts it) against
	/// the server stand-in. The analytics events the game logs are read from its trace.
	/// </summary>
	[Collection("EngineLoop")]
	public class SocialJobTests
	{
		/// <summary>The analytics events the game logs (UniversalAnalyticsManager's trace line) while it is listening.</summary>
		sealed class AnalyticsLog : TraceListener
		{
			readonly List<string> lines = new List<string>();

			public override void Write(string message)
			{
			}

			public override void WriteLine(string message)
			{
				if (message != null && message.Contains("Analytics event"))
					lock (lines)
						lines.Add(message);
			}

			/// <summary>Whether an event with the table id of eventId was logged (its payload holds "id":"N").</summary>
			public bool Logged(TrackingCommon eventId)
			{
				lock (lines)
					return lines.Any(l => l.Contains("\"id\":\"" + (int)eventId + "\""));
			}
		}

		static void Listening(Action<AnalyticsLog> body)
		{
			var log = new AnalyticsLog();
			Trace.Listeners.Add(log);
			try
			{
				body(log);
			}
			finally
			{
				Trace.Listeners.Remove(log);
			}
		}

		/// <summary>A new account's first start, its daily wheel and its home's opening dialogs done, then the job.</summary>
		static void FromHome(Action<Program> job)
		{
			Program.FromHome(program =>
			{
				CloseOpeningDialogs(program);
				job(program);
			});
		}

		/// <summary>The home view's opening dialogs (Facebook benefits, offers), each closed as its close button does.</summary>
		static void CloseOpeningDialogs(Program program)
		{
			dynamic main = program.Find("MainController");
			for (int i = 0; i < 10 && !main.GetSubview().HomeViewStartupFinished; i++)
			{
				dynamic dialog = program.Dialog;
				if (dialog != null && !dialog.isAnimating)
					dialog.OnClose();
				program.Until(() => false, 90);
			}
			Assert.True(main.GetSubview().HomeViewStartupFinished, "home's opening did not finish");
		}

		static dynamic MainMenu(Program program)
		{
			return Program.Get(program.Instance("ViewManager").GetMainView(), "mainMenu");
		}

		/// <summary>The settings dialog, opened from the main menu's settings button (its handler) unless it is up.</summary>
		static dynamic Settings(Program program)
		{
			if (!program.Is(program.Dialog, "SettingsDialog"))
				MainMenu(program).OnViewSettings(null);
			Assert.True(program.Until(() => program.Is(program.Dialog, "SettingsDialog") && !program.Dialog.isAnimating), "no settings dialog");
			program.Until(() => false, 5);
			return program.Dialog;
		}

		/// <summary>A tap on the settings dialog's button that its field holds (found by SettingsDialog's own path lookups).</summary>
		static void Press(dynamic settings, string field)
		{
			dynamic button = Program.Get(settings, field);
			Assert.True(button != null, "the settings dialog has no " + field);
			Program.Tap(button);
		}

		/// <summary>A paid spin of AroundTheWorld through the client's spin call, its common block handled as the spin controller does.</summary>
		static dynamic Spin(Program program, long lineBet)
		{
			if (program.Instance("GameManagerBase").GetMetaData() == null)
				program.Enter("Atw");
			dynamic result = null;
			Type done = program.T("DotNetMobileServer").GetMethod("Slots_Spin").GetParameters()[3].ParameterType;
			program.Instance("DotNetMobileServer").Slots_Spin("Atw", lineBet, 20, (dynamic)Program.Callback(done, r => result = r), (Action)(() => Assert.Fail("spin refused")), "");
			Assert.True(program.Until(() => result != null), "no spin result");
			program.T("TriggerCommonDtoEvents").GetMethod("TriggerAllEvents").Invoke(null, new object[] { result.Common });
			return result;
		}

		[Fact]
		public void The_start_has_the_notification_texts_and_logs_the_install_awards()
		{
			Listening(log => Program.Play(program =>
			{
				dynamic notifications = program.T("DorveRo.Notifications.NotificationManager").GetMethod("GetInstance").Invoke(null, null);
				var texts = (System.Collections.IDictionary)Program.Get(notifications, "NotifConfigDict");
				Assert.Equal(7, texts.Count);
				Assert.All(texts.Values.Cast<object>(), text => Assert.False(string.IsNullOrEmpty((string)text)));
				Assert.Equal(new[] { 1, 3, 7, 14 }, ((IEnumerable<int>)Program.Get(notifications, "IdleDays")).ToArray());
				Assert.True(log.Logged(TrackingCommon.Balance_InitialChips));
				Assert.True(log.Logged(TrackingCommon.Balance_InitialLP));
			}));
		}

		[Fact]
		public void Settings_toggles_log_their_events_and_the_FAQ_opens_in_support_with_the_players_id()
		{
			Listening(log => FromHome(program =>
			{
				dynamic settings = Settings(program);
				Press(settings, "soundToggleButton");
				Press(settings, "musicToggleButton");
				Assert.True(log.Logged(TrackingCommon.Settings_View));
				Assert.True(log.Logged(TrackingCommon.Settings_Sound));
				Assert.True(log.Logged(TrackingCommon.Settings_Music));

				Press(settings, "helpButton");
				Assert.True(program.Until(() => program.Is(program.Dialog, "HelpDialog") && !program.Dialog.isAnimating), "no help dialog");
				Program.Tap(Program.Get(program.Dialog, "faqBtn"));

				dynamic support = program.T("Helpshift.HelpshiftSdk").GetMethod("getInstance").Invoke(null, null);
				Assert.Equal((string)program.Instance("PlayerProgressManager").accountSupportCode, (string)support.UserIdentifier);
				Assert.Equal(1, (int)support.FaqsShown.Count);
				Assert.Equal("always", (string)support.FaqsShown[0]["enableContactUs"]);
			}));
		}

		[Fact]
		public void A_Facebook_connect_awards_once_and_a_second_login_reaches_the_same_account()
		{
			Listening(log => FromHome(program =>
			{
				dynamic progress = program.Instance("PlayerProgressManager");
				string account = progress.accountId;
				Action facebook = () =>
				{
					dynamic settings = Settings(program);
					Press(settings, "facebookToggleButton");
					program.Until(() => false, 60);
					// The settings dialog's close button, as a player leaves it.
					if (program.Is(program.Dialog, "SettingsDialog"))
						program.Dialog.OnClose();
				};
				facebook();
				Assert.True(program.Until(() => program.Is(program.Dialog, "FacebookDeviceSyncedDialog"), 1800), "no synced dialog");
				decimal shown = progress.creditsBalance;
				program.Ok(program.Dialog);
				// Up as the player sees it: its chip effect made once it has shown (the tap comes after its first frame).
				Assert.True(program.Until(() => program.Is(program.Dialog, "FacebookBonusChipDialog") && Program.Get(program.Dialog, "m_effect") != null), "no bonus chip dialog");
				program.Ok(program.Dialog);
				Assert.True(program.Until(() => progress.creditsBalance != shown, 900), "the award did not land");
				Assert.Equal(shown + 10000m, progress.creditsBalance);
				Assert.True(log.Logged(TrackingCommon.Facebook_LoginClick));
				decimal connected = progress.creditsBalance;

				facebook();
				Assert.True(program.Until(() => (string)progress.accountId != account, 1800), "logout kept the Facebook account");
				Assert.True(log.Logged(TrackingCommon.Facebook_LogoutClick));
				facebook();
				Assert.True(program.Until(() => program.Is(program.Dialog, "FacebookAlreadyPlayingDialog"), 1800), "the second login was not known");
				Program.Tap(Program.Get(program.Dialog, "m_yesButton"));
				Assert.True(program.Until(() => (string)progress.accountId == account, 1800), "not back on the Facebook account");
				program.Until(() => false, 120);
				// No second award.
				Assert.Equal(connected, progress.creditsBalance);
			}));
		}

		// An overwrite on the manage-data dialog whose link the server refuses gives the dialog its
		// buttons back, so the player can choose again or leave.
		[Fact]
		public void A_refused_overwrite_gives_the_manage_data_dialog_its_buttons_back()
		{
			FromHome(program =>
			{
				program.Instance("DialogManager").ShowDialogInAssetBundle("main", "prefabs/Dialogs/FacebookManageDataDialog");
				Assert.True(program.Until(() => program.Is(program.Dialog, "FacebookManageDataDialog") && !program.Dialog.isAnimating), "no manage data dialog");
				dynamic dialog = program.Dialog, overwrite = Program.Get(dialog, "m_overwriteProgressButton");
				Program.Tap(overwrite);
				Assert.False((bool)overwrite.IsEnabled);
				Assert.True(program.Until(() => overwrite.IsEnabled && Program.Get(dialog, "m_mergeProgressButton").IsEnabled && Program.Get(dialog, "backButtonComp").IsEnabled, 1800), "the buttons stayed disabled");
			});
		}

		[Fact]
		public void The_app_requests_load_and_a_gift_goes_out_through_Facebook()
		{
			FromHome(program =>
			{
				dynamic facebook = program.T("DorveRo.Social.FacebookManager").GetProperty("Instance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(null);
				facebook.Login();
				Assert.True(program.Until(() => facebook.IsLoggedIn && facebook.CurrentUser != null), "no Facebook login");
				Type sdk = program.T("Facebook.Unity.FB");
				dynamic sent = sdk.GetProperty("SentRequests").GetValue(null);

				// The messages button's handler asks for the player's app requests (none come to the stand-in user).
				MainMenu(program).OnViewMessages(null);

				program.Instance("DialogManager").ShowDialogInAssetBundle("main", "prefabs/Dialogs/Meta/PurchaseAndGift/SendGiftDialog");
				Assert.True(program.Until(() => program.Is(program.Dialog, "DorveRo.MyVegas.Mobile.Meta.Social.Views.SendGiftDialog") && !program.Dialog.isAnimating), "no gift dialog");
				dynamic gift = program.Dialog;
				dynamic friends = Activator.CreateInstance(program.T("DorveRo.Network.Models.GiftingFriends"));
				dynamic friend = Activator.CreateInstance(program.T("DorveRo.Network.Models.GiftingFriends+Friend"));
				friend.FacebookId = "100000000000002";
				friend.Level = 7;
				dynamic list = Activator.CreateInstance(typeof(List<>).MakeGenericType(friend.GetType()));
				list.Add(friend);
				friends.Friends = list;
				// The suggested friends as the SuggestedFriendsReceived event hands them on; the friend's cell selected.
				gift.GetType().GetMethod("initializeFriendsList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(gift, new object[] { friends });
				dynamic cell = Program.Get(gift.slider, "views")[0];
				cell.setSelected(true);
				cell.processSelectedElement();
				// The dialog's Update turns the send button on once a friend is selected.
				program.Until(() => gift.sendGiftButton.IsEnabled, 10);
				Program.Tap(gift.sendGiftButton);

				Assert.Equal(1, (int)sent.Count);
				Assert.Equal(new[] { "100000000000002" }, ((IEnumerable<string>)sent[0]["to"]).ToArray());
				Assert.Contains("\"RequestType\":1", (string)sent[0]["data"]);
			});
		}

		[Fact]
		public void A_player_who_reaches_VIP_gets_the_VIP_hourly_bonus_and_the_level_up_dialog()
		{
			Listening(log => FromHome(program =>
			{
				dynamic vip = program.Instance("SlotsMetaControllers").VIP;
				dynamic progress = program.Instance("PlayerProgressManager");
				Assert.Equal(0, (int)vip.Status.Tier);
				for (int i = 0; i < 10; i++)
					Spin(program, 100L);

				decimal before = progress.creditsBalance;
				program.Instance("ViewManager").GetMainView().HourlyBonusController.OnCollect();
				Assert.True(program.Until(() => progress.creditsBalance != before), "no hourly bonus");
				Assert.True(program.Until(() => (int)vip.Status.Tier == 1, 300), "VIP tier " + vip.Status.Tier + " with " + vip.Status.CurrentAmount + " points");
				Assert.True(log.Logged(TrackingCommon.VIP_Collect_Hourly));

				Program.Tap(vip.HUDButton);
				Assert.True(program.Until(() => Program.Get(vip, "_activeDialog") != null), "no VIP dialog");
				Assert.True(log.Logged(TrackingCommon.VIP_LevelUp_Shown));
			}));
		}

		[Fact]
		public void Double_XP_runs_from_the_start_and_a_spin_earns_twice_the_XP()
		{
			FromHome(program =>
			{
				dynamic doubleXP = program.T("DorveRo.Meta.DoubleXP.DoubleXPController").GetProperty("Instance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(null);
				Assert.True(program.Until(() => doubleXP.State.ToString() == "Running"), "double XP is " + doubleXP.State);
				dynamic progress = program.Instance("PlayerProgressManager");
				decimal xp = progress.experienceBalance;

				dynamic result = Spin(program, 100L);

				// A tenth of the wager, doubled.
				decimal wager = 0m, earned = 0m;
				foreach (dynamic delta in result.Common.Balances.Deltas)
				{
					if (delta.CurrencyType.ToString() == "Credits" && delta.Amount < 0m)
						wager -= delta.Amount;
					if (delta.CurrencyType.ToString() == "Experience")
						earned += delta.Amount;
				}
				Assert.Equal(wager / 5m, earned);
				Assert.Equal(xp + earned, progress.experienceBalance);
			});
		}

		[Fact]
		public void The_jackpot_meters_count_up_to_the_servers_amounts_and_a_jackpot_win_is_read_as_one()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_JACKPOT_ODDS", "1");
			try
			{
				FromHome(program =>
				{
					dynamic jackpots = program.Instance("SlotsMetaControllers").SlotsProgressiveController;
					dynamic jackpot = Program.Get(jackpots, "parsedProgressiveData").GameJackpots["Atw"].GetSingleJackpotDataWrapper();
					Assert.Equal(1000000L, (long)jackpot.Balance);
					long shown = jackpot.DisplayedBalance;
					program.Until(() => false, 60);
					Assert.True(jackpot.UpdateDisplayBalance(1f, Program.Get(jackpots, "CounterChangeRate")) > shown);

					// The jackpot opens at the second line bet, from level 2.
					while (program.Instance("PlayerProgressManager").currentLevel < 2)
						Spin(program, 100L);
					Assert.False(jackpots.progressiveWonOnSpin());
					Spin(program, 200L);
					Assert.True(jackpots.progressiveWonOnSpin());
				});
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_JACKPOT_ODDS", null);
			}
		}

		[Fact]
		public void A_win_in_a_gamble_host_game_offers_the_gamble_and_its_rounds_move_the_balance_as_the_server_says()
		{
			FromHome(program =>
			{
				dynamic gamble = program.Instance("DorveRo.Meta.Gamble.GambleManager");
				dynamic progress = program.Instance("PlayerProgressManager");
				dynamic anchor = Activator.CreateInstance(program.T("GameObject"), "WinCelebrationText");
				var rounds = new List<string>();
				bool collected = false;
				// A colour round is lost half the time, ending the gamble: the next win brings another offer. A won round
				// is played on with a suit until one has been played, then collected.
				for (int offer = 0; offer < 20 && !collected; offer++)
				{
					dynamic result;
					bool levelledUp = false;
					do
					{
						result = Spin(program, 100L);
						levelledUp |= result.Common.LevelUpEvent != null;
					}
					while (result.Common.GambleTrigger == null);
					// A level-up on the way shows its dialog (its award lands with its OK), and a strip challenge that the spins
					// completed shows the strip's: the player takes them first. They come up some frames after the spin (within the
					// win's celebration, which offers the gamble at its end), loaded from their bundles (none at level 2), and so may
					// what an OK lets through; a dialog that came up over the gamble's while it is being dealt would stop the deal. One
					// may come over another before it has animated in: the player meets the one on top first, and taps the gamble only
					// once none is up (a dialog takes the input while it is up).
					while (program.Until(() => program.Dialog != null, levelledUp ? 300 : 120))
					{
						dynamic up = program.Dialog;
						Assert.True(program.Until(() => !ReferenceEquals(program.Dialog, up) || !up.isAnimating), "dialog still animating in");
						if (!ReferenceEquals(program.Dialog, up))
							continue;
						if (program.Is(up, "LevelUpDialog"))
							up.OnOk();
						else
							up.OnClose();
						Assert.True(program.Until(() => !ReferenceEquals(program.Dialog, up)), "a dialog stays: " + (object)up);
					}
					var setAnchor = program.T("DorveRo.Meta.Gamble.GambleManager").GetMethod("SetGambleButtonAnchor");
					setAnchor.Invoke(gamble, new object[] { anchor.transform, Activator.CreateInstance(setAnchor.GetParameters()[1].ParameterType, 0f, -50f, 0f), 16 });
					// The win celebration's check, in the game the win came from.
					Assert.True(gamble.CheckGambleTrigger("Atw"));
					Program.Tap(gamble.gambleButton.GetComponentInChildren(program.T("ScalingButton")));
					Assert.True(program.Until(() => program.Is(program.Dialog, "DorveRo.Meta.Gamble.RedBlackSuit.RedBlackSuit_Dialog")), "no gamble dialog");
					dynamic dialog = program.Dialog;
					Func<string> state = () => Program.Get(dialog, "currentState").ToString();
					Assert.True(program.Until(() => state() == "WAITING_FOR_CHOICE" || state() == "DISPLAYING_FTUE"), "the gamble did not start");
					if (state() == "DISPLAYING_FTUE")
					{
						// The first-time help, its three steps tapped through (the last closes it).
						Assert.True(program.Until(() => program.Is(program.Dialog, "DorveRo.Meta.Gamble.RedBlackSuit.RedBlackSuit_FTUEDialog") && !program.Dialog.isAnimating), "no first-time help");
						dynamic next = program.Dialog.transform.Find("NP-alphaMask").GetComponent(program.T("ScalingButton"));
						for (int step = 0; step < 3; step++)
						{
							Assert.True(program.Until(() => next.IsAcceptingInput), "the first-time help takes no tap");
							Program.Tap(next);
							program.Until(() => false, 30);
						}
						Assert.True(program.Until(() => state() == "WAITING_FOR_CHOICE"), "the gamble did not start");
					}
					long wager = (long)result.Common.GambleTrigger.BaseWager;
					Assert.Equal(wager, (long)Program.Get(dialog, "currentWager"));
					for (string pick = "Red"; pick != null; )
					{
						// As the player sees it before a pick: the pick's payout for the stake (a win's payout becomes the
						// stake, and the fields roll up to it after the win's animation; a win pays what its field shows).
						dynamic payout = Program.Get(dialog, pick == "Red" ? "redBlackPayoutRollUpText" : "suitPayoutRollUpText");
						long stake = wager, times = pick == "Red" ? 2 : 4;
						Assert.True(program.Until(() => (long)Program.Get(dialog, "currentWager") == stake && (decimal)payout.currentValue == times * stake), "no payout shown for " + pick);
						object won = Program.Get(dialog, "wagersWon");
						dynamic button = ((IEnumerable<dynamic>)Program.Get(dialog, "choiceButtons")).First(b => b.gameObject.name == pick + "Button");
						Assert.True(program.Until(() => button.IsAcceptingInput), pick + " takes no tap");
						Program.Tap(button);
						Assert.True(program.Until(() => !program.Is(program.Dialog, "DorveRo.Meta.Gamble.RedBlackSuit.RedBlackSuit_Dialog") || state() == "WAITING_FOR_CHOICE" && !Program.Get(dialog, "wagersWon").Equals(won), 1800), "no answer to " + pick);
						program.Until(() => false, 60);
						Assert.Equal(ServerCredits(program), (decimal)progress.creditsBalance);
						bool again = program.Is(program.Dialog, "DorveRo.Meta.Gamble.RedBlackSuit.RedBlackSuit_Dialog") && state() == "WAITING_FOR_CHOICE";
						rounds.Add(pick + (again ? " won" : " lost"));
						wager *= times;
						pick = again && !rounds.Any(r => r.StartsWith("Spade")) ? "Spade" : null;
						if (again && pick == null)
						{
							// Collect, its winnings kept: the dialog closes on the balance the server holds.
							dynamic collect = ((IEnumerable<dynamic>)Program.Get(dialog, "choiceButtons")).First(b => b.gameObject.name == "CollectButton");
							Assert.True(program.Until(() => collect.IsAcceptingInput), "Collect takes no tap");
							Program.Tap(collect);
							Assert.True(program.Until(() => !program.Is(program.Dialog, "DorveRo.Meta.Gamble.RedBlackSuit.RedBlackSuit_Dialog"), 1800), "the gamble was not collected");
							Assert.Equal(ServerCredits(program), (decimal)progress.creditsBalance);
							collected = true;
						}
					}
					program.Until(() => program.Dialog == null, 900);
				}
				// A suit round was played (after a won one) and a later won round collected.
				Assert.True(collected, "no won round collected: " + string.Join(", ", rounds));
				Assert.Contains("Red won", rounds);
				Assert.Contains(rounds, r => r.StartsWith("Spade"));
				Assert.EndsWith(" won", rounds[rounds.Count - 1]);
			});
		}

		/// <summary>The server's own balance, asked with the client's credentials.</summary>
		static decimal ServerCredits(Program program)
		{
			dynamic auth = Program.Get(program.T("DorveRo.Network.NetworkManager").GetProperty("Instance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(null), "AuthenticationProvider");
			var headers = new Dictionary<string, string>();
			auth.AddHeaders(headers);
			using (var http = new System.Net.Http.HttpClient())
			{
				var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "balances");
				foreach (var header in headers)
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				return (decimal)Newtonsoft.Json.Linq.JObject.Parse(http.SendAsync(request).Result.Content.ReadAsStringAsync().Result)["Credits"];
			}
		}
	}
}
