using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Loader;
using Game.Tests.Start;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// The daily wheel, the hourly bonus, coupons, level-ups and low funds as a new player reaches them
	/// from the main view. Each test starts the program as Player does (Bootstrap up to the main view)
	/// against the server stand-in, in a load context of its own, so the program's singletons, scene and
	/// frame loop are its own and not the other tests'.
	/// </summary>
	[Collection("EngineLoop")]
	public class TimedBonusJobTests
	{
		/// <summary>The program started in its own load context; its objects are reached by name.</summary>
		internal sealed class Program : AssemblyLoadContext
		{
			readonly AssemblyDependencyResolver resolver;
			readonly Assembly game;

			Program(string player) : base("program")
			{
				resolver = new AssemblyDependencyResolver(player);
				game = LoadFromAssemblyName(new AssemblyName("Game"));
			}

			protected override Assembly Load(AssemblyName name)
			{
				string path = resolver.ResolveAssemblyToPath(name);
				return path == null ? null : LoadFromAssemblyPath(path);
			}

			/// <summary>Runs Player's Main against the server at url with the PlayerPrefs file prefs (a new one: a new account).</summary>
			public static Program Start(string url, string prefs)
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
				Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
				Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(StartTests.Root, "001_EvvaRel"));
				var program = new Program(Path.Combine(StartTests.Root, "Player", StartTests.Output, "Player.dll"));
				MethodInfo main = program.LoadFromAssemblyName(new AssemblyName("Player")).GetType("Program").GetMethod("Main");
				Assert.Equal(0, main.Invoke(null, new object[] { new[] { "3600" } }));
				return program;
			}

			/// <summary>A new account's first start, then the job.</summary>
			public static void Play(Action<Program> job)
			{
				WithServer((url, serverLog) => job(Start(url, Path.GetTempFileName())));
			}

			/// <summary>
			/// Runs body with the server stand-in; then gives back what the programs took of the process: their
			/// trace listeners (Trace.Listeners is process-wide) and the settings they were started with.
			/// </summary>
			public static void WithServer(Action<string, System.Text.StringBuilder> body)
			{
				string[] settings = { "GAME_SERVER_URL", "PLAYERPREFS_PATH", "UNITY_DATA_PATH" };
				string[] saved = Array.ConvertAll(settings, Environment.GetEnvironmentVariable);
				try
				{
					StartTests.WithServer(body);
				}
				finally
				{
					foreach (System.Diagnostics.TraceListener listener in new System.Collections.ArrayList(System.Diagnostics.Trace.Listeners))
						if (GetLoadContext(listener.GetType().Assembly) is Program)
							System.Diagnostics.Trace.Listeners.Remove(listener);
					for (int i = 0; i < settings.Length; i++)
						Environment.SetEnvironmentVariable(settings[i], saved[i]);
				}
			}

			public Type T(string name)
			{
				return game.GetType(name) ?? LoadFromAssemblyName(new AssemblyName("UnityEngine")).GetType("UnityEngine." + name);
			}

			public dynamic Instance(string type)
			{
				return T(type).GetMethod("GetInstance", Type.EmptyTypes).Invoke(null, null);
			}

			public dynamic Find(string type)
			{
				return T("Object").GetMethod("FindObjectOfType", new[] { typeof(Type) }).Invoke(null, new object[] { T(type) });
			}

			public bool Is(object value, string type)
			{
				return T(type).IsInstanceOfType(value);
			}

			public bool Until(Func<bool> done, int maxFrames = 1200)
			{
				return (bool)T("EngineLoop").GetMethod("RunUntil").Invoke(null, new object[] { done, maxFrames });
			}

			public dynamic Dialog
			{
				get { return Instance("DialogManager").activeDialog; }
			}

			/// <summary>A new account's first start with its daily wheel spun and claimed, then the job from home.</summary>
			public static void FromHome(Action<Program> job)
			{
				Play(program =>
				{
					dynamic main = program.Find("MainController");
					dynamic spin = null;
					Assert.True(program.Until(() => program.Is(main.GetSubview(), "DailyBonusSubView") && (spin = Get(main.GetSubview(), "spinButton")) != null && spin.IsEnabled), "no daily wheel: " + main.GetSubview());
					Tap(spin);
					Assert.True(program.Until(() => program.Is(main.GetSubview(), "HomeView") && !main.IsTransitioning(), 2400), "not home after the daily wheel");
					job(program);
				});
			}

			/// <summary>
			/// The game's state fetched and kept as the game manager's, as opening the game does: a spin's round
			/// (Atw's hidden-object game) is handed to the game it is in.
			/// </summary>
			public void Enter(string game)
			{
				object state = null;
				Type done = T("DotNetMobileServer").GetMethod("Game_GetMetaData").GetParameters()[1].ParameterType;
				Instance("DotNetMobileServer").Game_GetMetaData(game, (dynamic)Callback(done, m => state = m), (Action)(() => Assert.Fail("no game state")), true);
				Assert.True(Until(() => state != null), "no game state");
				Instance("GameManagerBase").SetMetaData((dynamic)state);
			}

			/// <summary>OK on a dialog once it is up (its buttons take input when it has animated in).</summary>
			public void Ok(dynamic dialog)
			{
				Assert.True(Until(() => !dialog.isAnimating), "dialog still animating in");
				dialog.OnOk();
			}

			/// <summary>A delegate of the program's type delegateType (one parameter) that hands its argument to body.</summary>
			public static object Callback(Type delegateType, Action<object> body)
			{
				ParameterExpression argument = Expression.Parameter(delegateType.GetMethod("Invoke").GetParameters()[0].ParameterType);
				return Expression.Lambda(delegateType, Expression.Invoke(Expression.Constant(body), Expression.Convert(argument, typeof(object))), argument).Compile();
			}

			/// <summary>A field or property, public or not, of the object's class or a base class.</summary>
			public static dynamic Get(object target, string member)
			{
				for (Type type = target.GetType(); type != null; type = type.BaseType)
				{
					const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
					FieldInfo field = type.GetField(member, flags);
					if (field != null)
						return field.GetValue(target);
					PropertyInfo property = type.GetProperty(member, flags);
					if (property != null)
						return property.GetValue(target);
				}
				throw new MissingMemberException(target.GetType().Name, member);
			}

			/// <summary>A tap on a button as the touch code gives it: down, then up.</summary>
			public static void Tap(dynamic button)
			{
				button.SimulateButtonPress();
				button.SimulateButtonRelease();
			}
		}

		[Fact]
		public void A_new_accounts_first_start_spins_the_daily_wheel_to_the_servers_wedge_and_claims_it()
		{
			Program.Play(program =>
			{
				dynamic main = program.Find("MainController");
				dynamic spin = null;
				Assert.True(program.Until(() => program.Is(main.GetSubview(), "DailyBonusSubView")
					&& (spin = Program.Get(main.GetSubview(), "spinButton")) != null && spin.IsEnabled), "no daily wheel");
				dynamic wheel = main.GetSubview().wheelCore;
				dynamic bonus = program.Instance("TimedBonusManager");
				dynamic state = bonus.dailyBonusState;
				dynamic progress = program.Instance("PlayerProgressManager");
				decimal before = progress.creditsBalance;

				Program.Tap(spin);
				Assert.True(program.Until(() => progress.creditsBalance != before), "no claim");

				// The pointer stands within the server's wedge (wedge i is turned by i * 36 degrees), its edges included.
				float wedge = 360f / wheel.wheelSections;
				float angle = ((wheel.transform.eulerAngles.z - wheel.DefaultAngle) % 360f + 360f) % 360f;
				float offset = angle - state.BonusWheel.SelectedWedgeIndex * wedge;
				Assert.InRange((offset + 540f) % 360f - 180f, -wedge / 2 - 0.5f, wedge / 2 + 0.5f);
				Assert.Equal(before + state.BonusWheelResult.TotalBonus, progress.creditsBalance);
				double next = (state.NextDailyBonusWheelAt.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
				Assert.InRange((double)bonus.SecondsToDailyBonus(), next - 60, next + 60);

				Assert.True(program.Until(() => program.Is(main.GetSubview(), "HomeView") && !main.IsTransitioning()), "not home after the wheel");
				Assert.False(bonus.TryShowDaily(null));
			});
		}

		[Fact]
		public void The_hourly_collect_pays_and_is_not_offered_again_before_the_next_time()
		{
			Program.FromHome(program =>
			{
				dynamic ticker = program.Instance("ViewManager").GetMainView().HourlyBonusController;
				dynamic bonus = program.Instance("TimedBonusManager");
				dynamic progress = program.Instance("PlayerProgressManager");
				Assert.True(bonus.CanShowHourly());
				decimal before = progress.creditsBalance;

				// The collect button's message.
				ticker.OnCollect();
				Assert.True(program.Until(() => progress.creditsBalance != before), "hourly collect paid nothing");

				Assert.True(progress.creditsBalance > before);
				Assert.InRange((float)bonus.SecondsToHourlyBonus(), 3540f, 3660f);
				Assert.False(bonus.CanShowHourly());
				Assert.False(ticker.CanAwardBonus());
				Assert.False(ticker.collectButton.activeSelf);
				Assert.True(ticker.notReadyButton.activeSelf);
			});
		}

		[Fact]
		public void Valid_coupons_add_their_credits_and_an_invalid_or_empty_code_is_refused()
		{
			Program.FromHome(program =>
			{
				dynamic progress = program.Instance("PlayerProgressManager");
				dynamic coupons = program.Instance("CouponManager");
				dynamic menu = null;
				Assert.True(program.Until(() => (menu = program.Find("MainMenu")) != null), "no main menu");
				Func<string, dynamic> redeem = code =>
				{
					if (!program.Is(program.Dialog, "MobileCouponDialog"))
						menu.OnCouponButtonPressed((object)null);
					Assert.True(program.Until(() => program.Is(program.Dialog, "MobileCouponDialog") && Program.Get(program.Dialog, "couponInputText") != null), "no coupon dialog");
					dynamic dialog = program.Dialog;
					// The player types once the dialog is up (its text field starts with its own text).
					program.Until(() => false, 30);
					Program.Get(dialog, "couponInputText").Text = code;
					program.Until(() => false, 2);
					dynamic button = Program.Get(dialog, "redeemBtn");
					if (!button.IsEnabled)
						return dialog;
					Program.Tap(button);
					Assert.True(program.Until(() => program.Is(program.Dialog, "CouponRedeemedSuccessfullyDialog")
						|| program.Dialog != null && ((string)program.Dialog.gameObject.name).StartsWith("CouponErrorDialog")), "no answer to " + code);
					return program.Dialog;
				};

				foreach (var coupon in new[] { new { Code = "WELCOME5", Credits = 5000m }, new { Code = "SPRING25", Credits = 25000m } })
				{
					decimal before = progress.creditsBalance;
					dynamic success = redeem(coupon.Code);
					Assert.True(program.Is(success, "CouponRedeemedSuccessfullyDialog"), coupon.Code + " refused");
					program.Ok(success);
					program.Until(() => progress.creditsBalance != before, 300);
					Assert.Equal(before + coupon.Credits, progress.creditsBalance);
				}

				decimal credits = progress.creditsBalance;
				dynamic refused = redeem("BAD-CODE!");
				Assert.False(program.Is(refused, "CouponRedeemedSuccessfullyDialog"));
				Assert.Equal(1, coupons.CurrentCouponErrors);
				program.Ok(refused);
				// An empty code leaves Redeem off and the coupon dialog up.
				Assert.True(program.Is(redeem(""), "MobileCouponDialog"));
				Assert.Equal(1, coupons.CurrentCouponErrors);
				Assert.Equal(credits, progress.creditsBalance);
			});
		}

		[Fact]
		public void Levels_3_and_4_each_show_the_level_up_dialog_with_the_award_in_the_balance_and_what_they_unlock()
		{
			Program.FromHome(program =>
			{
				dynamic progress = program.Instance("PlayerProgressManager");
				dynamic server = program.Instance("DotNetMobileServer");
				Type spinDone = program.T("DotNetMobileServer").GetMethod("Slots_Spin").GetParameters()[3].ParameterType;
				Func<string, object, object> call = (method, argument) =>
					program.T(method.Split('.')[0]).GetMethod(method.Split('.')[1]).Invoke(null, new[] { argument });
				var shown = new System.Collections.Generic.List<int>();
				program.Enter("Atw");
				for (int spins = 0, level = 1; level < 4 && spins < 100; spins++)
				{
					dynamic result = null;
					decimal award = progress.levelInfo.CreditsAwardedForCompletion;
					// A spin as the spin controller makes it: pop-ups held back until its common block is handled.
					call("EventManager.OnSuppressPopup", true);
					server.Slots_Spin("Atw", 100L, 20, (dynamic)Program.Callback(spinDone, r => result = r), (Action)(() => Assert.Fail("spin refused")), "");
					Assert.True(program.Until(() => result != null), "no spin result");
					call("TriggerCommonDtoEvents.TriggerMetaEvents", result.Common);
					call("TriggerCommonDtoEvents.TriggerEvents", result.Common);
					call("EventManager.OnSuppressPopup", false);
					if (result.Common.LevelUpEvent == null)
						continue;
					level = result.Common.LevelUpEvent.Level;

					// The balance is the server's, with the level's award among its changes.
					dynamic balances = result.Common.Balances;
					Assert.Equal((decimal)balances.Credits, progress.creditsBalance);
					decimal awarded = 0m;
					foreach (dynamic delta in balances.Deltas)
						if (delta.Reason.ToString() == "LevelUp" && delta.CurrencyType.ToString() == "Credits")
							awarded += delta.Amount;
					Assert.Equal(award, awarded);
					// The pop-ups held back come up one by one: the level-up dialog (none at level 2), others closed.
					for (int popups = 0; popups < 5 && program.Until(() => program.Dialog != null && !program.Dialog.isAnimating, 300); popups++)
					{
						dynamic dialog = program.Dialog;
						if (program.Is(dialog, "LevelUpDialog"))
						{
							Assert.True(program.Is(dialog, "SlotsLevelUpDialog"));
							Assert.Equal(level, (int)Program.Get(dialog, "currentLevel"));
							Assert.Equal((long)award, (long)Program.Get(dialog, "chipAwardTotal"));
							// What the level unlocks (a game, autospins, a line bet) comes up once the dialog is in.
							Assert.True(program.Until(() => Program.Get(dialog, "youveUnlockedTextObject").activeSelf, 300), "no unlock shown");
							shown.Add(level);
							program.Ok(dialog);
						}
						else
						{
							dialog.OnClose();
						}
						program.Until(() => program.Dialog != dialog, 300);
					}
				}
				Assert.Equal(new[] { 3, 4 }, shown);
			});
		}

		[Fact]
		public void A_bet_above_the_balance_opens_the_insufficient_funds_dialog()
		{
			Program.FromHome(program =>
			{
				dynamic progress = program.Instance("PlayerProgressManager");
				decimal balance = progress.creditsBalance;
				object[] spend = { null, balance + 1000m, true, null, false, true, true, true };

				bool spent = (bool)progress.GetType().GetMethod("SpendCredits").Invoke(progress, spend);

				Assert.False(spent);
				Assert.True(program.Until(() => program.Is(program.Dialog, "InsufficientFundsDialog")), "no low funds dialog");
				Assert.Equal(balance, progress.creditsBalance);
			});
		}

		[Fact]
		public void The_daily_bonus_chest_view_loads_as_the_other_menu_views_do()
		{
			Program.FromHome(program =>
			{
				dynamic main = program.Find("MainController");
				((object)main).GetType().GetMethod("TransitionToDailyBonusChest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null);

				Assert.True(program.Until(() => !main.IsTransitioning(), 2400), "the chest view never loaded");
				Assert.True(main.IsSubViewCurrentlyLoaded("DailyBonusChest"));
			});
		}

		[Fact]
		public void A_loyalty_fly_off_flies_to_the_loyalty_counter()
		{
			Program.FromHome(program =>
			{
				dynamic mainView = program.Instance("ViewManager").GetMainView();
				object loyalty = Enum.Parse(program.T("ResourceFlyOffManager+ResourceFlyOffType"), "Loyalty");
				program.Instance("ResourceFlyOffManager").CreateResourceFlyOff(mainView.transform, (dynamic)loyalty);

				dynamic flyOff = null;
				Assert.True(program.Until(() => (flyOff = program.Find("ResourceFlyOffAnimation")) != null), "no fly-off");
				dynamic target = mainView.GetLoyaltyBezierTarget().transform;
				Assert.Same((object)target.parent, (object)flyOff.transform.parent);
				Assert.Equal((object)target.localPosition, (object)flyOff.targetPosition);
			});
		}

		[Fact]
		public void A_daily_result_left_unclaimed_is_claimed_at_the_next_start_without_another_spin()
		{
			Program.WithServer((url, serverLog) =>
			{
				string prefs = Path.GetTempFileName();
				// The first start spins (TimedBonusManager.TryShowDaily) and the app goes before the wheel is claimed.
				Program first = Program.Start(url, prefs);
				dynamic spun = null;
				Assert.True(first.Until(() => (spun = first.Instance("TimedBonusManager").dailyBonusState) != null), "no daily spin");
				decimal total = spun.BonusWheelResult.TotalBonus;
				decimal credits = first.Instance("PlayerProgressManager").creditsBalance;

				Program next = Program.Start(url, prefs);
				dynamic progress = next.Instance("PlayerProgressManager");
				Assert.Equal(credits, progress.creditsBalance);
				// The recovery dialog claims by itself after a few seconds.
				Assert.True(next.Until(() => progress.creditsBalance != credits, 1200), "unclaimed daily result not claimed");

				Assert.Equal(credits + total, progress.creditsBalance);
				Assert.Null(next.Instance("TimedBonusManager").dailyBonusState);
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(StartTests.Text(serverLog), "POST /mobile/api/dailybonus/spin"));
			});
		}
	}
}
