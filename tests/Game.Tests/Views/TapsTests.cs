using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// Taps, prefabs and dialogs reach the game's own scripts: a tap on a button runs its handler; a
	/// dialog loaded from the shipped "main" bundle is its prefab's own class (the load-game dialog with the lobby's
	/// game card) and the bundle stays loaded when the views unload the unused ones; the start reports its data
	/// controllers done once; an alert that follows a waiting alert shows; the server stand-in starts while a client
	/// connects.
	/// </summary>
	[Collection("EngineLoop")]
	public class TapsTests
	{
		/// <summary>
		/// The tests run on the game's shipped data (its Resources, with the asset manifest the asset bundle manager
		/// reads once, as whichever test first uses it), as Player/run.sh points the program at them.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void UseShippedData()
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(StartTests.Root, "001_EvvaRel"));
		}

		/// <summary>The viewport and what the scene holds under Managers: the game's config and effects managers.</summary>
		private static void MakeScene()
		{
			DialogManagerTests.MakeViewport();
			GameObject managers = GameObject.Find("/Managers") ?? new GameObject("Managers");
			foreach (Type manager in new[] { typeof(SlotsConfigManager), typeof(EvvaRel.Framework.SlotsEffectsManager) })
			{
				string name = manager.BaseType.Name;
				Transform held = managers.transform.Find(name);
				GameObject go = held != null ? held.gameObject : new GameObject(name);
				go.transform.parent = managers.transform;
				if (go.GetComponent(manager.BaseType) == null)
					go.AddComponent(manager);
			}
		}

		[Fact]
		public void A_tap_on_a_button_runs_its_handler()
		{
			MakeScene();
			// The scene's main camera carries the tag, as Player's scene does: the tap effect is placed through Camera.main.
			GameObject.Find("/Viewport/MainCamera").tag = "MainCamera";
			ScalingButton button = new GameObject("Button").AddComponent<ScalingButton>();
			BaseButton pressed = null;
			button.ButtonPressedEvent += b => pressed = b;

			button.SimulateButtonPress();
			button.SimulateButtonRelease();

			Assert.Same(button, pressed);
		}

		[Fact]
		public void A_toggle_disabled_again_after_it_was_enabled_is_greyed_again()
		{
			MakeScene();
			// The settings dialog disables and enables its facebook toggle (SettingsDialog.cs:274, 346); the toggle's
			// fill is its Base/Fill gradient, greyed on disable and set to the state's colours on enable.
			GameObject go = new GameObject("Toggle");
			GameObject fillBase = new GameObject("Base");
			fillBase.transform.parent = go.transform;
			GameObject fillGo = new GameObject("Fill");
			fillGo.transform.parent = fillBase.transform;
			GradientController fill = fillGo.AddComponent<GradientController>();
			ScalingToggleButton toggle = go.AddComponent<ScalingToggleButton>();

			toggle.SetButtonEnabled(false);
			toggle.SetButtonEnabled(true);
			Assert.Equal(Color.white, fill.startColor);
			toggle.SetButtonEnabled(false);

			Assert.Equal(ColorUtils.ColorFromIntRgb(118, 118, 118), fill.startColor);
		}

		[Fact]
		public void A_toggle_whose_state_containers_are_set_in_the_inspector_shows_its_state()
		{
			MakeScene();
			// Containers set in the inspector need not bear the names the toggle looks up when they are not set.
			GameObject go = new GameObject("Toggle");
			go.SetActive(false);
			ToggleButton toggle = go.AddComponent<ToggleButton>();
			GameObject offUp = null;
			foreach (string state in new[] { "inactive", "active" })
			{
				GameObject container = new GameObject(state + "Art");
				container.transform.parent = go.transform;
				foreach (string visual in new[] { "up", "down" })
				{
					GameObject part = new GameObject(visual);
					part.transform.parent = container.transform;
					part.SetActive(false);
					offUp = offUp ?? part;
				}
				typeof(ToggleButton).GetField("m_" + state + "Container", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(toggle, container);
			}

			go.SetActive(true);

			Assert.True(offUp.activeSelf, "the inactive state's up visual is not shown");
		}

		[Fact]
		public void The_level_up_dialog_from_the_main_bundle_is_the_slots_one_and_main_stays_loaded()
		{
			DialogManagerTests.MakeViewport();
			ViewManager.GetInstance().dialogAnchor = new GameObject("DialogAnchor");
			AssetBundleManager bundles = AssetBundleManager.GetInstance();
			bool loaded = false;
			bundles.LoadSystemBundles(null, ok => loaded = ok);
			Assert.True(EngineLoop.RunUntil(() => loaded, 600));
			// What a view transition does with the bundles it no longer needs.
			AssetBundleManager.UnloadUnusedBundles(new List<string>());
			Assert.True(AssetBundleManager.IsBundleLoaded("main"));

			Dialog shown = null;
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/LevelUpDialog", d => shown = d);
			Assert.True(EngineLoop.RunUntil(() => shown != null, 600));

			Assert.IsType<SlotsLevelUpDialog>(shown);
			DialogManager.GetInstance().DismissAllDialogs();
		}

		[Fact]
		public void The_load_game_dialog_from_the_main_bundle_holds_the_lobbys_game_card()
		{
			DialogManagerTests.MakeViewport();
			ViewManager.GetInstance().dialogAnchor = new GameObject("DialogAnchor");
			bool loaded = false;
			AssetBundleManager.GetInstance().LoadSystemBundles(null, ok => loaded = ok);
			Assert.True(EngineLoop.RunUntil(() => loaded, 600));

			// The strip's challenge opens it for a game not downloaded yet; its Init downloads the game on this card.
			Dialog shown = null;
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/LoadGameDialog", d => shown = d);
			Assert.True(EngineLoop.RunUntil(() => shown != null, 600));

			Assert.IsType<SlotsLoadGameDialog>(shown);
			Assert.IsType<SlotsGameCard>(typeof(LoadGameDialog).GetField("gameCard", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shown));
			DialogManager.GetInstance().DismissAllDialogs();
		}

		/// <summary>A data controller whose fetch fails at once: its asset's bundle is in no manifest.</summary>
		private class FailingController : ICachedDataController
		{
			public IEnumerator FetchData(Action failureCallback = null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<TextAsset>("nosuchbundle", "nothing.json", asset => { });
			}
		}

		[Fact]
		public void The_data_controllers_are_reported_done_once_when_their_fetches_fail_at_once()
		{
			int completions = 0;
			CachedDataManager.Instance.Init(new ICachedDataController[] { new FailingController(), new FailingController() }, () => completions++);

			EngineLoop.RunFrames(30);

			Assert.Equal(1, completions);
		}

		/// <summary>An alert with a body: it scales the body in and out as it shows and hides.</summary>
		private static GameObject AlertPrefab(string name)
		{
			GameObject prefab = new GameObject(name);
			new GameObject("Body").transform.parent = prefab.transform;
			prefab.AddComponent<Alert>();
			return prefab;
		}

		[Fact]
		public void An_alert_shown_when_the_waiting_alert_is_dismissed_comes_up()
		{
			MakeScene();
			ViewManager.GetInstance().alertAnchor = new GameObject("AlertAnchor");
			AlertManager alerts = AlertManager.GetInstance();
			Alert waiting = alerts.ShowAlert(AlertPrefab("Waiting"));
			Assert.True(EngineLoop.RunUntil(() => !waiting.isAnimating, 600), "the waiting alert never finished animating in");

			Alert failure = null;
			waiting.SetDismissedCallback(() => failure = alerts.ShowAlert(AlertPrefab("Failure")));
			alerts.DismissAlert();

			Assert.True(EngineLoop.RunUntil(() => failure != null && !failure.isAnimating, 600), "the alert queued behind the waiting alert never came up: " + (failure == null ? "not shown; waiting animating=" + waiting.isAnimating + " timeScale=" + Time.timeScale : "animating"));
			Assert.Same(failure, alerts.activeDialog);
			alerts.DismissAlert();
			EngineLoop.RunFrames(60);
		}

		[Fact]
		public void An_alert_without_a_body_closes_and_game_time_runs_again()
		{
			MakeScene();
			ViewManager.GetInstance().alertAnchor = new GameObject("AlertAnchor");
			AlertManager alerts = AlertManager.GetInstance();
			GameObject prefab = new GameObject("Bodiless");
			prefab.AddComponent<Alert>();
			Alert alert = alerts.ShowAlert(prefab);
			Assert.True(EngineLoop.RunUntil(() => !alert.isAnimating, 600), "the alert never finished animating in");

			alerts.DismissAlert();

			Assert.True(EngineLoop.RunUntil(() => alert == null, 600), "the alert never closed: timeScale=" + Time.timeScale);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void The_server_stand_in_starts_while_a_client_keeps_connecting()
		{
			for (int start = 0; start < 5; start++)
			{
				int port = StartTests.FreePort();
				var log = new StringBuilder();
				bool stop = false;
				var client = new System.Threading.Thread(() =>
				{
					while (!stop)
					{
						try { using (new TcpClient("127.0.0.1", port)) { } }
						catch (SocketException) { }
					}
				});
				client.Start();
				using (var server = StartTests.Launch(StartTests.ServerDll, port.ToString(), log, null))
				{
					try
					{
						StartTests.WaitForPort(port);
						System.Threading.Thread.Sleep(500);
						Assert.False(server.HasExited, "the server died as it started:\n" + StartTests.Text(log));
					}
					finally
					{
						stop = true;
						client.Join();
						if (!server.HasExited)
							server.Kill();
					}
				}
			}
		}
	}
}
