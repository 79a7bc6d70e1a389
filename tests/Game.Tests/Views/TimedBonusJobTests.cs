using System;
using System.Linq;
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
		sealed class Program : AssemblyLoadContext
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

			/// <summary>Runs Player's Main against the server at url with fresh PlayerPrefs (a new account), then the job.</summary>
			public static void Play(Action<Program> job)
			{
				StartTests.WithServer((url, serverLog) =>
				{
					Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
					Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", System.IO.Path.GetTempFileName());
					Environment.SetEnvironmentVariable("UNITY_DATA_PATH", System.IO.Path.Combine(StartTests.Root, "001_EvvaRel"));
					var program = new Program(System.IO.Path.Combine(StartTests.Root, "Player", StartTests.Output, "Player.dll"));
					MethodInfo main = program.LoadFromAssemblyName(new AssemblyName("Player")).GetType("Program").GetMethod("Main");
					Assert.Equal(0, main.Invoke(null, new object[] { new[] { "3600" } }));
					job(program);
				});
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

				// The wheel stands on the server's wedge (each wedge is 360/10 degrees, turned by its index).
				float wedge = 360f / wheel.wheelSections;
				float angle = ((wheel.transform.eulerAngles.z - wheel.DefaultAngle) % 360f + 360f) % 360f;
				Assert.Equal((int)state.BonusWheel.SelectedWedgeIndex, (int)Math.Round(angle / wedge) % (int)wheel.wheelSections);
				Assert.Equal(before + state.BonusWheelResult.TotalBonus, progress.creditsBalance);
				DateTime next = state.NextDailyBonusWheelAt.ToUniversalTime();
				Assert.InRange((float)bonus.SecondsToDailyBonus(), (float)(next - DateTime.UtcNow).TotalSeconds - 60, (float)(next - DateTime.UtcNow).TotalSeconds + 60);

				Assert.True(program.Until(() => program.Is(main.GetSubview(), "HomeView") && !main.IsTransitioning()), "not home after the wheel");
				Assert.False(bonus.TryShowDaily(null));
			});
		}
	}
}
